using Microsoft.AspNetCore.Components;
namespace Ixletor.App.Features.SfrmAdresseVerwaltung;

public partial class SfrmBPersonBezugSenior : ComponentBase
{
}
