using MideTec.BusinessLogic.Enums;
using MideTec.BusinessLogic.Interfaces;
using MideTec.BusinessLogic.Models;
using MideTec.ComplexManager.ComplexController;
using MideTec.ComplexManager.ComplexLogger;
using MideTec.ComplexManager.ComplexState;
using MideTec.ComplexManager.Poller;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace MideTec.ComplexManager
{
    /// <summary>
    /// Facade over polling, state building, logging and remote commands. Reads of the current
    /// states and the polling loop share one field with no lock; the loop swaps in a whole new list
    /// each cycle rather than mutating it, so readers see either the old or the new snapshot.
    /// </summary>
    public class ComplexManager
    {
        private IVideoComplexProvider _videoComplexProvider;
        private Controller _videoComplexController;
        private IPoller<ComplexPollResult> _videoComplexPoller;
        private bool _isComplexManagerWorking;
        private int _pollingGeneration;
        /// <summary>
        /// Replaced wholesale on every poll cycle; starts empty, so the first cycle sees no
        /// previous states and alarm flags begin from their defaults.
        /// </summary>
        private IEnumerable<ComplexState.State> _videoComplexStates;
        private StateBuilder _stateBuilder;
        private Logger _logger;
        private readonly int _pingTimeout;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="option">Настройки ComplexManager</param>
        /// <param name="videoComplexProvider">Провайдер для комплексов ВК из слоя BusinessLogic</param>
        /// <param name="logProvider">Провайдер для логирования из слоя BusinessLogic</param>
        public ComplexManager(ComplexManagerOption option, IVideoComplexProvider videoComplexProvider, ILogProvider logProvider)
        {
            _videoComplexProvider = videoComplexProvider;
            _videoComplexController = new Controller(option);
            _videoComplexPoller = new ComplexPoller(option);
            _isComplexManagerWorking = false;
            _videoComplexStates = new List<ComplexState.State>();
            _stateBuilder = new StateBuilder(option);
            _logger = new Logger(logProvider, videoComplexProvider);
            _pingTimeout = option.PingTimeout;
        }

        /// <summary>
        /// Запускает опрос и логирование комплексов ВК
        /// </summary>
        public void Start()
        {
            StartPollingVideoComplexes();
        }

        /// <summary>
        /// Останавливает опрос и логирование комплексов ВК
        /// </summary>
        public void Stop()
        {
            // Only clears the flag; the loop exits after finishing its current cycle, also when
            // Start launches a new loop before that.
            _isComplexManagerWorking = false;
        }

        /// <summary>
        /// Возвращает конфигурацию сети контроллера
        /// </summary>
        /// <param name="controllerIP">IP адрес контроллера</param>
        public NetConfiguration GetControllerNetConfig(IPAddress controllerIP)
        {
            return _videoComplexController.GetControllerNetConfig(controllerIP);
        }


        /// <summary>
        /// Запускает перезапуск ПК
        /// </summary>
        /// <param name="videoComplexId">Идентификатор комплекса ВК</param>
        /// <returns></returns>
        public bool ReloadCamera(int videoComplexId)
        {
            var complex = _videoComplexProvider.SelectById(videoComplexId);
            // ModelId 1 is handled through the controller over UDP and ModelId 2 through the
            // camera over HTTP; any other model returns false. SelectById returning null is not
            // checked here.
            if (complex.ModelId == (int)VideoComplexModels.Synenor)
            {
                // The cast assumes every ModelId 1 complex is an SynenorComplexInfo;
                // IPAddress.Parse throws on a malformed address.
                var controllerIP = IPAddress.Parse(((SynenorComplexInfo)complex).ControllerIp);
                return _videoComplexController.ReloadCamera(controllerIP);
            }
            else if (complex.ModelId == (int)VideoComplexModels.BSP)
            {
                var cameraIP = IPAddress.Parse(complex.CameraIp);
                return _videoComplexController.ReloadBSPCamera(cameraIP);
            }

            return false;
        }

        /// <summary>
        /// Записывает конфигурацию сети контроллера
        /// </summary>
        /// <param name="videoComplexId">Идентификатор комплекса ВК</param>
        /// <param name="controllerNetConfig">Конфигурация сети контроллера</param>
        public void SetControllerNetConfig(int videoComplexId, NetConfiguration controllerNetConfig)
        {
            var complex = _videoComplexProvider.SelectById(videoComplexId);
            // Only ModelId 1 complexes have a controller to configure; other models are silently
            // ignored.
            if (complex.ModelId == (int)VideoComplexModels.Synenor)
            {
                _videoComplexController.SetControllerNetConfig(IPAddress.Parse(((SynenorComplexInfo)complex).ControllerIp), controllerNetConfig);
            }
        }

        /// <summary>
        /// Возвращает состояния комплексов ВК
        /// </summary>
        /// <returns>Состояния комплексов ВК</returns>
        public IEnumerable<VideoComplexState> GetVideoComplexStates()
        {
            // Complexes deleted from the provider after the last poll still have a state here, so
            // they are filtered out by looking each one up again; this costs one provider call per
            // state.
            return _videoComplexStates
                .Select(state => new VideoComplexState
                {
                    CameraConnection = state.CameraConnection,
                    ControllerConnection = state.ControllerConnection,
                    GlassHeater = state.IsGlassHeaterSwitchOn,
                    Heater = state.IsHeaterSwitchOn,
                    IsHeaterNormal = state.IsHeaterNormal,
                    Light = state.IsLightSwitchOn,
                    PowerSuply = state.IsPowerSuplySwitchOn,
                    Temperature = state.Temperature,
                    IsTemperatureNormal = !(state.IsTemperatureGreaterNormal || state.IsTemperatureLessNormal),
                    VideoComplexId = state.Id,
                    CameraMode = (BSPCameraMode) state.CameraMode
                })
                .Where(state => _videoComplexProvider.SelectById(state.VideoComplexId) != null)
                .ToList();
        }

        /// <summary>
        /// Возвращает состояние комплекса ВК по переданному идентификатору комплекса ВК
        /// </summary>
        /// <param name="videoComplexId">Идентификатор комплекса ВК</param>
        /// <returns>Состояние комплекса ВК</returns>
        public VideoComplexState GetVideoComplexStateById(int videoComplexId)
        {
            // Unlike GetVideoComplexStates this does not check that the complex still exists;
            // returns null when no state has been built for the id yet.
            var videoComplexState = _videoComplexStates
                .Where(state => state.Id == videoComplexId)
                .Select(state => new VideoComplexState
                {
                    CameraConnection = state.CameraConnection,
                    ControllerConnection = state.ControllerConnection,
                    GlassHeater = state.IsGlassHeaterSwitchOn,
                    Heater = state.IsHeaterSwitchOn,
                    IsHeaterNormal = state.IsHeaterNormal,
                    Light = state.IsLightSwitchOn,
                    PowerSuply = state.IsPowerSuplySwitchOn,
                    Temperature = state.Temperature,
                    IsTemperatureNormal = !(state.IsTemperatureGreaterNormal || state.IsTemperatureLessNormal),
                    VideoComplexId = state.Id,
                    CameraMode = (BSPCameraMode) state.CameraMode
                })
                .FirstOrDefault();
            // Null here also covers the period before the first poll cycle completes.
            return videoComplexState;
        }

        /// <summary>
        /// Проверяет доступность хоста по протоколу ICMP
        /// </summary>
        /// <param name="host">Хост</param>
        /// <returns>Результат проверки</returns>
        public bool PingHost(IPAddress host)
        {
            var icmpEcho = new IcmpEcho();
            return icmpEcho.Send(host, _pingTimeout);
        }

        /// <summary>
        /// Проверяет доступность комплекса ВК по UDP протоколу
        /// </summary>
        /// <param name="videoComplexId">Идентификатор комплекса ВК</param>
        /// <returns></returns>
        public bool Echo(int videoComplexId)
        {
            var complex = _videoComplexProvider.SelectById(videoComplexId);
            // UDP echo is only defined for ModelId 1 controllers; other models report unreachable.
            if (complex.ModelId == (int)VideoComplexModels.Synenor)
            {
                var controllerIP = IPAddress.Parse(((SynenorComplexInfo)complex).ControllerIp);
                return _videoComplexController.Echo(controllerIP);
            }
            return false;
        }

        /// <summary>
        /// Проверяет доступность контроллера по UDP комплекса ВК
        /// </summary>
        /// <param name="controllerIp">IP адрес контроллера</param>
        /// <returns></returns>
        public bool Echo(IPAddress controllerIp)
        {
            return _videoComplexController.Echo(controllerIp);
        }

        /// <summary>
        /// Запускает polling и логгирование состояний комплексов ВК
        /// </summary>
        private void StartPollingVideoComplexes()
        {
            // Set before the task starts so a Stop issued right after Start is not overwritten by
            // the loop.
            _isComplexManagerWorking = true;
            var pollingGeneration = ++_pollingGeneration;
            Task.Factory.StartNew(() =>
            {
                while (_isComplexManagerWorking && pollingGeneration == _pollingGeneration)
                {
                    try
                    {
                        var videoComplexes = _videoComplexProvider.SelectAll();
                        var pollResults = _videoComplexPoller.Poll(videoComplexes);
                        // Logging compares against the old list before it is replaced, so the order of
                        // these three steps matters.
                        var newState = _stateBuilder.BuildStates(_videoComplexStates, pollResults);
                        _logger.CompareStatesAndWriteLogs(_videoComplexStates, newState);
                        _videoComplexStates = newState;
                    }
                    catch (Exception)
                    {
                        // A failed cycle keeps the previous states; the next cycle polls again.
                    }
                    // The pause keeps the loop from spinning when a poll returns quickly; the real
                    // cycle length is dominated by the poll itself.
                    Thread.Sleep(100);   
                }
            });
        }


        /// <summary>
        /// Запускает отчистку лобового стекла камеры
        /// </summary>
        /// <param name="cameraIp">IP адрес камеры</param>
        /// <returns></returns>
        public bool ScreenWiper(string cameraIp)
        {
            var cameraIP = IPAddress.Parse(cameraIp);
            return _videoComplexController.BSPScreenWiper(cameraIP);
        }

        /// <summary>
        /// Запускает включение\выключение освещения комплекса
        /// </summary>
        /// <param name="cameraIp">IP адрес камеры</param>
        /// <param name="light">включить\выключить (true\false)</param>
        /// <returns></returns>
        public bool SwitchLight(string cameraIp, bool light)
        {
            var cameraIP = IPAddress.Parse(cameraIp);
            return _videoComplexController.BSPSwitchLight(cameraIP, light);
        }

        /// <summary>
        /// Производит смену режима работы камеры
        /// </summary>
        /// <param name="cameraIp">IP адрес камеры</param>
        /// <param name="cameraMode">режим работы камеры</param>
        /// <returns></returns>
        public bool SwitchMode(string cameraIp, BSPCameraMode cameraMode)
        {
            var cameraIP = IPAddress.Parse(cameraIp);
            // The enum value is sent as the numeric mode id expected by the camera.
            return _videoComplexController.BSPCameraMode(cameraIP, (int)cameraMode);
        }


    }
}
