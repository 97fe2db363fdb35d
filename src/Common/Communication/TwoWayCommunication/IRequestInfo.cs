/*
 * A pending request with a timeout deadline, a completion flag and a way to pass response data to
 * its callback.
 */
using System;

namespace Common.Communication.TwoWayCommunication
{
    public interface IRequestInfo
    {
        DateTime TimeoutAt { get; }

        bool IsCompleted { get; }

        void InvokeCallbackMethod(object data);
    }
}
