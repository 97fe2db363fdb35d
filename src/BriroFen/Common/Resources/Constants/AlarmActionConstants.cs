/*
 * Holds one fixed Guid for an alarm action, as a static readonly field.
 */
using System;

namespace BriroFen.Common.Resources.Constants
{
    public static class AlarmActionConstants
    {
        public static readonly Guid AlarmActionMapChange = new Guid("6EDB0B0A-7CC7-4D24-9AC6-5A95D22931F6");
    }
}
