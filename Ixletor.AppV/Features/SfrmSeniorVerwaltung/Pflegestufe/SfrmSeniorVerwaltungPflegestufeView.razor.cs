/*
 * Shows one senior's care-level classifications as cards and opens an edit dialog to add or change
 * them. OnInitializedAsync sets up the unit of work, loads the selectable classification systems,
 * preselects the first one and decides whether editing is locked; OnParametersSetAsync then loads
 * the entries for SeniorId. The two checkbox filters and the system dropdown write through
 * property setters that reload the entries, and closing the edit dialog also reloads. Per-card UI
 * state (points panel open, point descriptions open) lives in dictionaries keyed by entry id, so
 * it survives reloads. Dispose releases the unit of work.
 */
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

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Pflegestufe;

/// <summary>
/// Implements IDisposable so the unit of work held in _uow is released when the component is
/// removed.
/// </summary>
public class SfrmSeniorVerwaltungPflegestufeView : ComponentBase, IDisposable
{
    /// <summary>
    /// A value of 0 makes LoadData return early, leaving whatever entries were shown before.
    /// </summary>
    [Parameter]
    public int SeniorId { get; set; }

    [Inject]
    private DataContext _dataContext { get; set; } = null!;

    [Inject]
    private IDialogService _dialogService { get; set; } = null!;

    [Inject]
    private AuthenticationStateProvider _authenticationStateProvider { get; set; } = null!;

    /// <summary>
    /// Created in OnInitializedAsync and used by every query afterwards; LoadData dereferences it
    /// with the null-forgiving operator, so it relies on initialization having completed before any
    /// load.
    /// </summary>
    private UnitOfWork? _uow;

    /// <summary>
    /// Replaced as a whole on every load; when empty, the render shows the "no classification"
    /// placeholder instead of cards.
    /// </summary>
    private TblSeniorPflegeStufe[] _entries = [];
    /// <summary>
    /// True hides both the "Neuer Eintrag" button and every per-card edit button.
    /// </summary>
    private bool _locked;
    /// <summary>
    /// Keyed by SeniorPflegeStufeId; a missing key means the points panel is collapsed.
    /// </summary>
    private readonly Dictionary<int, bool> _showPunkte = [];
    /// <summary>
    /// Maps an entry id to the set of PflegeStufePunktId values whose description text is expanded
    /// in that card.
    /// </summary>
    private readonly Dictionary<int, HashSet<int>> _openDescr = [];

    // Filter States
    private bool _filterAktuelleBelegung;
    private bool _filterEinstufungssystem;
    /// <summary>
    /// Only applied while _filterEinstufungssystem is true; it keeps its value while that filter is
    /// off.
    /// </summary>
    private int _filterEinstufungID;
    /// <summary>
    /// Serves both as the dropdown options and as the name lookup for the empty-state message.
    /// </summary>
    private TblPflegeStufeSystem[] _optionsSysteme = [];

    /// <summary>
    /// Each filter setter reloads only when the value actually changes, so re-binding the same
    /// value causes no query.
    /// </summary>
    private bool FilterAktuelleBelegung
    {
        get => _filterAktuelleBelegung;
        set
        {
            if (_filterAktuelleBelegung != value)
            {
                _filterAktuelleBelegung = value;
                // The load task is discarded so the setter can stay synchronous; LoadData triggers
                // its own re-render when it finishes.
                _ = LoadData();
            }
        }
    }

    private bool FilterEinstufungssystem
    {
        get => _filterEinstufungssystem;
        set
        {
            if (_filterEinstufungssystem != value)
            {
                _filterEinstufungssystem = value;
                _ = LoadData();
            }
        }
    }

