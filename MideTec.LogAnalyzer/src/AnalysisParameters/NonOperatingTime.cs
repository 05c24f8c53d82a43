/*
 * Holds non-operating time in minutes: the total, per-day averages, and the max and min over daily
 * logs.
 */
namespace MideTec.LogAnalyzer.AnalysisParameters
{
    public class NonOperatingTime
    {
        public double Total { get; set; }
        public double AvgPerDay { get; set; }
        public double AvgPerDayPerCamera { get; set; }
        public double MaxPerDayPerCamera { get; set; }
        public double MinPerDayPerCamera { get; set; }
    }
}
