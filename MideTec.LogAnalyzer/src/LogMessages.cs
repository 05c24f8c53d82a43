/*
 * Fixed message texts that Analyzer looks for by substring matching, so an entry counts when its
 * message contains the text anywhere. Most state changes come as a loss text and a matching
 * restore text. The analyzer pairs them to track camera, controller and power state, and
 * temperature state.
 */
namespace MideTec.LogAnalyzer
{
    public static class LogMessages
    {
        public static string CameraConnectionOffMessage => "Потеря соединение с камерой.";
        public static string CameraConnectionOnMessage => "Восстановление соединения с камерой.";
        public static string ControllerConnectionOffMessage => "Потеря соединения с контроллером.";
        public static string ControllerConnectionOnMessage => "Восстановление соединения с контроллером.";
        public static string HeaterIsNotNormalMessage => "Внутренний обогрев защитного кожуха работает неисправно.";
        public static string HeaterIsNormalMessage => "Внутренний обогрев защитного кожуха стал работать исправно.";
        public static string PowerSupplyOffMessage => "Пропало питание видеокоплекса.";
        public static string PowerSupplyOnMessage => "Восстановилось питание видеокомплекса.";
        public static string TemperatureIsNotNormalMessage => "Температура внутри защитного кожуха выше верхнего допустимого значения.";
        public static string TemperatureIsNormalMessage => "Температура внутри защитного кожуха вернулась к допустимому значению.";
        public static string TemperatureIsLessNormalMessage => "Температура упала ниже допустимого значения.";
        /// <summary>
        /// The four temperature texts below form two pairs: above-normal and dropped-to-normal set
        /// and clear overheating, and below-normal and rose-to-normal set and clear undercooling.
        /// </summary>
        public static string TemperatureRoseAboveNormalMessage => "Температура поднялась выше допустимого значения.";
        public static string TemperatureDroppedToNormalMessage => "Температура опустилась до допустимого значения.";
        public static string TemperatureDroppedBellowNormalMessage => "Температура опустилась ниже допустимого значения.";
        public static string TemperatureRoseToNormalMessage => "Температура поднялась до допустимого значения.";
    }
}
