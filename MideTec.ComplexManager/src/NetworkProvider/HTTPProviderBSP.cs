using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace MideTec.ComplexManager.NetworkProvider
{
    /// <summary>
    /// Класс, отправляющий команды камере BSP по HTTP
    /// </summary>
    internal class HTTPProviderBSP
    {
        private readonly string _scheme;
        private readonly string _host;
        private readonly int _timeout;
        private readonly List<KeyValuePair<string, string>> _parameters;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scheme">Схема, например "http://"</param>
        /// <param name="host">Адрес камеры</param>
        /// <param name="timeout">Таймаут ответа камеры в мс</param>
        public HTTPProviderBSP(string scheme, string host, int timeout)
        {
            _scheme = scheme;
            _host = host;
            _timeout = timeout;
            _parameters = new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Путь запроса на камере, за которым следуют параметры
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// HTTP метод запроса
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// Добавляет параметр запроса
        /// </summary>
        /// <param name="name">Имя параметра</param>
        /// <param name="value">Значение параметра</param>
        public void AddParameter(string name, string value)
        {
            _parameters.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// Отправляет запрос камере
        /// </summary>
        /// <param name="cameraIP">IP адрес камеры</param>
        /// <returns>Тело ответа или null, если камера недоступна, время истекло или ответ с ошибкой HTTP</returns>
        public string SendMessageBSP(IPAddress cameraIP)
        {
            var query = string.Join("&", _parameters.Select(parameter => parameter.Key + "=" + Uri.EscapeDataString(parameter.Value)));
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(_scheme + _host + "/" + URL + query);
                request.Method = Method;
                request.Timeout = _timeout;
                request.ReadWriteTimeout = _timeout;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (WebException)
            {
                return null;
            }
        }
    }
}
