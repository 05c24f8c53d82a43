/*
 * Carries the object ids and date bounds for an analytics query, with no validation.
 */
using System;
using System.Collections.Generic;

namespace MideTec.ClientManager.ApiModels
{
    class AnalyticsParameters
    {
        public IEnumerable<Int32> ObjectIdList { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
    }
}
