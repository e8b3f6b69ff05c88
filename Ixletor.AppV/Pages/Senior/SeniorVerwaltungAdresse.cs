/*
 * Static page that shows a client's address list and, when an address is chosen, that address's
 * details below it. With only SeniorId in the URL, AdresseId stays null and only the list renders.
 * Both parts sit inside CascadingAuthenticationState so they can read the signed-in user.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Features.SfrmSeniorVerwaltung.Adresse;
using Ixletor.AppV.Features.SfrmSeniorVerwaltung;

namespace Ixletor.AppV.Pages.Senior;

[Layout(typeof(StaticPageLayout))]
[Route("Klient/Adresse/{SeniorId:int}")]
[Route("Klient/Adresse/{SeniorId:int}/{AdresseId:int?}")]
public class SeniorVerwaltungAdresse : ComponentBase
{
    [Parameter]
    public int SeniorId { get; set; }
    
    [Parameter] 
    public int? AdresseId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingAuthenticationState>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(childBuilder =>
        {
            childBuilder.OpenComponent<SfrmSeniorVerwaltungAdresseView>(2);
            childBuilder.AddComponentParameter(3, "SeniorId", SeniorId);
            // The expression hands AdresseId on unchanged: 0 stays 0, null stays null, 12 stays
            // 12.
            childBuilder.AddComponentParameter(4, "AdresseId", AdresseId == 0 ? 0 : AdresseId);
            childBuilder.CloseComponent();

            // The detail card appears only for a positive id. Null, 0 or a negative value show the
            // list alone. For example, Klient/Adresse/5/12 shows client 5's list plus details for
            // person 12.
            if (AdresseId is > 0)
            {
                childBuilder.OpenElement(5, "div");
                childBuilder.AddAttribute(6, "class", "card-main-view");
                childBuilder.OpenComponent<BPersonDetailView>(7);
                childBuilder.AddComponentParameter(8, "PersonId", AdresseId.Value);
                childBuilder.CloseComponent();
                childBuilder.CloseElement();
            }
        }));
        builder.CloseComponent();
    }
}
