namespace MideTec.BusinessLogic.Enums
{
	/// <summary>
	/// Model ids of VideoComplexInfo.ModelId: 1 is read as SynenorComplexInfo, 2 as BSPComplexInfo.
	/// </summary>
	public enum VideoComplexModels
	{
		Synenor = 1,
		BSP = 2
	}
}
