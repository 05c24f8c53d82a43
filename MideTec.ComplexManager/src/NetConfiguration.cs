namespace MideTec.ComplexManager
{
    /// <summary>
    /// Модель конфигурации сети комплекса ВК
    /// </summary>
    public class NetConfiguration
    {
        /// <summary>
        /// IP адрес
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// Маска сети
        /// </summary>
        public string NetMask { get; set; }

        /// <summary>
        /// Шлюз
        /// </summary>
        public string Gateway { get; set; }
    }
}
