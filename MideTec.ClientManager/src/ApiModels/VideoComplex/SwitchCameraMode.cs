/*
 * Validates a camera mode switch request; both the video complex id and a mode in 0..2 are
 * required.
 */
using System;
using MideTec.ClientManager.Validation;

namespace MideTec.ClientManager.ApiModels.VideoComplex
{
    public class SwitchCameraMode
    {
        public Int32? Id { get; set; }
        public Int32? cameraMode { get; set; }

        public ValidationResult Validate()
        {
            var result = new ValidationResult();

            if (!Id.HasValue)
                result.AddError("Не указан ID видеокомплекса.");

            if (!cameraMode.HasValue)
                result.AddError("Не указано значение режима работы камеры.");

            // Runs only when a mode is present, so a missing mode gives one error, not two; a
            // value of 3 or -1 fails here.
            if (cameraMode.HasValue && (cameraMode.Value < 0 || cameraMode.Value > 2))
                result.AddError("Неверно указан режим работы камеры.");

            return result;
        }
    }
}
