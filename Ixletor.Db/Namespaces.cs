// Namespaces that the code imports and that hold no type: each holds one internal placeholder so the using directives resolve.
namespace Ixletor.Db.Models.TblReport { internal static class NamespacePlaceholder { } }
namespace Ixletor.Db.Entities { internal static class NamespacePlaceholder { } }
namespace Ixletor.Db.Entities.Enums { internal static class NamespacePlaceholder { } }
namespace Ixletor.Db.Common { internal static class NamespacePlaceholder { } }
namespace Ixletor.Db.Ext { internal static class NamespacePlaceholder { } }
namespace Ixletor.Db.Extensions { internal static class NamespacePlaceholder { } }
namespace Ixletor.Db.Repositories { internal static class NamespacePlaceholder { } }
namespace Ixletor.Db.Static { internal static class NamespacePlaceholder { } }
namespace Ixletor.Db.Tools { internal static class NamespacePlaceholder { } }

namespace Ixletor.Db.CtlConfig
{
    /// <summary>The tblSenior2.ctlName values of the Datenmeldung fields.</summary>
    public enum Field
    {
        PflegegeldBezug, PflegegeldGesetzStufe, Wohnform, WohnformAndere, NachsorgeeinrichtungVorAufnahme,
        RehaVorAufnahme, KrankenhausVorAufnahme, HauptbetreuungspersonBeziehung, HauptbetreuungspersonWohnort,
        Finanzierung, Eigenleistung, Sterbefall,
    }
}
