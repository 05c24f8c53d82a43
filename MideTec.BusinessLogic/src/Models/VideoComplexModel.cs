/*
 * Model entry with an id and a name, listed by IVideoComplexProvider.GetVideoComplexModels.
 */
namespace MideTec.BusinessLogic.Models
{
	public class VideoComplexModel
	{
		public int Id {get;set;}
		public string ModelName {get;set;}
	}
}
