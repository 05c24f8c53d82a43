/*
 * Validates a request to change the admin password, stopping at the first failed rule, so at most
 * one error is returned.
 */
using System;
using System.Text.RegularExpressions;
using MideTec.ClientManager.Validation;

namespace MideTec.ClientManager.ApiModels.Admin
{
    class SetAdminPasswordModel : IValidatable
    {
        public String CurrentPassword { get; set; }
        public String NewPassword { get; set; }
        public String ConfirmNewPassword { get; set; }

        public ValidationResult Validate()
        {
            var result = new ValidationResult();

            if (String.IsNullOrEmpty(NewPassword))
            {
                result.AddError("Пароль не может быть пустым");
                return result;
            }

            // This is compared only after the emptiness check, so a mismatch error never hides an
            // empty password.
            if (NewPassword != ConfirmNewPassword)
            {
                result.AddError("Введённые пароли не совпадают");
                return result;
            }

            // Because \S already matches letters and digits, the pattern accepts any 5 to 18
            // non-whitespace characters; "abc d" fails on the space.
            var regex = new Regex(@"^[a-zA-Z0-9\S]{5,18}$");
            if (!regex.IsMatch(NewPassword))
            {
                result.AddError("Пароль должен состоять из латинских букв, цифр и спецзнаков. В нем не должно быть пробельных символов. Его длина должна быть от 5 до 18 символов.");
            }

            return result;
        }
    }
}
