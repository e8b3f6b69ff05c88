/*
 * Plain report data holders: BelegungTag bundles Station items with BelegungTagEntry rows, and
 * each entry holds only settable properties, with no logic of its own.
 */
using Ixletor.Reporting.Reports.RptBelegungStatistik;
using Ixletor.Reporting.Reports.RptDatenblatt;
using Ixletor.Reporting.Reports.RptBelegungTag;
using System;
using System.Collections.Generic;

namespace Ixletor.Reporting.Reports.RptBelegungTag
{
    public class BelegungTag
    {
        /// <summary>
        /// Both collections start empty rather than null, so a new instance can be iterated at
        /// once.
        /// </summary>
        public Station[] stations { get; set; } = [];
        public List<BelegungTagEntry> entries { get; set; } = new List<BelegungTagEntry>();
    }

    public class BelegungTagEntry
    {
        public int BelegungID { get; set; }
        public int SeniorID { get; set; }
        public int PflegerID { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// This property, AufnahmeNr, AufnahmeArt and GrundEntlassung have no initializer and stay
        /// null until set, unlike Station and Senior.
        /// </summary>
        public string Zimmer { get; set; }
        public string AufnahmeNr { get; set; }
        public DateTime vonDatum { get; set; }
        public DateTime bisDatum { get; set; }
        public bool Abrechnung { get; set; }
        public string AufnahmeArt { get; set; }
        public string GrundEntlassung { get; set; }

        public string Station { get; set; } = string.Empty;
        public string Senior { get; set; } = string.Empty;

        public int Nummer { get; set; }
        public DateTime von { get; set; }
        public DateTime bis { get; set; }
        /// <summary>
        /// Nothing here derives Tage from von and bis, so whoever fills an entry must keep the
        /// three consistent.
        /// </summary>
        public int Tage { get; set; }
    }
}
