using MideTec.BusinessLogic.Enums;
using MideTec.BusinessLogic.Interfaces;
using MideTec.ComplexManager.ComplexState;
using System.Collections.Generic;
using System.Linq;

namespace MideTec.ComplexManager.ComplexLogger
{
    /// <summary>
    /// Класс, записывающий в лог изменения состояний комплексов ВК между двумя циклами опроса
    /// </summary>
    internal class Logger
    {
        private readonly ILogProvider _logProvider;
        private readonly IVideoComplexProvider _videoComplexProvider;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="logProvider">Провайдер для логирования из слоя BusinessLogic</param>
        /// <param name="videoComplexProvider">Провайдер для комплексов ВК из слоя BusinessLogic</param>
        public Logger(ILogProvider logProvider, IVideoComplexProvider videoComplexProvider)
        {
            _logProvider = logProvider;
            _videoComplexProvider = videoComplexProvider;
        }

        /// <summary>
        /// Сравнивает предыдущие и новые состояния комплексов ВК и записывает в лог каждое изменение
        /// </summary>
        /// <param name="prevStates">предыдущие состояния комплексов ВК</param>
        /// <param name="newStates">новые состояния комплексов ВК</param>
        public void CompareStatesAndWriteLogs(IEnumerable<State> prevStates, IEnumerable<State> newStates)
        {
            foreach (var newState in newStates)
            {
                // Комплекс, увиденный впервые или удалённый из провайдера, в лог не пишется
                var prevState = prevStates.FirstOrDefault(state => state.Id == newState.Id);
                var complex = prevState == null ? null : _videoComplexProvider.SelectById(newState.Id);
                if (complex == null)
                {
                    continue;
                }

                // Связь с камерой пишется последней, чтобы анализатор уже знал причину её потери
                var logTypes = new List<LogType>();
                AddIfChanged(logTypes, prevState.IsPowerSuplySwitchOn, newState.IsPowerSuplySwitchOn, LogType.PowerSupplyOff, LogType.PowerSupplyOn);
                AddIfChanged(logTypes, prevState.ControllerConnection, newState.ControllerConnection, LogType.ControllerConnectionOff, LogType.ControllerConnectionOn);
                AddIfChanged(logTypes, !prevState.IsTemperatureGreaterNormal, !newState.IsTemperatureGreaterNormal, LogType.TemperatureRoseAboveNormal, LogType.TemperatureDroppedToNormal);
                AddIfChanged(logTypes, !prevState.IsTemperatureLessNormal, !newState.IsTemperatureLessNormal, LogType.TemperatureDroppedBellowNormal, LogType.TemperatureRoseToNormal);
                AddIfChanged(logTypes, prevState.IsHeaterNormal, newState.IsHeaterNormal, LogType.HeaterIsNotNormal, LogType.HeaterIsNormal);
                AddIfChanged(logTypes, prevState.CameraConnection, newState.CameraConnection, LogType.CameraConnectionOff, LogType.CameraConnectionOn);

                foreach (var logType in logTypes)
                {
                    _logProvider.CreateLog(complex, logType);
                }
            }
        }

        /// <summary>
        /// Добавляет тип записи, если признак изменился
        /// </summary>
        /// <param name="logTypes">типы записей</param>
        /// <param name="prevValue">предыдущее значение признака</param>
        /// <param name="newValue">новое значение признака</param>
        /// <param name="offLogType">тип записи при переходе из true в false</param>
        /// <param name="onLogType">тип записи при переходе из false в true</param>
        private void AddIfChanged(List<LogType> logTypes, bool prevValue, bool newValue, LogType offLogType, LogType onLogType)
        {
            if (prevValue != newValue)
            {
                logTypes.Add(newValue ? onLogType : offLogType);
            }
        }
    }
}
