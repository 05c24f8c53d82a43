namespace MideTec.ComplexManager.ComplexState
{
    /// <summary>
    /// Модель состояния комплекса ВК
    /// </summary>
    internal class State
    {
        /// <summary>
        /// Идентификатор комплекса ВК в БД
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Наличие связи с контроллером
        /// </summary>
        public bool ControllerConnection { get; set; }

        /// <summary>
        /// Наличие связи с камерой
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
        /// Является ли температура выше нормы
        /// </summary>
        public bool IsTemperatureGreaterNormal { get; set; }

        /// <summary>
        /// Является ли температура ниже нормы
        /// </summary>
        public bool IsTemperatureLessNormal { get; set; }

        /// <summary>
        /// Находится ли нагреватель в нормальном состоянии
        /// </summary>
        public bool IsHeaterNormal { get; set; }

        /// <summary>
        /// Режим работы камеры
        /// </summary>
        public int CameraMode { get; set; }
    }
}
