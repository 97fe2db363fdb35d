/*
 * Groups message id strings for Smart Client alarm and event list selection and for alarm preview
 * playback controller requests and indications.
 */
namespace BriroFen.Common.Communication.Messaging
{
    public class MessageId
    {
        public class SmartClient
        {
            public const string AlarmListObjectSelectedIndication = "AlarmList.ObjectSelected.Information*";
            public const string EventListObjectSelectedIndication = "EventList.ObjectSelected.Information*";
            public const string AlarmPreViewItemGetPlaybackControllerFQIDRequest = "AlarmPreViewItemUserControl.GetPlaybackControllerFQIDRequest";
            public const string AlarmPreViewItemPlaybackControllerFQIDInitializedIndication = "AlarmPreViewItemUserControl.PlaybackControllerFQIDInitializedIndication";
        }
    }
}
