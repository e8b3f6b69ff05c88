/*
 * Holds master-data fields for one Senior; every string defaults to empty, while Geburtsdatum and
 * Bild are nullable and stay null until set.
 */
using System;
using QuestPDF.Drawing;
using QuestPDF.Infrastructure;

namespace Ixletor.Reporting.Reports.RptDatenblatt
{
    public class Stammdaten
    {
        /// <summary>
        /// Alter is a separate int and nothing here computes it from Geburtsdatum, so whoever fills
        /// the object keeps both consistent.
        /// </summary>
        public DateTime? Geburtsdatum { get; set; }
        public string Geschlecht { get; set; } = string.Empty;
        public string GeburtsName { get; set; } = string.Empty;
        public string GeburtsPLZ { get; set; } = string.Empty;
        public string GeburtsOrt { get; set; } = string.Empty;
        public string GeburtsLand { get; set; } = string.Empty;
        public string vorherAnschrift { get; set; } = string.Empty;
        public string vorherPLZ { get; set; } = string.Empty;
        public string vorherOrt { get; set; } = string.Empty;
        public string vorherLand { get; set; } = string.Empty;
        public int Alter { get; set; }
        /// <summary>
        /// Image resolves through the imported QuestPDF namespaces; BildGUID is a separate string
        /// that this class does not tie to Bild.
        /// </summary>
        public Image? Bild { get; set; }
        public string Staatsangehörigkeit { get; set; } = string.Empty;
        /// <summary>
        /// The 1 and 2 suffixes pair each Versicherung with its VNummer; Versicherung2Bemerkung
        /// belongs to the second slot by name only.
        /// </summary>
        public string Versicherung1 { get; set; } = string.Empty;
        public string Versicherung2 { get; set; } = string.Empty; 
        public string VNummer1 { get; set; } = string.Empty;
        public string VNummer2 { get; set; } = string.Empty;
        public string Versicherung2Bemerkung { get; set; } = string.Empty;
        public string Notiz { get; set; } = string.Empty;
        public string DebitorenNr { get; set; } = string.Empty;
        public string BildGUID { get; set; } = string.Empty;
        public string RGebBefreihung { get; set; } = string.Empty;

    }

}
