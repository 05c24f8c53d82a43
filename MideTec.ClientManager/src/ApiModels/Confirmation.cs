/*
 * Reports whether an operation succeeded, along with a list of error messages.
 */
using System;
using System.Collections.Generic;
using MideTec.ClientManager.Validation;

namespace MideTec.ClientManager.ApiModels
{
    public class Confirmation
    {
        public Boolean IsSuccess { set; get; }
        public List<String> Errors { set; get; }
    }
}
