/*
 * Reads and writes service settings; the admin password is stored and fetched apart from
 * ServiceConfig.
 */
using MideTec.BusinessLogic.Models;

namespace MideTec.BusinessLogic.Interfaces
{
	public interface IServiceConfigProvider
    {
        ServiceConfig GetServiceConfig();

        void SetServiceConfig(ServiceConfig config);

		string GetAdminPassword();

		void SetAdminPassword(string password);
    }
}
