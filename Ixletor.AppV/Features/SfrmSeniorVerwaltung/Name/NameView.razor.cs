/*
 * Code-behind for the name view. It takes the edit model, group names and an edit switch as
 * parameters, and builds the image address from the app base URI and the model's BildGuid.
 */
using Microsoft.AspNetCore.Components;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Name
{
    public partial class NameView : ComponentBase
    {
        [Parameter] public required NameEditModel Model { get; set; }
        [Parameter] public IList<string> Groups { get; set; } = new List<string>();
        [Parameter] public bool EditAllowed { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;
        private string ImageLink => $"{NavigationManager.BaseUri}api/Image/{Model.BildGuid}";
    }
}
