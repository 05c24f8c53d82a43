/*
 * Validates an infrared light switch request, requiring both the video complex id and an on/off
 * value; each missing value adds its own error.
 */
using System;
using MideTec.ClientManager.Validation;

namespace MideTec.ClientManager.ApiModels.VideoComplex
{
    public class SwitchLightModel
    {
        public Int32? Id { get; set; }
        public Boolean? LightOn { get; set; }

        public ValidationResult Validate()
        {
            var result = new ValidationResult();

            if (!Id.HasValue)
                result.AddError("Не указан ID видеокомплекса.");

            if (!LightOn.HasValue)
                result.AddError("Не указано значение режима работы ИК подсветки.");

            return result;
        }
    }
}