    /// <summary>
    /// Changing this while the system filter is off still reloads, but the result is the same
    /// because the id is then ignored.
    /// </summary>
    private int FilterEinstufungID
    {
        get => _filterEinstufungID;
        set
        {
            if (_filterEinstufungID != value)
            {
                _filterEinstufungID = value;
                _ = LoadData();
            }
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Obtained first because every query below, and all later loads, run through this unit of
        // work.
        _uow = await _dataContext.GetUow();

        _optionsSysteme = await _uow.GetTdLock(() => _uow.Context.TblPflegeStufeSystems
            .Where(x => x.Verwaltung == true).ToArrayAsync());

        if (_optionsSysteme.Any())
        {
            // Writes the backing field rather than the property, so no reload runs during
            // initialization. The first system is whatever the query returned first, since no
            // ordering is applied; with no systems the id stays 0.
            _filterEinstufungID = _optionsSysteme.First().PflegeStufeSystemId;
        }

        // Editing needs the change permission; without it the user is locked.
        var locked = !await _authenticationStateProvider.HasPermission(nameof(PermissionDefinition.Roles.td231KlientÄndern));
        // The deny permission locks even when the change permission is held. If the user is
        // already locked, the || short-circuits and the second check is never made.
        _locked = locked || await _authenticationStateProvider.HasPermission(nameof(PermissionDefinition.Roles.td231KlientÄndernDenyPflegestufe));
    }

    /// <summary>
    /// Runs after initialization and again whenever parameters change, so a new SeniorId loads that
    /// senior's entries.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        await LoadData();
    }

    private async Task LoadData()
    {
        // Guards against loading before a senior is set.
        if (SeniorId == 0)
        {
            return;
        }

        // Loads read-only entries for this senior, limited to systems marked Verwaltung, with the
        // level, system, carer, author and point details included so rendering needs no further
        // queries; newest VonDatum first.
        _entries = await _uow!.GetTdLock(() => _uow.Context.TblSeniorPflegeStuves
            .AsNoTracking()
            .Where(x => x.SeniorId == SeniorId)
            .Include(x => x.PflegeStufe)
                .ThenInclude(x => x.PflegeStufeSystem)
            .Where(x => x.PflegeStufe.PflegeStufeSystem.Verwaltung == true)
            .Include(x => x.Pfleger)
            .Include(x => x.EintragVonNavigation)
            .Include(x => x.TblSeniorPflegeStufeDetails)
                .ThenInclude(x => x.PflegeStufePunkt)
            .OrderByDescending(x => x.VonDatum)
            .ToArrayAsync());

        // The filters run in memory on the freshly loaded set, so every filter change queries the
        // database again and then narrows the result.
        if (_filterAktuelleBelegung || _filterEinstufungssystem)
        {
            _entries = _entries.Where(x =>
                {
                    // An entry with no end date is ongoing and is kept. An entry is kept while its end date is no
                    // more than 10 days in the past, e.g. ended 8 days ago gives -8 and stays,
                    // ended 12 days ago gives -12 and is hidden.
                    if (_filterAktuelleBelegung && x.BisDatum != null && !((x.BisDatum - DateTime.Now)?.TotalDays >= -10))
                    {
                        return false;
                    }
                    // With the system filter on and no systems available, the id is 0 and every
                    // entry is removed.
                    if (_filterEinstufungssystem && x.PflegeStufe.PflegeStufeSystemId != _filterEinstufungID)
                    {
                        return false;
                    }
                    return true;
                })
                .ToArray();
        }

        // InvokeAsync is needed because LoadData can be started from a property setter outside the
        // normal lifecycle, and StateHasChanged must run on the renderer's context.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Adding reuses the edit dialog with an entry id of 0.
    /// </summary>
    private async Task AddEntry() => await OpenEditDialog(0);

    /// <summary>
    /// Each call builds a new dialog component carrying the senior and entry id.
    /// </summary>
    private async Task OpenEditDialog(int seniorPflegeStufeId)
    {
        var dialogContent = new DialogComponentContent<SfrmSeniorVerwaltungPflegestufeEditDialog>
        {
            Content = new SfrmSeniorVerwaltungPflegestufeEditDialog
            {
                SeniorId = SeniorId,
                SeniorPflegeStufeId = seniorPflegeStufeId,
            },
        };

        await _dialogService.Show(dialogContent, DialogResult.Ok, false, minWidth: "55rem", maxWidth: "80rem", isHtmlForbidden: true);
        // Reloads after the dialog closes, whatever the result, so saved changes appear in the
        // list.
        await LoadData();
    }

    /// <summary>
    /// A missing key reads as false, so the first toggle opens the panel.
    /// </summary>
    private void TogglePunkte(int id)
        => _showPunkte[id] = !_showPunkte.GetValueOrDefault(id);

    /// <summary>
    /// The set is created on first use; Add returns false when the id is already present, in which
    /// case it is removed, giving a toggle.
    /// </summary>
    private void ToggleDescr(int entryId, int punktId)
    {
        if (!_openDescr.TryGetValue(entryId, out var set)) _openDescr[entryId] = set = [];
        if (!set.Add(punktId)) set.Remove(punktId);
    }

    public void Dispose()
        => _uow?.Dispose();

    /// <summary>
    /// The sequence numbers are fixed literals per call site, which Blazor's diffing depends on;
    /// when editing, keep each number unique and do not renumber based on loop iterations.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "pt-1");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex items-center justify-between td-card-header");
        builder.AddMarkupContent(4, "<div class=\"flex items-center gap-[11px] flex-shrink-0\"><div class=\"td-vcard__icon\"><svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1.8\" stroke-linecap=\"round\" stroke-linejoin=\"round\"><polygon points=\"12 2 15.09 8.26 22 9.27 17 14.14 18.18 21.02 12 17.77 5.82 21.02 7 14.14 2 9.27 8.91 8.26 12 2\"></polygon></svg></div>\n            <span class=\"td-vcard__title\">Einstufungen</span></div>\n        ");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "flex items-center gap-4");

