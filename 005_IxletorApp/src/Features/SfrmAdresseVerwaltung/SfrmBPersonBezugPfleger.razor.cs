namespace Ixletor.App.Features.SfrmAdresseVerwaltung;

public partial class SfrmBPersonBezugPfleger : ComponentBase
{
}
