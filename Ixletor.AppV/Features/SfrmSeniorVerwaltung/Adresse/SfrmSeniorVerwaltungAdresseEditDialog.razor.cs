/*
 * A Blazor dialog that edits, deletes or adds the link between a senior and a contact address. On
 * initialisation it loads its reference lists through one unit of work: relationship labels via a
 * raw Dapper query, all addresses, address types and the senior's name. With a nonzero BezugId it
 * then loads that link into draft fields and opens in Edit mode; otherwise it opens in Pick mode.
 * In the add flow the user either picks an existing address or fills the create form, which is
 * cloned into a pending address, and both paths return to Edit. Save writes only on the path the
 * user chose, commits, and closes the dialog with Ok, while Cancel closes it with Cancel.
 */
using Dapper;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Ixletor.AppV.Components;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Services;
using Ixletor.Db.Extensions;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Shared.Messages;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Adresse;

[Route("Klient/edit/AdresseVerwaltung/{SeniorId:int}/{BezugId:int}")]
[Layout(typeof(DialogLayout))]
public partial class SfrmSeniorVerwaltungAdresseEditDialog : ComponentBase, IDisposable
{
    [Inject] DataContext DataContext { get; set; } = null!;

    [Inject] IDialogService DialogService { get; set; } = null!;
    [Inject] CountryProvider CountryProvider { get; set; } = null!;

    [Parameter] public int SeniorId { get; set; }
    [Parameter] public int BezugId { get; set; }

    /// <summary>
    /// A zero BezugId means there is no existing link row, so Save adds a new link instead of
    /// updating one.
    /// </summary>
    private bool _isAddFlow => BezugId == 0;

    /// <summary>
    /// Obtained once in OnInitializedAsync, shared by every load and by Save, and released in
    /// Dispose.
    /// </summary>
    private UnitOfWork _uow = null!;
    private bool _loading = true;

    private string[] Countries => CountryProvider.Countries ?? Array.Empty<string>();

    /// <summary>
    /// Edit shows the relationship fields and the current address, Pick shows the searchable
    /// address list, and Create shows the new-address form.
    /// </summary>
    private enum DialogMode { Edit, Pick, Create }

    private bool _saving;
    private DialogMode _mode;

    private TblBezugspersonen? _existingAddress;

    /// <summary>
    /// The draft fields hold the user's edits; nothing reaches the database until Save.
    /// </summary>
    private string _draftBeziehung = "";
    private string _draftNotiz = "";
    private string _searchQuery = "";
    /// <summary>
    /// Set by MarkDeleted. It makes CanSave true on its own, and for an existing link it turns Save
    /// into a removal.
    /// </summary>
    private bool _draftDeleted;
    /// <summary>
    /// PickAddress and CreateAddress each clear the other's field, so at most one address source is
    /// set; Save checks the pending new address first.
    /// </summary>
    private int? _pickedBpersonId;
    private NewAddressFormModel? _pendingNewAddress;
    private NewAddressFormModel _createForm = new();

    private string[] _beziehungOptions = [];
    private List<TblBezugspersonen> _allAdressen = [];
    private List<TblBezugspersonTyp> _bezugsTypen = [];

    private sealed class NewAddressFormModel
    {
        public string Anrede { get; set; } = "";
        public string Titel { get; set; } = "";
        public string Nachname { get; set; } = "";
        public string Vorname { get; set; } = "";
        public string Anschrift { get; set; } = "";
        public string Land { get; set; } = "";
        public string Ort { get; set; } = "";
        public int? BezugsTypId { get; set; }

        /// <summary>
        /// A shallow copy is enough here because the members are strings and a nullable int.
        /// </summary>
        public NewAddressFormModel Clone() => (NewAddressFormModel)MemberwiseClone();
    }

    private bool _comboOpen;

    private string _seniorName = "";

    private IEnumerable<string> ComboOptions
    {
        get
        {
            // With an empty query the full list is shown. If the query exactly matches an option,
            // ignoring case, the full list is also shown; otherwise only options containing the
            // query appear. For example, "to" keeps only options containing "to".
            var q = (_draftBeziehung ?? "").Trim().ToLowerInvariant();
            if (string.IsNullOrEmpty(q)) return _beziehungOptions;
            var exact = _beziehungOptions.Any(o => o.ToLowerInvariant() == q);
            return exact ? _beziehungOptions : _beziehungOptions.Where(o => o.ToLowerInvariant().Contains(q));
        }
    }

    private void OnBeziehungInput(ChangeEventArgs e)
    {
        _draftBeziehung = e.Value?.ToString() ?? "";
        // Typing reopens the suggestion list even if the user had closed it.
        _comboOpen = true;
    }

    private void ToggleCombo() => _comboOpen = !_comboOpen;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The ??= keeps an existing unit of work if initialisation runs again.
        _uow ??= await DataContext.GetUow();

        await LoadReferenceData();

