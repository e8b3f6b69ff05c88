/*
 * Builds a StatLpReport by querying a SQL Server care database through Dapper, reading one person
 * and one form field at a time. Read drives the whole process. FillStays must run first, because
 * FillPersons and the admission loop take their person IDs from report.Stays. For every grouped
 * stay, Read then creates an admission, a leaving when the group has an end, and finance and
 * care-level attributes limited to the part of the group inside the report window. Each Fill
 * method opens and disposes its own SqlConnection, and the report object they all add to is the
 * only state they share.
 */
using System.Data;
using Dapper;
using Vodamep.StatLp.Model;
using System.Data.SqlClient;

namespace dalnono
{

    /// <summary>
    /// Reads one year of long-term care data, from January up to the requested month, from the
    /// home's database into a StatLpReport.
    /// </summary>
    public class StatLpReader
    {
        /// <summary>
        /// Used by every Fill method to open a fresh SqlConnection; the instance never holds an
        /// open connection.
        /// </summary>
        private readonly string _connectionstring;
        /// <summary>
        /// Supplies the institution id and name for the report header, and the station Mandant
        /// pattern that FillStays filters on.
        /// </summary>
        private readonly Settings _settings;
        /// <summary>
        /// Tolerance in days that the tblSenior2 lookups allow between the admission or leaving
        /// date and the start of an attribute row.
        /// </summary>
        const int _offsetDays = 3;
        /// <summary>
        /// Item1 of each tuple is the person name and Item2 is the error text.
        /// </summary>
        private readonly System.Action<Tuple<string, string>>? _logger;
        /// <summary>
        /// Only stores its arguments. Nothing touches the database until Read is called.
        /// </summary>
        public StatLpReader(string connectionstring, Settings settings, System.Action<Tuple<string, string>>? logger = null)
        {
            _connectionstring = connectionstring;
            _settings = settings;
            _logger = logger;
        }

        /// <summary>
        /// Sends the error to the logger when one is given; otherwise it goes to the console.
        /// </summary>
        private void WriteError(string personName, string message)
        {
            if (_logger != null)
            {
                _logger?.Invoke(new Tuple<string, string>(personName, message));
            }
            else
            {
                // A null person name prints as empty text in the interpolated string.
                System.Console.WriteLine($"~~~~~~~~~~[ FEHLER ]~~~~~~~~~~ bei {personName}: {message}");
            }
        }

        /// <summary>
        /// Fills the report in a fixed order: header, stays, persons, then per person the
        /// admissions, leavings and attributes. Read(2024, 3) covers 1 Jan 2024 to 31 Mar 2024 at
        /// 23:59. Grouping errors are logged per person. Exceptions thrown by the Fill calls inside
        /// the loop are not caught here and end the whole Read.
        /// </summary>
        public async Task<StatLpReport> Read(int year, int month)
        {
            // The institution data comes from the settings alone; no query is made for it.
            var report = new StatLpReport();
            report.Institution = new Institution()
            {
                Id = _settings.EinrichtungsNummer,
                Name = _settings.EinrichtungsName,
            };
            report.FromD = new DateTime(year, 1, 1);
            // The report ends on the last day of the requested month at 23:59, so stays ending
            // during that day are still inside the window.
            report.ToD = new DateTime(year, month, 1).LastDateInMonth().Date.AddHours(23).AddMinutes(59);

            await FillStays(report);
            await FillPersons(report);
            // Person IDs come only from stays that FillStays kept after grouping and clipping, so
            // a person whose grouping already failed there never reaches this loop.
            foreach (var personId in report.Stays.Select(x => x.PersonId).Distinct())
            {
                // If grouping fails, the array stays empty, so this person gets no admissions,
                // leavings or attributes, but the remaining persons are still processed.
                var groupedPersonId = System.Array.Empty<GroupedStay>();
                try
                {
                    groupedPersonId = report.GetGroupedStays(personId, GroupedStay.SameTypeGroupMode.DateAndType).ToArray();
                }
                catch (Exception ex)
                {
                    // The name can be null if the person row is missing. WriteError then logs it
                    // with an empty name.
                    string personName = report.Persons.Where(x => x.Id == personId).Select(x => x.FamilyName + " " + x.GivenName).FirstOrDefault();
                    WriteError(personName, ex.Message);
                }
                if (groupedPersonId.Any())
                {
                    foreach (var groupedStay in groupedPersonId)
                    {
                        // Each group gets one admission, dated at the group's start even when that
                        // start lies before report.FromD; only the attribute period below is
                        // clipped to the window.
                        var admission = new Admission()
                        {
                            PersonId = personId,
                            AdmissionDateD = groupedStay.From,
                        };
                        await FillAdmission(admission);
                        report.AddAdmission(admission);

                        // A group with no end date gets no leaving record.
                        if (groupedStay.To != null)
                        {
                            var leaving = new Leaving()
                            {
                                PersonId = personId,
                                LeavingDateD = groupedStay.To.Value,
                            };
                            // FillLeaving throws when no real-room stay ends on this day, and that
                            // exception leaves Read as well.
                            await FillLeaving(leaving);
                            report.AddLeaving(leaving);
                        }
                        // Attributes are read only for the part of the group inside the report
                        // window. An open group runs to the report end.
                        var calcFrom = groupedStay.From < report.FromD ? report.FromD : groupedStay.From;
                        // Example: in Read(2025, 6), a group from 10 Nov 2024 with no end gives
                        // calcFrom 1 Jan 2025 and calcTo 30 Jun 2025 at 23:59.
                        var calcTo = groupedStay.To ?? report.ToD;
                        // Finance is read for every group whatever its year, unlike the care-level
                        // readers below.
                        await FillPersonAttributesFinanzierung(report, personId, calcFrom, calcTo);
                        // The year of the clipped start picks the care-allowance source. Before
                        // 2025 it comes from form fields; from 2025 on it comes from the stored
                        // care levels.
                        if (calcFrom.Year < 2025)
                        {
                            // calcFrom is never earlier than report.FromD, which is 1 January of
                            // the requested year. So reports for 2025 or later never take this
                            // branch, and reports for 2026 or later also skip the
                            // FillPersonAttributesArge call below.
                            await FillPersonAttributesPflegegeldBefore2025(report, personId, calcFrom, calcTo);
                        }
                        else
                        {
                            await FillPersonAttributesPflegegeld(report, personId, calcFrom, calcTo);
                        }
                        // The additional care level is reported only for periods that start before
                        // 2026.
                        if (calcFrom.Year < 2026)
                        {
                            await FillPersonAttributesArge(report, personId, calcFrom, calcTo);
                        }
                    }
                }
            }

            // FillPersons ran before the loop, so a person whose admissions could not be grouped
            // is still in report.Persons.
            return report;
        }

