namespace MideTec.ComplexManager.ComplexController
{
    /// <summary>
    /// Модель получаемая от контроллера с результатом запрос конфигурации сети контроллера
    /// </summary>
    internal class NetConfigurationModel
    {
        /// <summary>
        /// IP адрес
        /// </summary>
        public string Ip { get; set; }

        /// <summary>
        /// Шлюз
        /// </summary>
        public string Gw { get; set; }

        /// <summary>
        /// Маска сети
        /// </summary>
        public string Msk { get; set; }
    }
}
