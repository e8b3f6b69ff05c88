/*
 * Produces one month's day-care report from the database through Dapper. Read sets the institution
 * and a range from the 1st of the month to its last day at 23:59. FillActivities adds up the
 * billed hours per person over the configured service types. FillPersons then loads master data,
 * gender, postcode and city, nationality and care-allowance level for just those persons. Each
 * fill opens its own SqlConnection.
 */
using Dapper;
using System.Data.SqlClient;
using Vodamep.Tb.Model;

namespace dalnono;

/// <summary>
/// Reads one month of day care (Tagesbetreuung) into a TbReport: the hours billed per person under the
/// configured service types, and the persons with their master data.
/// </summary>
public class TbReader {
    private readonly string _connectionstring;
    private readonly Settings _settings;

    public TbReader(string connectionstring, Settings settings) {
        _connectionstring = connectionstring;
        _settings = settings;
    }

    /// <summary>
    /// For a 30-day month, ToD is day 30 at 23:59; applying Date.AddHours(23).AddMinutes(59) to the
    /// result of LastDateInMonth yields that same value again.
    /// </summary>
    public async Task<TbReport> Read(int year, int month) {
        var report = new TbReport() {
            Institution = new Vodamep.Tb.Model.Institution {
                Id = _settings.EinrichtungsNummer,
                Name = _settings.EinrichtungsName
            },
            FromD = new DateTime(year, month, 1),
            ToD = new DateTime(year, month, 1).LastDateInMonth().Date.AddHours(23).AddMinutes(59)
        };

        // Persons are read for the ids that have activities, so activities come first.
        await FillActivities(report);
        await FillPersons(report);
        return report;
    }

    private async Task FillActivities(TbReport report) {
        // Without activity settings no activities are added, so FillPersons finds no ids and the
        // report has no persons either.
        if (_settings.ActivitySettings == null) {
            return;
        }

        // Hours as in the Mohi report: count times FaktorAnzahl plus amount divided by PreisDivisor, per
        // service type; a person billed under several types gets one activity with the total.
        var sql = @"SELECT sa.SeniorID AS PersonId
    ,(SUM(sa.Anz) * @FaktorAnzahl) + (case when @PreisDivisor = 0 then 0 else (SUM(sa.Anz*sa.Tarif)/@PreisDivisor) end) 
        AS HoursPerMonth FROM tblSeniorAbrechnung sa
WHERE sa.vonDatum BETWEEN @From and @To
	AND sa.LeistungsartID = @Leistungsart
	AND NOT EXISTS (SELECT sg.SeniorGruppeZRID FROM tblSeniorGruppeZR sg
		INNER JOIN tblGruppeSeniorZR gs ON sg.GruppeSeniorZRID = gs.GruppeSeniorZRID
		WHERE gs.Gruppierung like '%vodamep%TB%' AND gs.Bezeichnung like '%nicht%melden%'
			AND sg.SeniorID = sa.SeniorID 
			AND sa.vonDatum >= convert(smalldatetime,convert(varchar(8),sg.vonDatum,112),112)
				AND sa.bisDatum <= convert(smalldatetime,convert(varchar(8),sg.bisDatum,112)+' 23:59',112))
GROUP BY SeniorID";
        using var connection = new SqlConnection(_connectionstring);
        connection.Open();
        var activities = new List<Activity>();
        foreach (var setting in _settings.ActivitySettings) {
            // One query runs per service type on the same connection. Example: Anz summing to 10
            // with FaktorAnzahl 2, and Anz times Tarif summing to 300 with PreisDivisor 60, give
            // 20 + 5 = 25 hours; PreisDivisor 0 leaves only the 20. A billing row is left out when
            // its span lies within the period of a group membership whose grouping matches vodamep
            // and TB and whose name matches nicht and melden. That period runs from its start day
            // to its end day at 23:59.
            activities.AddRange(await connection.QueryAsync<Activity>(sql, new {
                From = report.FromD, To = report.ToD, Leistungsart = setting.LeistungsartId,
                FaktorAnzahl = setting.FaktorAnzahl, PreisDivisor = setting.PreisDivisor
            }));
        }

        // Two service types giving 25 and 5 hours for the same person become one activity of 30
        // hours.
        report.Activities.AddRange(activities.GroupBy(x => x.PersonId)
            .Select(x => new Activity { PersonId = x.Key, HoursPerMonth = x.Sum(a => a.HoursPerMonth) }));
    }

