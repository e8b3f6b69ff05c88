namespace Ixletor.App.Features.SfrmPflegerVerwaltung
{
    public partial class SfrmPflegerVerwaltungGruppe {}
}
