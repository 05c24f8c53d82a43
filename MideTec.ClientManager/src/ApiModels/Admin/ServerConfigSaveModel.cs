/*
 * Validates a server configuration request. It checks the HTTP port and both timeouts against
 * fixed ranges, then checks the HTTP host against the NetValidator IPv4 rules. Every check runs
 * and appends its own message, so one call can report several errors at once.
 */
using System;
using MideTec.ClientManager.NetExtension;
using MideTec.ClientManager.Validation;

namespace MideTec.ClientManager.ApiModels.Admin
{
    class ServerConfigSaveModel : IValidatable
    {
        public String HttpHost { get; set; }
        public Int32 HttpPort { get; set; }
        public Int32 PingTimeout { get; set; }
        public Int32 ControllerResponseTimeout { get; set; }

        public ValidationResult Validate()
        {
            var result = new ValidationResult();

            // The port must lie in 1..65535, so both 0 and 65536 fail.
            if (HttpPort <= 0 || HttpPort > 65535)
                result.AddError("Некорректное значение HTTP-порта. Значение должны быть в диапазоне от 1 до 65535.");

            if (PingTimeout <= 0 || PingTimeout > 1000)
                result.AddError("Некорректное значение таймаута на ICMP Echo-запрос. Значение должны быть в диапазоне от 1 до 1000.");

            if (ControllerResponseTimeout <= 0 || ControllerResponseTimeout > 1000)
                result.AddError("Некорректное значение таймаута ответа контроллера. Значение должны быть в диапазоне от 1 до 1000.");

            // Only "localhost" (in any letter case, via ToLower) and the wildcard "*" skip the IP
            // checks; a null host falls through to the IPv4 format check.
            if (HttpHost == null || (HttpHost.ToLower() != "localhost" && HttpHost != "*"))
            {
                var net = new NetValidator();
                if (!net.ValidateIPv4Format(HttpHost)) result.AddError("Неверный формат хоста HTTP-сервера.");
                else
                {
                    var bcast = net.IsHostIPBroadcast(HttpHost);
                    var zero = net.IsHostIPZero(HttpHost);
                    if (bcast || zero) result.AddError("Недопустимое значение хоста HTTP-сервера.");
                }
            }

            return result;
        }
    }
}
