/*
 * Registers a handler under the model's request id and passes each MessageDataRequestModel payload
 * to the callback, after stamping it with the sender's external endpoint. Null messages, empty
 * data and other payload types are ignored, and the handler always returns null.
 */
using BriroFen.Common.Communication.Models;
using System;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace BriroFen.Common.Communication
{
    public abstract class CustomCommunicationResponseListener : CustomCommunication
    {
        protected Action<MessageDataRequestModel> callback;

        public CustomCommunicationResponseListener(CustomCommunicationModel input, Action<MessageDataRequestModel> callback)
            : base(input)
        {
            this.callback = callback;

            AddCommunicationFilter(new CommunicationFilterModel(new MessageReceiver(OnMessage), customCommunicationModel.MessageRequestId));
        }

        private object OnMessage(Message message, FQID dest, FQID source)
        {
            if (message != null && message.Data != null)
            {
                if (message.Data is MessageDataRequestModel)
                {
                    MessageDataRequestModel data = message.Data as MessageDataRequestModel;
                    // This overwrites any SourceEndPoint the sender set, so the callback sees the
                    // transport's origin.
                    data.SourceEndPoint = message.ExternalMessageSourceEndPoint;
                    callback.Invoke(data);
                }
            }

            return null;
        }
    }
}
