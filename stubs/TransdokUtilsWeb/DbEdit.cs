// Stand-in for the namespace Transdok.Utils.Web.Components.DbEdit: Ixletor.AppV imports it but uses its own copies of its types.
namespace Transdok.Utils.Web.Components.DbEdit;

internal static class DbEditNamespace
{
}
