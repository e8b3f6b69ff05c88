/*
 * A Blazor component that, for the configuration chosen by VodamepName, lets a user pick a
 * reporting period, build a StatLp, Mohi or Tb report from the database, validate it, optionally
 * send it, and see past sends as a twelve-month status grid. LoadSettings runs on every parameter
 * set but only does work when the name changes: it loads the BasPar settings, derives
 * vodamepSettings and BerichtTyp, then loads the log rows. Both a date change and a button click
 * call ResetView first, which clears the report, validation entries, collected errors, send result
 * and logs, so anything needed afterwards must be reloaded. ValidateAndWrite chooses reader,
 * validator and formatter by the "BerichtTyp" setting, and Log stores one TblVodamepLog row per
 * send and refreshes the grid. BuildRenderTree draws the picker, buttons, grid, validation groups,
 * send outcome and report summary from this shared state.
 */
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using dalnono;
using Ixletor.App.Helpers;
using Ixletor.Db;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Vodamep;
using Vodamep.Mohi.Model;
using Vodamep.ReportBase;
using Vodamep.StatLp.Model;
using Vodamep.Tb.Model;
using Fluent = Microsoft.FluentUI.AspNetCore.Components;

namespace Ixletor.App.Features.Datenmeldung
{
    public class DatenmeldungOfName : ComponentBase
    {
        /// <summary>
        /// Selects the settings entry "VodamepSettings:" + this value; LoadSettings reloads
        /// everything only when it differs from currentName.
        /// </summary>
        [Parameter]
        public string VodamepName { get; set; } = String.Empty;

        [Inject]
        private DataContext dataContext { get; set; } = null!;

        [Inject]
        private ISettingService settingService { get; set; } = null!;

        /// <summary>
        /// Null means no report has been checked since the last reset; BuildRenderTree shows the
        /// result section only when this is set, and the loading ring only while it is null and
        /// LoadingReport is true.
        /// </summary>
        private Dictionary<Severity, List<VodaMepValidationEntry>>?
            validationResultEntries { get; set; }

        /// <summary>
        /// The getter wraps the non-nullable backing field, so it always has a value. The setter
        /// ignores null and unchanged picks. For StatLp it rewrites the pick before storing it: a
        /// pick in the current or a later year becomes one month before today, and a pick in an
        /// earlier year becomes 31 December of that year, so the Monat label shows 12.
        /// </summary>
        private DateTime? SelectedDate
        {
            get => _selectedDate;
            set
            {
                // The inequality test compares the raw pick, before the StatLp rewrite below, so a
                // pick that is rewritten to the stored date still resets the view and reloads the
                // logs.
                if (
                    value.HasValue
                    && value.HasValue
                    && value.Value != _selectedDate
                )
                {
                    if (
                        dbSettingsVodamep?.adhGetItem("BerichtTyp")
                        == "StatLp"
                    )
                    {
                        // When today falls in January, one month back lands in December of the
                        // previous year, so the stored year can be lower than the year that was
                        // picked.
                        if (
                            value.Value.Year == DateTime.Now.Year
                            || value.Value.Year > DateTime.Now.Year
                        )
                        {
                            value = DateTime.Today.AddMonths(-1);
                        }
                        else
                        {
                            // Month 12 of the picked year is then what ValidateAndWrite passes to
                            // the reader.
                            value = new DateTime(value.Value.Year, 12, 31);
                        }
                    }

                    // The logs are filtered by year. Resetting the view empties them, so they are
                    // loaded again in both cases.
                    if (_selectedDate.Year != value.Value.Year)
                    {
                        _selectedDate = value.Value;
                        ResetView();
                        LoadLogsFromDb();
                        return;
                    }

                    _selectedDate = value.Value;
                    ResetView();
                    LoadLogsFromDb();
                }
            }
        }
        /// <summary>
        /// Starts one month before today, so the first log query uses that month's year and the
        /// grid highlights that month.
        /// </summary>
        private DateTime _selectedDate { get; set; } =
            DateTime.Today.AddMonths(-1);
        /// <summary>
        /// Copied from the report's FromD and ToD after each check and shown in the result heading
        /// as dd.MM.yyyy.
        /// </summary>
        private DateTime reportFrom { get; set; }
        private DateTime reportTo { get; set; }

