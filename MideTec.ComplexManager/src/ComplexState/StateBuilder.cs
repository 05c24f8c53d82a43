using MideTec.ComplexManager.Poller;
using System.Collections.Generic;
using System.Linq;

namespace MideTec.ComplexManager.ComplexState
{
    /// <summary>
    /// Класс, производящий формирование модели состояния на основе прошлого состояния и результата
    /// опроса комплекса ВК;
    /// </summary>
    internal class StateBuilder
    {
        private readonly int _accuracyTemperatureSensor;
        private readonly int _minAllowableTemperature;
        private readonly int _maxAllowableTemperature;
        private readonly int _heaterSwitchOnTemperature;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="option">Настройки ComplexManager</param>
        public StateBuilder(ComplexManagerOption option)
        {
            _accuracyTemperatureSensor = option.AccuracyTemperatureSensor;
            _minAllowableTemperature = option.MinAllowableTemperature;
            _maxAllowableTemperature = option.MaxAllowableTemperature;
            _heaterSwitchOnTemperature = option.HeaterSwitchOnTemperature;
        }

        /// <summary>
        /// Производит формирование нового состояния комплексов ВК на основе предыдущих состояний и
        /// результаты опроса комплексов ВК;
        /// </summary>
        /// <param name="prevStates">предыдущие состояния комплексов ВК</param>
        /// <param name="pollResults">результаты опроса комплексов ВК</param>
        /// <returns>Новое состояние комплексов ВК</returns>
        public IEnumerable<State> BuildStates(IEnumerable<State> prevStates, IEnumerable<ComplexPollResult> pollResults)
        {
            return pollResults.Select(pollResult =>
            {
                // SingleOrDefault throws if the previous states contain the same id twice.
                var prevState = prevStates.Where(state => state.Id == pollResult.Id).SingleOrDefault();
                bool isPrevStateExist = prevState != null;
                State state;
                if (pollResult.ControllerConnection)
                {
                    state = GetStateByPollResult(pollResult);
                    // Alarm flags need the previous flag for hysteresis; a complex seen for the
                    // first time starts with no temperature alarm and a normal heater.
                    state.IsTemperatureGreaterNormal = isPrevStateExist ? IsTemperatureGreaterNormal(prevState.IsTemperatureGreaterNormal, pollResult.Temperature) : false;
                    state.IsTemperatureLessNormal = isPrevStateExist ? IsTemperatureLessNormal(prevState.IsTemperatureLessNormal, pollResult.Temperature) : false;
                    state.IsHeaterNormal = isPrevStateExist ? IsHeaterNormal(prevState.IsHeaterNormal, pollResult.Temperature) : true;
                }
                else
                {
                    // Without controller contact the last known readings are kept so a dropout
                    // does not look like a state change; only connection flags are refreshed.
                    state = isPrevStateExist ?
                        GetPrevStateCopy(prevState) : GetDefaultState(pollResult.Id);
                    state.ControllerConnection = false;
                    state.CameraConnection = pollResult.CameraConnection;
                }
                return state;
            })
            .ToList();
        }

