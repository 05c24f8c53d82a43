/*
 * Result of a controller command, made of a success flag and error text.
 */
namespace MideTec.BusinessLogic.Models
{
	public class OperationResult
	{
		public bool IsSuccess { get; set; }
		public string Error { get; set; }
	}
}
