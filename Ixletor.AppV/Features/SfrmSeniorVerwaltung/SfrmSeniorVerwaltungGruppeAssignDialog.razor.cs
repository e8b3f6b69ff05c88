/*
 * Shows a dialog panel, reached by a route carrying an integer id, that hosts the group-management
 * component in SeniorGruppe mode for that id. The footer's Cancel button and the panel's OnClose
 * both close the dialog with a Cancel result. Save first awaits the hosted component's own save
 * through a captured reference, then closes with OK. The hosted component sits inside
 * CascadingAuthenticationState so it gets the authentication state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Components;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Services;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung
{
    [Route("Klient/edit/GruppenZuweisung/{SeniorId:int}")]
    [Layout(typeof(DialogLayout))]
    [InteractiveServerNoPrerender]
    public class SfrmSeniorVerwaltungGruppeAssignDialog : ComponentBase
    {
        /// <summary>
        /// Set by the reference capture during rendering; Save relies on it, which holds because
        /// the buttons exist only once the child has rendered.
        /// </summary>
        private SfrmXXXVerwaltungGruppe _gruppeRef = default!;

        [Inject] private IDialogService DialogService { get; set; } = default!;

        [Parameter] public int SeniorId { get; set; }

        private async Task Save()
        {
            // If this save throws, CloseSelf below is not reached and the dialog stays open.
            await _gruppeRef.SaveChangesAsync();
            await DialogService.CloseSelf(Ixletor.Shared.Messages.DialogResult.OK);
        }

        private async Task Cancel()
            => await DialogService.CloseSelf(Ixletor.Shared.Messages.DialogResult.Cancel);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TdDialogPanel>(0);
            builder.AddComponentParameter(1, "Title", "Gruppenzuweisung");
            // The panel's own close action gives the same Cancel result as the Abbrechen button.
            builder.AddComponentParameter(2, "OnClose", EventCallback.Factory.Create(this, Cancel));
            // Sequence numbers must stay fixed per source position so Blazor can diff renders.
            builder.AddAttribute(3, "FooterContent", (RenderFragment)(footer =>
            {
                // This flexible spacer pushes the buttons to the far end of the footer.
                footer.AddMarkupContent(4, "<span style=\"flex:1;\"></span>\n        ");
                footer.OpenElement(5, "button");
                footer.AddAttribute(6, "type", "button");
                footer.AddAttribute(7, "class", "td-btn td-btn--ghost");
                footer.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                footer.AddContent(9, "Abbrechen");
                footer.CloseElement();
                footer.AddMarkupContent(10, "\n        ");
                footer.OpenElement(11, "button");
                footer.AddAttribute(12, "type", "button");
                footer.AddAttribute(13, "class", "td-btn");
                footer.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                footer.AddContent(15, "Speichern");
                footer.CloseElement();
            }));
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<CascadingAuthenticationState>(17);
                content.AddAttribute(18, "ChildContent", (RenderFragment)(inner =>
                {
                    inner.OpenComponent<SfrmXXXVerwaltungGruppe>(19);
                    inner.AddComponentParameter(20, "Type", GruppeVerwaltungType.SeniorGruppe);
                    // The id goes in under the parameter name SeniorId, unlike the BPerson dialog,
                    // which uses PersonId.
                    inner.AddComponentParameter(21, "SeniorId", SeniorId);
                    inner.AddComponentReferenceCapture(22, value => _gruppeRef = (SfrmXXXVerwaltungGruppe)value);
                    inner.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private sealed class InteractiveServerNoPrerenderAttribute : RenderModeAttribute
        {
            /// <summary>
            /// Passing false turns off prerendering, so the dialog renders only once the
            /// interactive server circuit is running.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