        // If the link row is not found, the drafts stay empty and _existingAddress stays null, so
        // the address display falls back to dashes while the mode is still Edit.
        if (BezugId != 0)
        {
            var bezug = await _uow.GetTdLock(() =>
                _uow.Context.TblSeniorBezugspersonens.AsNoTracking()
                    .Include(x => x.Bperson)
                    .ThenInclude(x => x.BezugsTyp)
                    .Where(x => x.BezugId == BezugId)
                    .FirstOrDefaultAsync());

            if (bezug != null)
            {
                _existingAddress = bezug.Bperson;
                _draftBeziehung = bezug.Beziehung ?? "";
                _draftNotiz = bezug.Notiz ?? "";
            }

            _mode = DialogMode.Edit;
        }
        else
        {
            _mode = DialogMode.Pick;
        }

        _loading = false;
    }

    private async Task LoadReferenceData()
    {
        _beziehungOptions = await _uow.GetTdLock2(async c =>
        {
            var rows = await c.QueryAsync("SELECT Bezeichnung FROM tblBeziehungsBezeichnung ORDER BY Bezeichnung");
            return rows.Select(x => $"{x.Bezeichnung}").ToArray();
        });

        _allAdressen = await _uow.GetTdLock(() =>
            _uow.Context.TblBezugspersonens.AsNoTracking()
                .Include(x => x.BezugsTyp)
                .OrderBy(x => x.Nachname).ThenBy(x => x.Vorname)
                .ToListAsync());

        _bezugsTypen = await _uow.GetTdLock(() =>
            _uow.Context.TblBezugspersonTyps.AsNoTracking()
                .OrderBy(x => x.Maske).ToListAsync());

        // Defaults the form to the first address type by Maske order, so a new address starts with
        // a type selected.
        if (_bezugsTypen.Count > 0)
        {
            _createForm.BezugsTypId = _bezugsTypen[0].BezugsTypId;
        }

        // The form works with country names; Save converts the name back to a code with
        // GetCountryCode.
        _createForm.Land = CountryProvider.GetCountryName("AT");

        var senior = await _uow.GetTdLock(() =>
            _uow.Context.TblSeniors.AsNoTracking()
                .Where(x => x.SeniorId == SeniorId)
                .Select(x => new { x.Nachname, x.Vorname })
                .FirstOrDefaultAsync());

        if (senior is not null)
        {
            // Produces "Nachname, Vorname", or just the surname when the first name is blank.
            _seniorName = senior.Nachname + (string.IsNullOrWhiteSpace(senior.Vorname) ? "" : ", " + senior.Vorname);
        }
    }

    // ===================== Adress-Anzeige (Aktuelle Adresse) =====================

    private (string Name, string Sub, string? Typ, bool IsNew) GetCurrentAddressDisplay()
    {
        // A pending new address takes precedence over a picked or existing one; IsNew lets the
        // view mark it as not yet saved.
        if (_pendingNewAddress is not null)
        {
            var name = _pendingNewAddress.Nachname + (string.IsNullOrWhiteSpace(_pendingNewAddress.Vorname) ? "" : ", " + _pendingNewAddress.Vorname);
            var sub = GetSubLine(_pendingNewAddress.Anschrift, _pendingNewAddress.Ort);
            var typ = _bezugsTypen.FirstOrDefault(t => t.BezugsTypId == _pendingNewAddress.BezugsTypId)?.Bezeichnung;
            return (name, sub, typ, true);
        }

        // In the add flow the picked id is looked up in the preloaded list; in edit mode the
        // person loaded with the link is used.
        var a = _isAddFlow
            ? _allAdressen.FirstOrDefault(x => x.BpersonId == _pickedBpersonId)
            : _existingAddress;

        if (a is not null)
        {
            var name = a.Nachname + (string.IsNullOrWhiteSpace(a.Vorname) ? "" : ", " + a.Vorname);
            var sub = GetSubLine(a.Anschrift, a.Ort);
            return (name, sub, a.BezugsTyp?.Bezeichnung, false);
        }

        // GetInitials turns this dash placeholder into "?".
        return ("—", "—", null, false);
    }

    private static string GetSubLine(string? anschrift, string? ort)
    {
        // Blank parts are dropped. For example, street "Hauptstraße 1" with a null town gives just
        // "Hauptstraße 1", and two blank parts give the fallback text.
        var parts = new[] { anschrift, ort }.Where(x => !string.IsNullOrWhiteSpace(x));
        var joined = string.Join(" · ", parts);
        return string.IsNullOrEmpty(joined) ? "Keine Anschrift erfasst" : joined;
    }

    private static string GetInitials(string name)
    {
        if (string.IsNullOrWhiteSpace(name) || name == "—") return "?";
        var n = name.Trim();
        // Takes the first two characters of the trimmed string, not initials of two words: "Maier,
        // Eva" gives "MA". A one-character name is only uppercased.
        if (n.Length < 2) return n.ToUpperInvariant();
        return n.Substring(0, 2).ToUpperInvariant();
    }

    // ===================== Pick-Liste =====================

    private List<TblBezugspersonen> GetFilteredAdressen()
    {
        // An empty query returns the cached list itself. Otherwise the surname, first name and
        // town are matched case-insensitively by substring.
        if (string.IsNullOrWhiteSpace(_searchQuery))
            return _allAdressen;

        var q = _searchQuery.Trim().ToLowerInvariant();
        return _allAdressen.Where(a =>
            (a.Nachname ?? "").ToLowerInvariant().Contains(q) ||
            (a.Vorname ?? "").ToLowerInvariant().Contains(q) ||
            (a.Ort ?? "").ToLowerInvariant().Contains(q)).ToList();
    }

    // ===================== Actions =====================

    private bool CanSave => _draftDeleted
        || (_draftBeziehung.Trim().Length > 0 && (!_isAddFlow || _pickedBpersonId != null || _pendingNewAddress != null));

    private void PickAddress(int bpersonId)
    {
        // Clearing the pending new address keeps only one address source for Save.
        _pickedBpersonId = bpersonId;
        _pendingNewAddress = null;
        _searchQuery = "";
        _mode = DialogMode.Edit;
    }

    private void CreateAddress()
    {
        // The surname is required. Without it the call does nothing and the dialog stays in Create
        // mode.
        if (string.IsNullOrWhiteSpace(_createForm.Nachname)) return;

        // The clone detaches the pending address from the form, which is then reset to the same
        // defaults LoadReferenceData sets.
        _pendingNewAddress = _createForm.Clone();
        _pickedBpersonId = null;
        _createForm = new NewAddressFormModel();
        if (_bezugsTypen.Count > 0)
        {
            _createForm.BezugsTypId = _bezugsTypen[0].BezugsTypId;
        }

        _createForm.Land = CountryProvider.GetCountryName("AT");

        _mode = DialogMode.Edit;
    }

    private void GoToPick()
    {
        _searchQuery = "";
        _mode = DialogMode.Pick;
    }

    private void GoToCreate()
    {
        _mode = DialogMode.Create;
    }

    private void BackToEdit() => _mode = DialogMode.Edit;

    /// <summary>
    /// Only sets the flag; the row is removed in Save and can be restored with UndoDelete until
    /// then.
    /// </summary>
    private void MarkDeleted() => _draftDeleted = true;

    private void UndoDelete() => _draftDeleted = false;

    private async Task Save()
    {
        // The _saving flag stops a second click from starting another save while the first is
        // still awaiting a commit.
        if (!CanSave || _saving) return;
        _saving = true;

        try
        {
            if (BezugId != 0)
            {
                // FindAsync returns a tracked entity, so the changes below are saved by Commit. If
                // the row no longer exists, nothing is written but the dialog still closes with
                // Ok.
                var entity = await _uow.Context.TblSeniorBezugspersonens.FindAsync(BezugId);
                if (entity != null)
                {
                    if (_draftDeleted)
                    {
                        _uow.Context.TblSeniorBezugspersonens.Remove(entity);
                    }
                    else
                    {
                        entity.Beziehung = _draftBeziehung.Trim();
                        entity.Notiz = _draftNotiz;
                    }
                    await _uow.Commit();
                }
            }
            else if (_pendingNewAddress is not null)
            {
                var person = new TblBezugspersonen
                {
                    Anrede = _pendingNewAddress.Anrede,
                    Titel = _pendingNewAddress.Titel,
                    Nachname = _pendingNewAddress.Nachname.Trim(),
                    Vorname = _pendingNewAddress.Vorname?.Trim() ?? "",
                    Anschrift = _pendingNewAddress.Anschrift?.Trim() ?? "",
                    Ort = _pendingNewAddress.Ort?.Trim() ?? "",
                    Land = CountryProvider.GetCountryCode(_pendingNewAddress.Land),
                    BezugsTypId = _pendingNewAddress.BezugsTypId,
                };
                _uow.Context.TblBezugspersonens.Add(person);
                // The new person is committed first so that its generated BpersonId is available
                // for the link row added next.
                await _uow.Commit();

                _uow.Context.TblSeniorBezugspersonens.Add(new TblSeniorBezugspersonen
                {
                    SeniorId = SeniorId,
                    BpersonId = person.BpersonId,
                    Beziehung = _draftBeziehung.Trim(),
                    Notiz = _draftNotiz ?? "",
                });
                await _uow.Commit();
            }
            else if (_pickedBpersonId is not null)
            {
                _uow.Context.TblSeniorBezugspersonens.Add(new TblSeniorBezugspersonen
                {
                    SeniorId = SeniorId,
                    BpersonId = _pickedBpersonId.Value,
                    Beziehung = _draftBeziehung.Trim(),
                    Notiz = _draftNotiz ?? "",
                });
                await _uow.Commit();
            }
        }
        finally
        {
            // Reset in finally so a failed commit does not leave saving blocked; the exception
            // then skips closing the dialog.
            _saving = false;
        }

        await DialogService.CloseSelf(DialogResult.Ok);
    }

    private async Task Cancel() => await DialogService.CloseSelf(DialogResult.Cancel);

    public void Dispose()
    {
        // The null-conditional call covers disposal before initialisation has obtained a unit of
        // work.
        _uow?.Dispose();
    }
}
