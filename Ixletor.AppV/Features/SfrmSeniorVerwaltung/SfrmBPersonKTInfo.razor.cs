/*
 * Shows and edits the single cost-bearer banking record of one related person, found by PersonId.
 * It uses the parent's unit of work when one is passed in; otherwise it gets its own from
 * DataContext and disposes that one itself. On every parameter change, LoadData queries again only
 * when PersonId differs from the last loaded id. If a record exists, it renders a
 * TdContextEditForm around a grid of inputs built by Field. If none exists, it offers a button
 * that inserts an empty record and commits it.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Ixletor.AppV.Components;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung;

public class SfrmBPersonKTInfo : ComponentBase, IDisposable
{
    [Inject] private DataContext dataContext { get; set; }
    private UnitOfWork _uow;
    private EditContext? editContext;
    private TblBezugspersonKostenträgerInfo? editmodel;
    /// <summary>
    /// Starts at 0, so a PersonId of 0 counts as already loaded and LoadData returns without
    /// querying.
    /// </summary>
    private int _loadedPersonId;

    [Parameter] public int PersonId { get; set; }
    [Parameter] public UnitOfWork ExternalUoW { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The ??= keeps a unit of work already set; ExternalUoW is declared non-null but may be
        // unset, so the DataContext fallback covers that case.
        _uow ??= ExternalUoW ?? await dataContext.GetUow();
        await LoadData();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // This also runs right after OnInitializedAsync on first render; the PersonId guard in
        // LoadData makes that second call return at once.
        await LoadData();
    }

    async Task LoadData()
    {
        if (PersonId == _loadedPersonId)
            return;
        _loadedPersonId = PersonId;
        // Both are cleared first so a person without a record doesn't keep showing the previous
        // person's form.
        editmodel = null;
        editContext = null;
        if (PersonId != 0)
        {
            // SingleOrDefaultAsync throws if more than one record exists for the person.
            var entity = await _uow.GetTdLock(() => 
                _uow.Context.TblBezugspersonKostenträgerInfos.Where(x => x.BpersonId == PersonId).SingleOrDefaultAsync());
            if (entity != null)
            {
                editmodel = entity;
                editContext = new EditContext(editmodel);
            }
        }
        StateHasChanged();
    }

    private async Task createEntry()
    {
        editmodel = new TblBezugspersonKostenträgerInfo{BpersonId = PersonId};
        _uow.Context.TblBezugspersonKostenträgerInfos.Add(editmodel!);
        // The EditContext is created only after Commit returns, so the form replaces the button
        // only once the insert has been saved.
        await _uow.Commit();
        editContext = new EditContext(editmodel);
    }

    public void Dispose()
    {
        // Only a unit of work this component obtained itself is disposed; an external one stays
        // with the parent.
        if (ExternalUoW == null)
            _uow?.Dispose();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (editContext != null)
        {
            builder.OpenComponent<TdContextEditForm>(0);
            builder.AddComponentParameter(1, "EditContext", editContext);
            builder.AddComponentParameter(2, "UoW", _uow);
            // The form's own EditContext argument is ignored; RenderFields reads editmodel
            // directly, which is the same model this editContext wraps.
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment<EditContext>)(_ => RenderFields));
            builder.CloseComponent();
            // Returning here keeps the create button from rendering next to the form.
            return;
        }
        if (PersonId != 0)
        {
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "class", "td-btn td-btn--soft");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, createEntry));
            builder.AddContent(7, "Eintrag Kostenträger erstellen");
            builder.CloseElement();
        }
    }

    private void RenderFields(RenderTreeBuilder b)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "grid gap-3 mb-3");
        b.AddAttribute(2, "style", "grid-template-columns: 2fr 1fr;");
        // The ! holds because RenderFields is only reached when editContext is set, and LoadData
        // and createEntry always set editmodel alongside it.
        Field<IBANInput, string>(b, 3, "IBAN", editmodel!.Iban, v => editmodel.Iban = v, () => editmodel.Iban);
        Field<BicInput, string>(b, 4, "BIC", editmodel.Bic, v => editmodel.Bic = v, () => editmodel.Bic);
        b.CloseElement();

        b.OpenElement(5, "div");
        b.AddAttribute(6, "class", "grid gap-3 mb-3");
        b.AddAttribute(7, "style", "grid-template-columns: 2fr .5fr .5fr;");
        Field<InputText, string>(b, 8, "Bank", editmodel.Bank, v => editmodel.Bank = v, () => editmodel.Bank);
        Field<InputText, string>(b, 9, "Code 1", editmodel.Code1, v => editmodel.Code1 = v, () => editmodel.Code1);
        Field<InputText, string>(b, 10, "Code 2", editmodel.Code2, v => editmodel.Code2 = v, () => editmodel.Code2);
        b.CloseElement();

        b.OpenElement(11, "div");
        b.AddAttribute(12, "class", "grid grid-cols-3 gap-3 mb-3");
        Field<InputText, string>(b, 13, "Kostenträger-Nr", editmodel.Ktnummer, v => editmodel.Ktnummer = v, () => editmodel.Ktnummer);
        Field<InputText, string>(b, 14, "Debitoren-Nr", editmodel.KontoId, v => editmodel.KontoId = v, () => editmodel.KontoId);
        Field<InputText, string>(b, 15, "UID-Nummer", editmodel.Uid, v => editmodel.Uid = v, () => editmodel.Uid);
        b.CloseElement();

        b.OpenElement(16, "div");
        b.AddAttribute(17, "class", "grid gap-3");
        b.AddAttribute(18, "style", "grid-template-columns: 2fr 1fr;");
        Field<InputText, string>(b, 19, "Lastschriftmandat Referenz", editmodel.LsmandatReferenz, v => editmodel.LsmandatReferenz = v, () => editmodel.LsmandatReferenz);
        Field<InputDate<DateTime?>, DateTime?>(b, 20, "Ref-Datum", editmodel.LsmandatDatum, v => editmodel.LsmandatDatum = v, () => editmodel.LsmandatDatum);
        b.CloseElement();
    }

    /// <summary>
    /// Each call wraps its markup in a region opened at the caller's sequence number, so the inner
    /// numbers 0 to 9 start again per field without clashing, e.g. IBAN at 3 and BIC at 4.
    /// </summary>
    private void Field<TInput, TValue>(RenderTreeBuilder b, int sequence, string label, TValue value, Action<TValue> setter, Expression<Func<TValue>> expression)
        where TInput : IComponent
    {
        b.OpenRegion(sequence);
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "flex flex-col gap-1.5");
        b.OpenElement(2, "label");
        b.AddAttribute(3, "class", "td-form-label");
        b.AddContent(4, label);
        b.CloseElement();
        b.OpenComponent<TInput>(5);
        b.AddComponentParameter(6, "class", "td-input w-full");
        b.AddComponentParameter(7, "Value", value);
        // The setter writes edits straight into the entity, and ValueExpression lets the input
        // locate its field in the cascaded EditContext for validation.
        b.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setter));
        b.AddComponentParameter(9, "ValueExpression", expression);
        b.CloseComponent();
        b.CloseElement();
        b.CloseRegion();
    }
}
