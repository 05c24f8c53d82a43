/*
 * Collects validation error messages; the result becomes invalid with the first non-null message
 * and never returns to valid.
 */
using System;
using System.Collections.Generic;

namespace MideTec.ClientManager.Validation
{
    public class ValidationResult
    {
        private bool _isValid { get; set; }
        private List<String> _errors { get; set; }

        public ValidationResult()
        {
            _isValid = true;
            _errors = new List<String>();
        }

        public void AddError(String message)
        {
            // A null message is ignored and leaves IsValid unchanged, while an empty string still
            // marks the result invalid.
            if (message == null)
            {
                return;
            }

            _errors.Add(message);
            _isValid = false;
        }

        public bool IsValid
        {
            get { return _isValid; }
        }

        public List<String> Errors
        {
            // Returns the internal list itself, so adding to it directly does not change IsValid.
            get { return _errors; }
        }
    }
}
