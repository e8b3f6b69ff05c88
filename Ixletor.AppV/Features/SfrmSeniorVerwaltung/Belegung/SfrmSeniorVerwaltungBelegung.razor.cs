/*
 * Shows the stays (Belegungen) of one senior as a vertical timeline of cards and lets permitted
 * users add, edit or delete them. OnInitializedAsync opens the unit of work and works out the lock
 * flag; each parameter change, the deleted-entries toggle and each closed edit dialog all go
 * through LoadData. LoadData reads the rows newest first, rebuilds the group index and then the
 * admission summaries. BuildRenderTree reads that group index through IsConnectedToNext to draw
 * connector lines between adjacent cards. The unit of work opened at start is shared by all
 * queries and is released in Dispose.
 */
using Dapper;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;

using Ixletor.AppV.Components;

using Ixletor.App.Permissions;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Shared.Messages;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Belegung;

public class SfrmSeniorVerwaltungBelegung : ComponentBase, IDisposable
{
    [Parameter]
    public int SeniorId { get; set; }

    [Inject]
    private DataContext dataContext { get; set; } = null!;

    [Inject]
    private AuthenticationStateProvider authenticationStateProvider { get; set; } = null!;

    [Inject]
    public IDialogService DialogService { get; set; } = null!;

    /// <summary>
    /// Set in OnInitializedAsync, which Blazor runs before OnParametersSetAsync, so LoadData can
    /// use it from the first load on.
    /// </summary>
    private UnitOfWork _uow = null!;

    /// <summary>
    /// Row shape for the admission summary query; the property names must match the SQL column
    /// aliases, because the dynamic Dapper rows are read by those names.
    /// </summary>
    private class Aufnahmen
    {
        public string AufnahmeNr { get; set; }

        public int N { get; set; }

        public string vonDatum { get; set; }
        public string bisDatum { get; set; }
    }
    /// <summary>
    /// Starts empty so the component has a valid array before the first query finishes.
    /// </summary>
    private Aufnahmen[] aufnahmen { get; set; } = Array.Empty<Aufnahmen>();

    /// <summary>
    /// Rows in display order, newest VonDatum first, reassigned on every LoadData.
    /// </summary>
    private List<TblSeniorBelegung> Belegung { get; set; } = new List<TblSeniorBelegung>();

    private bool _showDeleted = false;
    /// <summary>
    /// Changing the value reloads the list, so toggling the checkbox switches between active-only
    /// and all rows. Setting the current value again does nothing, which avoids a reload that
    /// changes nothing.
    /// </summary>
    private bool ShowDeleted
    {
        get => _showDeleted;
        set
        {
            if (value != _showDeleted)
            {
                _showDeleted = value;
                // Called without await, so the setter returns before the reload finishes; LoadData
                // calls StateHasChanged itself when the data arrives.
                LoadData();
            }
        }
    }

    /// <summary>
    /// True when the user may not change stays; it hides the new, edit and delete buttons in
    /// BuildRenderTree.
    /// </summary>
    private bool fLocked { get; set; }

    protected override async Task OnInitializedAsync()
    {
        _uow = await dataContext.GetUow();

        await base.OnInitializedAsync();

        #region Berechtigungen
        // Locked when the general change permission is missing, or when the specific deny
        // permission is present; the deny permission wins even if change is allowed.
        fLocked = !await authenticationStateProvider.HasPermission("td231KlientÄndern") ||
            await authenticationStateProvider.HasPermission("td231KlientÄndernDenyBelegung");

        #endregion
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Runs on the first render and again whenever SeniorId changes, so the list always belongs
        // to the current senior.
        await LoadData();
    }
    private async Task LoadData()
    {
        // Cleared first so that SeniorId 0 shows the empty-state message and not the previous
        // senior's rows.
        Belegung = new List<TblSeniorBelegung>();
        if (SeniorId != 0)
        {
            if (!ShowDeleted)
            {
                // Active only: rows with status Vorhanden, with the Pfleger loaded, read without
                // tracking because they are only displayed.
                Belegung = await _uow.GetTdLock(
                    () =>
                        _uow.Context.TblSeniorBelegungs
                        .Where(x => x.SeniorId == SeniorId && x.Status == (int)Defines.TblSeniorBelegungStatus.Vorhanden)
                        .Include(x => x.Pfleger)
                        .OrderByDescending(x => x.VonDatum)
                        .AsNoTracking()
                        .ToListAsync())
                        ;
            }
            else
            {
                // Same query without the status filter, so deleted rows appear too; they are
                // styled as deleted in the render.
                Belegung = await _uow.GetTdLock(
                    () =>
                        _uow.Context.TblSeniorBelegungs
                        .Where(x => x.SeniorId == SeniorId)
                        .Include(x => x.Pfleger)
                        .OrderByDescending(x => x.VonDatum)
                        .AsNoTracking()
                        .ToListAsync())
                        ;
            }

            // Must run after Belegung is filled, because it groups the rows just loaded.
            await BuildGroupIndex();
            await loadAufnahmen();
        }

        StateHasChanged();
    }

