using MideTec.BusinessLogic.Models;
using MideTec.ComplexManager.ComplexController;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace MideTec.ComplexManager.Poller
{
    /// <summary>
    /// Производит опрос комплексов ВК: ping камер и запрос состояния контроллеров по UDP
    /// </summary>
    internal class ComplexPoller : IPoller<ComplexPollResult>
    {
        /// <summary>
        /// Количество потоков, в которых пингуются камеры
        /// </summary>
        private const int PingParallelCount = 8;

        private readonly int _controllerPort;
        private readonly int _receiveStateLocalPort;
        private readonly int _maxPollTime;
        private readonly int _pingTimeout;
        private readonly ParallelExecutor _parallelExecutor;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="option">Настройки ComplexManager</param>
        public ComplexPoller(ComplexManagerOption option)
        {
            _controllerPort = option.ControllerPort;
            _receiveStateLocalPort = option.ReceiveStateLocalPort;
            _maxPollTime = option.MaxPollTime;
            _pingTimeout = option.PingTimeout;
            _parallelExecutor = new ParallelExecutor();
        }

        /// <summary>
        /// Производит опрос комплексов ВК
        /// </summary>
        /// <param name="videoComplexes">комплексы ВК</param>
        /// <returns>Результаты опроса, по одному на комплекс ВК</returns>
        public IEnumerable<ComplexPollResult> Poll(IEnumerable<VideoComplexInfo> videoComplexes)
        {
            var complexes = videoComplexes.ToList();
            var cameraConnections = _parallelExecutor
                .Execute(complex => new IcmpEcho().Send(complex.CameraIp, _pingTimeout), complexes, PingParallelCount)
                .ToList();
            var controllerStates = PollControllers(complexes.OfType<SynenorComplexInfo>().ToList());

            return complexes.Select((complex, index) =>
            {
                // Комплекс без ответа контроллера (и любой комплекс BSP) получает только связь с камерой
                var result = new ComplexPollResult { Id = complex.Id, CameraConnection = cameraConnections[index] };
                if (controllerStates.TryGetValue(complex.Id, out ControllerStateModel state))
                {
                    result.ControllerConnection = true;
                    result.IsHeaterSwitchOn = state.Heater;
                    result.IsGlassHeaterSwitchOn = state.GlassHeater;
                    result.IsLightSwitchOn = state.Light;
                    result.IsPowerSuplySwitchOn = state.PowerSupply;
                    result.Temperature = state.Temperature;
                    result.CameraMode = state.CameraMode;
                }
                return result;
            })
            .ToList();
        }

        /// <summary>
        /// Отправляет запрос состояния всем контроллерам и собирает ответы, пока не ответят все
        /// или не истечёт MaxPollTime
        /// </summary>
        /// <param name="complexes">комплексы ВК с контроллером</param>
        /// <returns>Состояния, полученные от контроллеров, по идентификатору комплекса ВК</returns>
        private Dictionary<int, ControllerStateModel> PollControllers(List<SynenorComplexInfo> complexes)
        {
            var result = new Dictionary<int, ControllerStateModel>();
            if (complexes.Count == 0)
            {
                return result;
            }

            using (var client = new UdpClient())
            {
                // Сокет привязывается к порту до отправки, чтобы не пропустить ранний ответ
                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                client.Client.Bind(new IPEndPoint(IPAddress.Any, _receiveStateLocalPort));

                var message = MessageProvider.GetStateMessage();
                foreach (var complex in complexes)
                {
                    try
                    {
                        client.Send(message, message.Length, new IPEndPoint(IPAddress.Parse(complex.ControllerIp), _controllerPort));
                    }
                    catch (SocketException)
                    {
                    }
                }

                var stopwatch = Stopwatch.StartNew();
                while (result.Count < complexes.Count && stopwatch.ElapsedMilliseconds < _maxPollTime)
                {
                    client.Client.ReceiveTimeout = (int)(_maxPollTime - stopwatch.ElapsedMilliseconds) + 1;
                    var sender = new IPEndPoint(IPAddress.Any, 0);
                    ControllerStateModel state;
                    try
                    {
                        state = ParseState(MessageProvider.ConvertMessageToString(client.Receive(ref sender)).Trim('\0'));
                    }
                    catch (SocketException)
                    {
                        continue;
                    }

                    // Ответ сопоставляется с комплексами по адресу отправителя; неразобранный ответ не засчитывается
                    if (state == null)
                    {
                        continue;
                    }
                    foreach (var complex in complexes.Where(complex => complex.ControllerIp == sender.Address.ToString()))
                    {
                        result[complex.Id] = state;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Парсит состояние контроллера из json в модель
        /// </summary>
        /// <param name="stateJson">Состояние контроллера в json</param>
        /// <returns>Состояние контроллера в модели или null, если ответ не разобран</returns>
        private ControllerStateModel ParseState(string stateJson)
        {
            try
            {
                return JsonConvert.DeserializeObject<ControllerStateModel>(stateJson);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
