namespace MideTec.ComplexManager.Poller
{
    /// <summary>
    /// Результат опроса комплекса ВК
    /// </summary>
    internal class ComplexPollResult
    {
        /// <summary>
        /// Идентификатор комплекса ВК в БД
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Ответил ли контроллер
        /// </summary>
        public bool ControllerConnection { get; set; }

        /// <summary>
        /// Ответила ли камера на ping
        /// </summary>
        public bool CameraConnection { get; set; }

        /// <summary>
        /// Состояние нагревателя
        /// </summary>
        public bool IsHeaterSwitchOn { get; set; }

        /// <summary>
        /// Состояние нагревателя стекла
        /// </summary>
        public bool IsGlassHeaterSwitchOn { get; set; }

        /// <summary>
        /// Состояние освещения
        /// </summary>
        public bool IsLightSwitchOn { get; set; }

        /// <summary>
        /// Состояние питания
        /// </summary>
        public bool IsPowerSuplySwitchOn { get; set; }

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
