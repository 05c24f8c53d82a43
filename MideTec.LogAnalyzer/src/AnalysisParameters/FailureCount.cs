/*
 * Holds failure totals and per-day averages; the max and min are taken over single daily logs.
 */
namespace MideTec.LogAnalyzer.AnalysisParameters
{
    public class FailureCount
    {
        public int Total { get; set; }
        public double AvgPerDay { get; set; }
        public double AvgPerDayPerCamera { get; set; }
        public int MaxPerDayPerCamera { get; set; }
        public int MinPerDayPerCamera { get; set; }
    }
}