        // Editing controls are emitted only when the user is not locked.
        if (!_locked)
        {
            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "class", "td-btn td-btn--sm flex items-center gap-1");
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddEntry));
            builder.AddMarkupContent(10, "<svg xmlns=\"http://www.w3.org/2000/svg\" class=\"h-3.5 w-3.5\" fill=\"none\" viewBox=\"0 0 24 24\" stroke=\"currentColor\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M12 4v16m8-8H4\"></path></svg>\n                    Neuer Eintrag\n                ");
            builder.CloseElement();
        }

        builder.OpenElement(11, "label");
        builder.AddAttribute(12, "class", "flex items-center gap-1.5 text-xs font-medium text-gray-500 cursor-pointer select-none");
        builder.OpenElement(13, "input");
        builder.AddAttribute(14, "type", "checkbox");
        builder.AddAttribute(15, "class", "checkbox checkbox-xs checkbox-primary");
        // Hand-written two-way binding: the current value is formatted into "checked", and the
        // change binder parses the new value and assigns the property, whose setter reloads.
        builder.AddAttribute(16, "checked", BindConverter.FormatValue(FilterAktuelleBelegung));
        builder.AddAttribute(17, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => FilterAktuelleBelegung = value, FilterAktuelleBelegung));
        // Tells the renderer that the onchange event updates the "checked" attribute, so its own
        // copy stays in step with the browser.
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.AddMarkupContent(18, "\n                nur aktuelle Einstufungen\n            ");
        builder.CloseElement();

        builder.AddMarkupContent(19, "\n            ");

        builder.OpenElement(20, "label");
        builder.AddAttribute(21, "class", "flex items-center gap-1.5 text-xs font-medium text-gray-500 cursor-pointer select-none");
        builder.OpenElement(22, "input");
        builder.AddAttribute(23, "type", "checkbox");
        builder.AddAttribute(24, "class", "checkbox checkbox-xs checkbox-primary");
        builder.AddAttribute(25, "checked", BindConverter.FormatValue(FilterEinstufungssystem));
        builder.AddAttribute(26, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => FilterEinstufungssystem = value, FilterEinstufungssystem));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.AddMarkupContent(27, "\n                Einstufungssystem\n            ");
        builder.CloseElement();

        // The dropdown appears only while the system filter is on.
        if (FilterEinstufungssystem)
        {
            builder.OpenElement(28, "select");
            builder.AddAttribute(29, "class", "td-select h-[30px] w-44 py-0 text-[13px]");
            builder.AddAttribute(30, "value", BindConverter.FormatValue(FilterEinstufungID));
            builder.AddAttribute(31, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => FilterEinstufungID = value, FilterEinstufungID));
            builder.SetUpdatesAttributeName("value");
            foreach (var system in _optionsSysteme)
            {
                builder.OpenElement(32, "option");
                // Option values are system ids, which the int binder parses back into
                // FilterEinstufungID.
                builder.AddAttribute(33, "value", system.PflegeStufeSystemId);
                builder.AddContent(34, system.Bezeichnung);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        // Either the card list or a single placeholder is rendered, never both.
        if (_entries.Length != 0)
        {
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "flex flex-col gap-2.5 overflow-auto");
            builder.AddAttribute(37, "style", "max-height: calc(100dvh - 71px)");

            foreach (var entry in _entries)
            {
                // Per-card state falls back to collapsed and to an empty set; the fallback set is
                // not stored, so it only serves this render.
                var showPunkte = _showPunkte.GetValueOrDefault(entry.SeniorPflegeStufeId);
                var openDescr = _openDescr.GetValueOrDefault(entry.SeniorPflegeStufeId) ?? new HashSet<int>();
                // Points are listed in SortNr order, and the sums below cover all of them.
                var details = entry.TblSeniorPflegeStufeDetails.OrderBy(x => x.PflegeStufePunkt.SortNr).ToArray();
                var summePunkte = details.Sum(x => x.Punkte);
                var summeMaxPunkte = details.Sum(x => x.PflegeStufePunkt.MaxPunkte);
                // The percentage is truncated to int, e.g. 7 of 20 points gives 35 and 7 of 30
                // gives 23; a maximum of 0 gives 0 instead of dividing by zero.
                var prozent = summeMaxPunkte > 0 ? (int)(summePunkte * 100d / summeMaxPunkte) : 0;

                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "rounded-[14px] border border-td-line-strong bg-white overflow-hidden shadow-td-card flex-shrink-0");

                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "px-6 py-5");

                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "flex items-center gap-3");

                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "td-stufe-badge");
                builder.AddContent(46, entry.PflegeStufe.Ps);
                builder.CloseElement();

                builder.AddMarkupContent(47, "\n                            ");

                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "flex-1 min-w-0");

                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "font-bold text-[15px] text-td-ink leading-snug");
                builder.AddContent(52, entry.PflegeStufe.Ps);
                builder.AddContent(53, " ");
                builder.AddContent(54, entry.PflegeStufe.Bezeichnung);
                builder.CloseElement();

                builder.AddMarkupContent(55, "\n                                ");

                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "text-[12px] mt-0.5 font-mono text-td-muted");
                builder.AddContent(58, entry.VonDatum.ToString("dd.MM.yyyy"));
                builder.AddMarkupContent(59, " · ");
                builder.AddContent(60, entry.PflegeStufe.PflegeStufeSystem.Bezeichnung);
                builder.AddMarkupContent(61, " · ");
                // The carer may be null; null content renders as nothing, leaving only the
                // separators.
                builder.AddContent(62, entry.Pfleger?.Nachname);
                builder.AddContent(63, " ");
                builder.AddContent(64, entry.Pfleger?.Vorname);
                builder.CloseElement();

                builder.CloseElement();

                if (!_locked)
                {
                    builder.OpenElement(65, "button");
                    builder.AddAttribute(66, "class", "td-btn td-btn--sm flex-shrink-0");
                    // The foreach variable is fresh per iteration, so each edit button's lambda
                    // opens its own entry.
                    builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditDialog(entry.SeniorPflegeStufeId)));
                    builder.AddMarkupContent(68, "<svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1.8\" stroke-linecap=\"round\" stroke-linejoin=\"round\" class=\"w-[15px] h-[15px]\"><path d=\"M4 20h4l10.5-10.5a2 2 0 0 0 0-2.8l-1.2-1.2a2 2 0 0 0-2.8 0L4 16v4Z\"></path>\n                                        <path d=\"M13.5 6.5 17.5 10.5\"></path></svg>\n                                    Bearbeiten\n                                ");
                    builder.CloseElement();
                }

                builder.CloseElement();

                // The progress bar, sums and points toggle appear only when the entry has point
                // details.
                if (details.Length != 0)
                {
                    builder.OpenElement(69, "div");
                    builder.AddAttribute(70, "class", "flex items-center gap-2.5 mt-3.5");

                    builder.OpenElement(71, "progress");
                    builder.AddAttribute(72, "class", "progress progress-primary flex-1 h-[6px]");
                    builder.AddAttribute(73, "value", prozent);
                    builder.AddAttribute(74, "max", "100");
                    builder.CloseElement();

                    builder.AddMarkupContent(75, "\n                                ");

                    builder.OpenElement(76, "span");
                    builder.AddAttribute(77, "class", "text-[15px] font-bold font-mono text-td-ink");
                    builder.AddContent(78, summePunkte);
                    builder.CloseElement();

                    builder.AddMarkupContent(79, "\n                                ");

                    builder.OpenElement(80, "span");
                    builder.AddAttribute(81, "class", "text-[13px] text-td-muted whitespace-nowrap");
                    builder.AddContent(82, "/ ");
                    builder.AddContent(83, summeMaxPunkte);
                    builder.AddContent(84, " Punkte");
                    builder.CloseElement();

                    builder.AddMarkupContent(85, "\n                                ");

                    builder.OpenElement(86, "button");
                    // The "active" class marks the toggle while the points panel is open.
                    builder.AddAttribute(87, "class", "td-toggle-btn " + (showPunkte ? "active" : ""));
                    builder.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TogglePunkte(entry.SeniorPflegeStufeId)));
                    builder.AddContent(89, showPunkte ? "▲ Punkte" : "▼ Punkte");
                    builder.CloseElement();

                    builder.CloseElement();
                }

                if (!string.IsNullOrWhiteSpace(entry.Bemerkung))
                {
                    builder.OpenElement(90, "div");
                    builder.AddAttribute(91, "class", "td-notiz whitespace-pre-wrap");
                    builder.AddContent(92, entry.Bemerkung);
                    builder.CloseElement();
                }

                // Requires details as well, so a stored open state does nothing for an entry
                // without points.
                if (showPunkte && details.Length != 0)
                {
                    builder.OpenElement(93, "div");
                    builder.AddAttribute(94, "class", "mt-3 border rounded-[10px] overflow-hidden border-td-line-strong");

                    for (var i = 0; i < details.Length; i++)
                    {
                        var detail = details[i];
                        // The last row drops its bottom border; the description panel reuses the
                        // same border class so it closes off its row the same way.
                        var isLast = i == details.Length - 1;
                        var hasDescr = !string.IsNullOrEmpty(detail.PflegeStufePunkt.Bemerkung);
                        var descrOpen = openDescr.Contains(detail.PflegeStufePunktId);
                        var rowBorder = !isLast ? "border-b border-td-line" : "";

                        builder.OpenElement(95, "div");
                        builder.AddAttribute(96, "class", rowBorder + " flex items-center px-3.5 py-[9px] gap-2");

                        builder.OpenElement(97, "span");
                        builder.AddAttribute(98, "class", "text-[11.5px] font-semibold min-w-[22px] flex-shrink-0 text-td-label");
                        // The number is the row's position in the sorted list, not its SortNr.
                        builder.AddContent(99, i + 1);
                        builder.AddContent(100, ".");
                        builder.CloseElement();

                        builder.AddMarkupContent(101, "\n                                        ");

                        builder.OpenElement(102, "span");
                        builder.AddAttribute(103, "class", "flex-1 text-[14px] text-td-value");
                        builder.AddContent(104, detail.PflegeStufePunkt.Bezeichnung);
                        builder.CloseElement();

                        if (hasDescr)
                        {
                            builder.OpenElement(105, "button");
                            builder.AddAttribute(106, "class", "td-icon-btn " + (descrOpen ? "active" : ""));
                            // Toggles this point's description only within this entry, since the
                            // state is keyed by both ids.
                            builder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleDescr(entry.SeniorPflegeStufeId, detail.PflegeStufePunktId)));
                            builder.AddContent(108, "?");
                            builder.CloseElement();
                        }

                        builder.OpenElement(109, "span");
                        builder.AddAttribute(110, "class", "font-mono font-bold text-[14px] min-w-[20px] text-right text-td-ink");
                        builder.AddContent(111, detail.Punkte);
                        builder.CloseElement();

                        builder.AddMarkupContent(112, "\n                                        ");

                        builder.OpenElement(113, "span");
                        builder.AddAttribute(114, "class", "text-[12px] min-w-[34px] text-td-label");
                        builder.AddContent(115, "/ ");
                        builder.AddContent(116, detail.PflegeStufePunkt.MaxPunkte);
                        builder.CloseElement();

                        builder.CloseElement();

                        // Both checks are needed because an id can remain in the open set for a
                        // point that has no description.
                        if (descrOpen && hasDescr)
                        {
                            builder.OpenElement(117, "div");
                            builder.AddAttribute(118, "class", "px-3.5 pb-2.5 pt-2 pl-[46px] bg-td-fill " + rowBorder);
                            builder.OpenElement(119, "p");
                            builder.AddAttribute(120, "class", "text-[12.5px] leading-relaxed text-td-muted whitespace-pre-wrap");
                            builder.AddContent(121, detail.PflegeStufePunkt.Bemerkung);
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                    }

                    builder.CloseElement();
                }

                builder.CloseElement();

                builder.AddMarkupContent(122, "\n\n                    ");

                builder.OpenElement(123, "div");
                builder.AddAttribute(124, "class", "border-t border-td-line bg-td-fill px-6 py-2 text-[10px] text-td-label");
                builder.AddMarkupContent(125, "\n                        Letzte Änderung:\n                        ");
                // The footer name prefers the author of the entry, falls back to the carer, and is
                // empty if neither is loaded.
                builder.AddContent(126, entry.EintragVonNavigation != null
                    ? entry.EintragVonNavigation.Nachname + " " + entry.EintragVonNavigation.Vorname
                    : entry.Pfleger != null
                        ? entry.Pfleger.Nachname + " " + entry.Pfleger.Vorname
                        : "");
                // The timestamp and its separator are shown only when a last change time exists.
                if (entry.LetzteÄnderung.HasValue)
                {
                    builder.OpenElement(127, "span");
                    builder.AddAttribute(128, "class", "ml-1");
                    builder.AddMarkupContent(129, "· ");
                    builder.AddContent(130, entry.LetzteÄnderung.Value.ToString("dd.MM.yyyy HH:mm"));
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(131, "div");
            builder.AddAttribute(132, "class", "mt-4 rounded-[14px] border bg-white px-6 py-5 flex items-center gap-3");
            builder.AddAttribute(133, "style", "border-color:var(--line);");
            builder.AddMarkupContent(134, "<svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1.6\" stroke-linecap=\"round\" stroke-linejoin=\"round\" style=\"width:18px;height:18px;flex-shrink:0;color:var(--muted);\"><circle cx=\"12\" cy=\"12\" r=\"10\"></circle>\n                <path d=\"M12 8v4M12 16h.01\"></path></svg>\n            ");

            builder.OpenElement(135, "span");
            builder.AddAttribute(136, "class", "text-[13.5px]");
            builder.AddAttribute(137, "style", "color:var(--muted);");

            // The empty message names a system only when the system filter is on and the selected
            // id matches a loaded system; otherwise the generic text is used.
            var selectedSystem = _filterEinstufungssystem
                ? _optionsSysteme.FirstOrDefault(x => x.PflegeStufeSystemId == _filterEinstufungID)
                : null;

            if (selectedSystem != null)
            {
                builder.OpenElement(138, "span");
                builder.AddMarkupContent(139, "Keine Einstufung für ");
                builder.OpenElement(140, "span");
                builder.AddAttribute(141, "class", "font-semibold");
                builder.AddAttribute(142, "style", "color:var(--ink);");
                builder.AddContent(143, selectedSystem.Bezeichnung);
                builder.CloseElement();
                builder.AddContent(144, " erfasst.");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(145, "<span>Keine Einstufung bisher erfasst.</span>");
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
