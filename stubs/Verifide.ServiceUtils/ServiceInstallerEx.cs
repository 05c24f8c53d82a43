// Stand-in for the Verifide.ServiceUtils library, which no package registry serves: only the members
// that ProjectInstaller uses. It holds the recovery settings; the Windows service manager that would
// apply them is not here, so installing through it does what System.ServiceProcess.ServiceInstaller does.
using System.Collections.Generic;
using System.ServiceProcess;

namespace Verifide.ServiceUtils
{
    public enum RecoverAction
    {
        Restart
    }

    public class FailureAction
    {
        public FailureAction(RecoverAction type, int delay)
        {
            Type = type;
            Delay = delay;
        }

        public RecoverAction Type { get; }
        public int Delay { get; }
    }

    public class ServiceInstallerEx : ServiceInstaller
    {
        public List<FailureAction> FailureActions { get; } = new List<FailureAction>();
        public bool StartOnInstall { get; set; }
        public int FailCountResetTime { get; set; }
    }
}
