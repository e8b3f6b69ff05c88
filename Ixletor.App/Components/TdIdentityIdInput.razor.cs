/*
 * A dialog body for entering a non-negative integer id and storing it on the row whose PflegerId
 * equals stateContainer.PflegerId. The text input binds through TdIdentityIdText, which parses the
 * text when it changes. The cancel button closes the cascaded dialog with DialogResult.cancel. The
 * other button runs Save, which opens a unit of work, loads the row under GetTdLock, sets
 * TdIdentityId, commits if the row exists, and then closes with DialogResult.yes.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.FluentUI.AspNetCore.Components;
using System;
using System.Linq;
using System.Threading.Tasks;
using Ixletor.App.Features.Shared;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Components
{
    public class TdIdentityIdInput : StateFullComponentBase
    {
        [CascadingParameter]
        public IDialogCloseEventHandler? DialogHandler { get; set; }


        /// <summary>
        /// Null until a valid number is entered, and the getter then renders it as empty text.
        /// </summary>
        private int? TdIdentityId;


        private string TdIdentityIdText
        {
            get => $"{TdIdentityId}";
            set
            {
                // Text that is not an integer, including empty text, leaves TdIdentityId as it
                // was; for example "abc" or "" keep the previous value, while "42" sets it to 42.
                if (int.TryParse(value, out var iVal))
                {
                    // Negative numbers such as "-5" are dropped the same way, so the field only
                    // ever holds null or a value of zero or more.
                    if (iVal < 0) { return; }
                    TdIdentityId = iVal;
                }
            }
        }

        private void CloseDialog()
        {
            DialogHandler.Close(DialogResult.cancel);
        }


        [Inject]
        private DataContext dataContext { get; set; }

        private async Task Save()
        {
            var id = stateContainer.PflegerId;

            // The unit of work is disposed when Save returns, which is after the dialog has been
            // closed.
            using var uow = await dataContext.GetUow();

            var pfleger = await uow.GetTdLock(() => uow.Context.TblPflegers.Where(x => x.PflegerId == stateContainer.PflegerId).FirstOrDefaultAsync());

            if (pfleger != null)
            {
                pfleger.TdIdentityId = TdIdentityId;

                await uow.Commit();
            }

            // Runs whether or not a matching row was found, so the dialog reports yes even when
            // nothing was saved.
            DialogHandler.Close(DialogResult.yes);
        }


        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "grid grid-cols-1");

            // identity id input ...
            builder.OpenElement(2, "div");
            builder.AddMarkupContent(3, "<label>Transdok Identity Id:</label>\n        ");
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "type", "text");
            builder.AddAttribute(6, "value", BindConverter.FormatValue(TdIdentityIdText));
            // The binder writes the text through the parsing setter, so rejected input does not
            // change the stored number.
            builder.AddAttribute(7, "onchange", EventCallback.Factory.CreateBinder(this, value => TdIdentityIdText = value, TdIdentityIdText));
            // Tells the renderer that onchange updates the element's value attribute, so diffing
            // treats the browser's edited value as current.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(8, "\n    ");

            // dialog buttons ...
            builder.OpenElement(9, "div");

            builder.OpenComponent<FluentButton>(10);
            builder.AddComponentParameter(11, nameof(FluentButton.Appearance), (Appearance?)Appearance.Neutral);
            builder.AddComponentParameter(12, nameof(FluentButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
            builder.AddAttribute(13, nameof(FluentButton.ChildContent), (RenderFragment)(content => content.AddContent(14, "Abbrechen")));
            builder.CloseComponent();

            builder.AddMarkupContent(15, "\n        ");

            builder.OpenComponent<FluentButton>(16);
            builder.AddComponentParameter(17, nameof(FluentButton.Appearance), (Appearance?)Appearance.Accent);
            builder.AddComponentParameter(18, nameof(FluentButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(19, nameof(FluentButton.ChildContent), (RenderFragment)(content => content.AddMarkupContent(20, "Übernehmen")));
            builder.CloseComponent();

            builder.CloseElement();

            builder.CloseElement();
        }

    }
}
