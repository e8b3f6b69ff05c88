/*
 * Collects one Senior's data for the Datenblatt report: identity strings, a Stammdaten object and
 * five lists, all created at construction so none start null.
 */
using Ixletor.Reporting.Reports.RptBelegungStatistik;
using System.Collections.Generic;

namespace Ixletor.Reporting.Reports.RptDatenblatt
{
    public class Senior
    {
        /// <summary>
        /// The ! on an int literal has no effect; the ID simply defaults to zero.
        /// </summary>
        public int SeniorID { get; set; } = 0!;
        public string Vorname { get; set; } = string.Empty;
        public string Nachname { get; set; } = string.Empty;
        public string Rufname { get; set; } = string.Empty;
        public string SeniorIdentifikation { get; set; }= string.Empty;

        /// <summary>
        /// Created eagerly, so nested fields can be read on a fresh Senior without a null check.
        /// </summary>
        public Stammdaten Stammdaten { get; set; } = new Stammdaten();
        public List<Belegung> Belegung { get; set; } = new List<Belegung>();
        public List<Abwesenheit> Abwesenheit { get; set; } = new List<Abwesenheit>();
        public List<Bezug> Bezugs { get; set; } = new List<Bezug>();
        public List<Einstufung> Einstufung { get; set; } = new List<Einstufung>();
        public List<Hilfsmittel> Hilfsmittel { get; set; } = new List<Hilfsmittel>();
    }
}
