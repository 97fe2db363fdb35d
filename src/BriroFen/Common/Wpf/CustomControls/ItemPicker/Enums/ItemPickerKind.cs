/*
 * Selects which kind of item a picker offers, from devices and events to users, views, alarms,
 * video wall parts and view groups. Values run from 0 in declared order.
 */
namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.Enums
{
    public enum ItemPickerKind
    {
        Camera,
        Role,
        Microphone,
        Input,
        Output,
        Metadata,
        TimeProfile,
        Speaker,
        RecordingServer,
        UserDefinedEvents,
        AnalyticsEvents,
        GenericEvents,
        BasicUsers,
        View,
        Alarm,
        VideoWall,
        VideoWallMonitor,
        VideoWallMonitorPreset,
        AccessControl,
        ViewGroup
    }
}
