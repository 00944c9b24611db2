/*
 * Keeps one static timer that raises TimerEvent. Setting CustomPeriod disposes the old timer and
 * starts a new one that first fires one full period later.
 */
using System;
using System.Threading;

namespace ZMonitor.Logger
{
    /// <summary>
    /// Raises TimerEvent every CustomPeriod; a zero period stops it.
    /// </summary>
    public static class DateTimeEvents
    {
        public delegate void DateTimeEventHandler();

        public static event DateTimeEventHandler TimerEvent;

        private static Timer timer;
        private static TimeSpan period = TimeSpan.Zero;

        public static TimeSpan CustomPeriod
        {
            get { return period; }
            set
            {
                period = value;
                if (timer != null)
                    timer.Dispose();
                timer = null;
                if (period > TimeSpan.Zero)
                    timer = new Timer(Tick, null, period, period);
            }
        }

        private static void Tick(object state)
        {
            // Copying the handler guards against the last subscriber leaving between the check and
            // the call. Handlers run on a thread-pool thread.
            DateTimeEventHandler handler = TimerEvent;
            if (handler != null)
                handler();
        }
    }
}
