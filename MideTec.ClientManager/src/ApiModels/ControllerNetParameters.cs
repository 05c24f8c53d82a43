/*
 * Validates a controller's network settings. The mask, IP address and default gateway are each
 * checked by NetValidator, and all errors are collected rather than stopping at the first.
 */
using System;
using MideTec.ClientManager.NetExtension;
using MideTec.ClientManager.Validation;

namespace MideTec.ClientManager.ApiModels
{
    public class ControllerNetParameters : IValidatable
    {
        public Int32 Id { get; set; }
        public String Ip { get; set; }
        public String Mask { get; set; }
        public String Gateway { get; set; }

        public ValidationResult Validate()
        {
            var result = new ValidationResult();
            var net = new NetValidator();

            var ipMaskValid = net.ValidateIPv4SubnetMaskFormat(Mask);
            if (!ipMaskValid) result.AddError("Маска подсети имеет неверный формат.");

            var ipValid = net.ValidateIPv4Format(Ip);
            if (!ipValid) result.AddError("IP адрес контроллера имеет неверный формат.");
            else if (ipMaskValid)
            {
                // The broadcast and zero checks for the IP use the mask-aware overloads, so they
                // run only when both the IP and the mask are well formed; a bad mask suppresses
                // them.
                if (net.IsHostIPBroadcast(Ip, Mask)) result.AddError("IP адрес контроллера не может быть Broadcast адресом.");
                if (net.IsHostIPZero(Ip, Mask)) result.AddError("IP адрес контроллера не может быть нулевым.");
            }

            var gatewayValid = net.ValidateIPv4Format(Gateway);
            if (!gatewayValid) result.AddError("Основной шлюз имеет неверный формат.");
            else
            {
                // The gateway is checked with the overloads that take no mask, so its checks do
                // not depend on the mask being valid.
                if (net.IsHostIPBroadcast(Gateway)) result.AddError("Основной шлюз не может быть Broadcast адресом.");
                if (net.IsHostIPZero(Gateway)) result.AddError("Основной шлюз не может быть нулевым.");
            }

            return result;
        }
    }
}
