/*
 * Writes and reads per-day event logs for video complexes as tab-separated text files, one file
 * per complex and calendar day, all in one directory. CreateLog builds a file name from the
 * complex id and date, makes sure the file exists, turns a LogType into text through GetLogMessage
 * and appends "date<TAB>message". GetLogsByComplex finds the same file through the same name rule,
 * parses each line back into a Log and adds complex and object names from the two providers. The
 * object and date-range queries loop over complexes and days and concatenate those per-file
 * results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using MideTec.BusinessLogic.Interfaces;
using MideTec.BusinessLogic.Enums;
using MideTec.BusinessLogic.Models;


namespace MideTec.LogRepository
{
    public class LogRepository : ILogRepository
    {
        #region Fields

        /// <summary>
        /// Directory holding every log file; file names are joined onto it with Path.Combine.
        /// </summary>
        private string _logPath;

        /// <summary>
        /// One lock for every file of this instance, so appends and reads for different complexes
        /// also wait for each other; being a per-instance object, it does not coordinate separate
        /// instances or processes.
        /// </summary>
        private object _threadFileLocker;

        /// <summary>
        /// Used only when reading, to look up the complex name and its parent object id.
        /// </summary>
        private IVideoComplexProvider _videoComplexProvider;

        private IObservableObjectProvider _observableObjectProvider;

        #endregion

        #region Constructors
        /// <summary>
        /// Arguments are stored as given and nothing is touched on disk, so a missing directory
        /// only shows up as an exception on the first CreateLog.
        /// </summary>
        public LogRepository(string logPath, IVideoComplexProvider complexProvider, 
            IObservableObjectProvider observableObjectProvider)
        {
            _videoComplexProvider = complexProvider;

            _observableObjectProvider = observableObjectProvider;

            _logPath = logPath;

            _threadFileLocker = new object();

        }

        #endregion

        #region Public methods

        public void CreateLog(SynenorComplexInfo videoComplexInfo, DateTime logDate, LogType logType)
        {
            // The file depends on the complex id and the date part of logDate only, so every event
            // of one complex on one day lands in the same file.
            string fileName = GetLogFileName(videoComplexInfo.Id, logDate);

            string filePath = Path.Combine(_logPath, fileName);
            if (!File.Exists(filePath))
            {
                // OpenOrCreate leaves lines that another thread has just appended; Close releases
                // the handle so AppendText below can open the file.
                File.Open(filePath, FileMode.OpenOrCreate).Close();
            }

            // The date is written with ToString in the current culture and read back with
            // DateTime.TryParse, so reading relies on the same culture being in effect.
            string logMessage = string.Format("{0}\t{1}", 
                logDate.ToString(), GetLogMessage(videoComplexInfo.CameraIp, 
                    videoComplexInfo.ControllerIp, logType));

            // Only the append is serialized; the existence check and file creation above run
            // outside the lock.
            lock(_threadFileLocker)
            {
                using (StreamWriter writer = File.AppendText(filePath))
                {
                    writer.WriteLine(logMessage);
                }
            }
        }

        public void CreateLog(BSPComplexInfo videoComplexInfo, DateTime logDate, LogType logType)
        {
            string fileName = GetLogFileName(videoComplexInfo.Id, logDate);

            string filePath = Path.Combine(_logPath, fileName);
            if (!File.Exists(filePath))
            {
                File.Open(filePath, FileMode.OpenOrCreate).Close();
            }

            // This complex type supplies no controller address, so an empty string stands in; a
            // controller connection type would yield text ending in "IP " with nothing after it.
            string logMessage = string.Format("{0}\t{1}",
                logDate.ToString(), GetLogMessage(videoComplexInfo.CameraIp, 
                "", logType));

            lock (_threadFileLocker)
            {
                using (StreamWriter writer = File.AppendText(filePath))
                {
                    writer.WriteLine(logMessage);
                }
            }
        }

        public IEnumerable<Log> GetLogsByComplex(int videoComplexId, DateTime logDate)
        {
            string fileName = GetLogFileName(videoComplexId, logDate);

            string filePath = Path.Combine(_logPath, fileName);

            List<Log> logs = new List<Log>();

            // A missing file gives an empty list rather than an error.
            if (File.Exists(filePath))
            {
                lock (_threadFileLocker)
                {
                    string[] fileData = File.ReadAllLines(filePath, Encoding.UTF8);
                    foreach (var line in fileData)
                    {
                        // The complex is looked up again for every line; if it is not found, every
                        // line is skipped and the result is empty.
                        VideoComplexInfo complexData = _videoComplexProvider.SelectById(videoComplexId);
                        if (complexData != null)
                        {
                            ObservableObjectInfo objectData = _observableObjectProvider.SelectById(complexData.ObjectParentId);

                            string[] logInfo = line.Split('\t');

                            DateTime date;
                            // Lines whose first tab-separated field does not parse as a date are
                            // dropped without notice; the message is taken from the second field
                            // only, so text after a further tab is cut off.
                            if (DateTime.TryParse(logInfo[0], out date))
                            {
                                Log log = new Log()
                                {
                                    Date = date,
                                    Message = logInfo[1],
                                    ComplexName = complexData.Name,
                                    ObjectName = objectData.Name
                                };

                                logs.Add(log);
                            }
                        }
                    }
                }

            }

            return logs;
        }

        public IEnumerable<Log> GetLogsByComplex(int videoComplexId, DateTime dataFrom, DateTime dataTo)
        {
            List<Log> logs = new List<Log>();

            // Steps from dataFrom one day at a time while the date part is not past dataTo, both
            // ends included: from the 10th at 15:00 to the 12th at 09:00 reads the 10th, 11th and
            // 12th. If dataFrom is later than dataTo, no file is read.
            for (DateTime day = dataFrom; day.Date <= dataTo.Date; day = day.AddDays(1))
            {
                // Results are ordered by day, and within a day by line order in the file.
                logs = logs.Concat(GetLogsByComplex(videoComplexId, day)).ToList();
            }

            return logs;
        }

        public IEnumerable<Log> GetLogsByObject(int objectId, DateTime logDate)
        {
            // Filters all complexes from SelectAll by ObjectParentId; an object with no complexes
            // gives an empty list.
            IEnumerable<VideoComplexInfo> complexes = _videoComplexProvider.SelectAll().Where(complex => complex.ObjectParentId == objectId);

            List<Log> logs = new List<Log>();
            foreach (var complex in complexes)
            {
                List<Log> complexLogs = GetLogsByComplex(complex.Id, logDate).ToList();

                logs = logs.Concat(complexLogs).ToList();
            }

            return logs;
        }

        public IEnumerable<Log> GetLogsByObject(int objectId, DateTime dataFrom, DateTime dataTo)
        {
            List<Log> logs = new List<Log>();

            // Same inclusive day loop as the complex range; output is grouped by day first, then
            // by complex within each day.
            for (DateTime day = dataFrom; day.Date <= dataTo.Date; day = day.AddDays(1))
            {
                logs = logs.Concat(GetLogsByObject(objectId, day)).ToList();
            }

            return logs;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Camera and controller types append " IP " and the matching address; the other listed
        /// types use the fixed text alone. A LogType with no case leaves the message empty, so the
        /// written line holds only the date and a tab.
        /// </summary>
        private string GetLogMessage(string cameraIp, string controllerIp, LogType logType)
        {
            string message = string.Empty;

            switch (logType)
            {
                case LogType.CameraConnectionOff:
                    message = string.Format("{0} IP {1}", LogMessages.CameraConnectionOffMessage, cameraIp);
                    break;
                case LogType.CameraConnectionOn:
                    message = string.Format("{0} IP {1}", LogMessages.CameraConnectionOnMessage, cameraIp);
                    break;
                case LogType.ControllerConnectionOff:
                    message = string.Format("{0} IP {1}", LogMessages.ControllerConnectionOffMessage, controllerIp);
                    break;
                case LogType.ControllerConnectionOn:
                    message = string.Format("{0} IP {1}", LogMessages.ControllerConnectionOnMessage, controllerIp);
                    break;
                case LogType.HeaterIsNotNormal:
                    message = LogMessages.HeaterIsNotNormalMessage;
                    break;
                case LogType.HeaterIsNormal:
                    message = LogMessages.HeaterIsNormalMessage;
                    break;
                case LogType.PowerSupplyOff:
                    message = LogMessages.PowerSupplyOffMessage;
                    break;
                case LogType.PowerSupplyOn:
                    message = LogMessages.PowerSupplyOnMessage;
                    break;
                case LogType.TemperatureDroppedBellowNormal:
                    message = LogMessages.TemperatureDroppedBellowNormalMessage;
                    break;
                case LogType.TemperatureDroppedToNormal:
                    message = LogMessages.TemperatureDroppedToNormalMessage;
                    break;
                case LogType.TemperatureRoseAboveNormal:
                    message = LogMessages.TemperatureRoseAboveNormalMessage;
                    break;
                case LogType.TemperatureRoseToNormal:
                    message = LogMessages.TemperatureRoseToNormalMessage;
                    break;
            }

            return message;
        }

        // Функция для хэширования названия лог-файла
        private string GetMd5Hash(MD5 md5Hash, string input)
        {
            // Преобразование входной строки в массив байт и вычисление хэша
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Создание нового Stringbuilder (Набор символов)
            StringBuilder sBuilder = new StringBuilder();

            // Цикл по каждому байту хэшированных данных 
            // и форматирование каждого как шестнадцатеричной строки
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" gives two lowercase hex digits per byte, so the 16-byte MD5 hash becomes a
                // 32-character name.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Возвращение шестнадцатеричной строки
            return sBuilder.ToString();
        }

        /// <summary>
        /// The hashed input is "{complexId}_{short date}", for complex 7 that is "7_" followed by
        /// the date as ToShortDateString prints it in the current culture, and ".dat" is appended
        /// to the hash. The time of day is not included, so under one culture all DateTimes of the
        /// same calendar day map to the same file.
        /// </summary>
        private string GetLogFileName(int complexId, DateTime logDate)
        {
            string fileName = string.Empty;

            // создаём объект для вычисления хэша
            using (MD5 md5Hash = MD5.Create())
            {
                // получаем хэш
                string input = string.Format("{0}_{1}", complexId, logDate.ToShortDateString());

                string hash = GetMd5Hash(md5Hash, input);

                fileName = hash + ".dat";
            }

            return fileName;
        }

        #endregion
    }
}
