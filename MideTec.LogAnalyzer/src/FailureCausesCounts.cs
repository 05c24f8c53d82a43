/*
 * Per-cause counts of camera losses, kept per day and then summed across days.
 */
namespace MideTec.LogAnalyzer
{
    class FailureCausesCounts
    {
        public int Overheating { get; set; }

        public int Undercooling { get; set; }

        public int PowerSupplyLost { get; set; }

        public int NetworkProblem { get; set; }

        public int CameraLagging { get; set; }
    }
}
