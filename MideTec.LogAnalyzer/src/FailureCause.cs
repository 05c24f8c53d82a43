/*
 * Failure causes FindoutFailureCause chooses from, listed in its priority order.
 */
namespace MideTec.LogAnalyzer
{
    enum FailureCause
    {
        PowerSupply,
        NetworkProblem,
        Overheating,
        Undercooling,
        CameraLagging
    }
}
