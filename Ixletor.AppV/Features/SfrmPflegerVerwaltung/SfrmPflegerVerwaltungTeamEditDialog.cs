using Microsoft.AspNetCore.Components;

namespace Ixletor.AppV.Features.SfrmPflegerVerwaltung;

public partial class SfrmPflegerVerwaltungTeamEditDialog : ComponentBase
{
}
