/*
 * Represents a point within a week to the minute: a day, an hour and a minute. Equality compares
 * all three fields. The ordering operators compare the day first, then the hour, then the minute,
 * using DayOfTheWeek's numeric values. The static presets build a new instance on each access, so
 * callers may change what they receive without affecting later reads. Timeframe uses MinValue and
 * MaxValue as the bounds of the week, which holds only if Monday has the lowest DayOfTheWeek value
 * and Sunday the highest.
 */
using System;

namespace BriroFen.Common.Services.Scheduler
{
    [Serializable]
    public class DateTimeOfWeek
    {
        public static DateTimeOfWeek StartOfWorkingWeek
        {
            get { return new DateTimeOfWeek(DayOfTheWeek.Monday, 8, 0); }
        }

        public static DateTimeOfWeek EndOfWorkingWeek
        {
            get { return new DateTimeOfWeek(DayOfTheWeek.Friday, 18, 0); }
        }

        public static DateTimeOfWeek MinValue
        {
            get { return new DateTimeOfWeek(DayOfTheWeek.Monday, 0, 0); }
        }

        public static DateTimeOfWeek MaxValue
        {
            get { return new DateTimeOfWeek(DayOfTheWeek.Sunday, 23, 59); }
        }

        /// <summary>
        /// Leaves the day at DayOfTheWeek's zero value and the time at 00:00.
        /// </summary>
        public DateTimeOfWeek()
        { }

        /// <summary>
        /// An out-of-range hour or minute becomes 0 instead of throwing. For example, hour 25 and
        /// minute 70 give 00:00 on that day. The day itself is not checked, and the property
        /// setters do not clamp.
        /// </summary>
        public DateTimeOfWeek(DayOfTheWeek dayOfWeek, byte hour, byte minute)
        {
            DayOfTheWeek = dayOfWeek;
            Hour = hour < 24 ? hour : (byte)0;
            Minute = minute < 60 ? minute : (byte)0;
        }

        public DayOfTheWeek DayOfTheWeek { get; set; }
        public byte Hour { get; set; }
        public byte Minute { get; set; }

        public override int GetHashCode()
        {
            // The hash uses the same three fields as Equals, so equal instances hash alike.
            return (DayOfTheWeek, Hour, Minute).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DateTimeOfWeek);
        }

        public bool Equals(DateTimeOfWeek dateTimeOfWeek)
        {
            if (dateTimeOfWeek == null) return false;
            if (ReferenceEquals(this, dateTimeOfWeek)) return true;
            // The exact runtime types must match, so a subclass instance never equals a base
            // instance with the same fields.
            if (GetType() != dateTimeOfWeek.GetType()) return false;
            return DayOfTheWeek == dateTimeOfWeek.DayOfTheWeek && Hour == dateTimeOfWeek.Hour && Minute == dateTimeOfWeek.Minute;
        }

        /// <summary>
        /// Handles null on either side: two nulls are equal, and null never equals an instance.
        /// </summary>
        public static bool operator ==(DateTimeOfWeek left, DateTimeOfWeek right)
        {
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        public static bool operator !=(DateTimeOfWeek left, DateTimeOfWeek right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Both operands must be non-null, unless both are null. Because the day decides first,
        /// Monday 23:59 &lt; Tuesday 00:00 is true even though 23 &gt; 0.
        /// </summary>
        public static bool operator <(DateTimeOfWeek left, DateTimeOfWeek right)
        {
            if (left == right)
                return false;

            if (left.DayOfTheWeek < right.DayOfTheWeek)
                return true;

            if (right.DayOfTheWeek < left.DayOfTheWeek)
                return false;

            if (left.Hour < right.Hour)
                return true;

            if (right.Hour < left.Hour)
                return false;

            if (left.Minute < right.Minute)
                return true;

            return false;
        }

        public static bool operator >(DateTimeOfWeek left, DateTimeOfWeek right)
        {
            return right < left;
        }

        /// <summary>
        /// Equality is checked first, so equal points count as both &lt;= and &gt;=.
        /// </summary>
        public static bool operator <=(DateTimeOfWeek left, DateTimeOfWeek right)
        {
            if (left == right)
                return true;

            return left < right;
        }

        public static bool operator >=(DateTimeOfWeek left, DateTimeOfWeek right)
        {
            if (left == right)
                return true;

            return right < left;
        }
    }
}
