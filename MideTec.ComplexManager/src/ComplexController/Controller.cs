using Newtonsoft.Json;
using MideTec.ComplexManager.NetworkProvider;
using System;
using System.Net;
using System.Net.Sockets;

namespace MideTec.ComplexManager.ComplexController
{
    /// <summary>
    /// Класс, позволяющий выполнять операции контроллера
    /// </summary>
    internal class Controller
    {
        private readonly int _controllerPort;
        private readonly int _localPort;
        private readonly int _controllerResponseTimeout;
        private readonly int _pingTimeout;
        private readonly object _receiveLocker = new object();

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="option">Настройки ComplexManager</param>
        public Controller(ComplexManagerOption option)
        {
            _controllerPort = option.ControllerPort;
            _localPort = option.ReceiveNotStateLocalPort;
            _controllerResponseTimeout = option.ControllerResponseTimeout;
            _pingTimeout = option.PingTimeout;
        }

        /// <summary>
        /// Получает конфигурацию сети контроллера комплекса ВК
        /// </summary>
        /// <param name="controllerIP">IP адрес контроллера</param>
        /// <returns>Конфигурация сети контроллера</returns>
        public NetConfiguration GetControllerNetConfig(IPAddress controllerIP)
        {
            var remoteEP = new IPEndPoint(controllerIP, _controllerPort);

            var message = MessageProvider.GetGetNetConfigMessage();

            // The request is sent from the socket bound to the configured local port, which then
            // reads the reply.
            var receivedMessage = ReceiveMessageFromController(remoteEP, message);
            var netConfigModel = ParseNetConfig(receivedMessage);
            
            // Null covers both a timeout and a reply that is not valid JSON.
            if (netConfigModel == null)
            {
                return null;
            }
            return new NetConfiguration { IP = netConfigModel.Ip, NetMask = netConfigModel.Msk, Gateway = netConfigModel.Gw}; 
        }

        /// <summary>
        /// Выполняет перезапуск ПК
        /// </summary>
        /// <param name="controllerIP">IP адрес ПК</param>
        /// <returns></returns>
        public bool ReloadCamera(IPAddress controllerIP)
        {
            var remoteEP = new IPEndPoint(controllerIP, _controllerPort);

            var message = MessageProvider.GetRestartCameraMessage();

            // Null on timeout never equals the confirmation, so a silent controller yields false.
            if (ReceiveMessageFromController(remoteEP, message) == MessageProvider.GetConfirmationMessage())
            {
                return true;
            }
            return false;
        }
        

        /// <summary>
        /// Устанавливает конфигурацию сети контроллера комплекса ВК
        /// </summary>
        /// <param name="controllerIP">IP адрес контроллера</param>
        /// <param name="config">Конфигурация сети</param>
        public void SetControllerNetConfig(IPAddress controllerIP, NetConfiguration config)
        {
            var remoteEP = new IPEndPoint(controllerIP, _controllerPort);
            var udpClient = new UdpClient();

            // Fire-and-forget: no reply is awaited, so the caller cannot tell whether the
            // controller applied the settings.
            var message = MessageProvider.GetSetNetConfigMessage(config.IP, config.NetMask, config.Gateway);
            udpClient.Send(message, message.Length, remoteEP);
            udpClient.Close();
        }

