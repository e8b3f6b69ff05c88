/*
 * Renders the shared SfrmXXXVerwaltungGruppe component with its Type parameter fixed to
 * GruppeVerwaltungType.SeniorGruppe.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public class SfrmSeniorVerwaltungGruppe : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfrmXXXVerwaltungGruppe>(0);
        builder.AddComponentParameter(1, "Type", GruppeVerwaltungType.SeniorGruppe);
        builder.CloseComponent();
    }
}
