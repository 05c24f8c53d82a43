/*
 * Camera mode choices with explicit values; Auto is zero, so it is the default.
 */
namespace MideTec.BusinessLogic.Enums
{
	public enum BSPCameraMode
	{
		Auto = 0,
		Day = 1,
		Night = 2
	}
}
