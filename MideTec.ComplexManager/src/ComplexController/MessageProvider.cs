using System.Text;

namespace MideTec.ComplexManager.ComplexController
{
    /// <summary>
    /// Класс, предназначенный для формирования сообщения, передаваемого контроллеру комплекса ВК
    /// </summary>
    internal static class MessageProvider
    {
        /// <summary>
        /// Controller commands are ASCII lines terminated by CRLF.
        /// </summary>
        private static readonly string _getState = "get_condition\r\n";
        private static readonly string _restartCamera = "restart_camera\r\n";
        /// <summary>
        /// No line terminator here: parameters are appended and the CRLF is added by
        /// GetSetNetConfigMessage.
        /// </summary>
        private static readonly string _setNetConfig = "set_net_conf";
        private static readonly string _confirmation = "OK\r\n";
        private static readonly string _getNetConfig = "get_net_conf\r\n";
        private static readonly string _systemEcho = "synenor_system_echo\r\n";
        private static readonly Encoding _encoding = Encoding.ASCII;

        /// <summary>
        /// Возвращает байтовый массив, предназначенный для получения состояния комплекса ВК
        /// </summary>
        /// <returns>Bytes</returns>
        public static byte[] GetStateMessage()
        {
            return _encoding.GetBytes(_getState);
        }

        /// <summary>
        /// Возвращает байтовый массив, предназначенный для перезапуска камеры комплекса ВК
        /// </summary>
        /// <returns>Bytes</returns>
        public static byte[] GetRestartCameraMessage()
        {
            return _encoding.GetBytes(_restartCamera);
        }

        /// <summary>
        /// Возвращает байтовый массив, предназначенный для установки конфигурации сети контроллера
        /// комплекса ВК
        /// </summary>
        /// <param name="ip">IP адрес комплекса ВК</param>
        /// <param name="netMask">Маска сети, в которой находится комплекс ВК</param>
        /// <param name="gateway">Шлюз сети, в которой находится комплекс ВК</param>
        /// <returns>Bytes</returns>
        public static byte[] GetSetNetConfigMessage(string ip, string netMask, string gateway)
        {
            // Produces set_net_conf&ip=...&m=...&gw=... followed by CRLF; values are inserted
            // unescaped, so an ampersand inside them would split a field.
            var s = string.Format("{0}&ip={1}&m={2}&gw={3}\r\n", _setNetConfig, ip, netMask, gateway);
            return _encoding.GetBytes(s);
        }

        /// <summary>
        /// Возвращает подтверждающее сообщение
        /// </summary>
        /// <returns>OK</returns>
        public static string GetConfirmationMessage()
        {
            // Compared against replies after trailing NULs are trimmed, so the reply must match
            // exactly including CRLF.
            return _confirmation;
        }

        
        /// <summary>
        /// Возвращает байтовый массив, предназначенный для получения конфигурации сети контроллера
        /// комплекса ВК
        /// </summary>
        /// <returns></returns>
        public static byte[] GetGetNetConfigMessage()
        {
            return _encoding.GetBytes(_getNetConfig);
        }

        /// <summary>
        /// Конвертирует байтовый массив в строку
        /// </summary>
        /// <param name="message">Сообщение в виде байтового массива</param>
        /// <returns>Сообщение в виде строки</returns>
        public static string ConvertMessageToString(byte[] message)
        {
            return _encoding.GetString(message);
        }


        /// <summary>
        /// Возвращает байтовый массив, предназначенный для проверки доступности комплекса ВК по UDP
        /// </summary>
        /// <returns>Bytes</returns>
        public static byte[] GetSystemEchoCommand()
        {
            return _encoding.GetBytes(_systemEcho);
        }
    }
}
