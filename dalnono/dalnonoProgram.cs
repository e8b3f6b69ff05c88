/*
 * Builds one monthly report of the type chosen on the command line (StatLp, Mohi or Tb) from a SQL
 * Server database and checks it with its validator. It prints the formatted validation result,
 * plus a person list or person and hour totals. A report is sent to the configured address and the
 * send result logged only when an address is usable and validation passed. Year and month default
 * to the previous calendar month. When DebugDir is set, the report is also written there as a
 * file.
 */
using FluentValidation;
using PowerArgs;
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Vodamep;
using Vodamep.Mohi.Model;
using Vodamep.Mohi.Validation;
using Vodamep.ReportBase;
using Vodamep.StatLp.Model;
using Vodamep.StatLp.Validation;
using Vodamep.Tb.Model;
using Vodamep.Tb.Validation;

namespace dalnono
{
    [ArgExceptionBehavior(ArgExceptionPolicy.StandardExceptionHandling)]
    [ArgDescription( "dalnono: Vorarlberger-Daten-Meldungs-Programm" )]
    public class dalnonoProgram : Args
    {
        /// <summary>
        /// Each branch follows the same order: read, validate, print messages, send and log, write
        /// the debug file, then print the summary.
        /// </summary>
        public async Task Main()
        {

            // A Year of 0 means "not given"; the previous month's year is used so that a run in
            // January reports December of the prior year.
            int year = this.Year;
            if (year == 0)
            {
                year = DateTime.Today.AddMonths(-1).Year;
            }

            // Month is resolved independently of Year, so passing only Month keeps the previous
            // month's year.
            int month = this.Month;
            if (month == 0)
            {
                month = DateTime.Today.AddMonths(-1).Month;
            }

            string connectionstring = this.GetSqlServerCS();
            // Deserializing a null or malformed settings string throws before any report work
            // starts.
            Settings settings = JsonSerializer.Deserialize<Settings>(this.SettingsAsJson);
            // An empty result disables sending in every branch below.
            string address = GetAddress();


            Console.WriteLine("# Erstellen der Datenmeldung " + settings.EinrichtungsName);

            if (this.Type == ReportType.StatLp)
            {

                var reader = new StatLpReader(connectionstring, settings);
                var report = await reader.Read(year, month);
                var validationResult = report.Validate();
                var formatter = new StatLpReportValidationResultFormatter(Vodamep.StatLp.Validation.ResultFormatterTemplate.Text);
                WriteMessage(formatter.Format(report, validationResult));

                // Sending is skipped for invalid reports even when an address is configured;
                // `.Result` blocks until the send completes, and the result is logged through the
                // same connection string.
                if (!string.IsNullOrEmpty(address) && validationResult.IsValid)
                {
                    SendResult result = report.Send(new Uri(address), this.AddressUser, this.AddressPassword).Result;
                    new LogWriter(connectionstring).Log(report, result);
                }

                if (ShouldWriteDebugFile())
                {
                    // Writes the report as ordered by AsSorted into DebugDir and prints the path
                    // that WriteToPath returns.
                    string debugpath = report.AsSorted().WriteToPath(DebugDir, true);
                    Console.WriteLine("~~~~~~~~~~[ Debug-Datei " + debugpath + " erstellt ]~~~~~~~~~~");
                }

                Console.WriteLine("");
                Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
                Console.WriteLine("# Liste der Personen");
                Console.WriteLine($"Anzahl: {report.Persons.Count}");
                // Names are listed by family name, with given name breaking ties.
                foreach (var person in report.Persons.OrderBy(x => x.FamilyName).ThenBy(x => x.GivenName))
                {
                    Console.WriteLine("- " + person.FamilyName + " " + person.GivenName);
                }
                Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
            }
            else if (this.Type == ReportType.Mohi)
            {
                var reader = new MohiReader(connectionstring, settings);
                var report = await reader.Read(year, month);
                var validationResult = report.Validate();
                var formatter = new MohiReportValidationResultFormatter(Vodamep.Mohi.Validation.ResultFormatterTemplate.Text);
                WriteMessage(formatter.Format(report, validationResult));

                if (!string.IsNullOrEmpty(address) && validationResult.IsValid)
                {
                    SendResult result = report.Send(new Uri(address), this.AddressUser, this.AddressPassword).Result;
                    new LogWriter(connectionstring).Log(report, result);
                }

                if (ShouldWriteDebugFile())
                {
                    string debugpath = report.AsSorted().WriteToPath(DebugDir, true);
                    Console.WriteLine("~~~~~~~~~~[ Debug-Datei " + debugpath + " erstellt ]~~~~~~~~~~");
                }

                Console.WriteLine("");
                Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
                Console.WriteLine("# Ergebnis");
                Console.WriteLine($"Anzahl Personen: {report.Persons.Count}");
                // Total hours are the sum of HoursPerMonth over every activity in the report.
                Console.WriteLine($"Anzahl Stunden: {report.Activities.Select(x => x.HoursPerMonth).Sum()}");

                Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
            }
            else if (this.Type == ReportType.Tb)
            {
                var reader = new TbReader(connectionstring, settings);
                var report = await reader.Read(year, month);
                var validationResult = report.Validate();
                var formatter = new TbReportValidationResultFormatter(Vodamep.Tb.Validation.ResultFormatterTemplate.Text);
                WriteMessage(formatter.Format(report, validationResult));

                if (!string.IsNullOrEmpty(address) && validationResult.IsValid)
                {
                    SendResult result = report.Send(new Uri(address), this.AddressUser, this.AddressPassword).Result;
                    new LogWriter(connectionstring).Log(report, result);
                }

                if (ShouldWriteDebugFile())
                {
                    string debugpath = report.AsSorted().WriteToPath(DebugDir, true);
                    Console.WriteLine("~~~~~~~~~~[ Debug-Datei " + debugpath + " erstellt ]~~~~~~~~~~");
                }

                Console.WriteLine("");
                Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
                Console.WriteLine("# Ergebnis");
                Console.WriteLine($"Anzahl Personen: {report.Persons.Count}");
                // Same totals as the Mohi branch, computed from the Tb report's persons and
                // activities.
                Console.WriteLine($"Anzahl Stunden: {report.Activities.Select(x => x.HoursPerMonth).Sum()}");
                Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
            }
            else
            {
                // Any other ReportType value only prints this notice; nothing is read, validated
                // or sent.
                Console.WriteLine("Es sind nur die Meldungstypen 'StatLp', 'Mohi' und 'TB' implementiert");
            }

        }


