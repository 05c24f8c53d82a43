namespace MideTec.ComplexManager.ComplexController
{
    /// <summary>
    /// Модель получаемая от контроллера с результатом запроса состояния комплекса ВК
    /// </summary>
    internal class ControllerStateModel
    {
        /// <summary>
        /// Состояние нагревателя
        /// </summary>
        public bool Heater { get; set; }

        /// <summary>
        /// Состояние нагревателя стекла
        /// </summary>
        public bool GlassHeater { get; set; }

        /// <summary>
        /// Состояние освещения
        /// </summary>
        public bool Light { get; set; }

        /// <summary>
        /// Состояние питания
        /// </summary>
        public bool PowerSupply { get; set; }

        /// <summary>
        /// Температура
        /// </summary>
        public int Temperature { get; set; }

        /// <summary>
        /// Режим работы камеры
        /// </summary>
        public int CameraMode { get; set; }
    }
}
