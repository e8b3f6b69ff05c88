/*
 * Routed dialog for creating or editing a contact person. A PersonId of 0 switches to creation
 * mode with a new, unsaved entity. Saving validates the name child component and then the contact
 * child component, and stops with a message at the first one that fails. It then commits the
 * shared unit of work. A new person is reported through the message service, while an edit closes
 * the dialog with OK. Cancelling reverts the unit of work before closing.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Http;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Shared.Messages;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung;

// Dialog-Host für Kontakt: PersonId=0 + ExternalEntity=new TblBezugspersonen() = Anlage-Modus.
[Route("Klient/edit/AdresseDetail/{PersonId:int}")]
[Layout(typeof(DialogLayout))]
public partial class SfrmBPersonDetailEditDialog : ComponentBase, IDisposable
{
    [Inject] private DataContext              DataContext           { get; set; }
    [Inject] private IDialogService           DialogService         { get; set; }
    [Inject] private IMainAppMessageService MainAppMessageService { get; set; }

    [Parameter] public int PersonId { get; set; }

    private UnitOfWork? _uow;
    private SfrmBPersonName? _nameRef;
    private SfrmBPersonKontakt? _kontaktRef;
    private string? _saveError;

    // Anlage-Modus: PersonId == 0 → leere ExternalEntity statt DB-Laden
    private TblBezugspersonen? _newPerson;
    private bool _isCreationMode;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The unit of work is created only if none exists yet, so an existing one is kept.
        _uow ??= await DataContext.GetUow().ConfigureAwait(true);

        if (PersonId == 0)
        {
            _isCreationMode = true;
            _newPerson      = new TblBezugspersonen { BezugsTypId = 1 };
        }
    }

    private async Task SaveEdit()
    {
        // Clears the previous message so a save that succeeds shows no old error.
        _saveError = null;

        // A child component whose reference is not yet set is skipped, not treated as failing.
        if (_nameRef is not null && !_nameRef.ValidateAll())
        {
            _saveError = "Stammdaten enthalten Fehler. Bitte prüfen.";
            return;
        }
        if (_kontaktRef is not null && !_kontaktRef.ValidateAll())
        {
            _saveError = "Kontaktdaten enthalten Fehler. Bitte prüfen.";
            return;
        }

        // Only a new entity needs adding, because Commit saves whatever the unit of work holds.
        if (_isCreationMode)
            _uow!.Context.TblBezugspersonens.Add(_newPerson!);

        await _uow!.Commit();

        // BpersonId is read after Commit, so any key assigned during the commit is included. In
        // creation mode the dialog is not closed here.
        if (_isCreationMode)
            await MainAppMessageService.SendMessage(
                new AdressCreatedMsg(_newPerson!.BpersonId, $"{_newPerson!.Nachname} {_newPerson!.Vorname}"));
        else
            await DialogService.CloseSelf(DialogResult.OK);
    }

    private async Task CancelEdit()
    {
        // Reverting first discards pending edits before the dialog closes with Cancel.
        await _uow!.Revert();
        await DialogService.CloseSelf(DialogResult.Cancel);
    }

    public void Dispose() => _uow?.Dispose();
}