        /// <summary>
        /// Holds the VodamepName for which settings were last loaded. It starts empty, so an empty
        /// VodamepName makes LoadSettings return without loading settings or logs.
        /// </summary>
        private string currentName = string.Empty;
        /// <summary>
        /// Only the report whose type matches the last run is set; ResetView nulls all three, and
        /// the Ergebnis section reads only the one matching the current setting.
        /// </summary>
        private Vodamep.StatLp.Model.StatLpReport? statLpReport = null;

        private Vodamep.Tb.Model.TbReport? tbReport = null;

        private Vodamep.Mohi.Model.MohiReport? mohiReport = null;

        /// <summary>
        /// Built in LoadSettings from dbSettingsVodamep and handed to every reader; its
        /// EinrichtungsNummer is also the Mandant filter of the log query.
        /// </summary>
        private dalnono.Settings vodamepSettings { get; set; } = null!;
        private BasPar dbSettingsVodamep { get; set; } = null!;
        /// <summary>
        /// Cached copy of the "BerichtTyp" setting, used by the log query; the other code reads the
        /// setting again from dbSettingsVodamep.
        /// </summary>
        private string BerichtTyp { get; set; } = string.Empty;

        /// <summary>
        /// True from the start of ValidateAndWrite until its report branch finishes.
        /// </summary>
        private bool LoadingReport { get; set; } = false;

        /// <summary>
        /// After LoadLogsFromDb this holds at most one row per month of the selected year, the most
        /// recent one.
        /// </summary>
        List<TblVodamepLog> Logs { get; set; } = new List<TblVodamepLog>();

        /// <summary>
        /// Set for a "Prüfen und Senden" run even when no send happens; it turns on the Resultat
        /// Senden block. SendSuccesful is set only by Log and otherwise keeps the false left by
        /// ResetView.
        /// </summary>
        private bool WithSend { get; set; }
        private string Message { get; set; } = string.Empty;
        private string ErrorMessage { get; set; } = string.Empty;
        private bool SendSuccesful { get; set; } = false;

        /// <summary>
        /// Pairs of person and message reported through the StatLpReader callback;
        /// AddErrorsToResult turns them into error entries.
        /// </summary>
        List<Tuple<string, string>> Errors { get; set; } = new();

        /// <summary>
        /// Called on every parameter update; LoadSettings skips the work unless VodamepName
        /// changed.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await LoadSettings();
        }

        private async Task LoadSettings()
        {
            if (currentName == VodamepName)
            {
                return;
            }

            currentName = VodamepName;

            // Clearing the settings first means the render triggered inside ResetView goes through
            // the null-conditional checks in BuildRenderTree and shows the month picker until the
            // new settings arrive.
            dbSettingsVodamep = null!;
            ResetView();

            dbSettingsVodamep = await settingService.EinstellungBasPar(
                "VodamepSettings:" + VodamepName,
                tdcEinstellung.tdcWPF
            );

            // Any exception while deserializing FilterLeistungsart leaves activitySettings null
            // instead of stopping the load; the JSON literal null also yields null.
            IEnumerable<ActivitySetting>? activitySettings;
            try
            {
                // The cast of null to JsonSerializerOptions? selects the string-plus-options
                // overload of Deserialize, which the bare null literal would leave ambiguous.
                activitySettings =
                    System.Text.Json.JsonSerializer.Deserialize<
                        IEnumerable<ActivitySetting>
                    >(
                        dbSettingsVodamep.adhGetItem("FilterLeistungsart"),
                        (System.Text.Json.JsonSerializerOptions?)null
                    );
            }
            catch
            {
                activitySettings = null;
            }

            vodamepSettings = new Settings()
            {
                EinrichtungsName = dbSettingsVodamep.adhGetItem(
                    "Einrichtungsname"
                ),
                EinrichtungsNummer = dbSettingsVodamep.adhGetItem(
                    "Einrichtungsnummer"
                ),
                FilterStationMandant = dbSettingsVodamep.adhGetItem(
                    "FilterStationMandant"
                ),
                ActivitySettings = activitySettings,
            };

            // Must be set before LoadLogsFromDb, because the query filters on it.
            BerichtTyp = dbSettingsVodamep.adhGetItem("BerichtTyp");
            await LoadLogsFromDb();
            StateHasChanged();
        }

