namespace MideTec.LogAnalyzer
{
    /// <summary>
    /// One day's results; NonOperatingTime is in seconds here, unlike the report.
    /// </summary>
    class LogStatisticByDay
    {
       public int FailureCount { get; set; }
       public int NonOperatingTime { get; set; }
       public FailureCausesCounts FailureCausesCount { get; set; }
    }
}
