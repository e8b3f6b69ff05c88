/*
 * Backs a dialog that picks a date for a senior's entry between From and To. It shows the
 * PflegegeldBezug and Finanzierung values in effect on that date. Setting SelectedDate reloads
 * both values from TblSenior2s. The date picker is gated by DateDisabled and the create action by
 * CreateDisabled. The dialog closes with cancel, with ok, or with no after DeleteEntry is set.
 * ContentData is dereferenced everywhere, so it has to be assigned before the dialog renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Ixletor.App.Components;
using Ixletor.App.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Components;

public partial class DialogChangeNewEntryComponent : ComponentBase
{
    [Inject] DataContext DataContext { get; set; } = default!;
    [CascadingParameter] public DialogManagerDialog? DialogHandler { get; set; }
    /// <summary>
    /// Carries input and result between the caller and the dialog; DatesUsed lists the dates that
    /// already have entries and cannot be picked again.
    /// </summary>
    public class RegisterContent
    {
        public bool changeMode = false;
        public DateTime? Date { get; set; }
        public DateTime From { get; set; }
        public DateTime? To { get; set; }
        public DateTime[] DatesUsed { get; set; } = default!;
        public string PflegegeldBezug = string.Empty;
        public string Finanzierung = string.Empty;
        public int SeniorId { get; set; }
        public bool DeleteEntry { get; set; }
    }

    public RegisterContent ContentData { get; set; } = default!;

    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        return base.OnAfterRenderAsync(firstRender);
    }

    private DateTime? SelectedDate
    {
        get
        {
            return ContentData.Date;
        }
        set
        {
            // Reloads only on a real change; the reload is started without awaiting so the setter
            // stays synchronous.
            if (value != ContentData.Date)
            {
                ContentData.Date = value;
                _ = RealodDataEntries();
            }
        }
    }

    private async Task RealodDataEntries()
    {
        using (UnitOfWork uow = await DataContext.GetUow())
        {
            // Takes the latest PflegegeldBezug row whose VonDatum lies between From and the
            // selected date; a tie on VonDatum goes to the latest EintragAm, and no matching row
            // yields an empty string.
            ContentData.PflegegeldBezug = (await uow.GetTdLock(() => 
                uow.Context.TblSenior2s
                    .Where(x => x.SeniorId == ContentData.SeniorId
                        && x.VonDatum >= ContentData.From
                        && x.VonDatum <= SelectedDate
                        && x.CtlName == "PflegegeldBezug")
                    .OrderByDescending(x => x.VonDatum)
                    .ThenByDescending(x => x.EintragAm)
                    .FirstOrDefaultAsync()))?.WertText ?? string.Empty;
            // Same lookup as above, for the Finanzierung entry.
            ContentData.Finanzierung = (await uow.GetTdLock(() => 
                uow.Context.TblSenior2s
                    .Where(x => x.SeniorId == ContentData.SeniorId
                        && x.VonDatum >= ContentData.From
                        && x.VonDatum <= SelectedDate
                        && x.CtlName == "Finanzierung")
                    .OrderByDescending(x => x.VonDatum)
                    .ThenByDescending(x => x.EintragAm)
                    .FirstOrDefaultAsync()))?.WertText ?? string.Empty;
            // Needed because the reload finishes after the setter has already returned, so no
            // render follows it on its own.
            StateHasChanged();
        }
    }

    private bool DateDisabled(DateTime date)
    {
        // A null To makes the comparison date > To false, so in that case no upper bound applies.
        if (Array.Exists(ContentData.DatesUsed, x => x == date) ||
            date < ContentData.From ||
            date > ContentData.To)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    private void Close()
    {
        DialogHandler!.Close(DialogResult.cancel);
    }
    private bool CreateDisabled
    {
        get 
        {
            // Unlike DateDisabled, this uses a strict > against From; e.g. a Date equal to From
            // keeps the button disabled. Both looked-up values must also be non-empty.
            if (ContentData.Date != null &&
                ContentData.Date > ContentData.From &&
                (ContentData.To == null || ContentData.Date <= ContentData.To) &&
                !Array.Exists(ContentData.DatesUsed, x => x == ContentData.Date!.Value) &&
                !string.IsNullOrEmpty(ContentData.PflegegeldBezug) &&
                !string.IsNullOrEmpty(ContentData.Finanzierung))

            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
    private void Create() 
    {
        // Repeats the CreateDisabled conditions, so the dialog closes with ok only for a valid
        // selection.
        if (ContentData.Date != null &&
            ContentData.Date > ContentData.From &&
            (ContentData.To == null || ContentData.Date <= ContentData.To) &&
            !Array.Exists(ContentData.DatesUsed, x => x == ContentData.Date!.Value) &&
            !string.IsNullOrEmpty(ContentData.PflegegeldBezug) &&
            !string.IsNullOrEmpty(ContentData.Finanzierung))
        {
            DialogHandler!.Close(DialogResult.ok);
        }
    }

    private void Delete() 
    {
        // Set before closing so the caller can tell a delete request apart from a plain cancel.
        ContentData.DeleteEntry = true;
        DialogHandler!.Close(DialogResult.no);
    }
}
