/*
 * Builds a monthly MohiReport from a SQL Server database using Dapper: Read fixes the reporting
 * period, sums activity hours per person, and then loads master data for exactly those persons.
 * FillActivities must run before FillPersons, because the person ids are taken from
 * report.Activities. Each query method opens its own SqlConnection from the stored connection
 * string. FillPerson fills each Person in place with its gender, address, nationality and care
 * details taken from tblSenior2.
 */
using Dapper;
using System.Data.SqlClient;
using Vodamep.Mohi.Model;

namespace dalnono;

public class MohiReader {
    /// <summary>
    /// Every query method opens a new connection with this string and disposes it when the method
    /// ends.
    /// </summary>
    private readonly string _connectionstring;
    /// <summary>
    /// Supplies the institution id and name and the optional per-Leistungsart activity settings.
    /// </summary>
    private readonly Settings _settings;

    public MohiReader(string connectionstring, Settings settings) {
        _connectionstring = connectionstring;
        _settings = settings;
    }

    /// <summary>
    /// The period runs from the first of the month at 00:00 to 23:59 on the date LastDateInMonth
    /// returns, so FromD and ToD also bound the person queries.
    /// </summary>
    public async Task<MohiReport> Read(int year, int month) {
        var report = new MohiReport() {
            SourceSystemId = "transdok",
            Institution = new Vodamep.Mohi.Model.Institution {
                Id = _settings.EinrichtungsNummer,
                Name = _settings.EinrichtungsName
            },
            FromD = new DateTime(year, month, 1),
            ToD = new DateTime(year, month, 1).LastDateInMonth().Date.AddHours(23).AddMinutes(59)
        };

        await FillActivities(report);
        await FillPersons(report);
        return report;
    }

    private async Task FillActivities(MohiReport report) {
        // Without activity settings no activities are added, and FillPersons then has no ids to
        // look up.
        if (_settings.ActivitySettings == null) {
            return;
        }

        var activityList = new List<Activity>();
        foreach (var activitySetting in _settings.ActivitySettings) {
            // One query per setting; each call may return several rows for the same person.
            var activities = await GetActivities(report.FromD, report.ToD, activitySetting.LeistungsartId, activitySetting.FaktorAnzahl, activitySetting.PreisDivisor);
            activityList.AddRange(activities);
        }

        // Merges the rows from all settings into one Activity per person, for example 5 hours
        // under one Leistungsart and 3 under another give a single entry of 8.
        var query = activityList.GroupBy(g => g.PersonId)
            .Select(x => new Activity
            {
                PersonId = x.Key,
                HoursPerMonth = x.Sum(g => g.HoursPerMonth)
            });

        report.Activities.AddRange(query);


    }

    /// <summary>
    /// Returns one row per SeniorID with HoursPerMonth = SUM(Anz) * faktorAnzahl + SUM(Anz * Tarif)
    /// / preisDivisor, for example Anz totals 10 with factor 0.5 and Anz*Tarif totals 300 with
    /// divisor 30 give 5 + 10 = 15. A preisDivisor of 0 drops the price part instead of dividing by
    /// zero.
    /// </summary>
    private async Task<IEnumerable<Activity>> GetActivities(DateTime from, DateTime to, int leistungsart, double faktorAnzahl, double preisDivisor) {
        // The NOT EXISTS leaves out billing rows of a person who is in a matching group period
        // that covers the row's whole vonDatum..bisDatum span; style 112 cuts the time off, so
        // that period runs from midnight of its first day to 23:59 of its last day.
        string _activitySql = @"SELECT sa.SeniorID AS PersonId
    ,(SUM(sa.Anz) * @FaktorAnzahl) + (case when @PreisDivisor = 0 then 0 else (SUM(sa.Anz*sa.Tarif)/@PreisDivisor) end) 
        AS HoursPerMonth FROM tblSeniorAbrechnung sa
WHERE sa.vonDatum BETWEEN @From and @To
	AND sa.LeistungsartID = @Leistungsart
    --Hier eine Bedingung, damit über Senior-Gruppe-Zeitraum Ausnahmen für nicht zu meldende Leistungsempfänger definiert werden können
	AND NOT EXISTS (SELECT sg.SeniorGruppeZRID FROM tblSeniorGruppeZR sg
		INNER JOIN tblGruppeSeniorZR gs ON sg.GruppeSeniorZRID = gs.GruppeSeniorZRID
		WHERE gs.Gruppierung like '%vodamep%MOHI%' AND gs.Bezeichnung like '%nicht%melden%'
			AND sg.SeniorID = sa.SeniorID 
			AND sa.vonDatum >= convert(smalldatetime,convert(varchar(8),sg.vonDatum,112),112)
				AND sa.bisDatum <= convert(smalldatetime,convert(varchar(8),sg.bisDatum,112)+' 23:59',112))
GROUP BY SeniorID";
        using var connection = new SqlConnection(_connectionstring);
        connection.Open();
        // Dapper binds the anonymous object's members by name to @From, @To, @Leistungsart,
        // @FaktorAnzahl and @PreisDivisor.
        return await connection.QueryAsync<Activity>(_activitySql, new { from, to, leistungsart, faktorAnzahl, preisDivisor });
    }

