/*
 * Fixed message page at /not-logged-in, shown in PlainLayout. AllowAnonymous makes it reachable
 * when nobody is signed in.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Ixletor.AppV.Features.Shared;

namespace Ixletor.AppV.Pages.General;


[AllowAnonymous]
[Route("/not-logged-in")]
[Layout(typeof(PlainLayout))]
public class NotSignedIn : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div><label>Kein Nutzer angemeldet!</label></div>");
    }
}
