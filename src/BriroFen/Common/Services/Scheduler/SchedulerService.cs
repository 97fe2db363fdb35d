/*
 * Polls on a thread-pool timer every Frequency seconds to check whether the current local time
 * falls inside any of ScheduledTimeframes. It raises IsInScheduledTimeframeChanged only when that
 * answer changes. No check runs until Start is called, and Start runs the first check at once. The
 * flag starts false, so a first result of true raises the event, while a first false does not.
 * Handlers run on timer threads.
 */
using BriroFen.Common.BaseClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BriroFen.Common.Services.Scheduler
{
    public class SchedulerService : Disposable
    {
        /// <summary>
        /// The interval in seconds between checks.
        /// </summary>
        private int frequency = 60;
        private Timer timer;
        private List<Timeframe> scheduledTimeframes;
        private bool isInScheduledTimeframe;

        public event EventHandler<bool> IsInScheduledTimeframeChanged;

        private bool disposed;

        public List<Timeframe> ScheduledTimeframes
        {
            get
            {
                if (scheduledTimeframes == null)
                    scheduledTimeframes = new List<Timeframe>();

                return scheduledTimeframes;
            }
        }

        public bool IsInScheduledTimeframe
        {
            get
            {
                return isInScheduledTimeframe;
            }
            private set
            {
                if (value == isInScheduledTimeframe)
                    return;

                isInScheduledTimeframe = value;
                IsInScheduledTimeframeChanged?.Invoke(this, isInScheduledTimeframe);
            }
        }

        public int Frequency
        {
            get
            {
                return frequency;
            }
            set
            {
                if (value == frequency)
                    return;

                frequency = value;
                // A due time of 0 runs a check right away with the new interval. Nothing happens
                // while the timer is stopped.
                timer?.Change(0, FrequencyInMilliseconds);
            }
        }

        private int FrequencyInMilliseconds
        {
            get
            {
                // Multiplies without an overflow check. Frequency must stay at or below 2,147,483
                // seconds for the product to fit in an int.
                return frequency * 1000;
            }
        }

        public void Start()
        {
            timer?.Dispose();
            // Calling Start again replaces the earlier timer rather than adding a second one.
            timer = new Timer(OnTimerTicked, null, 0, FrequencyInMilliseconds);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        private void OnTimerTicked(object state)
        {
            // An empty list gives false. The list is enumerated on a timer thread, so changing it
            // during a tick can make the enumeration throw.
            IsInScheduledTimeframe = ScheduledTimeframes.Any(timeframe => timeframe.IsIn(DateTime.Now));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // Disposing the timer stops further ticks before the list is cleared.
                timer?.Dispose();
                scheduledTimeframes?.Clear();
                scheduledTimeframes = null;
            }

            base.Dispose(disposing);
        }
    }
}
