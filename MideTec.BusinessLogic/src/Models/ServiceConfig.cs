/*
 * Service settings made of an HTTP host and port, plus ping and controller response timeouts.
 */
namespace MideTec.BusinessLogic.Models
{
	public class ServiceConfig
	{
		public string HttpHost { get; set; }
		public int HttpPort { get; set; }
		public int PingTimeout { get; set; }
		public int ControllerResponseTimeout { get; set; }
	}
}
