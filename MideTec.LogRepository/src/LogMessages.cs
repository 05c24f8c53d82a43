/*
 * Holds the fixed message texts that LogRepository.GetLogMessage writes into log lines, grouped
 * into a general region and regions named Пиран and БСП.
 */
namespace MideTec.LogRepository
{
    public static class LogMessages
    {
        #region Общие
        /// <summary>
        /// Each property is get-only with an initializer, so its text is set once when the class is
        /// first used and cannot be replaced at run time. GetLogMessage adds " IP " and an address
        /// after the camera and controller connection texts, and writes the other texts as they
        /// stand.
        /// </summary>
        public static string CameraConnectionOffMessage { get; } = "Потеря соединение с камерой.";

        public static string CameraConnectionOnMessage { get; } = "Восстановление соединения с камерой.";

        public static string ControllerConnectionOffMessage { get; } = "Потеря соединения с контроллером.";

        public static string ControllerConnectionOnMessage { get; } = "Восстановление соединения с контроллером.";

        public static string HeaterIsNotNormalMessage { get; } = "Внутренний обогрев защитного кожуха работает неисправно.";

        public static string HeaterIsNormalMessage { get; } = "Внутренний обогрев защитного кожуха стал работать исправно.";

        public static string PowerSupplyOffMessage { get; } = "Пропало питание видеокоплекса.";

        public static string PowerSupplyOnMessage { get; } = "Восстановилось питание видеокомплекса.";

        public static string TemperatureIsNotNormalMessage { get; } = "Температура внутри защитного кожуха выше верхнего допустимого значения.";

        public static string TemperatureIsNormalMessage { get; } = "Температура внутри защитного кожуха вернулась к допустимому значению.";

        #endregion

        #region Пиран
        /// <summary>
        /// GetLogMessage maps LogType.TemperatureRoseAboveNormal to the second text of this region.
        /// </summary>
        public static string TemperatureIsLessNormalMessage { get; } = "Температура упала ниже допустимого значения.";

        public static string TemperatureRoseAboveNormalMessage { get; } = "Температура поднялась выше допустимого значения.";

        #endregion

        #region БСП
        /// <summary>
        /// GetLogMessage picks each of these by the LogType member with the same name minus the
        /// Message suffix.
        /// </summary>
        public static string TemperatureDroppedToNormalMessage { get; } = "Температура опустилась до допустимого значения.";

        public static string TemperatureDroppedBellowNormalMessage { get; } = "Температура опустилась ниже допустимого значения.";

        public static string TemperatureRoseToNormalMessage { get; } = "Температура поднялась до допустимого значения.";

        #endregion
    }
}