    /// <summary>
    /// Maps BelegungId to a group number; rows in one group are joined by a line in the timeline.
    /// Rows missing from the map are never joined.
    /// </summary>
    private Dictionary<int, int> _belegungGroupIndex = new();

    private async Task BuildGroupIndex()
    {
        // Replaced, not cleared, so a reload with no active rows leaves an empty index and no
        // connections.
        _belegungGroupIndex = new();

        // Mandanten und die Zimmernr in ein Dictionary um schnellen Zugriff zu haben
        var stations = await _uow.GetTdLock(
            () =>
                _uow.Context.TblStations
                .Include(x => x.TblZimmers)
                .ToListAsync());

        // Maps each room number to the Mandant of its station. Room numbers must be unique across
        // all stations, since ToDictionary throws on a duplicate key.
        var ZimmerMandanten = stations
            .SelectMany(s => s.TblZimmers.Select(z => new { Zimmer = z.Zimmer, Mandant = s.Mandant }))
            .ToDictionary(x => x.Zimmer, x => x.Mandant);

        // Nach Datum sortieren
        var entriesOrdered = Belegung
            .Where(x => x.Status == (int)Defines.TblSeniorBelegungStatus.Vorhanden)
            .OrderBy(x => x.VonDatum)
            .ToList();

        // With no active rows the index stays empty and IsConnectedToNext returns false for every
        // pair.
        if (entriesOrdered.Count == 0) return;

        int groupNumber = 0;
        // The earliest active row opens group 0; each later row either joins the current group or
        // starts the next one.
        _belegungGroupIndex[entriesOrdered[0].BelegungId] = groupNumber;

        for (int i = 1; i < entriesOrdered.Count; i++)
        {
            var prev = entriesOrdered[i - 1];
            var current = entriesOrdered[i];

            // Counts as continuous only when the next stay begins the calendar day after the
            // previous one ends; times of day are ignored. Example: A ends on day 10, B starts on
            // day 11, so they are consecutive; a C starting on day 15 is not.
            bool consecutive = prev.BisDatum.Date.AddDays(1) == current.VonDatum.Date;
            // A room missing from the map yields the default value, so two unmapped rooms compare
            // as the same Mandant.
            bool sameMandant = ZimmerMandanten.GetValueOrDefault(prev.Zimmer)
                == ZimmerMandanten.GetValueOrDefault(current.Zimmer);

            // Example: A and B consecutive in rooms of the same Mandant both get group 0; C after
            // a gap gets group 1, and D right after C gets 1 too. A room change to another Mandant
            // also starts a new group, even without a gap.
            if (consecutive && sameMandant)
                _belegungGroupIndex[current.BelegungId] = groupNumber;
            else
                _belegungGroupIndex[current.BelegungId] = ++groupNumber;
        }

    }
    /// <summary>
    /// next is the following row in the display list, which is the earlier stay because the list is
    /// sorted descending. Group equality works in both directions, so the order of the pair does
    /// not matter.
    /// </summary>
    private bool IsConnectedToNext(TblSeniorBelegung entry, TblSeniorBelegung? next)
    {
        if (next == null) return false;
        // Deleted rows are never joined, even when deleted rows are shown and sit between two rows
        // of one group.
        if (entry.Status != (int)Defines.TblSeniorBelegungStatus.Vorhanden) return false;
        if (next.Status != (int)Defines.TblSeniorBelegungStatus.Vorhanden) return false;
        return _belegungGroupIndex.Count > 0 &&
               _belegungGroupIndex.TryGetValue(entry.BelegungId, out int myGroup) &&
               _belegungGroupIndex.TryGetValue(next.BelegungId, out int nextGroup) &&
               myGroup == nextGroup;
    }

