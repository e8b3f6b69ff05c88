/*
 * Dialog page, rendered interactively on the server without prerendering, for choosing a date
 * within a range and picking the values Pflegegeldbezug and Finanzierung for it. The component
 * reads a RegisterContent object supplied through the dialog service, edits it in place, and
 * closes itself with Ok, Abort or DeleteEntry. Picking a date reloads both values from the newest
 * matching TblSenior2s rows. CreateDisabled and Create apply the same rule set, so the Create
 * button is enabled exactly when Create would close the dialog. In change mode the date input is
 * hidden and a delete button is shown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Globalization;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Shared.Messages;
using Microsoft.EntityFrameworkCore;

namespace Ixletor.AppV.Components;

[Route("Datenmeldung/NewOrEditComponent")]
[Layout(typeof(DialogLayout))]
[DialogChangeNewEntryComponent.InteractiveServerWithoutPrerender]
public class DialogChangeNewEntryComponent : ComponentBase
{
    /// <summary>
    /// Data shared with the code that opened the dialog. From and To bound the allowed dates,
    /// DatesUsed lists dates already taken, and changeMode switches between editing and creating.
    /// The two string fields and DeleteEntry carry the result back.
    /// </summary>
    public class RegisterContent
    {
        public DateTime?   Date          { get; set; }
        public DateTime    From          { get; set; }
        public DateTime?   To            { get; set; }
        public DateTime[]? DatesUsed     { get; set; }
        public string PflegegeldBezug = string.Empty;
        public string Finanzierung    = string.Empty;
        public bool changeMode;
        public int SeniorId { get; set; }
        public bool DeleteEntry { get; set; }
    }

    /// <summary>
    /// Passing false to InteractiveServerRenderMode turns off prerendering, so OnInitializedAsync
    /// and the dialog data lookup run once, on the interactive circuit.
    /// </summary>
    private sealed class InteractiveServerWithoutPrerenderAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }

    /// <summary>
    /// Remains null when the dialog service supplies no data. BuildRenderTree then shows only a
    /// message and a close button.
    /// </summary>
    public RegisterContent? ContentData { get; set; }

    [Inject] private DataContext DataContext { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    [SupplyParameterFromQuery] private Guid DialogId { get; set; }

    protected override async Task OnInitializedAsync()
    {
        ContentData = DialogService.GetOwnDialogData<RegisterContent>();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// The setter reloads only when the date actually changes. The reload task is started but not
    /// awaited, so the setter returns first and the reload calls StateHasChanged once both values
    /// are in.
    /// </summary>
    private DateTime? SelectedDate
    {
        get => ContentData.Date;
        set
        {
            if(ContentData.Date != value)
            {
                ContentData.Date  = value;
                RealodDataEntries();
            }
        }
    }

    /// <summary>
    /// Takes, for each of the two CtlName keys, the senior's row whose VonDatum lies between From
    /// and the selected date inclusive, preferring the newest VonDatum and then the newest
    /// EintragAm. For example, rows from two earlier days both in range yield the later day's
    /// WertText; with no row the field becomes an empty string, which keeps CreateDisabled true.
    /// </summary>
    private async Task RealodDataEntries()
    {
        // using var disposes the unit of work when the method ends, after both queries have
        // finished.
        using var uow = await DataContext.GetUow();

        // Each query runs separately through GetTdLock on the same unit of work.
        ContentData.PflegegeldBezug = (await uow.GetTdLock(() => uow.Context.TblSenior2s.Where(x => x.SeniorId == ContentData.SeniorId
                                           && x.VonDatum >= ContentData.From
                                           && x.VonDatum <= SelectedDate
                                           && x.CtlName == "PflegegeldBezug")
                                .OrderByDescending(x => x.VonDatum)
                                .ThenByDescending(x => x.EintragAm)
                                .FirstOrDefaultAsync()))?.WertText ?? string.Empty;
        ContentData.Finanzierung = (await uow.GetTdLock(() => uow.Context.TblSenior2s.Where(x => x.SeniorId == ContentData.SeniorId
                                          && x.VonDatum >= ContentData.From
                                          && x.VonDatum <= SelectedDate
                                          && x.CtlName == "Finanzierung")
                                .OrderByDescending(x => x.VonDatum)
                                .ThenByDescending(x => x.EintragAm)
                                .FirstOrDefaultAsync()))?.WertText ?? string.Empty;
        // The reload is not tied to a UI event, so the render is requested explicitly.
        StateHasChanged();
    }

    private bool DateDisabled(DateTime date)
    {
        // A date is refused if it is already used or lies outside From to To inclusive. When To is
        // null the upper comparison is false, so the range has no end.
        return ContentData.DatesUsed.Contains(date) || date < ContentData.From || date > ContentData.To;
    }

    private void Close()
    {
        // Closes with Abort. Values already chosen remain written into ContentData.
        DialogService.CloseSelf(Shared.Messages.DialogResult.Abort);
    }

    /// <summary>
    /// A new date must be strictly after From; From itself is excluded. A null To leaves the range
    /// open, since the comparison with it is then false.
    /// </summary>
    private bool CreateDisabled => ContentData.Date == null || ContentData.Date <= ContentData.From
                                       || ContentData.Date > ContentData.To
                                       || ContentData.DatesUsed.Contains(ContentData.Date.Value)
                                       || string.IsNullOrEmpty(ContentData.PflegegeldBezug)
                                       || string.IsNullOrEmpty(ContentData.Finanzierung);

    private void Create()
    {
        // Same conditions as CreateDisabled in negated form, so only a valid date with both values
        // closes the dialog with Ok, and otherwise the click does nothing. In change mode no date
        // input is rendered, so Date must already come from the opener.
        if(ContentData.Date != null && ContentData.Date > ContentData.From
                                    && !(ContentData.Date > ContentData.To)
                                    && !ContentData.DatesUsed.Contains(ContentData.Date.Value)
                                    && !string.IsNullOrEmpty(ContentData.PflegegeldBezug)
                                    && !string.IsNullOrEmpty(ContentData.Finanzierung))
        {
            DialogService.CloseSelf(Shared.Messages.DialogResult.Ok);
        }
    }

    private void Delete()
    {
        // The flag is set on the shared object in addition to the DeleteEntry result, so the
        // opener can read the deletion from either.
        ContentData.DeleteEntry = true;
        DialogService.CloseSelf(Shared.Messages.DialogResult.DeleteEntry);
    }

    /// <summary>
    /// False when no date is chosen. Drives the error styling and the message under the date input.
    /// </summary>
    private bool IsDateUsed => ContentData.Date.HasValue && ContentData.DatesUsed.Contains(ContentData.Date.Value);

    /// <summary>
    /// An empty To means the range is open. The fixed far-future date, or any later one, is shown as open as well, and
    /// it also leaves the date input with no max attribute. DateTime.Parse uses the current
    /// culture, so the literal has to match its date format.
    /// </summary>
    private string FormatTo(string format)
    {
        // In range, the subtitle shows To as dd.MM.yyyy and the date input receives it as
        // yyyy-MM-dd.
        return ContentData.To.HasValue && ContentData.To.Value < DateTime.Parse("31.12.2077")
                   ? ContentData.To.Value.ToString(format)
                   : string.Empty;
    }

    /// <summary>
    /// Sequence numbers are fixed per source position, including inside conditional branches, so
    /// the diff stays stable when changeMode or IsDateUsed change. Any new frame needs its own
    /// unused number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "h-full flex flex-col overflow-hidden");

        if(ContentData != null)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "td-panel__head");
            builder.AddMarkupContent(4, "<div class=\"td-vcard__icon\"><svg width=\"16\" height=\"16\" viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\"><rect x=\"3\" y=\"4\" width=\"18\" height=\"18\" rx=\"2\"></rect><path d=\"M16 2v4M8 2v4M3 10h18\"></path></svg></div>\n        ");
            builder.OpenElement(5, "div");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "td-panel__title");
            builder.AddContent(8, ContentData.changeMode ? "Eintrag bearbeiten" : "Neuer Eintrag");
            builder.CloseElement();
            builder.AddMarkupContent(9, "\n            ");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "td-panel__sub");
            builder.AddContent(12, ContentData.From.ToString("dd.MM.yyyy"));
            builder.AddMarkupContent(13, " –\n                ");
            builder.AddContent(14, FormatTo("dd.MM.yyyy"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "td-panel__body flex-1 overflow-y-auto");

            // In change mode the entry's date is fixed, so only the value selects are rendered.
            if(!ContentData.changeMode)
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "td-fgroup");
                builder.AddMarkupContent(19, "<div class=\"td-fgroup__title\">Datum</div>\n                ");
                builder.OpenElement(20, "div");
                builder.AddMarkupContent(21, "<label class=\"td-form-label td-form-label--required\">Datum</label>\n                    ");
                builder.OpenElement(22, "input");
                builder.AddAttribute(23, "type", "date");
                builder.AddAttribute(24, "class", "td-input " + (IsDateUsed ? "td-input--error" : string.Empty));
                // The minimum is From plus one day, in line with the strict Date > From rule in
                // CreateDisabled and Create.
                builder.AddAttribute(25, "min", ContentData.From.AddDays(1).ToString("yyyy-MM-dd"));
                builder.AddAttribute(26, "max", FormatTo("yyyy-MM-dd"));
                // HTML date inputs exchange values as yyyy-MM-dd regardless of the browser locale,
                // hence the invariant culture in both the value and the binder.
                builder.AddAttribute(27, "value", BindConverter.FormatValue(SelectedDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                // The binder writes through SelectedDate, so a picked date also starts the reload
                // of both values.
                builder.AddAttribute(28, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime? value) => SelectedDate = value,
                                                                                      SelectedDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                // Marks value as updated by the browser, so the renderer keeps its copy in sync
                // with what the user typed.
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();

                if(IsDateUsed)
                {
                    builder.AddMarkupContent(29, "<div class=\"td-form-error\"><svg width=\"13\" height=\"13\" viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\"><circle cx=\"12\" cy=\"12\" r=\"10\"></circle><line x1=\"12\" y1=\"8\" x2=\"12\" y2=\"12\"></line><line x1=\"12\" y1=\"16\" x2=\"12.01\" y2=\"16\"></line></svg>\n                            Dieses Datum ist bereits belegt.\n                        </div>");
                }

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "td-fgroup");
            builder.AddMarkupContent(32, "<div class=\"td-fgroup__title\">Daten</div>\n            ");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "flex flex-col gap-[14px]");

            builder.OpenElement(35, "div");
            builder.AddMarkupContent(36, "<label class=\"td-form-label td-form-label--required\">Pflegegeldbezug</label>\n                    ");
            builder.OpenElement(37, "select");
            builder.AddAttribute(38, "class", "td-select");
            // Binds the select to PflegegeldBezug. A reloaded WertText preselects an option only
            // when it equals one of the option values, here Ja or Nein.
            builder.AddAttribute(39, "value", BindConverter.FormatValue(ContentData.PflegegeldBezug, (CultureInfo?) null));
            builder.AddAttribute(40, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => ContentData.PflegegeldBezug = value,
                                                                                  ContentData.PflegegeldBezug, (CultureInfo?) null));
            builder.SetUpdatesAttributeName("value");
            // The first option has no text and serves as the empty choice shown while no value is
            // set, which keeps Create disabled.
            builder.OpenElement(41, "option");
            builder.AddAttribute(42, "value");
            builder.CloseElement();
            builder.AddMarkupContent(43, "\n                        ");
            builder.OpenElement(44, "option");
            builder.AddAttribute(45, "value", "Ja");
            builder.AddContent(46, "Ja");
            builder.CloseElement();
            builder.AddMarkupContent(47, "\n                        ");
            builder.OpenElement(48, "option");
            builder.AddAttribute(49, "value", "Nein");
            builder.AddContent(50, "Nein");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(51, "\n                ");
            builder.OpenElement(52, "div");
            builder.AddMarkupContent(53, "<label class=\"td-form-label td-form-label--required\">Finanzierung</label>\n                    ");
            builder.OpenElement(54, "select");
            builder.AddAttribute(55, "class", "td-select");
            // Finanzierung is bound the same way. Its stored values are the option values Selbst
            // and Sozialhilfe, not the visible labels.
            builder.AddAttribute(56, "value", BindConverter.FormatValue(ContentData.Finanzierung, (CultureInfo?) null));
            builder.AddAttribute(57, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => ContentData.Finanzierung = value,
                                                                                  ContentData.Finanzierung, (CultureInfo?) null));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(58, "option");
            builder.AddAttribute(59, "value");
            builder.CloseElement();
            builder.AddMarkupContent(60, "\n                        ");
            builder.OpenElement(61, "option");
            builder.AddAttribute(62, "value", "Selbst");
            builder.AddMarkupContent(63, "Selbst bzw. Angehörige 100%");
            builder.CloseElement();
            builder.AddMarkupContent(64, "\n                        ");
            builder.OpenElement(65, "option");
            builder.AddAttribute(66, "value", "Sozialhilfe");
            builder.AddContent(67, "Mindestsicherung");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "td-panel__foot");

            // Deleting is offered only for an existing entry, that is, in change mode.
            if(ContentData.changeMode)
            {
                builder.OpenElement(70, "button");
                builder.AddAttribute(71, "type", "button");
                builder.AddAttribute(72, "class", "td-btn td-btn--danger mr-auto");
                builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Delete));
                builder.AddMarkupContent(74, "<svg width=\"15\" height=\"15\" viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\"><path d=\"M3 6h18M8 6V4h8v2M19 6l-1 14H6L5 6\"></path></svg>\n                Eintrag löschen\n            ");
                builder.CloseElement();
            }

            builder.OpenElement(75, "button");
            builder.AddAttribute(76, "type", "button");
            builder.AddAttribute(77, "class", "td-btn td-btn--ghost");
            builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddContent(79, "Abbrechen");
            builder.CloseElement();
            builder.AddMarkupContent(80, "\n        ");
            builder.OpenElement(81, "button");
            builder.AddAttribute(82, "type", "button");
            builder.AddAttribute(83, "class", "td-btn");
            builder.AddAttribute(84, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Create));
            // Re-evaluated on every render, which follows each binder change and each finished
            // reload.
            builder.AddAttribute(85, "disabled", CreateDisabled);
            builder.AddContent(86, ContentData.changeMode ? "Übernehmen" : "Erstellen");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            // Fallback when no dialog data was supplied; only Close is available, which returns
            // Abort.
            builder.AddMarkupContent(87, "<div class=\"flex-1 flex items-center justify-center text-[--label] text-sm\">\n        Konnte keine Daten laden.\n    </div>\n    ");
            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "class", "td-panel__foot");
            builder.OpenElement(90, "button");
            builder.AddAttribute(91, "type", "button");
            builder.AddAttribute(92, "class", "td-btn td-btn--ghost");
            builder.AddAttribute(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddMarkupContent(94, "Schließen");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
