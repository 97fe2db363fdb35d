/*
 * Integer codes for the four alarm states; the values are not consecutive (1, 4, 9, 11).
 */
namespace BriroFen.Common.Resources.Constants
{
    public class AlarmStateConstants
    {
        public const int AlarmNewState = 1;
        public const int AlarmInProgressState = 4;
        public const int AlarmOnHoldState = 9;
        public const int AlarmClosedState = 11;
    }
}
