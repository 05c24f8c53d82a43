/*
 * Contract for writing and reading log entries. CreateLog takes a complex and an event type but no
 * date, so the implementation has to supply the timestamp itself. The reads filter entries either
 * by video complex or by observed object, each for one date or for a date range.
 */
using MideTec.BusinessLogic.Enums;
using MideTec.BusinessLogic.Models;
using System;
using System.Collections.Generic;

namespace MideTec.BusinessLogic.Interfaces
{
	public interface ILogProvider
    {
        /// <summary>
        /// Takes the base type, while ILogRepository.CreateLog accepts only SynenorComplexInfo.
        /// </summary>
        void CreateLog(VideoComplexInfo videoComplexInfo, LogType logType);
        IEnumerable<Log> GetLogsByComplex(int videoComplexId, DateTime logDate);
        IEnumerable<Log> GetLogsByComplex(int videoComplexId, DateTime dateFrom, DateTime dateTo);
        IEnumerable<Log> GetLogsByObject(int objectId, DateTime logDate);
        IEnumerable<Log> GetLogsByObject(int objectId, DateTime dataFrom, DateTime dataTo);
    }
}
