namespace MideTec.ComplexManager
{
    /// <summary>
    /// Настройки ComplexManager;
    /// </summary>
    public class ComplexManagerOption
    {
        // Настройки для ComplexState
        /// <summary>минимально возможная температура комплекса ВК</summary>
        public int MinAllowableTemperature { get; set; }

        /// <summary>максимально возможная температура комплекса ВК</summary>
        public int MaxAllowableTemperature { get; set; }

        /// <summary>Минимальная температура запуска нагревателя</summary>
        public int HeaterSwitchOnTemperature { get; set; }

        /// <summary>Погрешность датчика температуры</summary>
        public int AccuracyTemperatureSensor { get; set; }

        // Настройки подключения к комплексу ВК
        /// <summary>Таймаут пинга</summary>
        public int PingTimeout { get; set; }

        /// <summary>Таймаут ответа контроллера</summary>
        public int ControllerResponseTimeout { get; set; }
        
        // Настройки контроллера
        /// <summary>Порт контроллера для прослушивания UDP сообщений</summary>
        public int ControllerPort { get; set; }

        /// <summary>Порт ПК для прослушивания UDP сообщений</summary>
        public int ReceiveNotStateLocalPort { get; set; }

        // Настройки Poller-а
        /// <summary>Локальный порт ПК для получения состояния комплекса ВК</summary>
        public int ReceiveStateLocalPort { get; set; }

        /// <summary>Максимальное время опроса комплекса ВК</summary>
        public int MaxPollTime { get; set; }
    }
}