        /// <summary>
        /// Returns "" unless both Address and AddressUser are non-empty. Otherwise the address is
        /// trimmed and given a trailing slash, e.g. " host/api " becomes "host/api/", while
        /// "host/api/" stays unchanged.
        /// </summary>
        private string GetAddress()
        {
            string address = "";
            if (!string.IsNullOrEmpty(this.Address) && !string.IsNullOrEmpty(this.AddressUser))
            {
                address = this.Address.Trim();
                address = address.EndsWith("/") ? address : address + "/";
            }
            return address;
        }

        /// <summary>
        /// Despite its name this has a side effect: it creates DebugDir when that directory is
        /// missing, so the later write has a target.
        /// </summary>
        private bool ShouldWriteDebugFile()
        {
            var result = !string.IsNullOrEmpty(this.DebugDir);
            if (result && !Directory.Exists(DebugDir))
            {
                Directory.CreateDirectory(DebugDir);
            }
            return result;
        }

        /// <summary>
        /// Matching is case-insensitive and also hits substrings. For example, "fehlerhaft" becomes
        /// the FEHLER banner followed by "haft". The second Replace does not re-scan text inserted
        /// by the first.
        /// </summary>
        private void WriteMessage(string message)
        {
            Console.WriteLine("");
            Console.WriteLine(message
                .Replace("Fehler", "~~~~~~~~~~[ FEHLER ]~~~~~~~~~~", StringComparison.OrdinalIgnoreCase)
                .Replace("Warnung", "~~~~~~~~~~[ Warnung ]~~~~~~~~~", StringComparison.OrdinalIgnoreCase));
        }
    }
}
