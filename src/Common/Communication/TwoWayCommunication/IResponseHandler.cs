/*
 * Handler contract with a settable token, an Invoke that takes a model, and a MessageReceiver for
 * incoming messages.
 */
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Common.Communication.TwoWayCommunication
{
    public interface IResponseHandler
    {
        object Token { get; set; }

        object Invoke(object model);

        MessageReceiver MessageReceiver { get;  }
    }
}
