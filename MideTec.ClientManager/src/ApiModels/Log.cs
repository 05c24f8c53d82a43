/*
 * Holds one log entry: the observed object, the video complex, a timestamp and the message text.
 */
using System;

namespace MideTec.ClientManager.ApiModels
{
    class Log
    {
        public String ObservableObjectName { get; set; }
        public String VideoComplexName { get; set; }
        public DateTime Date { get; set; }
        public String Message { get; set; }
    }
}
