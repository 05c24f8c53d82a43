/*
 * Holds the share of classified camera failures per cause, as fractions between 0 and 1 rounded to
 * three decimals.
 */
namespace MideTec.LogAnalyzer.AnalysisParameters
{
    public class FailureCausesPercentage
    {
        public double Overheating { get; set; }
        public double Undercooling { get; set; }
        public double PowerSupplyLost { get; set; }
        public double NetworkProblem { get; set; }
        public double CameraLagging { get; set; }
    }
}
