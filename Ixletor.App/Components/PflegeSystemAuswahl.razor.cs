/*
 * Loads the (id, name) pairs of every PflegeStufeSystem flagged Verwaltung and shows them as a
 * list box. The first loaded entry is preselected, and SelectedSystemID holds the choice through a
 * two-way binding.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.EntityFrameworkCore;
using Ixletor.Db.Ext;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Components;

public partial class PflegeSystemAuswahl : ComponentBase
{
    [Inject]
    private DataContext dataContext { get; set; } = null!;


    private System.Tuple<int, string>[] Options { get; set; } = null!;

    public int SelectedSystemID { get; set; } = 0;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        using var uow = await dataContext.GetUow();
        // The query runs inside uow.GetTdLock and is projected straight to (PflegeStufeSystemId,
        // Bezeichnung) tuples.
        Options = await uow.GetTdLock(() => uow.Context.TblPflegeStufeSystems
            .Where(x => x.Verwaltung == true)
            .Select(x => new Tuple<int,string> (x.PflegeStufeSystemId, x.Bezeichnung)).ToArrayAsync());
        // If no system matches, SelectedSystemID stays 0.
        if (Options != null && Options.Length > 0)
            SelectedSystemID = Options.First().Item1;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, @"<h3>System:</h3>

");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "h-max-full");

        // Options is null until OnInitializedAsync finishes, so the first render shows only the
        // heading and an empty div.
        if (Options != null && Options.Count() > 0)
        {
            builder.OpenElement(3, "select");
            // A size of the option count plus one shows every entry without scrolling; for
            // example, three systems give size 4.
            builder.AddAttribute(4, "size", (object)(Options.Count() + 1));
            builder.AddAttribute(5, "class", "overflow-auto select-no-arrow");
            builder.AddAttribute(6, "value",
                Microsoft.AspNetCore.Components.BindConverter.FormatValue(this.SelectedSystemID));

            // The binder parses the chosen option's value back to int and stores it in
            // SelectedSystemID.
            builder.AddAttribute(
                7, "onchange",
                EventCallback.Factory.CreateBinder<int>(
                    this, __value => this.SelectedSystemID = __value, this.SelectedSystemID));

            builder.SetUpdatesAttributeName("value");


            foreach (var s in Options)
            {
                builder.OpenElement(8, "option");
                builder.AddAttribute(9, "value", (object)s.Item1);
                builder.AddContent(10, s.Item2);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
