/*
 * Routed page at "Adresse/edit/Gruppe", shown in DialogLayout with interactive server rendering.
 * It renders nothing but the shared VerwaltungGruppeEditDialog with Type fixed to
 * GroupEditDialogType.Person, so everything displayed comes from that component.
 */
using Microsoft.AspNetCore.Components;
using Ixletor.AppV.Components;
using Ixletor.AppV.Features.SfrmSeniorVerwaltung;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Pages;

namespace Ixletor.AppV.Features.SfrmAdresseVerwaltung;

[Route("Adresse/edit/Gruppe")]
[Layout(typeof(DialogLayout))]
[RenderModeInteractiveServer]
public class SfrmAdresseVerwaltungGruppeEditDialog : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<VerwaltungGruppeEditDialog>(0);
        __builder.AddComponentParameter(1, "Type", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<GroupEditDialogType>(GroupEditDialogType.Person));
        __builder.CloseComponent();
    }
}
