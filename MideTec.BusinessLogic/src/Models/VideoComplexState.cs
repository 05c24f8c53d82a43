/*
 * Status snapshot for one complex, keyed by VideoComplexId. It combines connection flags, device
 * on/off flags, a numeric temperature with its normal flag, and the camera mode.
 */
using MideTec.BusinessLogic.Enums;

namespace MideTec.BusinessLogic.Models
{
    public class VideoComplexState
    {
		public int VideoComplexId { get; set; }
		public bool ControllerConnection { get; set; }
		public bool CameraConnection { get; set; }
        public bool Heater { get; set; }
        public bool GlassHeater { get; set; }
        public bool Light { get; set; }
        public bool PowerSuply { get; set; }
        public int Temperature { get; set; }
		public bool IsTemperatureNormal { get; set; }
		public bool IsHeaterNormal { get; set; }
		/// <summary>
		/// Reads as Auto until set, because Auto has the value zero.
		/// </summary>
		public BSPCameraMode CameraMode { get; set; }

	}
}
