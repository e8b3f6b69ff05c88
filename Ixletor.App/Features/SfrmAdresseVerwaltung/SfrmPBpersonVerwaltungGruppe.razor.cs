using Microsoft.AspNetCore.Components;
using Ixletor.App.Features.SfrmSeniorVerwaltung;

namespace Ixletor.App.Features.SfrmAdresseVerwaltung;

public partial class SfrmPBpersonVerwaltungGruppe : ComponentBase
{
}
