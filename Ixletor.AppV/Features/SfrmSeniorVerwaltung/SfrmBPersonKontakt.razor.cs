/*
 * Edits the contact entries of one person, keeping the same entity objects in a list for display
 * and in a unit of work's data context for change tracking. Parameter changes trigger LoadData,
 * which queries the contacts once per PersonId. Adding and deleting change the list and the
 * context together. Validation results are kept per entry object and read by HasError and
 * GetErrors for display.
 */
using Ixletor.Db.Models;
using Ixletor.Db.Services;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;

using Ixletor.AppV.Features.Shared.TdFormControlGroups;
using Ixletor.Db.Services;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung;

public partial class SfrmBPersonKontakt : ComponentBase, IDisposable
{
    [Inject] private DataContext dataContext { get; set; } = null!;
    [Parameter] public UnitOfWork? ExternalUoW { get; set; }
    [Parameter] public int PersonId { get; set; }

    private UnitOfWork _uow = null!;
    private int _loadedPersonId = 0;
    private List<TblBezugspersonKontakt> Contacts { get; set; } = new();

    // Track validation errors per entry
    private Dictionary<TblBezugspersonKontakt, List<(string Property, string Error)>> _errors = new();

    private readonly EditContext _dummyEditContext = new EditContext(new object());

    public string[] BezOpt = new string[] { "Telefon", "Fax", "e-Mail", "Handy" };

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Keeps an existing unit of work first, then the one passed in, and only otherwise creates
        // one from the data context; Dispose releases only that last kind.
        _uow = _uow ?? ExternalUoW ?? await dataContext.GetUow();
        await LoadData();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        await LoadData();
    }

    private async Task LoadData()
    {
        // Both OnInitializedAsync and OnParametersSetAsync call this, so with PersonId 5 the first
        // call loads and the second returns here; because _loadedPersonId starts at 0, a first
        // PersonId of 0 also returns here.
        if(PersonId == _loadedPersonId) return;
        _loadedPersonId = PersonId;

        // With PersonId 0 nothing is queried and Contacts starts as an empty list.
        if (PersonId != 0)
        {
            // The loaded entities belong to _uow.Context, so later edits, adds and removes all act
            // on that same context.
            Contacts = await _uow.GetTdLock(() =>
                _uow.Context.TblBezugspersonKontakts
                    .Where(x => x.BpersonId == PersonId)
                    .ToListAsync());
        }
        else
        {
            Contacts = new();
            _errors = new();
        }
        StateHasChanged();
    }

    private void deleteEntry(TblBezugspersonKontakt contact)
    {
        // The context, the list and the error map are updated together so the three stay in step.
        _uow.Context.TblBezugspersonKontakts.Remove(contact);
        Contacts.Remove(contact);
        _errors.Remove(contact);
        StateHasChanged();
    }

    private void addEntry()
    {
        // Linking the new entry to the current PersonId before adding it marks it as a new row for
        // this person in the context.
        var newEntry = new TblBezugspersonKontakt { BpersonId = PersonId };
        _uow.Context.TblBezugspersonKontakts.Add(newEntry);
        Contacts.Add(newEntry);
        StateHasChanged();
    }

    private void RevalidateSingle(TblBezugspersonKontakt k)
    {
        // Replaces or drops the errors of this one entry only and does not trigger a rerender.
        var validator = new TblBezugspersonKontaktValidator();
        var result = validator.Validate(k);
        if (result.IsValid)
            _errors.Remove(k);
        else
            _errors[k] = result.Errors.Select(e => (e.PropertyName, e.ErrorMessage)).ToList();
    }

    public bool HasError(TblBezugspersonKontakt k, string property) =>
        _errors.TryGetValue(k, out var errs) && errs.Any(e => e.Property == property);

    public IEnumerable<string> GetErrors(TblBezugspersonKontakt k) =>
        _errors.TryGetValue(k, out var errs) ? errs.Select(e => e.Error).Distinct() : Enumerable.Empty<string>();

    public bool ValidateAll()
    {
        var validator = new TblBezugspersonKontaktValidator();
        // The error map is rebuilt from scratch, so entries that are now valid lose their old
        // errors; an empty Contacts list returns true.
        _errors = new();
        bool allValid = true;

        foreach (var k in Contacts)
        {
            var result = validator.Validate(k);
            if (!result.IsValid)
            {
                _errors[k] = result.Errors.Select(e => (e.PropertyName, e.ErrorMessage)).ToList();
                allValid = false;
            }
        }

        StateHasChanged();
        return allValid;
    }

    public void Dispose()
    {
        if (ExternalUoW == null)
            _uow?.Dispose();
    }
}
