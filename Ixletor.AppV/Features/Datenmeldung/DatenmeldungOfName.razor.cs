/*
 * Lets the user pick a month and year, build the report type named in per-name settings (StatLp,
 * Mohi or Tb), validate it, show the validation entries grouped by severity, and optionally send
 * the report and log the send. OnParametersSetAsync leads to LoadSettings, which reads the
 * settings stored under the component's name into vodamepSettings and BerichtTyp and then loads
 * the send logs. ValidateAndWrite clears earlier results through ResetView, reads the report from
 * the database, then validates, formats and may send it. The report fields, validation entries,
 * collected errors and send flags are shared state that ResetView clears. Year and month choices
 * go through the SelectedDate setter, which also resets the view and reloads the logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using FluentValidation;

using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;

using Ixletor.App.Legacy;
using Ixletor.AppV.Helpers;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

using dalnono;

using Vodamep;
using Vodamep.Mohi.Model;
using Vodamep.Mohi.Validation;
using Vodamep.StatLp.Model;
using Vodamep.StatLp.Validation;
using Vodamep.Tb.Model;
using Vodamep.Tb.Validation;

namespace Ixletor.AppV.Features.Datenmeldung
{
  public partial class DatenmeldungOfName : ComponentBase
  {
    /// <summary>
    /// Settings are loaded again only when this value differs from currentName.
    /// </summary>
    [Parameter]
    public string VodamepName { get; set; } = string.Empty;

    [Inject]
    public Services.IDialogService DialogService { get; set; }

    /// <summary>
    /// Starts one month before today and keeps today's day of month.
    /// </summary>
    private DateTime _selectedDate { get; set; } = DateTime.Today.AddMonths(-1);

    /// <summary>
    /// The setter ignores null and unchanged values and applies the StatLp year rule before storing
    /// the date.
    /// </summary>
    private DateTime? SelectedDate
    {
      get => _selectedDate;
      set
      {
        if (value.HasValue && value.HasValue && value.Value != _selectedDate)
        {
          // Until settings are loaded, this compares null with "StatLp" and is false, so no year
          // rule applies.
          if (dbSettingsVodamep?.adhGetItem("BerichtTyp") == "StatLp")
          {
            // A current or future year falls back to one month before today, and a past year Y
            // becomes 31 December of Y, so a StatLp selection always covers a whole earlier year
            // or the most recent month.
            if (value.Value.Year == DateTime.Now.Year || value.Value.Year > DateTime.Now.Year)
            {
              value = DateTime.Today.AddMonths(-1);
            }
            else
            {
              value = new DateTime(value.Value.Year, 12, 31);
            }
          }

          // The logs are filtered by year. Resetting the view empties them, so they are loaded
          // again in both cases.
          if (_selectedDate.Year != value.Value.Year)
          {
            _selectedDate = value.Value;
            ResetView();
            LoadLogsFromDb();
          }
          else
          {
            _selectedDate = value.Value;
            ResetView();
            LoadLogsFromDb();
          }
        }
      }
    }
    /// <summary>
    /// Holds the name whose settings are loaded, so repeated parameter sets with the same name do
    /// nothing.
    /// </summary>
    private string currentName = string.Empty;

    [Inject]
    private DataContext dataContext { get; set; }

    [Inject]
    private ISettingService settingService { get; set; }

    private Settings vodamepSettings { get; set; }

    private string BerichtTyp { get; set; } = string.Empty;

    private Db.BasPar dbSettingsVodamep { get; set; }

    private bool LoadingReport { get; set; }

    /// <summary>
    /// Holds at most one log per month, the newest, for the selected year.
    /// </summary>
    private List<TblVodamepLog> Logs { get; set; } = new List<TblVodamepLog>();

    /// <summary>
    /// Holds (person, message) pairs that the StatLp reader reports through AddErrorToErrors.
    /// </summary>
    private List<Tuple<string, string>> Errors { get; set; } = new List<Tuple<string, string>>();

    /// <summary>
    /// Stays null until a report has been validated, and ResetView sets it back to null.
    /// </summary>
    private Dictionary<Severity, List<VodaMepValidationEntry>> validationResultEntries { get; set; }

    private DateTime reportFrom { get; set; }

    private DateTime reportTo { get; set; }

    private MohiReport mohiReport { get; set; }

    private TbReport tbReport { get; set; }

    private StatLpReport statLpReport { get; set; }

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
      dbSettingsVodamep = null;

      ResetView();

      // Settings are looked up under the key "VodamepSettings:" followed by the name.
      dbSettingsVodamep = await settingService.EinstellungBasPar("VodamepSettings:" + VodamepName, tdcEinstellung.Wahr);
      IEnumerable<ActivitySetting> activitySettings;

      try
      {
        // FilterLeistungsart holds a JSON list of ActivitySetting. Any failure while
        // deserializing, including a missing item, leaves ActivitySettings null instead of
        // stopping the load.
        activitySettings = System.Text.Json.JsonSerializer.Deserialize<IEnumerable<ActivitySetting>>(dbSettingsVodamep.adhGetItem("FilterLeistungsart"));
      }
      catch
      {
        activitySettings = null;
      }

      vodamepSettings = new Settings
      {
        EinrichtungsName = dbSettingsVodamep.adhGetItem("Einrichtungsname"),
        EinrichtungsNummer = dbSettingsVodamep.adhGetItem("Einrichtungsnummer"),
        FilterStationMandant = dbSettingsVodamep.adhGetItem("FilterStationMandant"),
        ActivitySettings = activitySettings,
      };

      // LoadLogsFromDb filters by this value, while ValidateAndWrite reads the report type from
      // the settings again.
      BerichtTyp = dbSettingsVodamep.adhGetItem("BerichtTyp");

      await LoadLogsFromDb();

      StateHasChanged();
    }
    /// <summary>
    /// Loads the logs for the institution number, selected year and report type, newest first.
    /// DistinctBy keeps the first, newest, row of each month: two rows for month 3 become the later
    /// one.
    /// </summary>
    private async Task LoadLogsFromDb()
    {
      List<TblVodamepLog> logs;
      using (var uow = await dataContext.GetUow())
      {
        List<TblVodamepLog> logs1 = await uow.GetTdLock(() => uow.Context.TblVodamepLogs
          .Where(x => x.Mandant == vodamepSettings.EinrichtungsNummer && x.Jahr == SelectedDate!.Value.Year && BerichtTyp == x.BerichtTyp)
          .OrderByDescending(x => x.Zeitpunkt)
          .ToListAsync()
        );
        logs = logs1;
        Logs = logs.DistinctBy(x => x.Monat).ToList();
        StateHasChanged();
      }
    }

    /// <summary>
    /// Passed to the StatLp reader as its error callback.
    /// </summary>
    private void AddErrorToErrors(Tuple<string, string> data)
    {
      Errors.Add(data);
    }

    /// <summary>
    /// Appends the collected reader errors to the Error list, creating the dictionary and the list
    /// if they are missing, with Info set to "Person: " plus the first tuple item.
    /// </summary>
    private void AddErrorsToResult()
    {
      validationResultEntries ??= [];

      if (!validationResultEntries.TryGetValue(Severity.Error, out var errorEntries))
      {
        errorEntries = [];
        validationResultEntries.Add(Severity.Error, errorEntries);
      }

      foreach (var error in Errors)
      {
        errorEntries.Add(new VodaMepValidationEntry
        {
          Info = "Person: " + error.Item1,
          Message = error.Item2,
          Value = string.Empty
        });
      }

    }

    /// <summary>
    /// Clears results, errors, logs and send flags, so nothing shown belongs to an earlier
    /// selection.
    /// </summary>
    private void ResetView()
    {
      Errors = [];
      Logs = [];
      validationResultEntries = null;
      mohiReport = null;
      tbReport = null;
      statLpReport = null;
      ErrorMessage = string.Empty;
      Message = string.Empty;
      SendSuccesful = false;
      WithSend = false;
      StateHasChanged();
    }

    /// <summary>
    /// With write false this only reads and validates. With write true it also sends a valid report
    /// and logs the send.
    /// </summary>
    private async Task ValidateAndWrite(bool write = false)
    {
      if (!SelectedDate.HasValue)
      {
        return;
      }

      ResetView();
      // The flag is rendered before the first await, so a loading state appears while the report
      // is read.
      LoadingReport = true;
      StateHasChanged();

      if (write)
      {
        WithSend = true;
      }

      try
      {
        // A report type that matches no case builds nothing, and the logs are then only reloaded.
        switch (dbSettingsVodamep!.adhGetItem("BerichtTyp"))
        {
          case "StatLp":
            {
              var connectionString = await dataContext.GetConnectionString();
              var reader = new StatLpReader(connectionString, vodamepSettings, AddErrorToErrors);
              var report = await reader.Read(SelectedDate.Value.Year, SelectedDate.Value.Month);
              var validationResult = report.Validate();
              var resultFormatter = new StatLpReportValidationResultFormatterBlazor(Vodamep.StatLp.Validation.ResultFormatterTemplate.List, false);
              validationResultEntries = resultFormatter.Format(report, validationResult);
              // Only the StatLp reader receives the error callback, so only this case merges
              // reader errors into the result.
              AddErrorsToResult();
              reportFrom = report.FromD;
              reportTo = report.ToD;
              statLpReport = report;
              // IsValid comes from report.Validate alone, and entries added by AddErrorsToResult
              // are shown but are not part of this check.
              if (write && validationResult.IsValid)
              {
                var endpoint = dbSettingsVodamep.adhGetItem("Endpunkt");
                var username = dbSettingsVodamep.adhGetItem("Benutzer");
                var password = dbSettingsVodamep.adhGetItem("Kennwort");

                // If the endpoint, user or password is missing, nothing is sent and no log row is
                // written.
                if (!string.IsNullOrEmpty(endpoint) && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                {
                  var sendResult = await report.Send(new Uri(endpoint), username, password);
                  await Log(report, sendResult);
                }
              }
            }
            break;
          // Mohi follows the StatLp flow with an HTML formatter template and without reader error
          // collection.
          case "Mohi":
            {
              var connectionString = await dataContext.GetConnectionString();
              var reader = new MohiReader(connectionString, vodamepSettings);
              var report = await reader.Read(SelectedDate.Value.Year, SelectedDate.Value.Month);
              var validationResult = report.Validate();
              var resultFormatter = new MohiReportValidationResultFormatterBlazor(Vodamep.Mohi.Validation.ResultFormatterTemplate.HTML, false);
              validationResultEntries = resultFormatter.Format(report, validationResult);
              reportFrom = report.FromD;
              reportTo = report.ToD;
              mohiReport = report;
              if (write && validationResult.IsValid)
              {
                var endpoint = dbSettingsVodamep.adhGetItem("Endpunkt");
                var username = dbSettingsVodamep.adhGetItem("Benutzer");
                var password = dbSettingsVodamep.adhGetItem("Kennwort");

                if (!string.IsNullOrEmpty(endpoint) && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                {
                  var sendResult = await report.Send(new Uri(endpoint), username, password);
                  await Log(report, sendResult);
                }
              }
            }
            break;
          // Tb follows the same flow as Mohi with its own reader and formatter.
          case "Tb":
            {
              var connectionString = await dataContext.GetConnectionString();
              var reader = new TbReader(connectionString, vodamepSettings);
              var report = await reader.Read(SelectedDate.Value.Year, SelectedDate.Value.Month);
              var validationResult = report.Validate();
              var resultFormatter = new TbReportValidationResultFormatterBlazor(Vodamep.Tb.Validation.ResultFormatterTemplate.HTML, false);
              validationResultEntries = resultFormatter.Format(report, validationResult);
              reportFrom = report.FromD;
              reportTo = report.ToD;
              tbReport = report;
              if (write && validationResult.IsValid)
              {
                var endpoint = dbSettingsVodamep.adhGetItem("Endpunkt");
                var username = dbSettingsVodamep.adhGetItem("Benutzer");
                var password = dbSettingsVodamep.adhGetItem("Kennwort");

                if (!string.IsNullOrEmpty(endpoint) && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                {
                  var sendResult = await report.Send(new Uri(endpoint), username, password);
                  await Log(report, sendResult);
                }
              }
            }
            break;
        }
      }
      catch (Exception ex)
      {
        // An exception from reading, validating or sending appears as an error dialog, and the
        // code after the catch still clears the loading flag and reloads the logs.
        await DialogService.Show(new Components.DialogTextContent(ex.Message), Ixletor.Shared.Messages.DialogResult.Error);
      }
      LoadingReport = false;
      StateHasChanged();

      // Reloads the logs so that a row written by Log appears in the list.
      await LoadLogsFromDb();
    }

    /// <summary>
    /// Set when ValidateAndWrite runs with write true, and cleared by ResetView.
    /// </summary>
    private bool WithSend { get; set; } = false;

    private string Message { get; set; }

    private string ErrorMessage { get; set; }

    private bool SendSuccesful { get; set; } = false;

    /// <summary>
    /// Writes one log row per send, valid or not, then copies the send result's messages and
    /// validity into the display state. A null report or result writes nothing.
    /// </summary>
    private async Task Log(Vodamep.ReportBase.IReport report, Vodamep.SendResult sendResult)
    {
      if (report is null || sendResult is null)
      {
        return;
      }

      // The unit of work is disposed in the finally block even if the commit throws.
      var uow = await dataContext.GetUow();
      try
      {
        var dataLog = new TblVodamepLog
        {
          Mandant = report.Institution.Id,
          Jahr = report.ToD.Year,
          Monat = report.ToD.Month,
          ErgebnisAnzahl = report.Persons.Count,
          IsValid = sendResult.IsValid,
          BerichtTyp = report.ReportType.ToString(),
        };
        uow.Context.Add(dataLog);

        await uow.Commit();

        if (!string.IsNullOrEmpty(sendResult?.Message))
        {
          Message = sendResult.Message;
        }

        if (!string.IsNullOrEmpty(sendResult?.ErrorMessage))
        {
          ErrorMessage = sendResult.ErrorMessage;
        }

        // A null or invalid result counts as not successful.
        if (!(sendResult?.IsValid ?? false))
        {
          SendSuccesful = false;
        }
        else
        {
          SendSuccesful = true;
        }
        await LoadLogsFromDb();
      }
      finally
      {
        uow?.Dispose();
      }
    }

    /// <summary>
    /// Maps "Stays" to "Aufenthalte" and returns every other key unchanged.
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
    /// Text that is not a number is ignored. Otherwise the current month is kept and the day set to
    /// 1, so month 7 with input Y gives 1 July Y.
    /// </summary>
    private void HandleYearChange(string yearString)
    {
      if (int.TryParse(yearString, out int year))
      {
        // Setzt das Datum auf den gewählten Monat im neuen Jahr
        SelectedDate = new DateTime(year, _selectedDate.Month, 1);
      }
    }

    /// <summary>
    /// A month outside 1 to 12 makes the DateTime constructor throw ArgumentOutOfRangeException.
    /// </summary>
    private void SelectMonth(int month)
    {
      SelectedDate = new DateTime(_selectedDate.Year, month, 1);
    }
  }
}