        /// <summary>
        /// Reads the log rows for the current Mandant, SelectedDate year and BerichtTyp inside
        /// uow.GetTdLock, newest Zeitpunkt first, then keeps the first row per Monat. For example,
        /// a failed send for month 4 followed later by a successful one leaves only the successful
        /// row, so grid cell 4 turns green.
        /// </summary>
        private async Task LoadLogsFromDb()
        {
            using var uow = await dataContext.GetUow();
            var temp = await uow.GetTdLock(
                () =>
                    uow
                        .Context
                        .TblVodamepLogs
                        .Where(x =>
                            x.Mandant == vodamepSettings.EinrichtungsNummer
                            && x.Jahr == SelectedDate!.Value.Year
                            && BerichtTyp == x.BerichtTyp
                        )
                        .OrderByDescending(x => x.Zeitpunkt)
                        .ToListAsync()
            );

            // DistinctBy keeps the first element per key, so the descending order above decides
            // which row wins for each month.
            Logs = temp.DistinctBy(x => x.Monat).ToList();

            StateHasChanged();
        }

        /// <summary>
        /// Passed to StatLpReader as its error callback; each call appends one pair to Errors.
        /// </summary>
        private void AddErrorToErrors(Tuple<string, string> data)
        {
            Errors.Add(data);
        }

        /// <summary>
        /// Adds the Error bucket when the formatter produced none, then appends one entry per
        /// collected pair with Info set to "Person: " plus the name. The renderer groups by Info,
        /// so each person gets a separate heading. An empty Errors still leaves an empty Error
        /// list, which the renderer skips.
        /// </summary>
        private void AddErrorsToResult()
        {
            validationResultEntries ??= new();
            if (!validationResultEntries.TryGetValue(Severity.Error, out var v))
            {
                v = new ();
                validationResultEntries.Add(Severity.Error, v);
            }

            foreach (var item in Errors)
            {
                v.Add(
                    new VodaMepValidationEntry()
                    {
                        Info = "Person: " + item.Item1,
                        Message = item.Item2,
                        Value = String.Empty,
                    }
                );
            }
        }

        /// <summary>
        /// Clears every result field, including Logs, so callers must reload logs afterwards;
        /// StateHasChanged makes the cleared view appear at once.
        /// </summary>
        private void ResetView()
        {
            Errors = new ();
            Logs = new ();
            validationResultEntries = null;
            mohiReport = null;
            tbReport = null;
            statLpReport = null;
            ErrorMessage = String.Empty;
            Message = String.Empty;
            SendSuccesful = false;
            WithSend = false;
            StateHasChanged();
        }

