/*
 * Lets a user edit a caregiver record (TblPfleger), chosen by the PflegerId in the shared
 * stateContainer. On first initialization it gets a unit of work, checks permission "td700DBV" to
 * decide whether the lock checkbox is disabled, and loads the row through _uow.GetTdLock.
 * Assigning Pfleger builds a new EditContext, and nothing renders until that context exists. The
 * name inputs bind to the entity directly, while the two checkboxes read and write single bits of
 * its Status column. A later PflegerId change in the state container reloads the row, and disposal
 * releases the unit of work.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.EntityFrameworkCore;
using Ixletor.App.Components;
using Ixletor.App.Features.Shared;
using Ixletor.App.Permissions;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using vNext.BlazorComponents.FluentValidation;

namespace Ixletor.App.Features.SfrmPflegerVerwaltung;

public class SfrmPflegerName : StateFullComponentBase, IDisposable
{
    /// <summary>
    /// Bit masks inside Status: value 1 marks the name as locked and value 2 marks the record as
    /// hidden. The two are independent, so Status 3 means locked and hidden.
    /// </summary>
    private const int NameIsLockedFlag = 1;
    private const int AusgeblendetFlag = 2;

    [Inject]
    private DataContext dataContext { get; set; }

    [Inject]
    private AuthenticationStateProvider authenticationStateProvider { get; set; }

    /// <summary>
    /// Created once in OnInitializedAsync, where its null state also guards against initializing
    /// twice. It is handed to TdContextEditForm as UoW and disposed in OnDispose.
    /// </summary>
    private UnitOfWork _uow;
    private EditContext _editContext;

    private EditContext EditContext
    {
        get => _editContext;
        set => _editContext = value;
    }

    private TblPfleger _pfleger;

    /// <summary>
    /// The setter builds a new EditContext only when a different reference is assigned, so
    /// assigning the same instance keeps the existing context and its field state. Assigning null
    /// clears the context, and BuildRenderTree then renders nothing.
    /// </summary>
    private TblPfleger Pfleger
    {
        get => _pfleger;
        set
        {
            if (_pfleger != value)
            {
                _pfleger = value;
                EditContext = _pfleger is null
                    ? null
                    : new EditContext(_pfleger);
            }
        }
    }

    /// <summary>
    /// Read from stateContainer on every access. Zero means no record is selected.
    /// </summary>
    private int PflegerId => stateContainer.PflegerId;

    /// <summary>
    /// Reads and writes only bit 1 of Status and keeps the other bits. A null Status counts as 0.
    /// For example, Status 2 set to true becomes 2|1 = 3, and Status 3 set to false becomes 3 &amp;
    /// ~1 = 2. Both Pfleger and EditContext must already be set.
    /// </summary>
    public bool NameGesperrt
    {
        get => (Pfleger.Status.GetValueOrDefault() & NameIsLockedFlag) ==
               NameIsLockedFlag;
        set
        {
            Pfleger.Status = (short)(value
                ? Pfleger.Status.GetValueOrDefault() | NameIsLockedFlag
                : Pfleger.Status.GetValueOrDefault() & ~NameIsLockedFlag);

            // The checkbox binds to this component property, not to an entity field, so the Status
            // field is reported to the EditContext to let validation see the change.
            EditContext.NotifyFieldChanged(EditContext.Field(nameof(TblPfleger.Status)));
        }
    }

    /// <summary>
    /// Works like NameGesperrt but on bit 2. For example, Status 1 set to true becomes 3, and
    /// Status 3 set to false becomes 1.
    /// </summary>
    public bool Ausgeblendet
    {
        get => (Pfleger.Status.GetValueOrDefault() & AusgeblendetFlag) ==
               AusgeblendetFlag;
        set
        {
            Pfleger.Status = (short)(value
                ? Pfleger.Status.GetValueOrDefault() | AusgeblendetFlag
                : Pfleger.Status.GetValueOrDefault() & ~AusgeblendetFlag);

            EditContext.NotifyFieldChanged(EditContext.Field(nameof(TblPfleger.Status)));
        }
    }

    /// <summary>
    /// True when the user lacks "td700DBV". It disables only the lock checkbox.
    /// </summary>
    private bool NameLockedCheckbox { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        if (_uow is null)
        {
            _uow = await dataContext.GetUow();
            bool hasPermission =
                await authenticationStateProvider.HasPermission("td700DBV");
            NameLockedCheckbox = !hasPermission;
            await LoadData();
        }
    }

    private async Task LoadData()
    {
        // When PflegerId is 0 no query runs and Pfleger keeps its previous value, but a re-render
        // is still requested.
        if (PflegerId != 0)
        {
            // SingleAsync throws if the id has no matching row.
            Pfleger = await _uow.GetTdLock(async () => await
                _uow.Context.TblPflegers.Where(x => x.PflegerId == PflegerId).SingleAsync());
        }

        // InvokeAsync moves the re-render onto the renderer's synchronization context, because
        // LoadData is also reached from the state container's property-changed handler.
        await InvokeAsync(() => StateHasChanged());
    }

    protected override void stateContainerPropertyChanged(object sender,
        System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only PflegerId changes trigger a reload. Other properties go straight to the base
        // handler.
        if (e.PropertyName == nameof(stateContainer.PflegerId))
        {
            LoadData();
        }

        base.stateContainerPropertyChanged(sender, e);
    }

    protected override void OnDispose()
    {
        // The null-conditional call covers disposal before initialization has obtained a unit of
        // work.
        _uow?.Dispose();

        base.OnDispose();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (EditContext is null)
            return;

        // Puts the FluentValidation validator first, then DeactivateOnInvalidForm wrapping the
        // input fields.
        RenderFragment<EditContext> formContent = context => formBuilder =>
        {
            formBuilder.OpenComponent<FluentValidationValidator>(0);
            formBuilder.CloseComponent();
            formBuilder.OpenComponent<DeactivateOnInvalidForm>(1);
            formBuilder.AddAttribute(2, "ChildContent", (RenderFragment)BuildFormFields);
            formBuilder.CloseComponent();
        };

        builder.OpenComponent<TdContextEditForm>(0);
        builder.AddComponentParameter(1, "EditContext", EditContext);
        builder.AddComponentParameter(2, "UoW", _uow);
        builder.AddAttribute(3, "ChildContent", formContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out a five-column grid, with the two name inputs in the left three columns and the two
    /// checkboxes in the right two. Each ValueExpression gives the input component the field it
    /// reports to the EditContext.
    /// </summary>
    private void BuildFormFields(RenderTreeBuilder builder)
    {
        Expression<Func<string>> nachnameExpression = () => Pfleger.Nachname;
        Expression<Func<string>> vornameExpression = () => Pfleger.Vorname;
        Expression<Func<bool>> nameGesperrtExpression = () => NameGesperrt;
        Expression<Func<bool>> ausgeblendetExpression = () => Ausgeblendet;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "py-2 grid grid-cols-5");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex flex-col col-span-3");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "grid grid-fit-front gap-x-1");

        builder.AddMarkupContent(6, "<label class=\"text-right self-center\">Nachname:</label>");
        builder.OpenComponent<InputText>(7);
        builder.AddAttribute(8, "class", "tdinput");
        builder.AddAttribute(9, "placeholder", "Nachname");
        // Both name inputs are disabled while the lock bit is set. This is re-evaluated on every
        // render, so toggling the checkbox enables or disables them at once.
        builder.AddAttribute(10, "disabled", NameGesperrt);
        builder.AddAttribute(11, "Value", Pfleger.Nachname);
        builder.AddAttribute(12, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => Pfleger.Nachname = value));
        builder.AddAttribute(13, "ValueExpression", nachnameExpression);
        builder.CloseComponent();

        builder.AddMarkupContent(14, "<label class=\"text-right self-center\">Vorname:</label>");
        builder.OpenComponent<InputText>(15);
        builder.AddAttribute(16, "class", "tdinput");
        builder.AddAttribute(17, "placeholder", "Vorname");
        builder.AddAttribute(18, "disabled", NameGesperrt);
        builder.AddAttribute(19, "Value", Pfleger.Vorname);
        builder.AddAttribute(20, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => Pfleger.Vorname = value));
        builder.AddAttribute(21, "ValueExpression", vornameExpression);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "col-span-2 flex flex-col");
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "flex flex-col ml-4");

        builder.OpenElement(26, "div");
        builder.OpenComponent<InputCheckbox>(27);
        builder.AddAttribute(28, "class", "tdchkbox-xs");
        // Only the lock checkbox depends on the permission. The hide checkbox below is always
        // enabled.
        builder.AddAttribute(29, "disabled", NameLockedCheckbox);
        builder.AddAttribute(30, "Value", NameGesperrt);
        builder.AddAttribute(31, "ValueChanged",
            EventCallback.Factory.Create<bool>(this, value => NameGesperrt = value));
        builder.AddAttribute(32, "ValueExpression", nameGesperrtExpression);
        builder.CloseComponent();
        builder.AddContent(33, " Name sperren ");
        builder.CloseElement();

        builder.OpenElement(34, "div");
        builder.OpenComponent<InputCheckbox>(35);
        builder.AddAttribute(36, "class", "tdchkbox-xs");
        builder.AddAttribute(37, "Value", Ausgeblendet);
        builder.AddAttribute(38, "ValueChanged",
            EventCallback.Factory.Create<bool>(this, value => Ausgeblendet = value));
        builder.AddAttribute(39, "ValueExpression", ausgeblendetExpression);
        builder.CloseComponent();
        builder.AddContent(40, " ausblenden ");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
