/*
 * A routed dialog page that loads every TblVersicherung row and shows each one as editable Code,
 * Bezeichnung and Adresse fields. A unit of work from the injected DataContext is kept for the
 * component's lifetime. OnInitializedAsync obtains it and loads the rows, and the onchange binders
 * write edits straight into the loaded entity objects. The Ok button commits the unit of work and
 * closes the dialog through the cascading handler, and Dispose releases it. The page uses
 * DialogLayout and interactive server rendering without prerendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Shared.Messages;

namespace Ixletor.AppV.Components
{
    [Microsoft.AspNetCore.Components.Route("Klient/edit/Versicherung")]
    [Microsoft.AspNetCore.Components.Layout(typeof(Ixletor.AppV.Features.Shared.DialogLayout))]
    [VersicherungEditDialog.ServerRenderMode]
    public class VersicherungEditDialog : ComponentBase, IDisposable
    {
        /// <summary>
        /// The same instance loads the rows in LoadData and is committed in CloseAsync, so both
        /// work on one context.
        /// </summary>
        private UnitOfWork _uow;
        private List<TblVersicherung> Entities { get; set; } = new List<TblVersicherung>();

        /// <summary>
        /// Declared nullable, but CloseAsync calls Close on it without a check, so the page must be
        /// shown inside a host that cascades a dialog handler.
        /// </summary>
        [CascadingParameter] public IDialogCloseEventHandler? DialogHandler { get; set; }

        [Inject] DataContext dataContext { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Fetches a unit of work only if none is held yet.
            _uow = _uow ?? await dataContext.GetUow();

            await LoadData();
        }
        private async Task LoadData()
        {
            // The query runs as a delegate handed to GetTdLock on the unit of work, and its list
            // replaces Entities; StateHasChanged then redraws the page with the rows.
            Entities = await _uow.GetTdLock(() => _uow.Context.TblVersicherungs.ToListAsync());
            StateHasChanged();
        }

        private async Task CloseAsync()
        {
            // Commit runs before Close, so the dialog closes only after the commit completes; if
            // Commit throws, Close is not reached and the dialog stays open.
            await _uow.Commit();
            DialogHandler.Close(DialogResult.Ok);
        }

        private void test(ChangeEventArgs args)
        {
            _ = args.Value;
        }

        public void Dispose()
        {
            // Null-conditional because disposal can happen before OnInitializedAsync has assigned
            // _uow.
            _uow?.Dispose();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<label>Versicherung</label>\n\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "overflow-y-scroll");
            builder.AddAttribute(3, "style", "max-height: calc(100vh - 9rem);");
            // Every loop pass reuses sequence numbers 4 to 25 and the rows carry no key, so the
            // renderer matches rows by position.
            if (Entities.Count > 0)
            {
                foreach (var entity in Entities)
                {
                    builder.OpenElement(4, "div");
                    builder.AddAttribute(5, "class", "grid grid-cols-2");

                    builder.OpenElement(6, "div");

                    builder.OpenElement(7, "input");
                    builder.AddAttribute(8, "class", "td-input w-16");
                    builder.AddAttribute(9, "placeholder", "Code");
                    builder.AddAttribute(10, "value", BindConverter.FormatValue(entity.Code));
                    // Each binder closes over its own loop pass's entity and assigns the changed
                    // text directly to that object's property.
                    builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, value => entity.Code = value, entity.Code));
                    builder.SetUpdatesAttributeName("value");
                    builder.CloseElement();

                    builder.AddMarkupContent(12, "\n                    ");

                    builder.OpenElement(13, "input");
                    builder.AddAttribute(14, "class", "td-input");
                    builder.AddAttribute(15, "placeholder", "Bezeichnung");
                    builder.AddAttribute(16, "value", BindConverter.FormatValue(entity.Versicherung));
                    builder.AddAttribute(17, "onchange", EventCallback.Factory.CreateBinder(this, value => entity.Versicherung = value, entity.Versicherung));
                    builder.SetUpdatesAttributeName("value");
                    builder.CloseElement();

                    builder.CloseElement();

                    builder.AddMarkupContent(18, "\n                ");

                    builder.OpenElement(19, "div");
                    builder.AddAttribute(20, "class", "row-span-2");
                    builder.OpenElement(21, "textarea");
                    builder.AddAttribute(22, "placeholder", "Adresse");
                    builder.AddAttribute(23, "class", "w-full");
                    builder.AddAttribute(24, "value", BindConverter.FormatValue(entity.Adresse));
                    builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, value => entity.Adresse = value, entity.Adresse));
                    builder.SetUpdatesAttributeName("value");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }

            // A further row with the same grid layout follows the list; its Code and Adresse
            // fields are static markup with no binding.
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "grid grid-cols-2");
            builder.OpenElement(28, "div");
            builder.AddMarkupContent(29, "<input class=\"td-input w-16\" placeholder=\"Code\">\n            ");
            builder.OpenElement(30, "input");
            builder.AddAttribute(31, "class", "td-input");
            builder.AddAttribute(32, "placeholder", "Bezeichnung");
            builder.AddAttribute(33, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, test));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(34, "\n        ");
            builder.AddMarkupContent(35, "<div class=\"row-span-2\"><textarea placeholder=\"Adresse\"></textarea></div>\n        <div></div>");
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(36, "\n\n");

            builder.OpenElement(37, "button");
            builder.AddAttribute(38, "type", "button");
            builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
            builder.AddAttribute(40, "class", "td-btn");
            builder.AddMarkupContent(41, "\n    Ok\n");
            builder.CloseElement();
        }

        private sealed class ServerRenderModeAttribute : RenderModeAttribute
        {
            /// <summary>
            /// Passing false turns prerendering off, so the component is rendered only over the
            /// interactive server connection.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