    /// <summary>
    /// Builds one summary per admission number from active stays in rooms whose imaginaer flag is
    /// 0. It uses a raw SQL query on the shared connection instead of the EF context.
    /// </summary>
    private async Task loadAufnahmen()
    {
        // AufnahmeNr is split into three dash-separated parts: the first 2 characters, 5
        // characters from position 3, and the last 3, so ABCDEFGHIJ becomes AB-CDEFG-HIJ. Style
        // 104 formats dates as dd.mm.yyyy. Status & 1 tests the lowest status bit. Grouping takes
        // the earliest start and latest end for each admission.
        string strSQL = """
                          SELECT Left(sb.AufnahmeNr,2)+ '-' +(SubString(sb.AufnahmeNr,3,5)) + '-' +(Right(sb.AufnahmeNr,3)) as AufnahmeNr,
                                 sb.Nummer as N, convert(varchar(10), min(sb.vonDatum), 104) as vonDatum, convert(varchar(10), max(bisDatum), 104) as bisDatum
                          FROM tblSeniorBelegung sb
                          INNER JOIN tblZimmer z ON sb.ZImmer = z.Zimmer and z.imaginaer = 0
                          WHERE(sb.Status & 1) = 1 And SeniorID = @SeniorId
                          GROUP BY sb.AufnahmeNr, sb.Nummer, sb.SeniorID
                          order by sb.Nummer desc
                          """;

        aufnahmen = await _uow.GetTdLock2(async c =>
        {
            var h = await c.QueryAsync(strSQL, new { SeniorId });
            // A null AufnahmeNr, for example from a null source column, is replaced by an empty
            // string.
            return h.Select(x => new Aufnahmen()
            {
                AufnahmeNr = x.AufnahmeNr ?? string.Empty,
                N = x.N,
                vonDatum = x.vonDatum,
                bisDatum = x.bisDatum
            }).ToArray();
        });

        StateHasChanged();
    }

    private async Task addBelegungsEntry()
    {
        // BelegungId 0 tells the edit dialog to create a new entry instead of loading an existing
        // one.
        var dc = new DialogComponentContent<SfrmSeniorVerwaltungBelegungEditDialog>
        {
            Content = new SfrmSeniorVerwaltungBelegungEditDialog
            {
                SeniorId = SeniorId,
                BelegungId = 0
            }
        };

        await DialogService.Show(dc, DialogResult.None, false, "40rem", "40rem", true);
        // Reloads after the dialog closes whatever the result, so saved changes and new grouping
        // both show up.
        await LoadData();

    }

    private async Task removeBelegungsEntry(TblSeniorBelegung seniorBelegung)
    {
        // Nothing is deleted unless the user confirms with Ok.
        var r = await DialogService.Show("Wollen sie diesen Eintrag wirklich löschen?", DialogResult.Confirm);
        if (r != DialogResult.Ok) return;

        var s = await _uow.DeleteSeniorBelegung(seniorBelegung);
        // The row is removed from the local list when the delete call returns null or when deleted
        // rows are hidden. Otherwise it stays in the list until the next reload. The group index
        // is not rebuilt here.
        if (s == null || !ShowDeleted)
        {
            Belegung.Remove(seniorBelegung);
        }

        StateHasChanged();
    }

    private async Task EditEntry(TblSeniorBelegung obj)
    {
        var dc = new DialogComponentContent<SfrmSeniorVerwaltungBelegungEditDialog>
        {
            Content = new SfrmSeniorVerwaltungBelegungEditDialog
            {
                SeniorId = SeniorId,
                BelegungId = obj.BelegungId
            }
        };

        // Same dialog as for adding, but with the existing BelegungId so it edits that row.
        await DialogService.Show(dc, DialogResult.None, false, "40rem", "40rem", true);
        await LoadData();
    }

