/*
 * Storage-side log contract with the same queries as ILogProvider. Its CreateLog differs in two
 * ways: the caller passes the date explicitly, and the complex must be the narrower
 * SynenorComplexInfo type.
 */
using MideTec.BusinessLogic.Enums;
using MideTec.BusinessLogic.Models;
using System;
using System.Collections.Generic;

namespace MideTec.BusinessLogic.Interfaces
{
	public interface ILogRepository
    {
        /// <summary>
        /// Only SynenorComplexInfo instances can be logged through this method.
        /// </summary>
        void CreateLog(SynenorComplexInfo videoComplexInfo, DateTime logDate, LogType logType);
        IEnumerable<Log> GetLogsByComplex(int videoComplexId, DateTime logDate);
        IEnumerable<Log> GetLogsByComplex(int videoComplexId, DateTime dataFrom, DateTime dataTo);
        IEnumerable<Log> GetLogsByObject(int objectId, DateTime logDate);
        IEnumerable<Log> GetLogsByObject(int objectId, DateTime dataFrom, DateTime dataTo);
    }
}