    private async Task FillPersons(TbReport report) {
        var personSql = @"SELECT s.SeniorID AS Id
    ,s.Nachname AS FamilyName, s.Vorname AS GivenName
    ,convert(smalldatetime,convert(varchar(8),s1.Geburtsdatum,112),112) AS BirthdayD
FROM tblSenior s
LEFT JOIN tblSenior1 s1 on s.SeniorID = s1.SeniorID
WHERE s.SeniorID IN @PersonIds;";
        // Address from the contact person with the lowest BPersonID whose relation contains "Adresse".
        var detailSql = @"SELECT s1.Geschlecht, q0.Postleitzahl, q0.Ort, q0.Land, l.Land AS Staatsangehoerigkeit
FROM tblSenior1 s1 
LEFT JOIN tblLand l on s1.Staatsangehörigkeit = l.Bezeichnung
LEFT JOIN
		(Select q.SeniorID, b.Postleitzahl, b.Ort, b.Land
			from tblBezugspersonen b
			inner join 
				(Select SeniorID, min(BPersonID) as BPersonID from tblSeniorBezugspersonen sbp
					where sbp.Beziehung like '%Adresse%' group by SeniorID) q
				on q.BPersonID = b.BPersonID
		) q0 on s1.SeniorID = q0.SeniorID
WHERE s1.SeniorID = @PersonId;";
        // The care allowance entry of the form that starts latest among those valid in the month.
        var careAllowanceSql = @"SELECT top 1 s2.WertText FROM tblSenior2 s2 
WHERE s2.ctlName like 'PflegegeldGesetzStufe' AND s2.SeniorID = @PersonId
AND NOT (s2.bisDatum < @From OR s2.vonDatum > @To)
ORDER BY s2.vonDatum DESC";

        using var connection = new SqlConnection(_connectionstring);
        connection.Open();
        // Dapper expands IN @PersonIds into one parameter per distinct id. An id without a
        // tblSenior row yields no person and is left out of Persons.
        var personIds = report.Activities.Select(x => x.PersonId).Distinct();
        var persons = (await connection.QueryAsync<Person>(personSql, new { PersonIds = personIds })).ToList();

        foreach (var person in persons) {
            // A person without a tblSenior1 row keeps empty details; validation reports what is missing.
            dynamic row = await connection.QueryFirstOrDefaultAsync(detailSql, new { PersonId = person.Id });
            if (row != null) {
                // Gender follows the first letter of Geschlecht, ignoring case: Weiblich and F
                // both give Female. A null value, a value that is not text or any other first
                // letter gives Unknown.
                string? genderText = row.Geschlecht as string;
                person.Gender = genderText switch {
                    string str when str.StartsWith("m", StringComparison.OrdinalIgnoreCase) => Gender.Male,
                    string str when str.StartsWith("w", StringComparison.OrdinalIgnoreCase) => Gender.Female,
                    string str when str.StartsWith("f", StringComparison.OrdinalIgnoreCase) => Gender.Female,
                    string str when str.StartsWith("d", StringComparison.OrdinalIgnoreCase) => Gender.Other,
                    string str when str.StartsWith("i", StringComparison.OrdinalIgnoreCase) => Gender.Inter,
                    string str when str.StartsWith("o", StringComparison.OrdinalIgnoreCase) => Gender.Our,
                    _ => Gender.Unknown,
                };
                (string Postcode, string City) postcodeCity = new PostcodeCityHelper().GetPostcodeCity(row.Land ?? string.Empty, row.Postleitzahl ?? string.Empty, row.Ort ?? string.Empty);
                // Country, postcode and place go to PostcodeCityHelper with nulls turned into
                // empty text, and the pair it returns is split onto the person.
                person.Postcode = postcodeCity.Postcode;
                person.City = postcodeCity.City;
                string nationality = row.Staatsangehoerigkeit ?? string.Empty;
                // Any x01, x02 or x03 in the country value is replaced by ZZ; a null value becomes
                // empty text.
                person.Nationality = nationality.Replace("x01", "ZZ").Replace("x02", "ZZ").Replace("x03", "ZZ");
            }

            // This query runs even when the person has no detail row. Among the entries
            // overlapping the month, the one with the latest vonDatum wins. The stored text must
            // match exactly, including case. Ja and JaAberUnbekannt map to the same level, and a
            // missing entry or an unlisted text gives Unknown.
            string? careAllowance = await connection.QueryFirstOrDefaultAsync<string>(careAllowanceSql, new { PersonId = person.Id, From = report.FromD, To = report.ToD });
            person.CareAllowance = careAllowance switch {
                null => CareAllowance.Unknown,
                "Stufe1" => CareAllowance.LevelI,
                "Stufe2" => CareAllowance.LevelII,
                "Stufe3" => CareAllowance.LevelIII,
                "Stufe4" => CareAllowance.LevelIV,
                "Stufe5" => CareAllowance.LevelV,
                "Stufe6" => CareAllowance.LevelVI,
                "Stufe7" => CareAllowance.LevelVII,
                "JaAberUnbekannt" or "Ja" => CareAllowance.YesNoReceived,
                "KeineAngabe" => CareAllowance.NoInformation,
                "InBearbeitung" => CareAllowance.InProcess,
                "KeinPflegegeld" or "Nein" => CareAllowance.No,
                _ => CareAllowance.Unknown,
            };
        }

        // Persons are added only after every detail query has filled them.
        report.Persons.AddRange(persons);
    }
}
