/*
 * Describes a weekly repeating interval between two DateTimeOfWeek points. The start is inclusive
 * and the end is exclusive. When From is later than To, the interval wraps past the end of the
 * week, as Weekend does. IsIn tests whether a week point or a DateTime falls inside the interval,
 * and GetDifferenceInMinutes gives its length in minutes.
 */
using System;

namespace BriroFen.Common.Services.Scheduler
{
    [Serializable]
    public class Timeframe
    {
        public static Timeframe WorkingWeek
        {
            get { return new Timeframe { From = DateTimeOfWeek.StartOfWorkingWeek, To = DateTimeOfWeek.EndOfWorkingWeek }; }
        }

        public static Timeframe Weekend
        {
            get { return new Timeframe { From = DateTimeOfWeek.EndOfWorkingWeek, To = DateTimeOfWeek.StartOfWorkingWeek }; }
        }

        public DateTimeOfWeek From { get; set; }

        public DateTimeOfWeek To { get; set; }

        public bool IsIn(DateTimeOfWeek dateTimeOfWeek)
        {
            // This is the non-wrapping case, and From == To gives an empty interval. For
            // WorkingWeek, Friday 17:59 is inside, but Friday 18:00 is not.
            if (From <= To)
                return From <= dateTimeOfWeek && dateTimeOfWeek < To;

            // A wrapping interval is split into From through MaxValue inclusive, plus MinValue up
            // to To exclusive. For Weekend, Saturday 12:00 falls in the first part and Monday
            // 07:59 in the second.
            return (From <= dateTimeOfWeek && dateTimeOfWeek <= DateTimeOfWeek.MaxValue)
                || (DateTimeOfWeek.MinValue <= dateTimeOfWeek && dateTimeOfWeek < To);
        }

        public bool IsIn(DateTime dateTime)
        {
            // System.DayOfWeek numbers Sunday as 0, so Sunday is mapped explicitly. The other days
            // are cast directly, which requires DayOfTheWeek's Monday to Saturday to equal 1 to 6.
            // Seconds are dropped.
            DateTimeOfWeek dateTimeOfWeek = new DateTimeOfWeek(dateTime.DayOfWeek == DayOfWeek.Sunday ? DayOfTheWeek.Sunday : (DayOfTheWeek)dateTime.DayOfWeek, (byte)dateTime.Hour, (byte)dateTime.Minute);
            return IsIn(dateTimeOfWeek);
        }

        /// <summary>
        /// For Weekend, with Sunday two days above Friday: Friday 18:00 to Sunday 23:59 is 3239
        /// minutes. Adding 1, plus the 480 minutes from Monday 00:00 to 08:00, gives 3720.
        /// </summary>
        public int GetDifferenceInMinutes()
        {
            if (From <= To)
            {
                return GetDifferenceInMinutes(From, To);
            }
            else
            {
                // The + 1 is the minute from Sunday 23:59 to Monday 00:00 that joins the two parts.
                return GetDifferenceInMinutes(From, DateTimeOfWeek.MaxValue) + 1 + GetDifferenceInMinutes(DateTimeOfWeek.MinValue, To);
            }
        }

        /// <summary>
        /// Subtracts column by column, borrowing like written subtraction, and expects from &lt;=
        /// to. From Monday 08:45 to Friday 18:00, with Friday four days above Monday: the minutes
        /// give 0+60-45=15 and borrow 1. The hours give 17-8=9. The days give 4, so the result is
        /// 5760+540+15=6315.
        /// </summary>
        public static int GetDifferenceInMinutes(DateTimeOfWeek from, DateTimeOfWeek to)
        {
            int resultMinutes;
            int diffToHour;
            if (from.Minute <= to.Minute)
            {
                resultMinutes = to.Minute - from.Minute;
                diffToHour = 0;
            }
            else
            {
                resultMinutes = to.Minute + 60 - from.Minute;
                diffToHour = 1;
            }

            int resultHour;
            int diffToDay;
            if (from.Hour <= (to.Hour - diffToHour))
            {
                resultHour = to.Hour - diffToHour - from.Hour;
                diffToDay = 0;
            }
            else
            {
                resultHour = (to.Hour - diffToHour + 24) - from.Hour;
                diffToDay = 1;
            }

            int resultDay = ((int)to.DayOfTheWeek - diffToDay) - (int)from.DayOfTheWeek;
            return resultDay * 24 * 60 + resultHour * 60 + resultMinutes;
        }
    }
}
