/*
 * Gives the component a VerwaltungAdresseDbPflegerStrategy through dependency injection; the
 * partial class holds nothing else.
 */
using Microsoft.AspNetCore.Components;
using Ixletor.App.Components;

namespace Ixletor.App.Features.SfrmPflegerVerwaltung
{
    public partial class SfrmPflegerAdresse
    {
        [Inject] private VerwaltungAdresseDbPflegerStrategy strategy { get; set; } = null!;
    }
}
