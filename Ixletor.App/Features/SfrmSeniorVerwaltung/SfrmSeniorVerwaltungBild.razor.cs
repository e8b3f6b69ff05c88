/*
 * Blazor component that shows the picture of the senior selected in the shared state container and
 * lets users who meet the policy upload or delete it. OnInitializedAsync creates one unit of work,
 * which every data method reuses, and then loads the data. A SeniorId change in the state
 * container triggers a reload. LoadData turns the senior's picture GUID into an api/Image URL held
 * in ImageLink, and the render tree uses that field to choose between an img with a delete button
 * and a hidden file input. An upload is checked for size and for a real image signature, stored as
 * a TblBild, and only then linked to the senior.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Ixletor.App.Components;
using Ixletor.App.Features.Shared;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using FileSignatures;
using FileSignatures.Formats;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung
{
    public class SfrmSeniorVerwaltungBild : StateFullComponentBase
    {
        #region Init
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private DataContext dataContext { get; set; }
        [CascadingParameter] public IDialogManager dialogManager { get; set; }

        /// <summary>
        /// An empty string means no picture; rendering checks Length to pick between the delete
        /// button and the upload input.
        /// </summary>
        private string ImageLink = string.Empty;
        /// <summary>
        /// Created once in OnInitializedAsync, shared by LoadData, upload and delete, and disposed
        /// in OnDispose.
        /// </summary>
        private UnitOfWork _uow;
        /// <summary>
        /// Read from stateContainer on every access, so it always reflects the current selection.
        /// </summary>
        private int SeniorId => stateContainer.SeniorId;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // The ??= keeps an existing unit of work instead of opening a second one.
            _uow ??= await dataContext.GetUow();
            await LoadData();
        }


        protected override void stateContainerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(stateContainer.SeniorId))
            {
                // The handler is synchronous, so the reload runs without being awaited and
                // triggers its own rerender through InvokeAsync.
                LoadData();
            }
            base.stateContainerPropertyChanged(sender, e);
        }
        #endregion
        #region Data
        private async Task LoadData()
        {
            // With SeniorId 0 no query runs and ImageLink keeps its previous value, but the
            // component still rerenders.
            if (SeniorId != 0)
            {
                // Include loads Bild so its GUID is available; SingleAsync throws if no row or
                // more than one row matches.
                var senior = await _uow.GetTdLock(() => _uow.Context.TblSenior1s
                                .Where(x => x.SeniorId == SeniorId)
                                .Include(x => x.Bild)
                                .SingleAsync());
                // Resetting first means a senior without BildId ends with an empty link and
                // therefore shows the upload input.
                ImageLink = string.Empty;
                if (senior is not null)
                {
                    if (senior.BildId != null)
                    {
                        var linkBase = navigationManager.BaseUri;
                        ImageLink = $"{linkBase}api/Image/{senior.Bild.BildGuid}";
                    }
                }
            }
            await InvokeAsync(StateHasChanged);
        }
        #region Data Change
        private async Task LoadPictureAsync(InputFileChangeEventArgs e)
        {
            var file = e.File;
            // Loaded from TblSeniors only to put Nachname and Vorname into the picture's
            // Stichwort.
            var senior = await _uow.GetTdLock(() => _uow.Context.TblSeniors.Where(x => x.SeniorId == SeniorId)
                                    .SingleAsync());
            using var ms = new MemoryStream();
            try
            {
                // 1024 * 1024 * 5 = 5,242,880 bytes; the same limit is passed to OpenReadStream,
                // which throws if the stream turns out larger.
                long maxFileSize = 1024 * 1024 * 5;
                if (file.Size > maxFileSize)
                {
                    await dialogManager.Show("Das Bild is zu groß! Maximal möglich ist ein Bild mit 5MB!", DialogResult.ok);
                    return;
                }
                await file.OpenReadStream(maxFileSize).CopyToAsync(ms);
                var inspector = new FileFormatInspector();

                // The format is taken from the file's content signature, so a renamed non-image is
                // rejected even though the accept attribute allowed it.
                var format = inspector.DetermineFileFormat(ms);
                if (!(format is Jpeg or Png or Bmp or Tiff or Gif))
                {
                    await dialogManager.Show("Bitte Laden sie ein Bild im Format .png, .jpg oder .bmp hoch!", DialogResult.ok);
                    return;
                }
            }
            catch (IOException ex)
            {
                // Both catch blocks show the exception message and return, so nothing is stored
                // when reading or inspecting fails.
                await dialogManager.Show(ex.Message, DialogResult.ok);
                return;
            }
            catch (Exception ex)
            {
                await dialogManager.Show(ex.Message, DialogResult.ok);
                return;
            }


            // The keyword combines the senior's name with today's date in dd.MM.yyyy form; ToArray
            // copies the whole buffered upload into the entity.
            var bild = new TblBild
            {
                Stichwort = $"Klient: {senior.Nachname} {senior.Vorname}, Bild - am {DateTime.Today.ToString("dd.MM.yyyy")}",
                Status = 32768,
                Bild = ms.ToArray()
            };
            _uow.Context.TblBilds.Add(bild);
            await _uow.Commit();
            // BildId is read after Commit; if it is still 0 the user is told and the senior is
            // left unlinked.
            var id = bild.BildId;
            if (id == 0)
            {
                await dialogManager.Show("Das Bild konnte nicht gespeichert werden!", DialogResult.ok);
                return;
            }
            // The senior row is fetched from TblSenior1s to set BildId, and a second Commit saves
            // the link.
            var seniorUpdate = await _uow.GetTdLock(() => _uow.Context.TblSenior1s.Where(x => x.SeniorId == SeniorId)
                                    .SingleAsync());
            seniorUpdate.BildId = id;
            await _uow.Commit();
            var linkBase = navigationManager.BaseUri;
            // No StateHasChanged call is needed, because the EventCallback created with this as
            // receiver rerenders the component once the handler finishes.
            ImageLink = $"{linkBase}api/Image/{seniorUpdate.Bild.BildGuid}";
        }

        private async Task deleteImage()
        {
            // The picture is found through the senior's BildId; SingleAsync throws if the senior
            // has none.
            var senior = await _uow.GetTdLock(() => _uow.Context.TblSenior1s.Where(x => x.SeniorId == SeniorId)
                                    .SingleAsync());
            var image = await _uow.GetTdLock(() => _uow.Context.TblBilds.Where(x => x.BildId == senior.BildId)
                                    .SingleAsync());
            // Removing the image and clearing the reference are saved together by the single
            // Commit below.
            _uow.Context.TblBilds.Remove(image);
            senior.BildId = null;
            await _uow.Commit();
            ImageLink = string.Empty;
        }
        #endregion
        #region Disposing
        protected override void OnDispose()
        {
            // The null-conditional covers disposal before initialization has created the unit of
            // work.
            _uow?.Dispose();
            base.OnDispose();
        }
        #endregion
        #region Rendering
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DeactivateOnInvalidForm>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(formContent =>
            {
                formContent.OpenElement(2, "div");
                formContent.AddAttribute(3, "class", "m-1 flex justify-center");
                formContent.OpenElement(4, "div");
                formContent.AddAttribute(5, "class", "h-48 w-48 border-2");
                // The img element is emitted only when a link exists; otherwise the bordered box
                // stays empty.
                if (ImageLink.Length > 0)
                {
                    formContent.OpenElement(6, "img");
                    formContent.AddAttribute(7, "id", "senior Image");
                    formContent.AddAttribute(8, "class", "max-h-full max-w-full place-self-center");
                    formContent.AddAttribute(9, "alt", "Bild");
                    formContent.AddAttribute(10, "src", ImageLink);
                    formContent.CloseElement();
                }
                formContent.CloseElement();
                formContent.AddMarkupContent(11, "\n        ");
                formContent.OpenElement(12, "div");
                formContent.AddAttribute(13, "class", "grid h-10 w-28  m-1");
                formContent.OpenComponent<AuthorizeView>(14);
                // Content inside AuthorizeView renders only for users meeting this policy; other
                // users see neither button.
                formContent.AddComponentParameter(15, "Policy", "td231KlientÄndern");
                formContent.AddAttribute(16, "ChildContent", (RenderFragment<AuthenticationState>)(context => authorized =>
                {
                    if (ImageLink.Length > 0)
                    {
                        authorized.OpenElement(17, "button");
                        authorized.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, deleteImage));
                        authorized.AddAttribute(19, "class", "tdbtn1 h-full w-full");
                        authorized.AddAttribute(20, "style", "height: 2.5rem;");
                        authorized.AddMarkupContent(21, "Bild löschen");
                        authorized.CloseElement();
                        // The return makes delete and upload mutually exclusive: with a picture
                        // present only the delete button is rendered.
                        return;
                    }
                    // The label targets the input with id file-upload, so clicking the visible
                    // label opens the file dialog of the hidden InputFile below.
                    authorized.AddMarkupContent(22, "<label for=\"file-upload\" class=\"tdbtn1 h-full w-full\" style=\"height: 2.5rem;\">\n                        Bild einfügen\n                    </label>\n                    ");
                    authorized.OpenComponent<InputFile>(23);
                    authorized.AddComponentParameter(24, "id", "file-upload");
                    // accept only filters the browser's file picker; LoadPictureAsync checks the
                    // actual content signature again.
                    authorized.AddComponentParameter(25, "accept", ".png, .jpg, .tif, .bmp, .gif");
                    authorized.AddComponentParameter(26, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, new Func<InputFileChangeEventArgs, Task>(LoadPictureAsync)));
                    authorized.AddComponentParameter(27, "class", "tdbtn1 hidden");
                    authorized.AddComponentParameter(28, "style", "display: none;");
                    authorized.AddAttribute(29, "ChildContent", (RenderFragment)(inputContent =>
                    {
                        inputContent.AddMarkupContent(30, "\n                        Bild einfügen\n                    ");
                    }));
                    authorized.CloseComponent();
                }));
                formContent.CloseComponent();
                formContent.CloseElement();
                formContent.CloseElement();
            }));
            builder.CloseComponent();
        }
        #endregion
    }
    #endregion
}
