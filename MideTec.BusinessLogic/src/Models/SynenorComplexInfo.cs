/*
 * Complex subtype that adds controller network settings, all held as plain strings rather than
 * parsed addresses.
 */
using MideTec.BusinessLogic.Enums;

namespace MideTec.BusinessLogic.Models
{
	public class SynenorComplexInfo:VideoComplexInfo
	{
		public string ControllerIp { get; set; }
		public string ControllerGateway { get; set; }
		public string ControllerNetMask { get; set; }
	}
}
