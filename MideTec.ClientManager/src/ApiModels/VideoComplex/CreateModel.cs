/*
 * Validates a request to create a video complex. The parent object and the model must be set, the
 * name follows the same rules as an observable object's name, and the IP addresses must pass the
 * NetValidator format, broadcast and zero checks. All checks run and their messages accumulate, so
 * one call can return several errors. The controller IP is checked only for the Synenor model, or
 * when no model was given.
 */
using System;
using MideTec.BusinessLogic.Enums;
using MideTec.ClientManager.NetExtension;
using MideTec.ClientManager.Extensions;
using MideTec.ClientManager.Validation;

namespace MideTec.ClientManager.ApiModels.VideoComplex
{
    class CreateModel : IValidatable
    {
        /// <summary>
        /// Upper bound on the Name length; the same value is quoted in the error message.
        /// </summary>
        private const int maxNameLength = 80;

        public Int32? ObjectParentId { get; set; }
        public String Name { get; set; }
        public String CameraIp { get; set; }
        public String ControllerIp { get; set; }
        public Int32? ModelId { get; set; }

        public ValidationResult Validate()
        {
            var result = new ValidationResult();

            if (this.ObjectParentId == null)
            {
                result.AddError("Не указан объект наблюдения.");
            }
            if (this.ModelId == null)
            {
                result.AddError("Не указана модель видеокомплекса.");
            }

            if (!String.IsNullOrEmpty(this.Name))
            {
                if (this.Name.Length > maxNameLength)
                {
                    var message = String.Format("Длина имени не может превышать {0} символов.", maxNameLength);
                    result.AddError(message);
                }

                // Reached only for non-empty names: a name of spaces fails here, and a name of 81
                // spaces also fails the length check.
                if (this.Name.IsWhiteSpace())
                {
                    var message = String.Format("Имя не может содержать только пробельные символы");
                    result.AddError(message);
                }
            }
            else
            {
                result.AddError("Имя не может быть пустым.");
            }

            var net = new NetValidator();

            // When ModelId is null, the missing-model error is already recorded, but the
            // controller IP is still checked as if the model were Synenor; any other model skips
            // the controller IP entirely.
            if (ModelId == (int)VideoComplexModels.Synenor || ModelId == null)
            {
                var ipControllerValid = net.ValidateIPv4Format(ControllerIp);
                if (!ipControllerValid)
                {
                    result.AddError("IP адрес контроллера имеет неверный формат.");
                }
                else
                {
                    if (net.IsHostIPBroadcast(ControllerIp)) result.AddError("IP адрес контроллера не может быть Broadcast адресом.");
                    if (net.IsHostIPZero(ControllerIp)) result.AddError("IP адрес контроллера не может быть нулевым.");
                }
            }

            // The camera IP is checked for every model.
            var ipCameraValid = net.ValidateIPv4Format(this.CameraIp);
            if (!ipCameraValid)
            {
                result.AddError("IP адрес видеокамеры имеет неверный формат.");
            }
            else
            {
                if (net.IsHostIPBroadcast(CameraIp)) result.AddError("IP адрес видеокамеры не может быть Broadcast адресом.");
                if (net.IsHostIPZero(CameraIp)) result.AddError("IP адрес видеокамеры не может быть нулевым.");
            }

            return result;
        }
    }
}