    private async Task mehrfachBelegung()
    {
        // Opens a check dialog without parameters; its result is ignored.
        var dc = new DialogComponentContent<PfmrCheckSeniorBelegungMehrfachbelegung>
        {
        };
        await DialogService.Show(dc, DialogResult.Cancel);
    }
    /// <summary>
    /// Opens the admission number check dialog with Cancel as the default result; nothing is
    /// reloaded afterwards.
    /// </summary>
    private async Task AufnahmeNrCheck()
    {
        var dc = new DialogComponentContent<PfrmCheckSeniorBelegungAufnahmeNr>
        {
        };
        await DialogService.Show(dc, DialogResult.Cancel);
    }

    /// <summary>
    /// Same pattern for the duplicate admission number check.
    /// </summary>
    private async Task AufnamheNRDoppeltCheck()
    {
        var dc = new DialogComponentContent<PfrmCheckSeniorBelegungAufnahmeNrDoppelt>
        {
        };
        await DialogService.Show(dc, DialogResult.Cancel);
    }

    /// <summary>
    /// Releases the unit of work opened in OnInitializedAsync; it assumes initialization ran, since
    /// _uow is not checked for null.
    /// </summary>
    public void Dispose()
    {
        _uow.Dispose();
    }

    /// <summary>
    /// Hand-written render tree. Sequence numbers are fixed per source position, not per loop pass,
    /// so the diffing stays stable when rows repeat the same numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "pt-1");

