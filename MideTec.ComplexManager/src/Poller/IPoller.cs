using MideTec.BusinessLogic.Models;
using System.Collections.Generic;

namespace MideTec.ComplexManager.Poller
{
    /// <summary>
    /// Опрашивает комплексы ВК
    /// </summary>
    /// <typeparam name="T">тип результата опроса одного комплекса ВК</typeparam>
    internal interface IPoller<T>
    {
        /// <summary>
        /// Производит опрос комплексов ВК
        /// </summary>
        /// <param name="videoComplexes">комплексы ВК</param>
        /// <returns>Результаты опроса, по одному на комплекс ВК</returns>
        IEnumerable<T> Poll(IEnumerable<VideoComplexInfo> videoComplexes);
    }
}
