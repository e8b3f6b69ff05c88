/*
 * Plain settings holders with no logic. ActivitySetting pairs a LeistungsartId with FaktorAnzahl
 * and PreisDivisor values, and Settings carries a sequence of them.
 */
namespace dalnono
{
    public class Settings
    {
        public string EinrichtungsNummer { get; set; }
        public string EinrichtungsName { get; set; }
        public string FilterStationMandant { get; set; }
        public System.Collections.Generic.IEnumerable<ActivitySetting> ActivitySettings { get; set; }
    }

    public class ActivitySetting
    {
        public int LeistungsartId { get; set; }
        public double FaktorAnzahl { get; set; }
        public double PreisDivisor { get; set; }
    }
}