        // Kopfzeile
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex items-center justify-between td-card-header");
        builder.AddMarkupContent(4,
            "<div class=\"flex items-center gap-[11px]\"><div class=\"td-vcard__icon\">" +
            "<svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1.8\" stroke-linecap=\"round\" stroke-linejoin=\"round\">" +
            "<path d=\"M3 9l9-7 9 7v11a2 2 0 0 1-2 2H5a2 2 0 0 1-2-2z\"></path>\n" +
            "<polyline points=\"9 22 9 12 15 12 15 22\"></polyline></svg></div>\n" +
            "<span class=\"td-vcard__title\">Aufenthalte</span></div>\n");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "flex items-center gap-4");
        // The new entry button is only emitted for users without the lock.
        if (!fLocked)
        {
            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "class", "td-btn td-btn--sm");
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, addBelegungsEntry));
            builder.AddMarkupContent(10,
                "<svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\" class=\"w-[13px] h-[13px]\">" +
                "<path d=\"M12 5v14M5 12h14\"></path></svg>\n Neuer Eintrag\n");
            builder.CloseElement();
        }

        builder.OpenElement(11, "label");
        builder.AddAttribute(12, "class", "flex items-center gap-1.5 text-xs font-medium text-gray-500 cursor-pointer select-none");
        builder.OpenElement(13, "input");
        builder.AddAttribute(14, "type", "checkbox");
        builder.AddAttribute(15, "class", "checkbox checkbox-xs checkbox-primary");
        // Two-way binding by hand: checked shows the current value, the binder calls the
        // ShowDeleted setter, and SetUpdatesAttributeName lets the renderer track checked as the
        // bound attribute.
        builder.AddAttribute(16, "checked", BindConverter.FormatValue(ShowDeleted));
        builder.AddAttribute(17, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => ShowDeleted = value, ShowDeleted));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.AddMarkupContent(18, "\n gelöschte Einträge anzeigen\n");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // With no rows the timeline is replaced by the empty-state message in the else branch.
        if (Belegung.Count > 0)
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "px-1 overflow-auto");
            builder.AddAttribute(21, "style", "max-height: calc(100dvh - 71px)");

            for (int index = 0; index < Belegung.Count; index++)
            {
                var entry = Belegung[index];
                bool isDeleted = entry.Status != (int)Defines.TblSeniorBelegungStatus.Vorhanden;
                // The end date is shown only when BisDatum lies before the fixed cutoff in this
                // comparison; later values leave the field blank.
                bool hasBisDatum = entry.BisDatum < new DateTime(2077, 12, 31);
                var next = index < Belegung.Count - 1 ? Belegung[index + 1] : null;
                bool connectedToNext = IsConnectedToNext(entry, next);
                // Joined to the previous row is tested with the same method, passing the previous
                // row as entry, so both ends of one line see the same result.
                bool connectedToPrevious = index > 0 && IsConnectedToNext(Belegung[index - 1], entry);
                bool isConnected = connectedToNext || connectedToPrevious;
                bool isLast = index == Belegung.Count - 1;
                // Rows joined to the next row sit 8px apart and the others 20px; the last row has
                // no margin.
                string marginBottom = isLast ? "0" : connectedToNext ? "8px" : "20px";

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "flex items-stretch gap-3 flex-shrink-0");
                builder.AddAttribute(24, "style", "margin-bottom:" + marginBottom + ";overflow:visible");

                // Zeitleiste
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "flex flex-col items-center justify-center w-8 flex-shrink-0");
                builder.AddAttribute(27, "style", "overflow:visible;position:relative");
                if (!isLast && connectedToNext)
                {
                    // The line starts at the middle of this row's dot and is 100% + 8px high, so
                    // it crosses the 8px gap and reaches the middle of the next row's dot.
                    builder.AddMarkupContent(28, "<div style=\"position:absolute;top:50%;left:50%;margin-left:-1.5px;width:3px;height:calc(100% + 8px);background:var(--accent);border-radius:2px;z-index:0\"></div>");
                }
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "w-3 h-3 rounded-full border-2 flex items-center justify-center flex-shrink-0 self-center");
                // Dots of joined rows get a 3px halo and single rows 2px; z-index 1 keeps the dot
                // above the line.
                builder.AddAttribute(31, "style", "background:white;border-color:var(--accent);position:relative;z-index:1;box-shadow:0 0 0 " + (isConnected ? 3 : 2) + "px var(--accent-soft);margin-top:0");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(32, "\n\n");

                // Karte
                builder.OpenElement(33, "div");
                // Deleted rows are faded and get error colours for background and border.
                builder.AddAttribute(34, "class", "td-field flex-1 bg-white border rounded-[14px] shadow-td-card overflow-hidden " + (isDeleted ? "opacity-70" : "") + " " + (isDeleted ? "bg-td-err-bg border-td-err-border" : "border-td-line"));
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "px-5 py-[14px]");
                builder.OpenElement(37, "div");
                // Fixed grid columns keep the room, period, admission type, reason, billing and
                // action columns aligned across all cards.
                builder.AddAttribute(38, "style", "display:grid;grid-template-columns:56px 210px 1fr 1fr 116px 147px;align-items:center;gap:1.25rem;");

                // Zimmer
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "flex items-center justify-center w-[46px] h-[30px] rounded-[7px]");
                builder.AddAttribute(41, "style", "background:var(--accent-soft)");
                builder.OpenElement(42, "span");
                builder.AddAttribute(43, "class", "td-field__value--mono text-[14px]");
                builder.AddAttribute(44, "style", "color:var(--accent)");
                builder.AddContent(45, entry.Zimmer);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(46, "\n\n");

                // Zeitraum
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "td-field");
                builder.AddMarkupContent(49, "<div class=\"td-field__label\">Zeitraum</div>\n");
                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "td-field__value td-field__value--mono flex items-center gap-1");
                builder.OpenElement(52, "span");
                builder.AddContent(53, entry.VonDatum.ToString("dd.MM.yyyy"));
                builder.CloseElement();
                builder.AddMarkupContent(54, "\n");
                builder.AddMarkupContent(55, "<span class=\"text-td-label\" style=\"font-size:9px\">→</span>\n");
                builder.OpenElement(56, "span");
                builder.AddAttribute(57, "class", "inline-block min-w-[78px]");
                // The arrow is always shown, so an open-ended stay reads as from date → blank.
                builder.AddContent(58, hasBisDatum ? entry.BisDatum.ToString("dd.MM.yyyy") : "");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(59, "\n\n");

                // Aufnahme als
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "td-field min-w-0 " + (string.IsNullOrEmpty(entry.AufnahmeArt) ? "td-field--empty" : ""));
                builder.AddMarkupContent(62, "<div class=\"td-field__label\">Aufnahme als</div>\n");
                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "td-field__value truncate");
                // Empty text is shown as a dash, and td-field--empty on the wrapper marks the
                // field as empty for styling.
                builder.AddContent(65, string.IsNullOrEmpty(entry.AufnahmeArt) ? "—" : entry.AufnahmeArt);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(66, "\n\n");

                // Auszugsgrund
                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "class", "td-field min-w-0 " + (string.IsNullOrEmpty(entry.GrundEntlassung) ? "td-field--empty" : ""));
                builder.AddMarkupContent(69, "<div class=\"td-field__label\">Auszugsgrund</div>\n");
                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "td-field__value truncate");
                builder.AddContent(72, string.IsNullOrEmpty(entry.GrundEntlassung) ? "—" : entry.GrundEntlassung);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(73, "\n\n");

                // Abrechnung
                builder.OpenElement(74, "div");
                builder.OpenElement(75, "span");
                builder.AddAttribute(76, "class", (entry.Abrechnung ? "td-badge-yes" : "td-badge-no") + " whitespace-nowrap");
                builder.AddContent(77, entry.Abrechnung ? "✓ Abrechnen" : "– Kein Abrechnen");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(78, "\n\n");

                // Aktionen
                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "flex items-center gap-3");
                // Deleted rows show a badge instead of the action buttons, whatever the lock
                // state.
                if (isDeleted)
                {
                    builder.AddMarkupContent(81, "<span class=\"td-badge-deleted\">Gelöscht</span>");
                }
                if (!isDeleted && !fLocked)
                {
                    builder.OpenElement(82, "div");
                    builder.AddAttribute(83, "class", "flex items-center gap-1.5");

                    builder.OpenElement(84, "button");
                    builder.AddAttribute(85, "type", "button");
                    builder.AddAttribute(86, "class", "w-7 h-7 rounded-[7px] border border-td-line-strong flex items-center justify-center cursor-pointer text-error bg-white");
                    // entry is declared inside the loop body, so each lambda captures its own row
                    // and each button acts on its own card.
                    builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => removeBelegungsEntry(entry)));
                    builder.AddMarkupContent(88,
                        "<svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1.8\" stroke-linecap=\"round\" class=\"w-[13px] h-[13px]\">" +
                        "<path d=\"M3 6h18M8 6V4h8v2M19 6l-1 14H6L5 6\"></path></svg>");
                    builder.CloseElement();
                    builder.AddMarkupContent(89, "\n");

                    builder.OpenElement(90, "button");
                    builder.AddAttribute(91, "class", "td-btn td-btn--sm whitespace-nowrap h-7 min-h-0");
                    builder.AddAttribute(92, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditEntry(entry)));
                    builder.AddMarkupContent(93,
                        "<svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1.8\" stroke-linecap=\"round\" stroke-linejoin=\"round\" class=\"w-[13px] h-[13px]\">" +
                        "<path d=\"M4 20h4l10.5-10.5a2 2 0 0 0 0-2.8l-1.2-1.2a2 2 0 0 0-2.8 0L4 16v4Z\"></path>\n" +
                        "<path d=\"M13.5 6.5 17.5 10.5\"></path></svg>\n Bearbeiten\n");
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(94,
                "<div class=\"mt-4 rounded-[14px] border bg-white px-6 py-5 flex items-center gap-3\" style=\"border-color:var(--line);\">" +
                "<svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1.6\" stroke-linecap=\"round\" stroke-linejoin=\"round\" style=\"width:18px;height:18px;flex-shrink:0;color:var(--muted);\">" +
                "<circle cx=\"12\" cy=\"12\" r=\"10\"></circle>\n" +
                "<path d=\"M12 8v4M12 16h.01\"></path></svg>\n" +
                "<span class=\"text-[13.5px]\" style=\"color:var(--muted);\">Keine Aufenthalte bisher erfasst.</span></div>");
        }

        builder.CloseElement();
    }
}
