/*
 * Turns video complex daily logs into an AnalysisReport by scanning each log's entries for the
 * fixed message texts in LogMessages. Analyze first reduces every daily log to a
 * LogStatisticByDay. That statistic holds the log's camera-loss count, its downtime in seconds and
 * its per-cause counts. GetAnalyzeReportByStatistic then aggregates those into failure counts,
 * downtime in minutes and cause fractions. Cause classification replays the entries through a
 * ComplexState, so each camera loss is judged against the power, controller and temperature
 * conditions logged before it. No state is kept between calls, so one instance can be reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MideTec.BusinessLogic.Models;
using MideTec.LogAnalyzer.AnalysisParameters;

namespace MideTec.LogAnalyzer
{
    public class Analyzer
    {
        /// <summary>
        /// Number of decimal places passed to every Math.Round in the report, which uses its
        /// default round-half-to-even midpoint rule; for example 1/3 becomes 0.333.
        /// </summary>
        private const int Accuracy = 3;

        /// <summary>
        /// Returns null rather than an empty report when there are no daily logs or either count is
        /// zero or negative, while a null dailyLogs or a null LogEntries throws. The two counts are
        /// only divisors for averages and are not checked against the number of logs.
        /// </summary>
        public AnalysisReport Analyze(IEnumerable<ComplexDailyLog> dailyLogs, int videoComplexesCount, int daysCount)
        {
            if (dailyLogs.Count() == 0 || videoComplexesCount <= 0 || daysCount <= 0)
            {
                return null;
            }

            // Select is deferred, so each of the three aggregations below re-enumerates dailyLogs
            // and recomputes these per-day values; the guard above keeps the sequence non-empty
            // for the later Max and Min calls.
            var logsStatistic = dailyLogs.Select(dailyLog => new LogStatisticByDay()
            {
                 FailureCount = CalculateTotalFailuresCountByDailyLog(dailyLog),
                 NonOperatingTime = CalculateTotalNonOperatingTimeByDailyLog(dailyLog),
                 FailureCausesCount = CalculateTotalFailureCausesCountsByDailyLog(dailyLog)
            });

            return GetAnalyzeReportByStatistic(logsStatistic, videoComplexesCount, daysCount);
        }

        private AnalysisReport GetAnalyzeReportByStatistic(IEnumerable<LogStatisticByDay> statisticByLogs, int videoComplexesCount, int daysCount)
        {
            // The three aggregations read the same statistics and do not depend on each other, so
            // their order here does not matter.
            var failureCount = AnalyzeFailureCount(statisticByLogs, videoComplexesCount, daysCount);
            var nonOperatingTime = AnalyzeNonOperatingTime(statisticByLogs, videoComplexesCount, daysCount);
            var failureCausesPercentage = AnalyzeFailureCausesCounts(statisticByLogs, videoComplexesCount);

            return new AnalysisReport()
            {
                FailureCount = failureCount,
                NonOperatingTime = nonOperatingTime,
                FailureCausesPercentage = failureCausesPercentage,
            };
        }

        /// <summary>
        /// A failure is any entry whose message contains the camera-loss text, counted even if the
        /// camera was already reported lost, so two losses with no restore between them count as 2.
        /// </summary>
        private int CalculateTotalFailuresCountByDailyLog(ComplexDailyLog dailyLog)
        {
            int logsCount = 0;

            foreach (var log in dailyLog.LogEntries)
            {
                if (log.Message.Contains(LogMessages.CameraConnectionOffMessage))
                {
                    logsCount++;
                }
            }

            return logsCount;
        }

        /// <summary>
        /// Returns downtime in whole seconds by pairing the i-th camera loss with the i-th restore.
        /// Example: a loss at 10:00:00 and a restore at 10:05:00 give 300. A restore seen before
        /// any loss is taken to end an outage that began at midnight of that entry's day, so a
        /// first entry restoring at 01:30:00 adds 5400.
        /// </summary>
        private int CalculateTotalNonOperatingTimeByDailyLog(ComplexDailyLog dailyLog)
        {
            var startOfNonOperatingTimes = new List<DateTime>();
            var endOfNonOperatingTimes = new List<DateTime>();

            foreach (var log in dailyLog.LogEntries)
            {
                if (log.Message.Contains(LogMessages.CameraConnectionOffMessage))
                {
                    startOfNonOperatingTimes.Add(log.Date);
                }
                if (log.Message.Contains(LogMessages.CameraConnectionOnMessage))
                {
                    // Only a restore seen before any loss in this log reaches here, because the
                    // starts list is never emptied.
                    if (startOfNonOperatingTimes.Count == 0)
                    {
                        DateTime logDate = log.Date;
                        DateTime firstMomentOfTheDay = new DateTime(logDate.Year, logDate.Month, logDate.Day, 0, 0, 0);
                        startOfNonOperatingTimes.Add(firstMomentOfTheDay);
                    }

                    // A repeated restore with no open loss ends nothing.
                    if (endOfNonOperatingTimes.Count < startOfNonOperatingTimes.Count)
                    {
                        endOfNonOperatingTimes.Add(log.Date);
                    }
                }
            }

            // Ends never outnumber starts, so a mismatch means losses are still open at the end of
            // the log and First() has an element. One closing time is appended: the current local
            // time if the log's first start is today, else 23:59:59 of that day, so a single loss
            // at 22:00:00 on a past day adds 7199 seconds.
            if (endOfNonOperatingTimes.Count != startOfNonOperatingTimes.Count)
            {
                DateTime firstStartDate = startOfNonOperatingTimes.First();
                if (firstStartDate.Date == DateTime.Today.Date)
                {
                    endOfNonOperatingTimes.Add(DateTime.Now);
                }
                else
                {
                    DateTime lastMomentOfTheDay = new DateTime(firstStartDate.Year, firstStartDate.Month, firstStartDate.Day, 23, 59, 59);
                    endOfNonOperatingTimes.Add(lastMomentOfTheDay);
                }
            }

            int totalNonOperatingTime = 0;
            for (int i = 0; i < endOfNonOperatingTimes.Count; i++)
            {
                // Each pair is truncated to whole seconds before summing, and only indexes that
                // have an end are summed.
                totalNonOperatingTime += (int)(endOfNonOperatingTimes[i] - startOfNonOperatingTimes[i]).TotalSeconds;
            }

            return totalNonOperatingTime;
        }

        /// <summary>
        /// Replays the entries through a ComplexState that starts with everything connected and
        /// temperatures normal, and counts one cause per camera-loss entry.
        /// </summary>
        private FailureCausesCounts CalculateTotalFailureCausesCountsByDailyLog(ComplexDailyLog dailyLog)
        {
            var failureCausesCounts = new FailureCausesCounts();
            var currentComplexState = new ComplexState()
            {
                 CameraConnection = true,
                 ControllerConnection = true,
                 PowerSupply = true,
                 TemperatureGreaterNormal = false,
                 TemperatureLessNormal = false
            };

            foreach (var log in dailyLog.LogEntries)
            {
                // The state is updated before classifying, so the loss entry itself has already
                // set CameraConnection to false and the cause reflects conditions logged earlier.
                SetNextStateByLogEntry(ref currentComplexState, log);

                // SetNextStateByLogEntry tests the camera-loss text first, so any entry containing
                // it leaves CameraConnection false and this branch runs for each camera-loss
                // entry.
                if (!currentComplexState.CameraConnection && log.Message.Contains(LogMessages.CameraConnectionOffMessage))
                {
                    switch (FindoutFailureCause(currentComplexState))
                    {
                        case FailureCause.NetworkProblem:
                            failureCausesCounts.NetworkProblem++;
                            break;
                        case FailureCause.PowerSupply:
                            failureCausesCounts.PowerSupplyLost++;
                            break;
                        case FailureCause.Overheating:
                            failureCausesCounts.Overheating++;
                            break;
                        case FailureCause.Undercooling:
                            failureCausesCounts.Undercooling++;
                            break;
                        case FailureCause.CameraLagging:
                            failureCausesCounts.CameraLagging++;
                            break;
                    }
                }
                // Handles a controller loss logged after a camera loss. While the camera is still
                // down, one earlier CameraLagging count is moved to NetworkProblem, matching what
                // FindoutFailureCause would have returned had the controller loss come first. The
                // total count is unchanged.
                if (!currentComplexState.ControllerConnection && log.Message.Contains(LogMessages.ControllerConnectionOffMessage) && !currentComplexState.CameraConnection && failureCausesCounts.CameraLagging > 0)
                {
                    failureCausesCounts.CameraLagging--;
                    failureCausesCounts.NetworkProblem++;
                }
            }

            return failureCausesCounts;
        }

        /// <summary>
        /// Applies at most one change per entry: the branches are tested in order and the first
        /// text the message contains wins, so a message containing two known texts only affects the
        /// earlier-listed state.
        /// </summary>
        private void SetNextStateByLogEntry(ref ComplexState currentComplexState, Log logEntry)
        {
            if (logEntry.Message.Contains(LogMessages.CameraConnectionOffMessage))
            {
                currentComplexState.CameraConnection = false;
            }
            else if (logEntry.Message.Contains(LogMessages.CameraConnectionOnMessage))
            {
                currentComplexState.CameraConnection = true;
            }
            else if (logEntry.Message.Contains(LogMessages.ControllerConnectionOffMessage))
            {
                currentComplexState.ControllerConnection = false;
            }
            else if (logEntry.Message.Contains(LogMessages.ControllerConnectionOnMessage))
            {
                currentComplexState.ControllerConnection = true;
            }
            else if (logEntry.Message.Contains(LogMessages.PowerSupplyOffMessage))
            {
                currentComplexState.PowerSupply = false;
            }
            else if (logEntry.Message.Contains(LogMessages.PowerSupplyOnMessage))
            {
                currentComplexState.PowerSupply = true;
            }
            else if (logEntry.Message.Contains(LogMessages.TemperatureRoseAboveNormalMessage))
            {
                currentComplexState.TemperatureGreaterNormal = true;
            }
            else if (logEntry.Message.Contains(LogMessages.TemperatureDroppedToNormalMessage))
            {
                currentComplexState.TemperatureGreaterNormal = false;
            }
            else if (logEntry.Message.Contains(LogMessages.TemperatureDroppedBellowNormalMessage))
            {
                currentComplexState.TemperatureLessNormal = true;
            }
            else if (logEntry.Message.Contains(LogMessages.TemperatureRoseToNormalMessage))
            {
                currentComplexState.TemperatureLessNormal = false;
            }
        }

        /// <summary>
        /// Picks one cause by fixed priority: lost power first, then camera and controller both
        /// lost, then overheating, then undercooling, otherwise CameraLagging. Example: with power
        /// off and temperature above normal, a camera loss is counted as PowerSupply.
        /// </summary>
        private FailureCause FindoutFailureCause(ComplexState complexState)
        {
            if (!complexState.PowerSupply)
            {
                return FailureCause.PowerSupply;
            }
            if (!complexState.CameraConnection && !complexState.ControllerConnection)
            {
                return FailureCause.NetworkProblem;
            }
            if (complexState.TemperatureGreaterNormal)
            {
                return FailureCause.Overheating;
            }
            if (complexState.TemperatureLessNormal)
            {
                return FailureCause.Undercooling;
            }
            return FailureCause.CameraLagging;
        }

        /// <summary>
        /// Averages divide the sum over all daily logs by daysCount and then by
        /// videoComplexesCount: 12 failures, 3 days and 2 complexes give AvgPerDay 4 and
        /// AvgPerDayPerCamera 2. Max and Min are taken over individual daily logs and are not
        /// rounded.
        /// </summary>
        private FailureCount AnalyzeFailureCount(IEnumerable<LogStatisticByDay> statisticByLogs, int videoComplexesCount, int daysCount)
        {
            int totalFailuresCount = 0;
            foreach (var statistic in statisticByLogs)
            {
                totalFailuresCount += statistic.FailureCount;
            }
            double averageFailuresCountPerDay = (double)totalFailuresCount / daysCount;
            double averageFailuresCount = averageFailuresCountPerDay / videoComplexesCount;

            int maxFailuresCount = statisticByLogs.Select(statistic => statistic.FailureCount).Max();
            int minFailuresCount = statisticByLogs.Select(statistic => statistic.FailureCount).Min();

            return new FailureCount()
            {
                AvgPerDay = Math.Round(averageFailuresCountPerDay, Accuracy),
                AvgPerDayPerCamera = Math.Round(averageFailuresCount, Accuracy),
                MaxPerDayPerCamera = maxFailuresCount,
                MinPerDayPerCamera = minFailuresCount,
                Total = totalFailuresCount,
            };
        }

        /// <summary>
        /// Sums and averages seconds the same way as AnalyzeFailureCount, then divides every figure
        /// by 60 to report minutes. For example, 7200 seconds over 2 days and 2 complexes give
        /// Total 120, AvgPerDay 60 and AvgPerDayPerCamera 30.
        /// </summary>
        private NonOperatingTime AnalyzeNonOperatingTime(IEnumerable<LogStatisticByDay> statisticByLogs, int videoComplexesCount, int daysCount)
        {
            int totalNonOperatingTime = 0;
            foreach (var statistic in statisticByLogs)
            {
                totalNonOperatingTime += statistic.NonOperatingTime;
            }
            double averageNonOperatingTimePerDay = (double)totalNonOperatingTime / daysCount;
            double averageNonOperatingTime = averageNonOperatingTimePerDay / videoComplexesCount;

            int maxNonOperatingTime = statisticByLogs.Select(statistic => statistic.NonOperatingTime).Max();
            int minNonOperatingTime = statisticByLogs.Select(statistic => statistic.NonOperatingTime).Min();

            return new NonOperatingTime()
            {
                AvgPerDay = Math.Abs(Math.Round(averageNonOperatingTimePerDay / 60, Accuracy)),
                AvgPerDayPerCamera = Math.Abs(Math.Round(averageNonOperatingTime / 60, Accuracy)),
                MaxPerDayPerCamera = Math.Abs(Math.Round((double)maxNonOperatingTime / 60, Accuracy)),
                MinPerDayPerCamera = Math.Abs(Math.Round((double)minNonOperatingTime / 60, Accuracy)),
                Total = Math.Abs(Math.Round((double)totalNonOperatingTime / 60, Accuracy)),
            };
        }

        /// <summary>
        /// Sums the per-day cause counts and reports each as a fraction of their total, not a
        /// percentage: 1 lagging out of 3 classified failures gives 0.333. After rounding, the
        /// fractions need not add up to exactly 1.
        /// </summary>
        private FailureCausesPercentage AnalyzeFailureCausesCounts(IEnumerable<LogStatisticByDay> statisticByLogs, int videoComplexesCount)
        {
            var failureCausesCounts = new FailureCausesCounts();
            foreach (var statistic in statisticByLogs)
            {
                failureCausesCounts.PowerSupplyLost += statistic.FailureCausesCount.PowerSupplyLost;
                failureCausesCounts.NetworkProblem += statistic.FailureCausesCount.NetworkProblem;
                failureCausesCounts.Overheating += statistic.FailureCausesCount.Overheating;
                failureCausesCounts.Undercooling += statistic.FailureCausesCount.Undercooling;
                failureCausesCounts.CameraLagging += statistic.FailureCausesCount.CameraLagging;
            }

            int totalFailureCounts = failureCausesCounts.PowerSupplyLost + failureCausesCounts.NetworkProblem + failureCausesCounts.Overheating + failureCausesCounts.Undercooling + failureCausesCounts.CameraLagging;
            // With no classified failures every fraction stays 0 instead of being divided by zero.
            if(totalFailureCounts == 0)
            {
                return new FailureCausesPercentage();
            }
            else
            {
                return new FailureCausesPercentage()
                {
                    CameraLagging = Math.Round((double)failureCausesCounts.CameraLagging / totalFailureCounts, Accuracy),
                    NetworkProblem = Math.Round((double)failureCausesCounts.NetworkProblem / totalFailureCounts, Accuracy),
                    Overheating = Math.Round((double)failureCausesCounts.Overheating / totalFailureCounts, Accuracy),
                    PowerSupplyLost = Math.Round((double)failureCausesCounts.PowerSupplyLost / totalFailureCounts, Accuracy),
                    Undercooling = Math.Round((double)failureCausesCounts.Undercooling / totalFailureCounts, Accuracy),
                };
            }
        }
    }
}