        /// <summary>
        /// Row shape of the stay query. Dapper fills it by matching column names to the record's
        /// constructor parameters. AufnahmeArt arrives as null when the column is null.
        /// </summary>
        public record DbStayResult(int SeniorId, DateTime VonDatum, DateTime BisDatum, string AufnahmeArt);

        /// <summary>
        /// Reads in two steps: first the IDs of persons with a qualifying stay in the window, then
        /// every qualifying stay of those persons. Each person's stays are then mapped to admission
        /// types, sorted, grouped and added to report.Stays.
        /// </summary>
        async private Task FillStays(StatLpReport report)
        {
            // A null setting becomes an empty string. The value is used as a SQL LIKE pattern, so
            // % and _ in it act as wildcards, and stays on stations with no Mandant pass whatever
            // it holds.
            var mandant = string.IsNullOrEmpty(_settings.FilterStationMandant) ? string.Empty : _settings.FilterStationMandant;
            // This depends on the local clock, so the same arguments can give different stays on
            // different run dates.
            var lastMonthDate = DateTime.Now.AddMonths(-1).LastDateInMonth();
            var from = report.FromD;
            // Stays are read only up to the end of the previous calendar month, even if the
            // requested month lies later. For a run in March 2025 asking for December 2025, the
            // cut-off becomes 28 Feb 2025 at 23:59 instead of 31 Dec.
            var to = report.ToD <= lastMonthDate ? report.ToD : lastMonthDate;
            using (var connection = new SqlConnection(_connectionstring))
            {
                connection.Open();
                // Overlap test: a stay is kept unless it starts after @To or ends before @From, so
                // a stay from 20 Dec 2023 to 5 Jan 2024 counts for a window starting 1 Jan 2024.
                // (sb.Status & 1) = 1 keeps only rows with the lowest status bit set. The inner
                // join drops stays in rooms whose imaginaer flag is nonzero.
                var sql = $"SELECT DISTINCT sb.SeniorID\nFROM tblSeniorBelegung sb \nINNER JOIN tblZimmer z ON sb.Zimmer = z.Zimmer AND z.imaginaer = 0 \nLEFT JOIN tblStation s ON z.Station = s.Station\nWHERE (sb.Status & 1) = 1 AND NOT (sb.vonDatum > @To OR sb.bisDatum < @From)";
                var seniorIds = await connection.QueryAsync<int>(sql, new { From = from, To = to });
                // The second query is limited to persons whose stays overlap the report window,
                // but it loads all their stays regardless of date, so a stay that started before
                // the window still groups correctly with the ones inside it. The filter on Mandant
                // and the exclusion of periods flagged as not to be reported apply here only.
                var sql2 = $"SELECT sb.SeniorId, sb.VonDatum, sb.BisDatum, sb.AufnahmeArt\nFROM tblSeniorBelegung sb \nINNER JOIN tblZimmer z ON sb.Zimmer = z.Zimmer AND z.imaginaer = 0 \nLEFT JOIN tblStation s ON z.Station = s.Station\nWHERE (sb.Status & 1) = 1 AND (LEN(coalesce(s.Mandant,'')) = 0 OR s.Mandant like @Mandant)\n--Hier eine Bedingung, damit über Senior-Gruppe-Zeitraum Ausnahmen für nicht zu meldende Aufenthalte definiert werden können\n	AND NOT EXISTS (SELECT sg.SeniorGruppeZRID FROM tblSeniorGruppeZR sg\n		INNER JOIN tblGruppeSeniorZR gs ON sg.GruppeSeniorZRID = gs.GruppeSeniorZRID\n		WHERE gs.Gruppierung like '%vodamep%StatLp%' AND gs.Bezeichnung like '%nicht%melden%'\n			AND sg.SeniorID = sb.SeniorID \n			AND sb.vonDatum >= convert(smalldatetime,convert(varchar(8),sg.vonDatum,112),112)\n				AND sb.bisDatum <= convert(smalldatetime,convert(varchar(8),sg.bisDatum,112)+' 23:59',112))\n	AND sb.SeniorID in @SeniorIds;";
                // Dapper expands the SeniorIds collection into an IN list, with one parameter per
                // ID.
                var allStayResults = await connection.QueryAsync<DbStayResult>(sql2, new { SeniorIds = seniorIds, Mandant = mandant, From = from, To = to });
                // A person found by the ID query may have no rows here, for example when every
                // stay is on a station of another Mandant or inside a not-to-report period. The
                // Any check then skips that person.
                foreach (var seniorId in seniorIds)
                {
                    var stayResults = allStayResults.Where(x => x.SeniorId == seniorId).ToArray();
                    if (stayResults != null && stayResults.Any())
                    {
                        // The switch arms are tried top to bottom, ignoring case, and the first
                        // match wins. So "Dauerpflege" becomes Permanent, and "Übergangspflege
                        // Covid19" becomes Transition, not Covid19. Stays are sorted by start
                        // before grouping.
                        var stays = stayResults.Select(sr => new Stay
                        {
                            PersonId = $"{sr.SeniorId}",
                            FromD = sr.VonDatum,
                            ToD = sr.BisDatum,
                            Type = sr.AufnahmeArt switch
                            {
                                null => AdmissionType.None,
                                var s when s.StartsWith("Dauer", StringComparison.OrdinalIgnoreCase) => AdmissionType.Permanent,
                                var s when s.Contains("betreut", StringComparison.OrdinalIgnoreCase) => AdmissionType.Permanent,
                                var s when s.StartsWith("Senioren", StringComparison.OrdinalIgnoreCase) => AdmissionType.Permanent,
                                var s when s.StartsWith("Urlaub", StringComparison.OrdinalIgnoreCase) => AdmissionType.Holiday,
                                var s when s.StartsWith("Übergang", StringComparison.OrdinalIgnoreCase) => AdmissionType.Transition,
                                var s when s.Contains("Covid19", StringComparison.OrdinalIgnoreCase) => AdmissionType.Covid19,
                                var s when s.Contains("Remobil", StringComparison.OrdinalIgnoreCase) => AdmissionType.Remobil,
                                var s when s.Contains("Überleitung", StringComparison.OrdinalIgnoreCase) => AdmissionType.UberleitungKarenz,
                                _ => AdmissionType.None,
                            },
                        }).OrderBy(x => x.FromD).ToArray();
                        try
                        {
                            // Stays are grouped first and clipped afterwards, so a group that ends
                            // before the window is dropped as a whole, and the stays of a group
                            // that crosses the upper bound are cut at the cut-off. If grouping
                            // throws, this person contributes no stays at all, and the error is
                            // logged under the name read from tblSenior.
                            report.Stays.AddRange(
                                stays.GetGroupedStays(GroupedStay.SameTypeGroupMode.DateAndType)
                                    .Where(x => x.To is null || x.To >= from)
                                    .SelectMany(x => x.Stays.Clip(to)).ToArray());
                        }
                        catch (Exception ex)
                        {
                            // This lookup only serves the log. coalesce turns a missing name part
                            // into empty text, and a missing tblSenior row gives a null name.
                            var sql3 = $"SELECT coalesce(Nachname,'') + ' ' + coalesce(Vorname, '') AS KlientName FROM tblSenior WHERE SeniorID = @SeniorId";
                            var klientName = await connection.QueryFirstOrDefaultAsync<string>(sql3, new { SeniorId = seniorId });
                            WriteError(klientName, ex.Message);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Loads one Person per distinct person ID in report.Stays, so it must run after FillStays.
        /// IDs without a tblSenior row are simply absent from report.Persons.
        /// </summary>
        async private Task FillPersons(StatLpReport report)
        {
            using (var connection = new SqlConnection(_connectionstring))
            {
                connection.Open();
                // The double convert through style 112 (yyyymmdd) drops the time part of the birth
                // date. The LEFT JOIN still returns persons without a tblSenior1 row, with a null
                // BirthdayD. The column aliases match the Person property names Dapper fills.
                var sql = $"SELECT s.SeniorID AS Id\n    ,s.Nachname AS FamilyName, s.Vorname AS GivenName\n    ,convert(smalldatetime,convert(varchar(8),s1.Geburtsdatum,112),112) AS BirthdayD\nFROM tblSenior s\nLEFT JOIN tblSenior1 s1 on s.SeniorID = s1.SeniorID\nWHERE s.SeniorID IN @PersonIds;";
                var result = report.Stays.Select(x => x.PersonId).Distinct();
                var personResults = await connection.QueryAsync<Person>(sql, new { PersonIds = result });
                report.Persons.AddRange(personResults);
            }
        }

        /// <summary>
        /// Fills one admission in two stages on a single connection. It first reads fixed columns
        /// of tblSenior and tblSenior1, then the dated form fields in tblSenior2, with one query
        /// per field name.
        /// </summary>
        async private Task FillAdmission(Admission admission)
        {
            using (var connection = new SqlConnection(_connectionstring))
            {
                connection.Open();
                var sql = $"SELECT s1.geschlecht, s1.vorherPLZ, s1.vorherOrt, s1.vorherLand, l.Land AS Staatsangehoerigkeit\nFROM tblSenior s \nleft join tblSenior1 s1 on s.SeniorID = s1.SeniorID \nleft join tblLand l on s1.Staatsangehörigkeit = l.Bezeichnung\nWHERE s.SeniorID = @PersonId;";
                // A person without a tblSenior1 row gets a row of nulls, so its missing data is
                // reported by the validation. The AdmissionDate parameter is not used by this
                // query.
                dynamic adminssionResult = await connection.QueryFirstAsync(sql, new { PersonId = admission.PersonId, AdmissionDate = admission.AdmissionDateD });
                // Only the first letter counts, and case is ignored: "weiblich" and "female" both
                // give Female, while an empty string matches no arm and gives None.
                admission.Gender = (adminssionResult.geschlecht as string) switch
                {
                    null => Gender.None,
                    var s when s.StartsWith("m", StringComparison.OrdinalIgnoreCase) => Gender.Male,
                    var s when s.StartsWith("w", StringComparison.OrdinalIgnoreCase) => Gender.Female,
                    var s when s.StartsWith("f", StringComparison.OrdinalIgnoreCase) => Gender.Female,
                    var s when s.StartsWith("d", StringComparison.OrdinalIgnoreCase) => Gender.Diverse,
                    var s when s.StartsWith("i", StringComparison.OrdinalIgnoreCase) => Gender.IndifferentGender,
                    var s when s.StartsWith("o", StringComparison.OrdinalIgnoreCase) => Gender.ChoseNotToSay,
                    _ => Gender.None,
                };
                // adminssionResult is dynamic, so the helper call is bound at run time and returns
                // dynamic. The explicit tuple cast is therefore needed before deconstructing. Null
                // country, PLZ and Ort values are passed as empty strings.
                var postcodeCityHelper = new PostcodeCityHelper();
                (admission.LastPostcode, admission.LastCity) = ((string, string))postcodeCityHelper.GetPostcodeCity(adminssionResult.vorherLand ?? string.Empty, adminssionResult.vorherPLZ ?? string.Empty, adminssionResult.vorherOrt ?? string.Empty);
                // A null nationality becomes empty, so the Replace calls below never run on null.
                admission.Nationality = adminssionResult.Staatsangehoerigkeit ?? string.Empty;
                // These three nationality codes are all reported as ZZ.
                admission.Nationality = admission.Nationality.Replace("x01", "ZZ").Replace("x02", "ZZ").Replace("x03", "ZZ");
                // Each pair binds a tblSenior2 control name to a setter, and the loop below
                // applies them in this order. Each true service, personal or social flag adds one
                // list item. Each true GruendeWohnSituation flag overwrites HousingReason, so the
                // last true one wins. With HindernisseZugang and BadWcNichtPflegegerecht both
                // true, the result is NoCareFriendlyBathRooms, and non-empty AndereErschwernisse
                // text then replaces it with Other.
                var entries = new (string, Action<Admission, string>)[]
                {
                    ("Wohnform", (Admission a, string value) => a.HousingTypeBeforeAdmission = value switch
                        {
                            "ZuhauseAlleineLebend" => AdmissionLocation.HomeAlone,
                            "ZuhauseNichtAlleineLebend" => AdmissionLocation.HomeNotAlone,
                            "AmbulantBetreut" => AdmissionLocation.HomeAmbulant,
                            "SeniornWGHeim" => AdmissionLocation.SeniorsHome,
                            "PflegeheimNachGesetz" => AdmissionLocation.NursingHome,
                            "LKHRankweil" => AdmissionLocation.HospitalRankweil,
                            "Sozialpsychiatrie" => AdmissionLocation.HospitalRankweil,
                            "Suchthilfe" => AdmissionLocation.DrugRehabilitation,
                            "Behindertenhilfe" => AdmissionLocation.Disabilities,
                            "Wohnungslosenhilfe" => AdmissionLocation.Homelessness,
                            "BetreuteWohnform" => AdmissionLocation.SupportedLiving,
                            "Sonstige" => AdmissionLocation.Other,
                            "KeineAngabe" => AdmissionLocation.NoInfomation,
                            _ => AdmissionLocation.NotSet
                        }),
                    ("WohnformAndere", (a, value) => a.OtherHousingType = value ?? string.Empty),
                    ("KrankenhausVorAufnahme", (a, value) => a.HospitalEmergency = value.Char2Bool()),
                    ("NachsorgeeinrichtungVorAufnahme", (a, value) => a.AftercareInstitution = value.Char2Bool()),
                    ("RehaVorAufnahme", (a, value) => a.GeriatricRehabilitation = value.Char2Bool()),
                    ("HauptbetreuungspersonBeziehung", (a, value) => a.MainAttendanceRelation = value switch
                        {
                            "Partner" => MainAttendanceRelation.Partner,
                            "Kind" => MainAttendanceRelation.Child,
                            "VerwandtePerson" => MainAttendanceRelation.RelatedPerson,
                            "NichtVerwandt" => MainAttendanceRelation.UnrelatedPerson,
                            "KeinePerson" => MainAttendanceRelation.NoMainAttendancePerson,
                            "KeineAngabe" => MainAttendanceRelation.NoInformation,
                            _ => MainAttendanceRelation.None
                        }),
                    ("HauptbetreuungspersonWohnort", (a, value) => a.MainAttendanceCloseness = value switch
                        {
                            "Wohnung" => MainAttendanceCloseness.InTheFlat,
                            "Haus" => MainAttendanceCloseness.InTheHouse,
                            "AnderesHausBis30" => MainAttendanceCloseness.InAnotherHouseLtEqTo30Min,
                            "AnderesHausÜber30min" => MainAttendanceCloseness.InAnotherHouseGt30Min,
                            "KeineHauptbetreuungsperson" => MainAttendanceCloseness.NoMainAttendancePerson,
                            "KeineAngabe" => MainAttendanceCloseness.NoInformation,
                            _ => MainAttendanceCloseness.None
                        }),
                    ("AmbulanteDienste.Hauskrankenpflege", (a, value) => { if (value.Char2Bool()) a.Services.Add(Service.HomeCare); }),
                    ("AmbulanteDienste.Tagesbetreuung", (a, value) => { if (value.Char2Bool()) a.Services.Add(Service.DayCare); }),
                    ("AmbulanteDienste.MobilerHilfsdienst", (a, value) => { if (value.Char2Bool()) a.Services.Add(Service.MobileAssistance); }),
                    ("AmbulanteDienste.Mahlzeitendienst", (a, value) => { if (value.Char2Bool()) a.Services.Add(Service.MealsOnWheels); }),
                    ("AmbulanteDienste.Sozialpsychiatrie", (a, value) => { if (value.Char2Bool()) a.Services.Add(Service.SocialPsychiatry); }),
                    ("AmbulanteDienste.Suchthilfe", (a, value) => { if (value.Char2Bool()) a.Services.Add(Service.DrugAssistance); }),
                    ("AmbulanteDienste.Behindertenhilfe", (a, value) => { if (value.Char2Bool()) a.Services.Add(Service.DisabilityAssistance); }),
                    ("AmbulanteDienste.Wohnungslosenhilfe", (a, value) => { if (value.Char2Bool()) a.Services.Add(Service.HomelessnessAssistance); }),
                    ("AmbulanteDienste.TherapeutischeDienste", (a, value) => { if (value.Char2Bool()) a.Services.Add(Service.TherapeuticServices); }),
                    ("AmbulanteDienste.PrivatBezahltePflege", (a, value) => { if (value.Char2Bool()) a.Services.Add(Service.PrivatelyPaidCare); }),
                    ("AmbulanteDienste.PrivatBezahltePflegeStunden", (a, value) => { if (value.Char2Bool()) a.Services.Add(Service.PrivatelyPaidCareHours); }),
                    ("GruendePersoenlich.EigenerWunsch", (a, value) => { if (value.Char2Bool()) a.PersonalChanges.Add(PersonalChange.OwnWish); }),
                    ("GruendePersoenlich.AusfallHauptbetreuungsperson", (a, value) => { if (value.Char2Bool()) a.PersonalChanges.Add(PersonalChange.FailureOfTheMainCareProvider); }),
                    ("GruendePersoenlich.ErhoehterBetreuungsbedarf", (a, value) => { if (value.Char2Bool()) a.PersonalChanges.Add(PersonalChange.IncreasedNeedForCare); }),
                    ("GruendePersoenlich.GestiegenerPflegebedarfKoerperlich", (a, value) => { if (value.Char2Bool()) a.PersonalChanges.Add(PersonalChange.IncreasedPhysicalCareNeeds); }),
                    ("GruendePersoenlich.GestiegenerPflegebedarfPsychisch", (a, value) => { if (value.Char2Bool()) a.PersonalChanges.Add(PersonalChange.IncreasedPsychologicalCareNeeds); }),
                    ("GruendePersoenlich.GestiegenerPflegebedarfSucht", (a, value) => { if (value.Char2Bool()) a.PersonalChanges.Add(PersonalChange.IncreasedAddictionCareNeeds); }),
                    ("GruendePersoenlich.Verwahrlosungsgefahr", (a, value) => { if (value.Char2Bool()) a.PersonalChanges.Add(PersonalChange.RiskOfNeglect); }),
                    ("GruendePersoenlich.AnderePersoenlicheGruende", (a, value) => a.PersonalChangeOther = value ?? string.Empty),
                    ("GruendeFamilieSozial.KeineAngehoerigePflegeperson", (a, value) => { if (value.Char2Bool()) a.SocialChanges.Add(SocialChange.NoRelativeCarers); }),
                    ("GruendeFamilieSozial.FehlendeMahlzeiten", (a, value) => { if (value.Char2Bool()) a.SocialChanges.Add(SocialChange.MissingMeals); }),
                    ("GruendeFamilieSozial.KeineBeaufsichtigung", (a, value) => { if (value.Char2Bool()) a.SocialChanges.Add(SocialChange.NoSupervision); }),
                    ("GruendeFamilieSozial.KeineBetreuungsdienste", (a, value) => { if (value.Char2Bool()) a.SocialChanges.Add(SocialChange.NoCareService); }),
                    ("GruendeFamilieSozial.KeineHauskrankenpflege", (a, value) => { if (value.Char2Bool()) a.SocialChanges.Add(SocialChange.NoHomeNursing); }),
                    ("GruendeFamilieSozial.AndereSozialeGruende", (a, value) => a.SocialChangeOther = value ?? string.Empty),
                    ("GruendeWohnSituation.KeineAngabe", (a, value) => { if (value.Char2Bool()) a.HousingReason = HousingReason.NoInformation; }),
                    ("GruendeWohnSituation.HeizungUnterstuetzungsbedarf", (a, value) => { if (value.Char2Bool()) a.HousingReason = HousingReason.HeatingProblems; }),
                    ("GruendeWohnSituation.HindernisseZugang", (a, value) => { if (value.Char2Bool()) a.HousingReason = HousingReason.BarriersInAccess; }),
                    ("GruendeWohnSituation.BadWcNichtPflegegerecht", (a, value) => { if (value.Char2Bool()) a.HousingReason = HousingReason.NoCareFriendlyBathRooms; }),
                    ("GruendeWohnSituation.HindernisseWohnung", (a, value) => { if (value.Char2Bool()) a.HousingReason = HousingReason.BarriersInAccomodation; }),
                    ("GruendeWohnSituation.AndereErschwernisse", (a, value) => { a.HousingReasonOther = value ?? string.Empty; if (!string.IsNullOrEmpty(a.HousingReasonOther)) a.HousingReason = HousingReason.Other; }),
                    ("Eigenleistung", (a, value) => a.FinancePersonalContributions = value.Char2Bool())
                };
                // An attribute row counts when the admission date lies between three days before
                // its start and its end. This lets a form entered a few days after admission still
                // apply. Ordering by the day difference, descending, returns the row whose start
                // is latest first. For example, an admission on the 10th matches a row
                // starting on the 12th, since that start is within the three-day offset.
                var sqlSenior2 = $"SELECT top 1 s2.WertText FROM tblSenior2 s2 \nWHERE s2.ctlName like @CtlName AND s2.SeniorID = @PersonId\nAND @AdmissionDate BETWEEN DATEADD(day, -{_offsetDays}, s2.vonDatum) AND s2.bisDatum\nORDER BY DATEDIFF(day, @AdmissionDate, s2.vonDatum) DESC";
                // The control name is passed as a LIKE pattern. None of these names contains % or
                // _, so each one matches only its own control name.
                foreach (var entry in entries)
                {
                    // The result is null when no row matches the admission date, and the property
                    // then keeps its current value. A row with a null WertText still calls the
                    // setter: text fields turn null into empty, and the switches fall to their
                    // default arm.
                    dynamic entryResult = await connection.QueryFirstOrDefaultAsync(sqlSenior2, new { CtlName = entry.Item1, PersonId = admission.PersonId, AdmissionDate = admission.AdmissionDateD });
                    if (entryResult != null)
                    {
                        entry.Item2.Invoke(admission, entryResult.WertText);
                    }
                }
            }
        }

        /// <summary>
        /// Fills one leaving on a single connection: first the reason from the stay ending that
        /// day, then the dated form fields from tblSenior2.
        /// </summary>
        async private Task FillLeaving(Leaving leaving)
        {
            using (var connection = new SqlConnection(_connectionstring))
            {
                connection.Open();
                // The leaving reason comes from the real-room stay that ends on the leaving day.
                // QueryFirstAsync throws if no such stay exists.
                var sql = $"SELECT sb.GrundEntlassung FROM tblSeniorBelegung sb\nINNER JOIN tblZimmer z ON sb.Zimmer = z.Zimmer AND z.imaginaer = 0\nWHERE (sb.Status & 1) = 1 AND sb.SeniorID = @PersonId AND DATEDIFF(day, bisDatum, @LeavingDate) = 0;";
                // If several real-room stays end that day, the first row returned supplies the
                // reason.
                dynamic leavingResult = await connection.QueryFirstAsync(sql, new { PersonId = leaving.PersonId, LeavingDate = leaving.LeavingDateD });
                // This is a prefix match that ignores case: "Entlassen" and "Entlassung" both give
                // Discharged, and any other text gives None.
                leaving.LeavingReason = (leavingResult.GrundEntlassung as string) switch
                {
                    null => LeavingReason.None,
                    var s when s.StartsWith("verstorben", StringComparison.OrdinalIgnoreCase) => LeavingReason.Died,
                    var s when s.StartsWith("entlass", StringComparison.OrdinalIgnoreCase) => LeavingReason.Discharged,
                    _ => LeavingReason.None
                };
                // Follows the same control-name-to-setter pattern as FillAdmission. Unrecognized
                // values fall to each switch's default arm, and only Krankenhaus and Pflegeheim
                // are known death locations.
                var entries = new (string, Action<Leaving, string>)[]
                {
                    ("Sterbefall", (Leaving l, string value) => l.DeathLocation = value switch
                    {
                        "Krankenhaus" => DeathLocation.Hospital,
                        "Pflegeheim" => DeathLocation.Careinstitution,
                        _ => DeathLocation.None,
                    }),
                    ("Entlassung.Wohin", (Leaving l, string value) => l.DischargeLocation = value switch
                        {
                            "NachhauseAlleine" => DischargeLocation.HomeAlone,
                            "NachhauseNichtAlleine" => DischargeLocation.HomeNotAlone,
                            "AmbulantBetreut" => DischargeLocation.HomeAmbulant,
                            "SeniornWGHeim" => DischargeLocation.SeniorsHome,
                            "PflegeheimNachGesetz" => DischargeLocation.NursingHome,
                            "LKHRankweil" => DischargeLocation.HospitalRankweil,
                            "Sozialpsychiatrie" => DischargeLocation.HospitalRankweil,
                            "Suchthilfe" => DischargeLocation.DrugRehabilitation,
                            "Behindertenhilfe" => DischargeLocation.Disabilities,
                            "Wohnungslosenhilfe" => DischargeLocation.Homelessness,
                            "BetreuteWohnform" => DischargeLocation.SupportedLiving,
                            "Sonstige" => DischargeLocation.Other,
                            "KeineAngabe" => DischargeLocation.NoInfomation,
                            _ => DischargeLocation.None,
                        }),
                    ("Abgang.WohinSonstige", (Leaving l, string value) => l.DischargeLocationOther = value ?? string.Empty),
                    ("Entlassung.Grund", (Leaving l, string value) => l.DischargeReason = value switch
                        {
                            "Ende" => DischargeReason.Ende,
                            "AbgangErhoehterBetreuungsaufwand" => DischargeReason.IncreasedCareRequirements,
                            "AbgangGeringererBetreuungsaufwand" => DischargeReason.CaringLessRequired,
                            "AbgangEigenerWunsch" => DischargeReason.OwnWish,
                            "AndererGrund" => DischargeReason.OtherReason,
                            _ => DischargeReason.None,
                        }),
                    ("Abgang.AndererGrund", (Leaving l, string value) => l.DischargeReasonOther = value ?? string.Empty)
                };
                // Uses the same three-day tolerance, measured from the leaving date. With dates at
                // midnight, a leaving on 20 May matches a row starting on 23 May but not one
                // starting on 24 May.
                var sqlSenior2 = $"SELECT top 1 s2.WertText FROM tblSenior2 s2 \nWHERE s2.ctlName like @CtlName AND s2.SeniorID = @PersonId\nAND @LeavingDate BETWEEN DATEADD(day, -{_offsetDays}, s2.vonDatum) and s2.bisDatum\nORDER BY DATEDIFF(day, @LeavingDate, s2.vonDatum) DESC";
                foreach (var entry in entries)
                {
                    dynamic entryResult = await connection.QueryFirstOrDefaultAsync(sqlSenior2, new { CtlName = entry.Item1, PersonId = leaving.PersonId, LeavingDate = leaving.LeavingDateD });
                    if (entryResult != null)
                    {
                        entry.Item2.Invoke(leaving, entryResult.WertText);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one Finance attribute per distinct start date of a Finanzierung row that overlaps
        /// [from, to]. Starts before the window are moved to from.
        /// </summary>
        async private Task FillPersonAttributesFinanzierung(StatLpReport report, string personId, DateTime from, DateTime to)
        {
            using (var connection = new SqlConnection(_connectionstring))
            {
                connection.Open();
                // Rows starting before the window are moved to its start. Because grouping is by
                // the original start, two such rows give two attributes on the same date.
                var sql = $"SELECT s2.ctlName, \nCASE WHEN s2.vonDatum BETWEEN @Von AND @Bis THEN s2.vonDatum ELSE @Von END AS vonDatum, MIN(s2.WertText) AS WertText\nFROM tblSenior2 s2\nWHERE s2.ctlName IN ('Finanzierung') AND s2.SeniorID = @PersonId \nAND NOT (s2.vonDatum > @Bis OR s2.bisDatum < @Von)\nGROUP BY s2.ctlName, s2.vonDatum;";
                // Example: with a window starting 1 Jan 2025, a row from 1 Dec 2024 and a row from
                // 1 Mar 2025 give attributes dated 1 Jan and 1 Mar. Two rows with the same start
                // collapse to MIN(WertText), so "Selbst" wins over "Sozialhilfe".
                var attributesFinance = await connection.QueryAsync(sql, new { PersonId = personId, Von = from, Bis = to });
                if (attributesFinance != null)
                {
                    foreach (var attributeFinance in attributesFinance)
                    {
                        var l = new Vodamep.StatLp.Model.Attribute
                        {
                            PersonId = personId,
                            FromD = attributeFinance.vonDatum
                        };
                        // Only the three listed texts are recognized. Any other value, null
                        // included, gives Finance.None.
                        l.Finance = attributeFinance.WertText switch
                        {
                            "Selbst" => Finance.Personal,
                            "Sozialhilfe" => Finance.SocialAssistance,
                            "Sozialhilfeantrag" => Finance.SocialAssistenceApplication,
                            _ => Finance.None,
                        };
                        report.AddAttribute(l);
                    }
                }
            }
        }
        /// <summary>
        /// Care allowance from 2025 on: the level comes from tblSeniorPflegeStufe on the scale
        /// named by AbrechnungPflegeStufeSystemIDBPG. A "Nein" in the PflegegeldBezug form field
        /// either turns a level into NoCareAllowance or becomes an attribute of its own.
        /// </summary>
        async private Task FillPersonAttributesPflegegeld(StatLpReport report, string personId, DateTime from, DateTime to)
        {
            using (var connection = new SqlConnection(_connectionstring))
            {
                connection.Open();
                // Uses the same clipping as the Finance query: starts before from become from, and
                // MIN picks one text per start date.
                var sqlCareAllowanceBezug = $"SELECT s2.ctlName, \nCASE WHEN s2.vonDatum BETWEEN @Von AND @Bis THEN s2.vonDatum ELSE @Von END AS vonDatum, MIN(s2.WertText) AS WertText\nFROM tblSenior2 s2\nWHERE s2.ctlName IN ('PflegegeldBezug') AND s2.SeniorID = @PersonId \nAND NOT (s2.vonDatum > @Bis OR s2.bisDatum < @Von)\nGROUP BY s2.ctlName, s2.vonDatum;";
                // The scale ID is read from tbleinstellungtext, and a null wert falls back to 1.
                // With no matching settings row the subquery yields NULL, the join matches nothing
                // and no level rows come back.
                var sqlCareAllowance = $"SELECT CASE WHEN sp.vonDatum BETWEEN @Von AND @Bis THEN sp.vonDatum ELSE @Von END AS vonDatum, ps.PS \nFROM tblSeniorPflegeStufe sp\nINNER JOIN tblPflegeStufe ps ON sp.PflegeStufeID = ps.PflegeStufeID and ps.PflegeStufeSystemID = \n		(SELECT coalesce(convert(int,wert),1) from tbleinstellungtext WHERE typ=1 AND bezeichnung like 'AbrechnungPflegeStufeSystemIDBPG')\nWHERE sp.SeniorID = @PersonId \nAND NOT (sp.vonDatum > @Bis OR sp.bisDatum < @Von);";
                var pflegegeldBezugResults = await connection.QueryAsync(sqlCareAllowanceBezug, new { PersonId = personId, Von = from, Bis = to });
                var careAllowances = await connection.QueryAsync(sqlCareAllowance, new { PersonId = personId, Von = from, Bis = to });
                if (careAllowances != null)
                {
                    // Levels starting before 2025 are skipped here, because those years are
                    // handled from the form fields.
                    foreach (var cara in careAllowances.Where(x => x.vonDatum.Year >= 2025))
                    {
                        var l = new Vodamep.StatLp.Model.Attribute
                        {
                            PersonId = personId,
                            FromD = cara.vonDatum
                        };
                        // The first character picks the level: "3" gives StufeThree. Text starting
                        // with any other character, or null, gives None.
                        l.CareAllowance = (cara.PS as string) switch
                        {
                            null => CareAllowance.None,
                            var s when s.StartsWith("1") => CareAllowance.StufeOne,
                            var s when s.StartsWith("2") => CareAllowance.StufeTwo,
                            var s when s.StartsWith("3") => CareAllowance.StufeThree,
                            var s when s.StartsWith("4") => CareAllowance.StufeFour,
                            var s when s.StartsWith("5") => CareAllowance.StufeFive,
                            var s when s.StartsWith("6") => CareAllowance.StufeSix,
                            var s when s.StartsWith("7") => CareAllowance.StufeSeven,
                            _ => CareAllowance.None
                        };
                        // A "Nein" in PflegegeldBezug on the same day overrides the level and is
                        // reported as no care allowance.
                        if (pflegegeldBezugResults != null && pflegegeldBezugResults.Any(x => x.vonDatum.Date == cara.vonDatum.Date && x.WertText == "Nein"))
                        {
                            l.CareAllowance = CareAllowance.NoCareAllowance;
                        }
                        report.AddAttribute(l);
                    }
                }
                // A "Nein" with no care-level row on the same day still yields its own
                // no-allowance attribute, so this case is not lost.
                if (pflegegeldBezugResults != null)
                {
                    foreach (var pflegegeldBezugResult in pflegegeldBezugResults.Where(x => x.WertText == "Nein"))
                    {
                        // Dates are compared by day only, so a time part in vonDatum does not
                        // affect the match.
                        if (careAllowances == null || !careAllowances.Any(x => x.vonDatum.Date == pflegegeldBezugResult.vonDatum.Date))
                        {
                            var l = new Vodamep.StatLp.Model.Attribute
                            {
                                PersonId = personId,
                                FromD = pflegegeldBezugResult.vonDatum,
                                CareAllowance = CareAllowance.NoCareAllowance
                            };
                            report.AddAttribute(l);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Care allowance before 2025, taken only from the PflegegeldGesetzStufe and
        /// PflegegeldBezug form fields. Starts before the window are moved to from.
        /// </summary>
        async private Task FillPersonAttributesPflegegeldBefore2025(StatLpReport report, string personId, DateTime from, DateTime to)
        {
            using (var connection = new SqlConnection(_connectionstring))
            {
                connection.Open();
                var sqlCareAllowanceBezug = $"SELECT s2.ctlName, \nCASE WHEN s2.vonDatum BETWEEN @Von AND @Bis THEN s2.vonDatum ELSE @Von END AS vonDatum, MIN(s2.WertText) AS WertText\nFROM tblSenior2 s2\nWHERE s2.ctlName IN ('PflegegeldGesetzStufe','PflegegeldBezug') AND s2.SeniorID = @PersonId \nAND NOT (s2.vonDatum > @Bis OR s2.bisDatum < @Von)\nGROUP BY s2.ctlName, s2.vonDatum;";
                var pflegegeldBezugResults = await connection.QueryAsync(sqlCareAllowanceBezug, new { PersonId = personId, Von = from, Bis = to });
                if (pflegegeldBezugResults != null)
                {
                    // Once any PflegegeldGesetzStufe entry exists, PflegegeldBezug entries are
                    // used only for dates before the first level entry. With no level entries,
                    // MaxValue keeps all of them.
                    var stufeMinDate = pflegegeldBezugResults.Where(x => x.ctlName == "PflegegeldGesetzStufe").Min(x => (DateTime?)x.vonDatum) ?? DateTime.MaxValue;
                    // Example: a GesetzStufe row from 1 Mar and Bezug rows from 1 Jan and 1 Apr
                    // give stufeMinDate 1 Mar. The 1 Jan Bezug row is kept and the 1 Apr one is
                    // dropped, while every GesetzStufe row is kept.
                    var pflegegeldBezugProcessResults = pflegegeldBezugResults.Where(x => x.ctlName != "PflegegeldBezug" || x.vonDatum < stufeMinDate);
                    foreach (var pflegegeldBezugResult in pflegegeldBezugProcessResults)
                    {
                        if (pflegegeldBezugResult.ctlName == "PflegegeldGesetzStufe")
                        {
                            var l = new Vodamep.StatLp.Model.Attribute
                            {
                                PersonId = personId,
                                FromD = pflegegeldBezugResult.vonDatum
                            };
                            // Besides Stufe1 to Stufe7, this switch also maps the answer texts
                            // that PflegegeldBezug uses. Matching is exact and case-sensitive.
                            l.CareAllowance = pflegegeldBezugResult.WertText switch
                            {
                                "Stufe1" => CareAllowance.StufeOne,
                                "Stufe2" => CareAllowance.StufeTwo,
                                "Stufe3" => CareAllowance.StufeThree,
                                "Stufe4" => CareAllowance.StufeFour,
                                "Stufe5" => CareAllowance.StufeFive,
                                "Stufe6" => CareAllowance.StufeSix,
                                "Stufe7" => CareAllowance.StufeSeven,
                                "JaAberUnbekannt" => CareAllowance.StufeUnknown,
                                "Ja" => CareAllowance.StufeUnknown,
                                "KeineAngabe" => CareAllowance.NoInformation,
                                "InBearbeitung" => CareAllowance.InConsideration,
                                "KeinPflegegeld" => CareAllowance.NoCareAllowance,
                                "Nein" => CareAllowance.NoCareAllowance,
                                _ => CareAllowance.None
                            };
                            report.AddAttribute(l);
                        }
                        else if (pflegegeldBezugResult.ctlName == "PflegegeldBezug")
                        {
                            var l = new Vodamep.StatLp.Model.Attribute
                            {
                                PersonId = personId,
                                FromD = pflegegeldBezugResult.vonDatum
                            };
                            // Ja and JaAberUnbekannt both map to StufeUnknown, since this field
                            // carries no level.
                            l.CareAllowance = pflegegeldBezugResult.WertText switch
                            {
                                "Ja" => CareAllowance.StufeUnknown,
                                "JaAberUnbekannt" => CareAllowance.StufeUnknown,
                                "keineAngabe" => CareAllowance.NoInformation,
                                "InBearbeitung" => CareAllowance.InConsideration,
                                "Nein" => CareAllowance.NoCareAllowance,
                                _ => CareAllowance.None
                            };
                            report.AddAttribute(l);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the additional care level from tblSeniorPflegeStufe on the scale named by
        /// AbrechnungPflegeStufeSystemID. It adds one attribute per level row that overlaps [from,
        /// to].
        /// </summary>
        async private Task FillPersonAttributesArge(StatLpReport report, string personId, DateTime from, DateTime to)
        {
            using (var connection = new SqlConnection(_connectionstring))
            {
                connection.Open();
                // Uses the same clipping and settings fallback as the level query in
                // FillPersonAttributesPflegegeld, but a settings key without the BPG suffix, so a
                // different scale is read. There is no GROUP BY, so two level rows that start on
                // the same day, or both before the window, give two attributes with one date.
                var sqlCareAllowance = $"SELECT CASE WHEN sp.vonDatum BETWEEN @Von AND @Bis THEN sp.vonDatum ELSE @Von END AS vonDatum, ps.PS \nFROM tblSeniorPflegeStufe sp\nINNER JOIN tblPflegeStufe ps ON sp.PflegeStufeID = ps.PflegeStufeID and ps.PflegeStufeSystemID = \n			(SELECT coalesce(convert(int,wert),1) from tbleinstellungtext WHERE typ=1 AND bezeichnung like 'AbrechnungPflegeStufeSystemID')\nWHERE sp.SeniorID = @PersonId \n    AND NOT (sp.vonDatum > @Bis OR sp.bisDatum < @Von);";
                var pflegegeldBezugResults = await connection.QueryAsync(sqlCareAllowance, new { PersonId = personId, Von = from, Bis = to });
                if (pflegegeldBezugResults != null)
                {
                    foreach (var cara in pflegegeldBezugResults)
                    {
                        var l = new Vodamep.StatLp.Model.Attribute
                        {
                            PersonId = personId,
                            FromD = cara.vonDatum
                        };
                        // In this scale the stored digit is one below the reported step: 0 maps to
                        // StufeOne and 7 to StufeEight.
                        l.CareAllowanceArge = (cara.PS as string) switch
                        {
                            null => CareAllowanceArge.None,
                            var s when s.StartsWith("0") => CareAllowanceArge.StufeOne,
                            var s when s.StartsWith("1") => CareAllowanceArge.StufeTwo,
                            var s when s.StartsWith("2") => CareAllowanceArge.StufeThree,
                            var s when s.StartsWith("3") => CareAllowanceArge.StufeFour,
                            var s when s.StartsWith("4") => CareAllowanceArge.StufeFive,
                            var s when s.StartsWith("5") => CareAllowanceArge.StufeSix,
                            var s when s.StartsWith("6") => CareAllowanceArge.StufeSeven,
                            var s when s.StartsWith("7") => CareAllowanceArge.StufeEight,
                            _ => CareAllowanceArge.None
                        };
                        report.AddAttribute(l);
                    }
                }
            }
        }
    }
}