        /// <summary>
        /// Resets the view, reads the report for SelectedDate's year and month, validates and
        /// formats it, and stores it for rendering. It sends only when write is true, the
        /// validation is valid and Endpunkt, Benutzer and Kennwort are all non-empty. It then
        /// clears the loading flag and reloads logs; an unknown BerichtTyp skips straight to that
        /// end.
        /// </summary>
        private async Task ValidateAndWrite(bool write = false)
        {
            if (!SelectedDate.HasValue)
            {
                return;
            }

            // ResetView sets validationResultEntries to null first, so the progress ring shows
            // while the report is read.
            ResetView();
            LoadingReport = true;
            StateHasChanged();
            if (write)
            {
                // Set after ResetView, which clears it; with an invalid report or missing settings
                // no send happens and SendSuccesful stays false, so the renderer shows the red
                // "nicht möglich" notice.
                WithSend = true;
            }

            // Read again from the settings rather than taken from the BerichtTyp field.
            var berichtTyp = dbSettingsVodamep.adhGetItem("BerichtTyp");

            if (berichtTyp == "StatLp")
            {
                var connectionString = await dataContext.GetConnectionString();
                // Only the StatLp reader takes the error callback, so only this branch merges
                // per-person errors into the result.
                var reader = new StatLpReader(
                    connectionString,
                    vodamepSettings,
                    AddErrorToErrors
                );
                // For StatLp the month comes from the rewrite in the SelectedDate setter: 12 for
                // past years, otherwise the month one before today.
                var report = await reader.Read(
                    SelectedDate!.Value.Year,
                    SelectedDate.Value.Month
                );

                var validationResult = report.Validate();
                var formatter =
                    new StatLpReportValidationResultFormatterBlazor(
                        Vodamep.StatLp.Validation.ResultFormatterTemplate.List
                    );
                // Replaces the null left by ResetView with the formatter's entries grouped by
                // severity.
                validationResultEntries = formatter.Format(
                    report,
                    validationResult
                );

                // Must run after the assignment above, which would otherwise replace the merged
                // errors.
                AddErrorsToResult();
                reportFrom = report.FromD;
                reportTo = report.ToD;
                statLpReport = report;

                if (write && validationResult.IsValid)
                {
                    var endpunkt = dbSettingsVodamep.adhGetItem("Endpunkt");
                    var benutzer = dbSettingsVodamep.adhGetItem("Benutzer");
                    var kennwort = dbSettingsVodamep.adhGetItem("Kennwort");
                    // When any of the three settings is empty the send is skipped without a log
                    // row or message.
                    if (
                        !String.IsNullOrEmpty(endpunkt)
                        && !String.IsNullOrEmpty(benutzer)
                        && !String.IsNullOrEmpty(kennwort)
                    )
                    {
                        // A non-empty Endpunkt that is not a valid absolute URI makes the Uri
                        // constructor throw before Send is called.
                        var sendResult = await report.Send(
                            new Uri(endpunkt),
                            benutzer,
                            kennwort
                        );
                        // Records the outcome of every attempted send, successful or not.
                        await Log(report, sendResult);
                    }
                }
            }
            else if (berichtTyp == "Mohi")
            {
                // Same flow as StatLp without the error callback, and with the HTML formatter
                // template instead of List.
                var connectionString = await dataContext.GetConnectionString();
                var reader = new MohiReader(
                    connectionString,
                    vodamepSettings
                );
                var report = await reader.Read(
                    SelectedDate!.Value.Year,
                    SelectedDate.Value.Month
                );

                var validationResult = report.Validate();
                var formatter =
                    new MohiReportValidationResultFormatterBlazor(
                        Vodamep.Mohi.Validation.ResultFormatterTemplate.HTML
                    );
                validationResultEntries = formatter.Format(
                    report,
                    validationResult
                );

                reportFrom = report.FromD;
                reportTo = report.ToD;
                mohiReport = report;

                if (write && validationResult.IsValid)
                {
                    var endpunkt = dbSettingsVodamep.adhGetItem("Endpunkt");
                    var benutzer = dbSettingsVodamep.adhGetItem("Benutzer");
                    var kennwort = dbSettingsVodamep.adhGetItem("Kennwort");
                    if (
                        !String.IsNullOrEmpty(endpunkt)
                        && !String.IsNullOrEmpty(benutzer)
                        && !String.IsNullOrEmpty(kennwort)
                    )
                    {
                        var sendResult = await report.Send(
                            new Uri(endpunkt),
                            benutzer,
                            kennwort
                        );
                        await Log(report, sendResult);
                    }
                }
            }
            else if (berichtTyp == "Tb")
            {
                // Same flow as the Mohi branch, using the Tb reader and Tb formatter.
                var connectionString = await dataContext.GetConnectionString();
                var reader = new TbReader(connectionString, vodamepSettings);
                var report = await reader.Read(
                    SelectedDate!.Value.Year,
                    SelectedDate.Value.Month
                );

                var validationResult = report.Validate();
                var formatter =
                    new TbReportValidationResultFormatterBlazor(
                        Vodamep.Tb.Validation.ResultFormatterTemplate.HTML
                    );
                validationResultEntries = formatter.Format(
                    report,
                    validationResult
                );

                reportFrom = report.FromD;
                reportTo = report.ToD;
                tbReport = report;

                if (write && validationResult.IsValid)
                {
                    var endpunkt = dbSettingsVodamep.adhGetItem("Endpunkt");
                    var benutzer = dbSettingsVodamep.adhGetItem("Benutzer");
                    var kennwort = dbSettingsVodamep.adhGetItem("Kennwort");
                    if (
                        !String.IsNullOrEmpty(endpunkt)
                        && !String.IsNullOrEmpty(benutzer)
                        && !String.IsNullOrEmpty(kennwort)
                    )
                    {
                        var sendResult = await report.Send(
                            new Uri(endpunkt),
                            benutzer,
                            kennwort
                        );
                        await Log(report, sendResult);
                    }
                }
            }

            // Clearing the flag lets the result section or an empty area replace the progress
            // ring.
            LoadingReport = false;
            StateHasChanged();
            // Needed because ResetView emptied Logs; after a send Log has already reloaded them,
            // so they are loaded twice in that case.
            await LoadLogsFromDb();
        }

