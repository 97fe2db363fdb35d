/*
 * Monday is 1 through Sunday 7, unlike System.DayOfWeek, where Sunday is 0.
 */
namespace BriroFen.Common.Services.Scheduler
{
    public enum DayOfTheWeek
    {
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6,
        Sunday = 7,
    }
}
