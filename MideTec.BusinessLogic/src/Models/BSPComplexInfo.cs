/*
 * Concrete VideoComplexInfo subtype with no extra fields, so it can be created where the abstract
 * base cannot.
 */
namespace MideTec.BusinessLogic.Models
{
	public class BSPComplexInfo:VideoComplexInfo
	{
		public BSPComplexInfo() { }
	}
}
