namespace Ixletor.Reporting.Reports.RptBelegungStatistik
{
    /// <summary>
    /// Result of the occupancy statistics: one row per clipped and split stay piece, the two
    /// day-weighted care level averages and the selected stations with their room counts.
    /// </summary>
    public class BelegungStatistik
    {
        public BelegungRowEntry[] Entries { get; set; } = [];
        public float sngPSDurchschnittAnzTage { get; set; }
        public float sngPSDurchschnittGew { get; set; }
        public Station[] Stations { get; set; } = [];
    }

    /// <summary>
    /// One piece of a stay inside the report period with the same group, room, care level and
    /// presence. AnzTage, PS, Gew and PunkteTage are filled after splitting and merging.
    /// </summary>
    public class BelegungRowEntry
    {
        public int SeniorId { get; set; }
        public string Group1 { get; set; } = string.Empty;
        public string Senior { get; set; } = string.Empty;
        public string? Zimmer { get; set; }
        public string Station { get; set; } = string.Empty;
        public string? PSText { get; set; }
        public string Beschreibung { get; set; } = string.Empty;
        public DateTime Von { get; set; }
        public DateTime Bis { get; set; }
        public bool Abwesend { get; set; }
        public int AnzTage { get; set; }
        public float? PS { get; set; }
        public float Gew { get; set; }
        public int Punkte { get; set; }
        public int PunkteTage { get; set; }

        /// <summary>A copy that is split off and changed without touching this row.</summary>
        public BelegungRowEntry Clone() => (BelegungRowEntry)MemberwiseClone();
    }

    /// <summary>A station with its normalised bed count and its number of real (not imaginary) rooms.</summary>
    public class Station
    {
        public string Name { get; set; } = string.Empty;
        public int AnzNorm { get; set; }
        public int AnzZim { get; set; }
    }
}
