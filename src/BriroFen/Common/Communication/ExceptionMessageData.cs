/*
 * Carries an exception as a response payload. The parameterless constructor leaves Exception null
 * until it is assigned.
 */
using BriroFen.Common.Communication.Models;
using System;

namespace BriroFen.Common.Communication
{
    public class ExceptionMessageData : MessageDataResponseModel
    {
        public Exception Exception { get; set; }

        public ExceptionMessageData()
        { }

        public ExceptionMessageData(Exception exception)
        {
            Exception = exception;
        }
    }
}