        /// <summary>
        /// Проверяет доступность контроллера комплекса ВК по UDP протоколу
        /// </summary>
        /// <param name="controllerIP">IP адрес контроллера</param>
        /// <returns></returns>
        public bool Echo(IPAddress controllerIP)
        {
            var remoteEP = new IPEndPoint(controllerIP, _controllerPort);

            var message = MessageProvider.GetSystemEchoCommand();

            if (ReceiveMessageFromController(remoteEP, message) == MessageProvider.GetConfirmationMessage())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Отправляет сообщение контроллеру комплекса ВК и производит получение ответа (функция
        /// дожидается получения сообщения в течении времени, установленного параметром ControllerResponseTimeout)
        /// </summary>
        /// <param name="controllerIPEndPoint">IPEndPoint контроллера</param>
        /// <param name="message">Сообщение контроллеру</param>
        /// <returns>Сообщение в виде строки</returns>
        private string ReceiveMessageFromController(IPEndPoint controllerIPEndPoint, byte[] message)
        {
            // Requests share the fixed local port one at a time, so each reply reaches the call
            // that waits for it; the port is bound before the request is sent.
            var localEP = new IPEndPoint(IPAddress.Any, _localPort);
            lock (_receiveLocker)
            using (var receiver = new UdpClient())
            {
                receiver.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                receiver.Client.Bind(localEP);
                receiver.Client.ReceiveTimeout = _controllerResponseTimeout;
                receiver.Send(message, message.Length, controllerIPEndPoint);
                byte[] receivedState = null;
                try
                {
                    // Datagrams from other hosts on the port are skipped.
                    var senderEP = new IPEndPoint(IPAddress.Any, 0);
                    do
                    {
                        receivedState = receiver.Receive(ref senderEP);
                    }
                    while (!senderEP.Address.Equals(controllerIPEndPoint.Address));
                }
                catch (SocketException)
                {
                    return null;
                }
                finally
                {
                    receiver.Close();
                }

                // Padding NULs in the datagram are stripped before comparison.
                return MessageProvider.ConvertMessageToString(receivedState).Trim('\0');
            }
        }

        /// <summary>
        /// Парсит конфигурацию сети контроллера из json в модель
        /// </summary>
        /// <param name="netConfigJson">Конфигурация сети контроллера в json</param>
        /// <returns>Конфигурация сети контроллера в модели</returns>
        private NetConfigurationModel ParseNetConfig(string netConfigJson)
        {
            if (string.IsNullOrEmpty(netConfigJson))
            {
                return null;
            }

            NetConfigurationModel netConfig = null;
            try
            {
                // JsonException covers both malformed JSON and a reply that does not fit the model.
                netConfig = JsonConvert.DeserializeObject<NetConfigurationModel>(netConfigJson);
            }
            catch (JsonException)
            {
                return null;
            }
            return netConfig;
        }

        /// <summary>
        /// Проверяет доступность хоста по протоколу ICMP
        /// </summary>
        /// <param name="host">Хост</param>
        /// <returns>Результат проверки</returns>
        private bool PingHost(IPAddress host)
        {
            var icmpEcho = new IcmpEcho();
            return icmpEcho.Send(host, _pingTimeout);
        }



        /// <summary>
        /// Выполняет перезапуск ПК
        /// </summary>
        /// <param name="cameraIP">IP адрес камеры</param>
        /// <returns></returns>
        public bool ReloadBSPCamera(IPAddress cameraIP)
        {
            var httpProvider = new HTTPProviderBSP("http://", cameraIP.ToString(), _controllerResponseTimeout)
            {
                URL = "cgi-bin/senddata.cgi?",
                Method = "GET"
            };
            httpProvider.AddParameter("cmd", "RebootDevice");

            var response = httpProvider.SendMessageBSP(cameraIP);
            if (response == null)
            {
                return false;
            }

            // An empty body also counts as success.
            if (response.Contains("200 OK") || response == "")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Выполняет очистку лобового стекла камеры
        /// </summary>
        /// <param name="cameraIP">IP адрес камеры</param>
        /// <returns></returns>
        public bool BSPScreenWiper(IPAddress cameraIP)
        {
            var httpProvider = new HTTPProviderBSP("http://", cameraIP.ToString(), _controllerResponseTimeout)
            {
                URL = "cgi-bin/senddata.cgi?",
                Method = "GET"
            };
            httpProvider.AddParameter("cmd", "ptz");
            httpProvider.AddParameter("func", "AD");
            httpProvider.AddParameter("value1", "SA");
            httpProvider.AddParameter("value2", "WIPER");


            var response = httpProvider.SendMessageBSP(cameraIP);
            if (response == null)
            {
                return false;
            }

            if (response.Contains("200 OK") || response == "")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Выполняет включение\выключение освещения комплекса
        /// </summary>
        /// <param name="cameraIP">IP адрес камеры</param>
        /// <param name="light">включить\выключить (true\false)</param>
        /// <returns></returns>
        public bool BSPSwitchLight(IPAddress cameraIP, bool light)
        {
            var httpProvider = new HTTPProviderBSP("http://", cameraIP.ToString(), _controllerResponseTimeout);
            httpProvider.URL = "cgi-bin/senddata.cgi?";
            httpProvider.Method = "GET";
            httpProvider.AddParameter("cmd", "ptz");
            httpProvider.AddParameter("func", "AD");
            // SA switches the light on and CA switches it off.
            if (light)
            {
                httpProvider.AddParameter("value1", "SA");
            }
            else
            {
                httpProvider.AddParameter("value1", "CA");
            }
            httpProvider.AddParameter("value2", "LIGHT");

            var response = httpProvider.SendMessageBSP(cameraIP);
            if (response == null)
            {
                return false;
            }

            if (response.Contains("200 OK") || response == "")
            {
                return true;
            }

            return false;
        }

        public bool BSPCameraMode(IPAddress cameraIP, int modeId)
        {
            var httpProvider = new HTTPProviderBSP("http://", cameraIP.ToString(), _controllerResponseTimeout)
            {
                URL = "cgi-bin/senddata.cgi?",
                Method = "GET"
            };
            httpProvider.AddParameter("cmd", "isp");
            httpProvider.AddParameter("func", "DN");
            httpProvider.AddParameter("value1", modeId.ToString());
            

            var response = httpProvider.SendMessageBSP(cameraIP);
            if (response == null)
            {
                return false;
            }

            if (response.Contains("200 OK") || response == "")
            {
                return true;
            }

            return false;
        }
    }
}
