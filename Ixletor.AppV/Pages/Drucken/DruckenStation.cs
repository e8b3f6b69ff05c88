using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Features.SfrmDrucken;
using Ixletor.App.Services;
using Ixletor.Shared.Interfaces;

namespace Ixletor.AppV.Pages.Drucken;

[Layout(typeof(PageLayout))]
[Route("Drucken/Belegung")]
[RenderModeInteractiveServer]
public class DruckenStation : ComponentBase
{
    [Inject] private ISelectionService SelectionService { get; set; } = null!;
    [Inject] private StateContainer StateContainer { get; set; } = null!;

    /// <summary>
    /// Ixletor.App's screen reads the selected clients from its StateContainer; here they come
    /// from the main app, read once after the first render (as the address reports do) and on
    /// each change.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender) return;
        SelectionService.OnSeniorIdsChanged += (_, ids) => _ = StateContainer.Apply(SetPropertyAction.Create(x => x.SeniorIds, ids));
        await Task.Delay(100);
        await StateContainer.Apply(SetPropertyAction.Create(x => x.SeniorIds, await SelectionService.GetSelectedSeniorIdsAsync()));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card-main-view");
        builder.OpenComponent<global::Ixletor.App.Components.DialogManager>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(b => { b.OpenComponent<SfrmDruckenStation>(2); b.CloseComponent(); }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
