/*
 * Validates an observable object's name: it must be present, at most 80 characters long, and not
 * made only of whitespace.
 */
using System;
using MideTec.ClientManager.Extensions;
using MideTec.ClientManager.Validation;

namespace MideTec.ClientManager.ApiModels
{
    public class ObservableObject : IValidatable
    {
        private const int maxNameLength = 80;

        public Int32 Id { get; set; }
        public String Name { get; set; }

        public ValidationResult Validate()
        {
            var result = new ValidationResult();

            // Null and empty names give one error; otherwise both rules below are checked, so a
            // name of 81 spaces yields two errors.
            if (!String.IsNullOrEmpty(Name))
            {
                if (Name.Length > maxNameLength)
                {
                    var message = String.Format("Длина имени не может превышать {0} символов.", maxNameLength);
                    result.AddError(message);
                }

                // IsWhiteSpace calls Trim on the name, so it relies on the null check above.
                if (Name.IsWhiteSpace())
                {
                    var message = String.Format("Имя не может содержать только пробельные символы.");
                    result.AddError(message);
                }
            }
            else
            {
                result.AddError("Имя не может быть пустым.");
            }

            return result;
        }
    }
}
