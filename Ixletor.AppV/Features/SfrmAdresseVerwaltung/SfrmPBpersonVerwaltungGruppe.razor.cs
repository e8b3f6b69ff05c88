/*
 * Wrapper that renders SfrmXXXVerwaltungGruppe in GruppeVerwaltungType.BezugspersonGruppe mode for
 * the given PersonId. It forwards the parameter unchanged, so when the parent changes PersonId,
 * the wrapper re-renders and passes the new value on to SfrmXXXVerwaltungGruppe.
 */
using Microsoft.AspNetCore.Components;
using Ixletor.AppV.Features.SfrmSeniorVerwaltung;

namespace Ixletor.AppV.Features.SfrmAdresseVerwaltung;

public class SfrmPBpersonVerwaltungGruppe : ComponentBase
{
    [Parameter]
    public int PersonId { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<SfrmXXXVerwaltungGruppe>(0);
        __builder.AddComponentParameter(1, "Type", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<GruppeVerwaltungType>(GruppeVerwaltungType.BezugspersonGruppe));
        __builder.AddComponentParameter(2, "PersonId", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(PersonId));
        __builder.CloseComponent();
    }
}
