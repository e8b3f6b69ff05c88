/*
 * Renders SfrmBPersonBezug in BPersonBezugType.Senior mode and forwards PersonId unchanged. It
 * keeps no state of its own, so each render passes the parent's current PersonId value on.
 */
using Microsoft.AspNetCore.Components;

namespace Ixletor.AppV.Features.SfrmAdresseVerwaltung;

public class SfrmBPersonBezugSenior : ComponentBase
{
    [Parameter]
    public int PersonId { get; set; }


    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<SfrmBPersonBezug>(0);
        __builder.AddComponentParameter(1, "Type", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BPersonBezugType>(BPersonBezugType.Senior));
        __builder.AddComponentParameter(2, "PersonId", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(PersonId));
        __builder.CloseComponent();
    }
}
