/*
 * Renders the shared VerwaltungGruppeEditDialog with its Type parameter fixed to
 * GroupEditDialogType.Group and no other parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Ixletor.App.Components;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public class SfrmSeniorVerwaltungGruppeEditDialog : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<VerwaltungGruppeEditDialog>(0);
        builder.AddComponentParameter(1, "Type", GroupEditDialogType.Group);
        builder.CloseComponent();
    }
}
