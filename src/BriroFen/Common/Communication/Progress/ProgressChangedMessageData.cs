/*
 * Response payload reporting integer progress, sent along with the shared id and endpoint fields.
 */
using BriroFen.Common.Communication.Models;
using System;

namespace BriroFen.Common.Communication.Progress
{
    public class ProgressChangedMessageData : MessageDataResponseModel
    {
        public int Progress { get; set; }

        public ProgressChangedMessageData()
        { }
    }
}
