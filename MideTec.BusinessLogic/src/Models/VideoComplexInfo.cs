/*
 * Abstract base for complex records; only subtypes such as BSPComplexInfo and SynenorComplexInfo
 * can be instantiated.
 */
using MideTec.BusinessLogic.Enums;

namespace MideTec.BusinessLogic.Models
{
	public abstract class VideoComplexInfo
    {
        public int Id { get; set; }
        public int ObjectParentId { get; set; }
        public int ModelId { get; set; }
        public string CameraIp { get; set; }
        public string Name { get; set; }
    }
}
