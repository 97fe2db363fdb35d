/*
 * Tests the scheduling types. DateTimeOfWeek orders, normalises and hashes weekly times. Timeframe
 * checks membership, where From counts and To does not and ranges wrap past Sunday, and computes
 * lengths in minutes. SchedulerService raises its change event when the current time enters a
 * timeframe. ScheduledExecutionBase runs Execute on a worker until it is disposed;
 * CountingExecution counts its runs and reschedules every 50 ms.
 */
using System;
using System.Threading;
using BriroFen.Common.Services.Scheduler;
using BriroFen.Common.Utils;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class SchedulerTests
    {
        private static DateTimeOfWeek At(DayOfTheWeek day, byte hour, byte minute) => new DateTimeOfWeek(day, hour, minute);

        private static DateTimeOfWeek Now()
        {
            var now = DateTime.Now;
            // System.DayOfWeek puts Sunday at 0, so Sunday is mapped by name and the other days
            // are cast by value.
            return At(now.DayOfWeek == DayOfWeek.Sunday ? DayOfTheWeek.Sunday : (DayOfTheWeek)now.DayOfWeek, (byte)now.Hour, (byte)now.Minute);
        }

        [Fact]
        public void SchedulerReportsEnteringATimeframe()
        {
            var now = Now();
            var changes = new System.Collections.Generic.List<bool>();
            using (var scheduler = new SchedulerService())
            {
                // A timeframe whose From equals its To holds no time, since To is excluded;
                // neither this nor the MinValue one contains now, so no change is reported.
                scheduler.ScheduledTimeframes.Add(new Timeframe { From = now, To = now });
                scheduler.ScheduledTimeframes.Add(new Timeframe { From = DateTimeOfWeek.MinValue, To = DateTimeOfWeek.MinValue });
                scheduler.IsInScheduledTimeframeChanged += (sender, isIn) => { lock (changes) changes.Add(isIn); };
                scheduler.Start();
                Thread.Sleep(200);
                Assert.Empty(changes);

                // MinValue to MaxValue covers every time of the week, so the next check after the
                // frequency change reports entering once, with true.
                scheduler.ScheduledTimeframes.Add(new Timeframe { From = DateTimeOfWeek.MinValue, To = DateTimeOfWeek.MaxValue });
                scheduler.ScheduledTimeframes.Add(new Timeframe { From = DateTimeOfWeek.MaxValue, To = DateTimeOfWeek.MaxValue });
                scheduler.Frequency = 1;

                Assert.True(Wait.Until(() => changes.Count == 1));
                Assert.True(changes[0]);
                Assert.True(scheduler.IsInScheduledTimeframe);

                scheduler.Stop();
                // Changing Frequency after Stop must not throw or restart anything.
                scheduler.Frequency = 2;
            }
        }

        [Fact]
        public void TimeframesIncludeFromAndExcludeToAndWrapPastSunday()
        {
            var workingWeek = Timeframe.WorkingWeek;
            var weekend = Timeframe.Weekend;

            Assert.True(workingWeek.IsIn(At(DayOfTheWeek.Monday, 8, 0)));
            // To is excluded, so the working week ends just before Friday 18:00, which is exactly
            // where the weekend begins.
            Assert.False(workingWeek.IsIn(At(DayOfTheWeek.Friday, 18, 0)));
            Assert.False(workingWeek.IsIn(At(DayOfTheWeek.Saturday, 12, 0)));
            Assert.True(weekend.IsIn(At(DayOfTheWeek.Friday, 18, 0)));
            Assert.True(weekend.IsIn(At(DayOfTheWeek.Sunday, 23, 59)));
            // The weekend runs from Friday 18:00 past Sunday into Monday until 08:00, so Monday
            // 07:59 is still inside.
            Assert.True(weekend.IsIn(At(DayOfTheWeek.Monday, 7, 59)));
            Assert.False(weekend.IsIn(At(DayOfTheWeek.Wednesday, 12, 0)));
            // The DateTime overload goes by the date's weekday: the first date is a Sunday, the
            // second a Monday.
            Assert.True(weekend.IsIn(new DateTime(2026, 12, 13, 10, 30, 0)));
            Assert.False(weekend.IsIn(new DateTime(2026, 12, 14, 10, 30, 0)));
        }

        [Fact]
        public void DifferencesBorrowMinutesHoursAndDaysAndAWeekAddsUp()
        {
            // 12:10 minus 10:50 borrows an hour: 1 hour 20 minutes, or 80.
            Assert.Equal(80, Timeframe.GetDifferenceInMinutes(At(DayOfTheWeek.Monday, 10, 50), At(DayOfTheWeek.Monday, 12, 10)));
            Assert.Equal(180, Timeframe.GetDifferenceInMinutes(At(DayOfTheWeek.Monday, 22, 0), At(DayOfTheWeek.Tuesday, 1, 0)));
            // Monday 08:00 to Friday 18:00 is 106 hours, 6360 minutes; the weekend, Friday 18:00
            // to Monday 08:00, is 62 hours, 3720 minutes. Together they make 168 hours, one full
            // week.
            Assert.Equal(6360, Timeframe.WorkingWeek.GetDifferenceInMinutes());
            Assert.Equal(3720, Timeframe.Weekend.GetDifferenceInMinutes());
        }

        [Fact]
        public void DateTimeOfWeekOrdersByDayHourMinuteAndDropsOutOfRangeValues()
        {
            Assert.True(At(DayOfTheWeek.Monday, 23, 59) < At(DayOfTheWeek.Tuesday, 0, 0));
            Assert.True(At(DayOfTheWeek.Monday, 9, 0) > At(DayOfTheWeek.Monday, 8, 59));
            Assert.True(At(DayOfTheWeek.Monday, 8, 0) <= At(DayOfTheWeek.Monday, 8, 0));
            Assert.False(At(DayOfTheWeek.Monday, 8, 0) < At(DayOfTheWeek.Monday, 8, 0));
            Assert.True(At(DayOfTheWeek.Monday, 8, 0) == At(DayOfTheWeek.Monday, 8, 0));
            Assert.True(At(DayOfTheWeek.Monday, 8, 0) != null);
            // Hour 24 and minute 60 are out of range and each become 0.
            Assert.True(At(DayOfTheWeek.Friday, 24, 60) == At(DayOfTheWeek.Friday, 0, 0));
            // Equal values hash alike, so the set keeps only one.
            Assert.Single(new System.Collections.Generic.HashSet<DateTimeOfWeek> { At(DayOfTheWeek.Monday, 8, 0), At(DayOfTheWeek.Monday, 8, 0) });
        }

        /// <summary>
        /// TimeSpan.Zero makes the first run start at once; the counters use Interlocked because
        /// Execute runs on the worker.
        /// </summary>
        private class CountingExecution : ScheduledExecutionBase
        {
            public int Executions;
            public int Milliseconds;
            public int Schedules;
            public bool Throws;

            public CountingExecution() : base(TimeSpan.Zero) { }

            protected override void Execute()
            {
                Interlocked.Increment(ref Executions);
                Thread.Sleep(Milliseconds);
                if (Throws)
                    throw new InvalidOperationException();
            }

            protected override TimeSpan CalculateNextExecutionTime()
            {
                Interlocked.Increment(ref Schedules);
                return TimeSpan.FromMilliseconds(50);
            }
        }

        [Fact]
        public void DailyExecutionRunsWhenItsTimeComesAndStopsOnDispose()
        {
            var execution = new CountingExecution();
            execution.Start();
            Assert.True(Wait.Until(() => execution.Executions >= 2));

            execution.Dispose();
            var afterDispose = execution.Executions;
            Thread.Sleep(300);

            // One run may already be under way at Dispose, so at most one more is allowed.
            Assert.InRange(execution.Executions, afterDispose, afterDispose + 1);
        }

        [Fact]
        public void ARestartedOrFailingDailyExecutionKeepsRunning()
        {
            using (var restarted = new CountingExecution())
            using (var failing = new CountingExecution { Throws = true })
            {
                restarted.Start();
                // A second Start must neither stop the loop nor break it, and a throwing Execute
                // does not stop further runs.
                restarted.Start();
                failing.Start();

                Assert.True(Wait.Until(() => restarted.Executions >= 2 && failing.Executions >= 2));
            }
        }

        [Fact]
        public void DisposeDuringExecuteStopsTheRuns()
        {
            // The test host swallows exceptions on pool threads, so the worker's going round again
            // after Dispose, where it failed, is seen by the next schedule it asks for.
            var execution = new CountingExecution { Milliseconds = 700 };
            execution.Start();
            Assert.True(Wait.Until(() => execution.Executions == 1));
            // Taken while the first 700 ms run is still sleeping, so no later schedule has been
            // asked for yet.
            var schedules = execution.Schedules;

            execution.Dispose();
            Thread.Sleep(1000);

            // Nothing runs or is scheduled after Dispose: the counts stay at one execution and the
            // schedules taken before it.
            Assert.Equal(new[] { 1, schedules }, new[] { execution.Executions, execution.Schedules });
        }
    }
}