        /// <summary>
        /// Stores one log row for a send and copies the send result into the view fields. The row's
        /// Jahr and Monat come from report.ToD, which are the keys the grid and its query use.
        /// </summary>
        private async Task Log(
            Vodamep.ReportBase.IReport report,
            Vodamep.SendResult sendResult
        )
        {
            // Null report or send result writes nothing and leaves the send fields as ResetView
            // set them.
            if (report == null || sendResult == null)
            {
                return;
            }

            var uow = await dataContext.GetUow();
            try
            {
                var adt = new TblVodamepLog()
                {
                    Mandant = report.Institution.Id,
                    Jahr = report.ToD.Year,
                    Monat = report.ToD.Month,
                    ErgebnisAnzahl = report.Persons.Count,
                    IsValid = sendResult.IsValid,
                    BerichtTyp = report.ReportType.ToString(),
                };
                // The row is committed before the message fields change, so a failing Commit
                // leaves Message, ErrorMessage and SendSuccesful untouched.
                uow.Context.Add(adt);
                await uow.Commit();

                if (!String.IsNullOrEmpty(sendResult?.Message))
                {
                    Message = sendResult.Message;
                }

                if (!String.IsNullOrEmpty(sendResult?.ErrorMessage))
                {
                    ErrorMessage = sendResult.ErrorMessage;
                }

                // A null or false IsValid both count as a failed send.
                if (!(sendResult?.IsValid ?? false))
                {
                    SendSuccesful = false;
                }
                else
                {
                    SendSuccesful = true;
                }

                // Reloads so the new row shows in the grid at once.
                await LoadLogsFromDb();
            }
            finally
            {
                // The finally block disposes the unit of work whether or not the insert succeeded.
                if (uow != null)
                {
                    uow.Dispose();
                }
            }
        }

        /// <summary>
        /// Maps the group key "Stays" to the heading "Aufenthalte"; every other key is shown
        /// unchanged.
        /// </summary>
        private string TranslateKeyToText(string key)
        {
            if (key == "Stays")
            {
                key = "Aufenthalte";
            }

            return key;
        }

