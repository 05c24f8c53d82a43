/*
 * Tracks the complex's current connection, power and temperature flags while Analyzer replays a
 * day's log entries.
 */
namespace MideTec.LogAnalyzer
{
    class ComplexState
    {
        public bool CameraConnection { get; set; }

        public bool ControllerConnection { get; set; }

        public bool PowerSupply { get; set; }

        public bool TemperatureLessNormal { get; set; }

        public bool TemperatureGreaterNormal { get; set; }
    }
}
