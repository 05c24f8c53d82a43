/*
 * Groups the business-logic providers and the controller into one struct so they travel as a
 * single value; assigning it copies the six references, and any field left unset stays null.
 */
using MideTec.BusinessLogic.Interfaces;

namespace MideTec.ClientManager
{
    public struct ClientManagerProviders
    {
        public IObservableObjectProvider ObservableObjectProvider;
        public IVideoComplexProvider VideoComplexProvider;
        public ILogProvider LogProvider;
        public IVideoComplexStateProvider VideoComplexStateProvider;
        public IVideoComplexController VideoComplexController;
        public IServiceConfigProvider ServiceConfigProvider;
    }
}
