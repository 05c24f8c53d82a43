/*
 * Observed object record of id and name, handled through IObservableObjectProvider.
 */
namespace MideTec.BusinessLogic.Models
{
	public class ObservableObjectInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
