/*
 * Kinds of log events in paired on/off or normal/abnormal transitions, numbered from zero in
 * declaration order.
 */
namespace MideTec.BusinessLogic.Enums
{
	public enum LogType
	{
		PowerSupplyOn,
		PowerSupplyOff,

		ControllerConnectionOn,
		ControllerConnectionOff,

		CameraConnectionOn,
		CameraConnectionOff,

		HeaterIsNormal,
		HeaterIsNotNormal,

		TemperatureRoseAboveNormal,
		TemperatureDroppedToNormal,
		TemperatureDroppedBellowNormal,
		TemperatureRoseToNormal
	}
}