    private async Task FillPersons(MohiReport report) {
        // Dapper expands the IN @PersonIds list parameter into one parameter per id; the birth
        // date is converted through style 112 so that only the date part is kept.
        var _activitySql = @"SELECT s.SeniorID AS Id
    ,s.Nachname AS FamilyName, s.Vorname AS GivenName
    ,convert(smalldatetime,convert(varchar(8),s1.Geburtsdatum,112),112) AS BirthdayD
FROM tblSenior s
LEFT JOIN tblSenior1 s1 on s.SeniorID = s1.SeniorID
WHERE s.SeniorID IN @PersonIds;";

        using var connection = new SqlConnection(_connectionstring);
        connection.Open();

        // Distinct is a safeguard here, because FillActivities already grouped by PersonId.
        var personIds = report.Activities.Select(x => x.PersonId).Distinct();
        var persons = await connection.QueryAsync<Person>(_activitySql, new { PersonIds = personIds });

        foreach (var person in persons) {
            // Runs one sequential set of queries per person, so the cost grows with the number of
            // persons.
            await FillPerson(person, report.FromD, report.ToD);
        }

        // These are the objects that FillPerson has just updated.
        report.Persons.AddRange(persons);
    }

    private async Task FillPerson(Person person, DateTime from, DateTime to) {

        var _personSql = @"SELECT s1.Geschlecht, q0.Postleitzahl, q0.Ort, q0.Land, l.Land AS Staatsangehoerigkeit
FROM tblSenior s 
LEFT JOIN tblSenior1 s1 on s.SeniorID = s1.SeniorID 
LEFT JOIN tblLand l on s1.Staatsangehörigkeit = l.Bezeichnung
LEFT JOIN
		(Select q.SeniorID, b.Postleitzahl, b.Ort, b.Land
			from tblBezugspersonen b
			inner join 
				(Select SeniorID, min(BPersonID) as BPersonID from tblSeniorBezugspersonen sbp
					where sbp.Beziehung like '%Adresse%' group by SeniorID) q
				on q.BPersonID = b.BPersonID
		) q0 on s.SeniorID = q0.SeniorID
WHERE s.SeniorID = @PersonId;";
        using var connection = new SqlConnection(_connectionstring);
        connection.Open();

        // A person without a tblSenior1 row gets a row of nulls, so its missing data is reported
        // by the validation.
        dynamic row = await connection.QueryFirstAsync(_personSql, new { PersonId = person.Id });

        // A null or non-string Geschlecht becomes null and falls through to Unknown, as does an
        // empty string.
        string? genderText = row.Geschlecht as string;
        // Only the first letter decides, case-insensitively, so "W" and "f" both map to Female.
        person.Gender = genderText switch {
            string str when str.StartsWith("m", StringComparison.OrdinalIgnoreCase) => Gender.Male,
            string str when str.StartsWith("w", StringComparison.OrdinalIgnoreCase) => Gender.Female,
            string str when str.StartsWith("f", StringComparison.OrdinalIgnoreCase) => Gender.Female,
            string str when str.StartsWith("d", StringComparison.OrdinalIgnoreCase) => Gender.Other,
            string str when str.StartsWith("i", StringComparison.OrdinalIgnoreCase) => Gender.Inter,
            string str when str.StartsWith("o", StringComparison.OrdinalIgnoreCase) => Gender.Our,
            _ => Gender.Unknown,
        };


        var postcodeCityHelper = new PostcodeCityHelper();
        (string Postcode, string City) postcodeCity = postcodeCityHelper.GetPostcodeCity(row.Land ?? string.Empty, row.Postleitzahl ?? string.Empty, row.Ort ?? string.Empty);
        person.Postcode = postcodeCity.Postcode;
        person.City = postcodeCity.City;
        person.Nationality = row.Staatsangehoerigkeit ?? string.Empty;
        // Maps these three stored codes to ZZ; any other nationality text is kept as it is.
        person.Nationality = person.Nationality.Replace("x01", "ZZ").Replace("x02", "ZZ").Replace("x03", "ZZ");

        // Each key is a tblSenior2 ctlName and is paired with a setter that turns that row's
        // WertText into a Person value; text that no case matches becomes Unknown.
        var replaceList = new List<(string Key, Action<Person, string> SetMethod)> {
            ("PflegegeldGesetzStufe", (x, value) => x.CareAllowance = value switch {
                "Stufe1" => CareAllowance.LevelI,
                "Stufe2" => CareAllowance.LevelII,
                "Stufe3" => CareAllowance.LevelIII,
                "Stufe4" => CareAllowance.LevelIV,
                "Stufe5" => CareAllowance.LevelV,
                "Stufe6" => CareAllowance.LevelVI,
                "Stufe7" => CareAllowance.LevelVII,
                "JaAberUnbekannt" => CareAllowance.YesNoReceived,
                "Ja" => CareAllowance.YesNoReceived,
                "KeineAngabe" => CareAllowance.NoInformation,
                "InBearbeitung" => CareAllowance.InProcess,
                "KeinPflegegeld" => CareAllowance.No,
                "Nein" => CareAllowance.No,
                _ => CareAllowance.Unknown,
            }),
            ("HauptbetreuungspersonBeziehung", (x, value) => x.MainAttendanceRelation = value switch {
                "Partner" => MainAttendanceRelation.Partner,
                "Kind" => MainAttendanceRelation.Child,
                "VerwandtePerson" => MainAttendanceRelation.RelativeOther,
                "NichtVerwandt" => MainAttendanceRelation.NotRelative,
                "KeinePerson" => MainAttendanceRelation.NoPerson,
                "KeineAngabe" => MainAttendanceRelation.NoInformation,
                _ => MainAttendanceRelation.Unknown,
            }),
            ("HauptbetreuungspersonWohnort", (x, value) => x.MainAttendanceCloseness = value switch {
                "Wohnung" => MainAttendanceCloseness.SameFlat,
                "Haus" => MainAttendanceCloseness.SameHouse,
                "AnderesHausBis30" => MainAttendanceCloseness.OtherHouse30,
                "AnderesHausÜber30min" => MainAttendanceCloseness.OtherHouseOver30,
                "KeineHauptbetreuungsperson" => MainAttendanceCloseness.NoPerson,
                "KeineAngabe" => MainAttendanceCloseness.NoInformation,
                _ => MainAttendanceCloseness.Unknown,
            }),
            ("AmbulanteDienste.Hauskrankenpflege", (x, value) => {
                // The service is added only when Char2Bool returns true; a false value adds
                // nothing and removes nothing.
                if(value.Char2Bool()) {
                    x.Services.Add(Service.MobileCareAttendance);
                }
            }
            ),
            ("AmbulanteDienste.Tagesbetreuung", (x, value) => {
                if(value.Char2Bool()) {
                    x.Services.Add(Service.DayCare);
                }
            }
            ),
            ("AmbulanteDienste.Mahlzeitendienst", (x, value) => {
                if(value.Char2Bool()) {
                    x.Services.Add(Service.MealsOnWheels);
                }
            }
            ),
            ("AmbulanteDienste.TherapeutischeDienste", (x, value) => {
                if(value.Char2Bool()) {
                    x.Services.Add(Service.TherapeuticServices);
                }
            }
            ),
            ("AmbulanteDienste.PrivatBezahltePflege", (x, value) => {
                if(value.Char2Bool()) {
                    x.Services.Add(Service.PrivateCareAttendancey);
                }
            }
            ),
            ("AmbulanteDienste.PrivatBezahltePflegeStunden", (x, value) => {
                if(value.Char2Bool()) {
                    x.Services.Add(Service.PrivateCareAttendanceHours);
                }
            }
            ),
        };

        // Picks the entry whose validity range overlaps the reporting period and, among several,
        // the one that starts latest.
        var sqlSenior2 = @"SELECT top 1 s2.WertText FROM tblSenior2 s2 
WHERE s2.ctlName like @CtlName AND s2.SeniorID = @PersonId
AND NOT (s2.bisDatum < @From OR s2.vonDatum > @To)
ORDER BY s2.vonDatum DESC";

        foreach (var entry in replaceList) {
            // Each key is queried on its own over the connection opened above.
            dynamic h = await connection.QueryFirstOrDefaultAsync(sqlSenior2, new { CtlName = entry.Key, PersonId = person.Id, From = from, To = to });

            // If no row exists in the period, the setter is not called and the property keeps its
            // previous value.
            if (h != null) {
                entry.SetMethod(person, h.WertText);
            }
        }
    }

}
