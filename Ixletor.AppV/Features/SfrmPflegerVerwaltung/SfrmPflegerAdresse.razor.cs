/*
 * Razor code-behind whose shown code only receives an injected VerwaltungAdresseDbPflegerStrategy
 * and holds no logic.
 */
using Microsoft.AspNetCore.Components;
using Ixletor.AppV.Components;

namespace Ixletor.AppV.Features.SfrmPflegerVerwaltung;

public partial class SfrmPflegerAdresse : ComponentBase
{
    [Inject]
    private VerwaltungAdresseDbPflegerStrategy strategy { get; set; } = default!;
}
