/*
 * Blazor dialog that edits a senior's name and master data, or creates a new client when the
 * route's SeniorId is 0. On init it takes a unit of work from DataContext and builds NameEditModel
 * and StammEditModel from loaded or newly built entities. SaveEdit commits the pending changes
 * held by that unit of work, and CancelEdit reverts them. Picture upload and deletion change
 * entities in the same unit of work, so they are saved or discarded together with the other edits.
 * Dispose releases the unit of work.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixletor.AppV.Components;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Shared.Messages;
using FileSignatures;
using FileSignatures.Formats;


namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Name
{
    [Route("Klient/edit/Person/{SeniorId:int}")]
    [Layout(typeof(DialogLayout))]
    public partial class SfrmSeniorVerwaltungNameEditDialog : ComponentBase, IDisposable
    {
        /// <summary>
        /// Shared by every method here. It is created once in OnInitializedAsync and disposed in
        /// Dispose.
        /// </summary>
        private UnitOfWork _uow;
        [Inject] DataContext DataContext { get; set; }
        [Inject] CountryProvider countryProvider { get; set; }
        [Inject] PlzLocationProvider PlzLocationProvider { get; set; }
        [Inject] IDialogService DialogService { get; set; }
        [Inject] NavigationManager NavigationManager { get; set; }
        [Inject] IMainAppMessageService MainAppMessageService { get; set; }

        EditContext EditContext { get; set; }
        NameEditModel NameModel { get; set; }
        StammEditModel StammModel { get; set; }

        string[] Countries => countryProvider.Countries;

        [Parameter] public int SeniorId { get; set; }

        /// <summary>
        /// Set only by LoadData when SeniorId is 0. It switches SaveEdit to the creation path.
        /// </summary>
        bool _isCreationMode;
        TblSenior _newSenior;
        TblSenior1 _newSenior1;

        /// <summary>
        /// Built from the app's base URI and the model's BildGuid. While NameModel is null, the
        /// guid part is empty.
        /// </summary>
        string ImageLink => $"{NavigationManager.BaseUri}api/Image/{NameModel?.BildGuid}";

        protected async override Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // The ??= keeps an existing unit of work if initialization runs again.
            _uow ??= await DataContext.GetUow();
            await LoadData();
        }

        private async Task LoadData()
        {
            // Cleared first, so both models stay null when the loaded senior has no TblSenior1.
            NameModel = null;
            StammModel = null;

            if (SeniorId != 0)
            {
                // SingleAsync throws unless exactly one row matches. The includes load TblSenior1
                // and its Bild, which the models and the picture need.
                TblSenior senior = await _uow.GetTdLock(() => _uow.Context.TblSeniors.Where(x => x.SeniorId == SeniorId).Include(x => x.TblSenior1).ThenInclude(y => y.Bild).SingleAsync());
                TblVersicherung[] versicherungen = await _uow.GetTdLock(() => _uow.Context.TblVersicherungs.AsNoTracking().ToArrayAsync());

                if (senior?.TblSenior1 != null)
                {
                    NameModel = new NameEditModel(senior);
                    StammModel = new StammEditModel(senior.TblSenior1, countryProvider, PlzLocationProvider, versicherungen);
                    EditContext = new EditContext(StammModel);
                    // Re-renders through InvokeAsync so validation messages appear as soon as the
                    // state changes.
                    EditContext.OnValidationStateChanged += (_, _) => { InvokeAsync(StateHasChanged); };
                }
            }
            else
            {
                // Creation mode — no DB entry yet
                _isCreationMode = true;
                // The new entities get status Klient and are not added to the context here.
                _newSenior = new TblSenior { Status = (short?)SeniorStatus.Klient };
                _newSenior1 = new TblSenior1();
                _newSenior.TblSenior1 = _newSenior1;

                TblVersicherung[] versicherungen = await _uow.GetTdLock(() => _uow.Context.TblVersicherungs.AsNoTracking().ToArrayAsync());
                NameModel = new NameEditModel(_newSenior);
                StammModel = new StammEditModel(_newSenior1, countryProvider, PlzLocationProvider, versicherungen);
                EditContext = new EditContext(NameModel);
                EditContext.OnValidationStateChanged += (_, _) => { InvokeAsync(StateHasChanged); };
            }

            await InvokeAsync(StateHasChanged);
        }

        Task<IEnumerable<string>> Search(string query)
        {
            // An empty or whitespace query returns no suggestions without calling the PLZ lookup.
            if (string.IsNullOrWhiteSpace(query))
                return Task.FromResult(Array.Empty<string>() as IEnumerable<string>);

            return Task.FromResult(StammModel.PLZLocationSerch(query).ToArray() as IEnumerable<string>);
        }

        private async Task SaveEdit()
        {
            // The != true test also stops saving when EditContext is null because no data was
            // loaded.
            if (EditContext?.Validate() != true)
                return;


            if (_isCreationMode)
            {
                int seniorId = await _uow.CreateNewKlient(NameModel.Nachname, NameModel.Vorname);
                // An id of 0 is treated as failure. The method returns and the dialog stays open.
                if (seniorId == 0)
                    return;


                // Reloads the created row so the remaining NameModel fields can be copied onto it
                // before the commit.
                TblSenior senior = _uow.Context.TblSeniors.Include(x => x.TblSenior1).FirstOrDefault(x => x.SeniorId == seniorId);
                if (senior == null)
                    return;

                senior.Rufname = NameModel.Rufname;
                senior.SeniorenNummer = NameModel.SeniorenNummer;
                senior.SeniorenNummer1 = NameModel.SeniorenNummer1;
                senior.TblSenior1.Geburtsdatum = NameModel.Geburtsdatum;
                senior.TblSenior1.Geschlecht = NameModel.Geschlecht;

                await _uow.Commit();
                // The creation path reports the new id and "Nachname Vorname" to the main app
                // instead of closing the dialog.
                await MainAppMessageService.SendMessage(new KlientCreatedMsg(seniorId, NameModel.Nachname + " " + NameModel.Vorname));
                return;
            }


            // normal edit
            await _uow.Commit();
            await DialogService.CloseSelf(DialogResult.OK);
        }

        private async Task CancelEdit()
        {
            // Discards all pending changes, including uploaded or deleted pictures.
            await _uow.Revert();
            await DialogService.CloseSelf(DialogResult.Cancel);
        }

        async Task LoadPictureAsync(InputFileChangeEventArgs e)
        {
            var file = e.File;

            TblSenior senior = await _uow.GetTdLock(() => _uow.Context.TblSeniors.Where(x => x.SeniorId == SeniorId).SingleAsync());
            using var ms = new MemoryStream();
            try
            {
                // The limit is 5 * 1024 * 1024 = 5,242,880 bytes. It is checked before reading,
                // and OpenReadStream gets the same cap.
                if (file.Size > 5 * 1024 * 1024)
                {
                    await DialogService.Show("Das Bild is zu groß! Maximal möglich ist ein Bild mit 5MB!", DialogResult.OK);
                    return;
                }
                await file.OpenReadStream(5 * 1024 * 1024).CopyToAsync(ms);

                var inspector = new FileFormatInspector();
                // The format is detected from the content signature, not the file name. JPEG, PNG,
                // BMP, TIFF and GIF pass.
                var format = inspector.DetermineFileFormat(ms);
                if (!(format is Jpeg || format is Png || format is Bmp || format is Tiff || format is Gif))
                {
                    await DialogService.Show("Bitte Laden sie ein Bild im Format .png, .jpg oder .bmp hoch!", DialogResult.OK);
                    return;
                }
            }
            catch (Exception e2)
            {
                // Any failure while reading or inspecting the file is shown to the user and aborts
                // the upload.
                await DialogService.Show(e2.Message, DialogResult.OK);
                return;
            }
            // The keyword combines Nachname, Vorname and today's date as dd.MM.yyyy. The bytes
            // come from the buffered stream.
            TblBild bild = new() { Stichwort = "Klient: " + senior.Nachname + " " + senior.Vorname + ", Bild - am " + DateTime.Today.ToString("dd.MM.yyyy"), Status = (int?)BildStatus.klient, Bild = ms.ToArray() };
            _uow.Context.TblBilds.Add(bild);
            TblSenior1 senior1 = await _uow.GetTdLock(() => _uow.Context.TblSenior1s.Where(x => x.SeniorId == SeniorId).SingleAsync());
            // Setting the navigation links the new picture to the senior. It is stored with the
            // next commit.
            senior1.Bild = bild;
            StateHasChanged();
        }

        async Task DeleteImage()
        {
            TblSenior1 senior1 = await _uow.GetTdLock(() => _uow.Context.TblSenior1s.Where(x => x.SeniorId == SeniorId).SingleAsync());
            // Without a linked picture there is nothing to delete.
            if (senior1.BildId == null) return;
            TblBild bild = await _uow.GetTdLock(() => _uow.Context.TblBilds.Where(x => x.BildId == senior1.BildId).SingleAsync());
            _uow.Context.TblBilds.Remove(bild);
            // Removes the picture row and clears the foreign key. Both changes persist only on
            // commit.
            senior1.BildId = null;
        }


        public void Dispose()
        {
            // The ?. covers the case where initialization never created a unit of work.
            _uow?.Dispose();
        }
    }
}
