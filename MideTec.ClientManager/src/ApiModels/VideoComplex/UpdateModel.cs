/*
 * Checks an update request for a video complex and gathers every problem into one ValidationResult
 * instead of stopping at the first. Name rules run first, then the model check, then the
 * controller IP, then the camera IP, so errors come out in that order. Id is not checked here.
 */
using System;
using MideTec.BusinessLogic.Enums;
using MideTec.ClientManager.NetExtension;
using MideTec.ClientManager.Extensions;
using MideTec.ClientManager.Validation;

namespace MideTec.ClientManager.ApiModels.VideoComplex
{
    /// <summary>
    /// Request to update a video complex; it follows the same rules as CreateModel, but has no
    /// parent and its Id is not nullable.
    /// </summary>
    class UpdateModel : IValidatable
    {
        private const int maxNameLength = 80;

        public Int32 Id { get; set; }
        public String Name { get; set; }
        public String CameraIp { get; set; }
        public String ControllerIp { get; set; }
        public Int32? ModelId { get; set; }

        /// <summary>
        /// Bad input adds messages and never ends the method early, and several messages can stack;
        /// for example, a name of 81 spaces gets both the length error and the white-space error.
        /// </summary>
        public ValidationResult Validate()
        {
            var result = new ValidationResult();

            // IsWhiteSpace throws on null, so it is reached only after this non-empty test; null
            // and "" both get the single empty-name error.
            if (!String.IsNullOrEmpty(Name))
            {
                if (this.Name.Length > maxNameLength)
                {
                    var message = String.Format("Длина имени не может превышать {0} символов.", maxNameLength);
                    result.AddError(message);
                }

                if (Name.IsWhiteSpace())
                {
                    var message = String.Format("Имя не может содержать только пробельные символы");
                    result.AddError(message);
                }
            }
            else
            {
                result.AddError("Имя не может быть пустым.");
            }

            if (this.ModelId == null)
            {
                result.AddError("Не указана модель видеокомплекса.");
            }

            var net = new NetValidator();

            // The controller IP is needed only for model 1; a null model is also checked and
            // already has an error.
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