        /// <summary>
        /// Определяет, является ли температура ниже нормальной
        /// </summary>
        /// <param name="isPrevTemperatureLessNormal">является ли предыдущая температура ниже нормальной</param>
        /// <param name="nextTemperature">текущая температура</param>
        /// <returns>Является ли температура ниже нормальной</returns>
        private bool IsTemperatureLessNormal(bool isPrevTemperatureLessNormal, int nextTemperature)
        {
            // Latching with hysteresis: the low alarm sets at min - accuracy and clears at min +
            // accuracy. With min 5 and accuracy 2 it sets at 3 or below and clears at 7 or above;
            // 4 to 6 keep the previous value.
            bool result = isPrevTemperatureLessNormal;
            if (!isPrevTemperatureLessNormal)
            {
                if (nextTemperature <= _minAllowableTemperature - _accuracyTemperatureSensor)
                {
                    result = true;
                }
            }
            else
            {
                if (nextTemperature >= _minAllowableTemperature + _accuracyTemperatureSensor)
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Определяет, является ли температура выше нормальной
        /// </summary>
        /// <param name="isPrevTemperatureGreaterNormal">является ли предыдущая температура выше нормальной</param>
        /// <param name="nextTemperature">текущая температура</param>
        /// <returns>Является ли температура выше нормальной</returns>
        private bool IsTemperatureGreaterNormal(bool isPrevTemperatureGreaterNormal, int nextTemperature)
        {
            // Mirror of the low check: with max 50 and accuracy 2 the alarm sets at 52 or above
            // and clears at 48 or below.
            bool result = isPrevTemperatureGreaterNormal;
            if (!isPrevTemperatureGreaterNormal)
            {
                if (nextTemperature >= _maxAllowableTemperature + _accuracyTemperatureSensor)
                {
                    result = true;
                }
            }
            else
            {
                if (nextTemperature <= _maxAllowableTemperature - _accuracyTemperatureSensor)
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Определяет, является ли нагреватель в нормальном состоянии
        /// </summary>
        /// <param name="isPrevStateHeaterNormal">находится ли предыдущее состояние нагревателя в нормальном состоянии</param>
        /// <param name="nextTemperature">текущая температура</param>
        /// <returns>Находится ли нагреватель в нормальном состоянии</returns>
        private bool IsHeaterNormal(bool isPrevStateHeaterNormal, int nextTemperature)
        {
            // Heater is flagged abnormal at switch-on temperature minus accuracy and returns to
            // normal at plus accuracy; with 0 and 2, abnormal at -2 or below, normal again at 2 or
            // above.
            bool result = isPrevStateHeaterNormal;
            if (!isPrevStateHeaterNormal)
            {
                if (nextTemperature >= _heaterSwitchOnTemperature + _accuracyTemperatureSensor)
                {
                    result = true;
                }
            }
            else
            {
                if (nextTemperature <= _heaterSwitchOnTemperature - _accuracyTemperatureSensor)
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Возвращает копию состояния
        /// </summary>
        /// <param name="prevState">состояние, копию которого необходимо создать</param>
        /// <returns>Копия состояния</returns>
        private State GetPrevStateCopy(State prevState)
        {
            return new State
            {
                CameraConnection = prevState.CameraConnection,
                ControllerConnection = prevState.ControllerConnection,
                Id = prevState.Id,
                IsGlassHeaterSwitchOn = prevState.IsGlassHeaterSwitchOn,
                IsHeaterNormal = prevState.IsHeaterNormal,
                IsHeaterSwitchOn = prevState.IsHeaterSwitchOn,
                IsLightSwitchOn = prevState.IsLightSwitchOn,
                IsPowerSuplySwitchOn = prevState.IsPowerSuplySwitchOn,
                IsTemperatureGreaterNormal = prevState.IsTemperatureGreaterNormal,
                IsTemperatureLessNormal = prevState.IsTemperatureLessNormal,
                Temperature = prevState.Temperature,
                CameraMode = prevState.CameraMode
            };
        }

        /// <summary>
        /// Возвращает состояние по умолчанию
        /// </summary>
        /// <param name="videoComplexId">Идентификатор комплекса ВК</param>
        /// <returns>Состояние по умолчанию</returns>
        private State GetDefaultState(int videoComplexId)
        {
            // Power on and heater normal by default so an unseen complex raises no alarms.
            return new State
            {
                CameraConnection = false,
                ControllerConnection = false,
                Id = videoComplexId,
                IsGlassHeaterSwitchOn = false,
                IsHeaterNormal = true,
                IsHeaterSwitchOn = false,
                IsLightSwitchOn = false,
                IsPowerSuplySwitchOn = true,
                IsTemperatureGreaterNormal = false,
                IsTemperatureLessNormal = false,
                Temperature = 0,
                CameraMode = 0
            };
        }

        /// <summary>
        /// Возвращает состояние на основе результатов опроса комплекса ВК
        /// </summary>
        /// <param name="pollResult">результаты опроса комплекса ВК</param>
        /// <returns>Состояние на основе результатов опроса комплекса ВК</returns>
        private State GetStateByPollResult(ComplexPollResult pollResult)
        {
            // Alarm and heater flags are left unset here; BuildStates fills them from the previous
            // state.
            return new State
            {
                CameraConnection = pollResult.CameraConnection,
                ControllerConnection = pollResult.ControllerConnection,
                Id = pollResult.Id,
                IsGlassHeaterSwitchOn = pollResult.IsGlassHeaterSwitchOn,
                IsHeaterSwitchOn = pollResult.IsHeaterSwitchOn,
                IsLightSwitchOn = pollResult.IsLightSwitchOn,
                IsPowerSuplySwitchOn = pollResult.IsPowerSuplySwitchOn,
                Temperature = pollResult.Temperature,
                CameraMode = pollResult.CameraMode
            };
        }
    }
}
