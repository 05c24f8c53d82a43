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
            var udpClient = new UdpClient();

            var getSateMessage = MessageProvider.GetGetNetConfigMessage();
            udpClient.Send(getSateMessage, getSateMessage.Length, remoteEP);

            // The reply is read on a separate socket bound to the configured local port, not on
            // the sending client.
            var receivedMessage = RecieveMessageFromController(remoteEP);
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
            var udpClient = new UdpClient();

            var getSateMessage = MessageProvider.GetRestartCameraMessage();
            udpClient.Send(getSateMessage, getSateMessage.Length, remoteEP);

            // Null on timeout never equals the confirmation, so a silent controller yields false.
            if (RecieveMessageFromController(remoteEP) == MessageProvider.GetConfirmationMessage())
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
            var getSateMessage = MessageProvider.GetSetNetConfigMessage(config.IP, config.NetMask, config.Gateway);
            udpClient.Send(getSateMessage, getSateMessage.Length, remoteEP);
        }

        /// <summary>
        /// Проверяет доступность контроллера комплекса ВК по UDP протоколу
        /// </summary>
        /// <param name="controllerIP">IP адрес контроллера</param>
        /// <returns></returns>
        public bool Echo(IPAddress controllerIP)
        {
            var remoteEP = new IPEndPoint(controllerIP, _controllerPort);
            var udpClient = new UdpClient();

            var getSateMessage = MessageProvider.GetSystemEchoCommand();
            udpClient.Send(getSateMessage, getSateMessage.Length, remoteEP);

            if (RecieveMessageFromController(remoteEP) == MessageProvider.GetConfirmationMessage())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Производит получение сообщения от контроллера комплекса ВК (функция дожидается получения
        /// сообщения в течении времени, установленного параметром ControllerResponseTimeout)
        /// </summary>
        /// <param name="controllerIPEndPoint">IPEndPoint контроллера</param>
        /// <returns>Сообщение в виде строки</returns>
        private string RecieveMessageFromController(IPEndPoint controllerIPEndPoint)
        {
            // Binding a fixed local port with ReuseAddress lets concurrent requests share the
            // port, but then a reply may be picked up by a different waiting call.
            var localEP = new IPEndPoint(IPAddress.Any, _localPort);
            using (var receiver = new UdpClient())
            {
                receiver.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                receiver.Client.Bind(localEP);
                receiver.Client.ReceiveTimeout = _controllerResponseTimeout;
                byte[] receivedState = null;
                try
                {
                    // Receive overwrites the endpoint with the actual sender, and any datagram on
                    // the port is accepted, not only one from this controller.
                    receivedState = receiver.Receive(ref controllerIPEndPoint);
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
                // Only JsonSerializationException is caught; malformed JSON raising
                // JsonReaderException still propagates.
                netConfig = JsonConvert.DeserializeObject<NetConfigurationModel>(netConfigJson);
            }
            catch (JsonSerializationException)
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