        /// <summary>
        /// Builds the markup by hand: the toolbar with picker and two buttons, the twelve-month
        /// grid with legend, then either the result section or the loading ring. Sequence numbers
        /// are fixed per call site, so frames inside loops repeat the same number on every pass.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-1");
            builder.AddAttribute(2, "style", "height: calc(100% - 2rem)");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "flex flex-row gap-x-1");
            // StatLp picks only a year; the month label beside it shows the month chosen by the
            // setter's rewrite, since it cannot be picked here.
            if (dbSettingsVodamep?.adhGetItem("BerichtTyp") == "StatLp")
            {
                builder.OpenComponent<Fluent.FluentDatePicker>(5);
                builder.AddComponentParameter(6, "Label", "Jahr:");
                builder.AddComponentParameter(7, "AriaLabel", "To");
                builder.AddComponentParameter(
                    8,
                    "View",
                    Fluent.CalendarViews.Years
                );
                builder.AddComponentParameter(
                    9,
                    "Style",
                    "background: #ffd1a8;border: none; padding: 0;"
                );
                builder.AddComponentParameter(10, "Value", SelectedDate);
                // Routing changes through SelectedDate runs the setter's rewrite, ResetView and
                // log reload.
                builder.AddComponentParameter(
                    11,
                    "ValueChanged",
                    EventCallback.Factory.Create<DateTime?>(
                        this,
                        (DateTime? newValue) =>
                        {
                            SelectedDate = newValue;
                        }
                    )
                );
                builder.AddComponentParameter(
                    12,
                    "ValueExpression",
                    (Expression<Func<DateTime?>>)(() => SelectedDate)
                );
                builder.CloseComponent();
                builder.AddMarkupContent(
                    14,
                    "<label class=\"text-sm self-center\">Monat:</label>"
                );
                builder.OpenElement(15, "label");
                builder.AddAttribute(16, "class", "text-sm self-center");
                builder.AddContent(17, _selectedDate.Month);
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<Fluent.FluentDatePicker>(18);
                builder.AddComponentParameter(19, "Label", "Monat und Jahr:");
                builder.AddComponentParameter(20, "AriaLabel", "To");
                builder.AddComponentParameter(
                    21,
                    "View",
                    Fluent.CalendarViews.Months
                );
                builder.AddComponentParameter(
                    22,
                    "Style",
                    "background: #ffd1a8;border: none; padding: 0;"
                );
                builder.AddComponentParameter(23, "Value", SelectedDate);
                builder.AddComponentParameter(
                    24,
                    "ValueChanged",
                    EventCallback.Factory.Create<DateTime?>(
                        this,
                        (DateTime? newValue) =>
                        {
                            SelectedDate = newValue;
                        }
                    )
                );
                builder.AddComponentParameter(
                    25,
                    "ValueExpression",
                    (Expression<Func<DateTime?>>)(() => SelectedDate)
                );
                builder.CloseComponent();
            }

            // Checks without sending.
            builder.OpenComponent<Fluent.FluentButton>(26);
            builder.AddComponentParameter(
                27,
                "OnClick",
                EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
                    this,
                    () => ValidateAndWrite(false)
                )
            );
            builder.AddComponentParameter(28, "Class", "w-40");
            builder.AddAttribute(
                29,
                "ChildContent",
                (RenderFragment)(
                    content => content.AddMarkupContent(30, "Prüfen")
                )
            );
            builder.CloseComponent();

            // Checks and sends when the report is valid and the endpoint settings are complete.
            builder.OpenComponent<Fluent.FluentButton>(32);
            builder.AddComponentParameter(
                33,
                "OnClick",
                EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
                    this,
                    () => ValidateAndWrite(true)
                )
            );
            builder.AddComponentParameter(34, "Class", "w-40");
            builder.AddAttribute(
                35,
                "ChildContent",
                (RenderFragment)(
                    content => content.AddMarkupContent(36, "Prüfen und Senden")
                )
            );
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "grid grid-cols-4 pt-1 max-w-[70rem]");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "col-span-3");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "grid grid-cols-12 ");
            builder.AddAttribute(
                44,
                "style",
                "grid-template-columns: repeat(12, minmax(0, 1fr));"
            );
            // Header row of month numbers 1 to 12; the column of _selectedDate's month is
            // highlighted.
            for (var monthHeader = 1; monthHeader <= 12; monthHeader++)
            {
                builder.OpenElement(45, "div");
                builder.AddAttribute(
                    46,
                    "class",
                    "border border-slate-400 text-center "
                        + (
                            _selectedDate.Month == monthHeader
                                ? "text-primary-content bg-primary"
                                : ""
                        )
                );
                builder.AddAttribute(47, "style");
                builder.AddContent(48, monthHeader);
                builder.CloseElement();
            }

            // Status row below the headers: with twelve columns, these twelve cells wrap onto the
            // second line. For example, a valid log for month 3 with ErgebnisAnzahl 42 renders
            // cell 3 green with 42, and an invalid one renders it red.
            for (var month = 1; month <= 12; month++)
            {
                if (Logs?.Any(x => x.Monat == month) ?? false)
                {
                    var log = Logs.FirstOrDefault(x => x.Monat == month)!;
                    builder.OpenElement(49, "div");
                    builder.AddAttribute(
                        50,
                        "class",
                        log.IsValid!.Value
                            ? "border border-slate-400 text-center bg-green-300"
                            : "border border-slate-400 text-center bg-red-300"
                    );
                    builder.AddContent(51, log.ErgebnisAnzahl);
                    builder.CloseElement();
                }
                else
                {
                    // A month without a log still gets a bordered blank cell so later months stay
                    // in their columns.
                    builder.AddMarkupContent(
                        52,
                        "<div class=\"border border-slate-400 text-center\">&nbsp;</div>"
                    );
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            // Legend explaining that the number is the person count and the two colours.
            builder.AddMarkupContent(
                54,
                "<div class=\"flex flex-row pt-6 pl-2\"><div class=\"pr-1\">Anzahl Personen</div>"
                    + "<div class=\"bg-green-300 text-center w-14\">Erfolg</div>"
                    + "<div class=\"bg-red-300 text-center w-14\">Fehler</div></div>"
            );
            builder.CloseElement();

            // Shown once a check has run, even when it produced no entries.
            if (validationResultEntries != null)
            {
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "bg-white overflow-auto mt-2");
                builder.AddAttribute(57, "style", "max-height: calc(100vh - 15.3rem)");

                builder.OpenElement(58, "div");
                builder.AddAttribute(
                    59,
                    "class",
                    "text-lg font-bold sticky top-0 bg-white z-40"
                );
                builder.AddMarkupContent(60, "Validierung Datenmeldung ");
                builder.AddContent(61, vodamepSettings.EinrichtungsName);
                builder.AddContent(62, ", ");
                builder.AddContent(63, reportFrom.ToString("dd.MM.yyyy"));
                builder.AddContent(64, " - ");
                builder.AddContent(65, reportTo.ToString("dd.MM.yyyy"));
                builder.CloseElement();

                if (validationResultEntries.Count > 0)
                {
                    foreach (var entry in validationResultEntries)
                    {
                        // Severities with no non-empty message are skipped, such as the empty
                        // Error list AddErrorsToResult may create.
                        if (!entry.Value.Any(x => !string.IsNullOrEmpty(x.Message)))
                        {
                            continue;
                        }

                        builder.OpenElement(66, "div");
                        builder.AddAttribute(
                            67,
                            "class",
                            "pl-3 font-semibold sticky top-7 z-30 bg-white "
                                + (entry.Key == Severity.Error ? "!bg-red-200" : "")
                                + " "
                                + (entry.Key == Severity.Warning ? "!bg-orange-200" : "")
                                + "  "
                        );
                        switch (entry.Key)
                        {
                            case Severity.Error:
                                builder.AddMarkupContent(68, "<div>Fehler</div>");
                                break;
                            case Severity.Warning:
                                builder.AddMarkupContent(69, "<div>Warnung</div>");
                                break;
                            case Severity.Info:
                                builder.AddMarkupContent(70, "<div>Info</div>");
                                break;
                        }
                        builder.CloseElement();

                        builder.OpenElement(72, "div");
                        builder.AddAttribute(73, "class", "pl-6 bg-base-200");
                        builder.AddAttribute(74, "style", "padding-left: 1.5rem;");
                        // Sorting by Info before grouping makes the groups come out in
                        // alphabetical order, because GroupBy keeps the order in which keys first
                        // appear.
                        foreach (
                            var group in entry
                                .Value.OrderBy(x => x.Info)
                                .GroupBy(x => x.Info)
                        )
                        {
                            // Entries with empty or null Info are listed flat under the severity,
                            // without a group heading.
                            if (string.IsNullOrEmpty(group.Key))
                            {
                                foreach (var item in group)
                                {
                                    builder.OpenElement(75, "div");
                                    builder.AddContent(76, item.Message);
                                    builder.CloseElement();
                                }
                                continue;
                            }

                            builder.OpenElement(77, "div");
                            builder.AddAttribute(78, "class", "bg-base-100");
                            builder.OpenElement(79, "div");
                            builder.AddAttribute(
                                80,
                                "class",
                                "font-medium sticky bg-base-200 z-20"
                            );
                            // This offset keeps the group heading sticky below the title at top-0
                            // and the severity bar at top-7.
                            builder.AddAttribute(81, "style", "top: 3.25rem;");
                            builder.AddContent(82, TranslateKeyToText(group.Key));
                            builder.CloseElement();
                            builder.OpenElement(84, "div");
                            builder.AddAttribute(85, "class", "pl-3");
                            foreach (var item in group)
                            {
                                builder.OpenElement(86, "div");
                                builder.AddContent(87, item.Message);
                                builder.CloseElement();
                            }
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                }

                // Shown for every send run; the colour and notice depend only on SendSuccesful.
                if (WithSend)
                {
                    builder.OpenElement(88, "div");
                    builder.AddAttribute(
                        89,
                        "class",
                        "pl-3 font-semibold sticky top-7 mt-4 z-30 "
                            + (SendSuccesful ? "bg-green-200" : "bg-red-200")
                    );
                    builder.AddMarkupContent(90, "<div>Resultat Senden</div>");
                    builder.CloseElement();

                    builder.OpenElement(92, "div");
                    builder.AddAttribute(93, "class", "pl-6");
                    if (!string.IsNullOrEmpty(Message))
                    {
                        builder.OpenElement(94, "div");
                        builder.AddContent(95, Message);
                        builder.CloseElement();
                    }

                    if (!string.IsNullOrEmpty(ErrorMessage))
                    {
                        builder.OpenElement(96, "div");
                        builder.AddMarkupContent(97, "Fehler: ");
                        builder.AddContent(98, ErrorMessage);
                        builder.CloseElement();
                    }

                    // The green notice needs SendSuccesful, which only Log sets; a skipped send
                    // falls through to the red notice.
                    if (SendSuccesful)
                    {
                        builder.AddMarkupContent(
                            99,
                            "<div class=\"flex flex-row\"><svg xmlns=\"http://www.w3.org/2000/svg\" fill=\"none\" viewBox=\"0 0 24 24\" stroke-width=\"1.5\" stroke=\"currentColor\" class=\"size-6 stroke-green-700\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" d=\"M9 12.75 11.25 15 15 9.75M21 12a9 9 0 1 1-18 0 9 9 0 0 1 18 0Z\"></path></svg>"
                                + "<div>Senden war Erfolgreich</div></div>"
                        );
                    }
                    else
                    {
                        builder.AddMarkupContent(
                            100,
                            "<div class=\"flex flex-row\"><svg xmlns=\"http://www.w3.org/2000/svg\" fill=\"none\" viewBox=\"0 0 24 24\" stroke-width=\"1.5\" stroke=\"currentColor\" class=\"size-6 stroke-red-700\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" d=\"m9.75 9.75 4.5 4.5m0-4.5-4.5 4.5M21 12a9 9 0 1 1-18 0 9 9 0 0 1 18 0Z\"></path></svg>"
                                + "<div>Senden war nicht möglich! Beheben Sie die oben angezeigten Fehler.</div></div>"
                        );
                    }
                    builder.CloseElement();
                }

                builder.AddMarkupContent(
                    101,
                    "<div class=\"pl-3 font-semibold sticky top-7 mt-7 bg-primary text-primary-content z-40\"><div>Ergebnis</div></div>"
                );
                builder.OpenElement(102, "div");
                builder.AddAttribute(103, "class", "pl-6");
                builder.AddAttribute(104, "style", "padding-left: 1.5rem;");
                // Reads the report field that matches the current setting; for a mismatched or
                // unknown type the section stays empty.
                switch (dbSettingsVodamep?.adhGetItem("BerichtTyp"))
                {
                    case "StatLp":
                        if (statLpReport != null)
                        {
                            builder.AddMarkupContent(105, "<div>Liste der Personen</div>");
                            // Lists persons sorted by FamilyName, then GivenName.
                            foreach (
                                var person in statLpReport
                                    .Persons.OrderBy(x => x.FamilyName)
                                    .ThenBy(x => x.GivenName)
                            )
                            {
                                builder.OpenElement(106, "div");
                                builder.AddContent(
                                    107,
                                    "- " + person.FamilyName + " " + person.GivenName
                                );
                                builder.CloseElement();
                            }
                        }
                        break;
                    case "Mohi":
                        if (mohiReport != null)
                        {
                            builder.OpenElement(108, "div");
                            builder.AddContent(
                                109,
                                $"Anzahl Personen: {mohiReport.Persons.Count}"
                            );
                            builder.CloseElement();
                            // Total of HoursPerMonth over all activities of the report.
                            builder.OpenElement(111, "div");
                            builder.AddContent(
                                112,
                                $"Anzahl Stunden: {mohiReport.Activities.Sum(x => x.HoursPerMonth)}"
                            );
                            builder.CloseElement();
                        }
                        break;
                    case "Tb":
                        if (tbReport != null)
                        {
                            builder.OpenElement(113, "div");
                            builder.AddContent(
                                114,
                                $"Anzahl Personen: {tbReport.Persons.Count}"
                            );
                            builder.CloseElement();
                            builder.OpenElement(116, "div");
                            builder.AddContent(
                                117,
                                $"Anzahl Stunden: {tbReport.Activities.Sum(x => x.HoursPerMonth)}"
                            );
                            builder.CloseElement();
                        }
                        break;
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (LoadingReport)
            {
                // Progress ring shown while a check runs and no result exists yet.
                builder.OpenElement(118, "div");
                builder.AddAttribute(
                    119,
                    "class",
                    "grid grid-cols-1 place-items-center pt-4"
                );
                builder.OpenComponent<Fluent.FluentProgressRing>(120);
                builder.CloseComponent();
                builder.AddMarkupContent(122, "<div>Lade Bericht ...</div>");
                builder.CloseElement();
            }

            // Closes the outer container opened at the top.
            builder.CloseElement();
        }
    }
}
