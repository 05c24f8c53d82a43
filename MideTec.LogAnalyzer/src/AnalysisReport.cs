/*
 * Bundles the three result groups that Analyzer builds from one set of daily logs.
 */
namespace MideTec.LogAnalyzer
{
    public class AnalysisReport
    {
        public AnalysisParameters.FailureCount FailureCount { get; set; }
        public AnalysisParameters.NonOperatingTime NonOperatingTime { get; set; }
        public AnalysisParameters.FailureCausesPercentage FailureCausesPercentage { get; set; }
    }
}
