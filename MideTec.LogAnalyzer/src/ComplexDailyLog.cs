/*
 * Wraps the log entries that Analyzer turns into one daily statistic.
 */
using MideTec.BusinessLogic.Models;
using System.Collections.Generic;

namespace MideTec.LogAnalyzer
{
    public class ComplexDailyLog
    {
        public IEnumerable<Log> LogEntries { get; set; }
    }
}
