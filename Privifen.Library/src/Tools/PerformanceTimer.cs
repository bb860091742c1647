using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Privifen.Library.Tools
{
    /// <summary>
    /// Provides Performance timing for operations.
    /// </summary>
    public class PerformanceTimer : IDisposable
    {
        #region Private Fields

        private long freq = 0;
        private long start = 0;
        private string context = null;
        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a new PerformanceTimer instance.
        /// </summary>
        public PerformanceTimer() 
            : this(null)
        {
        }
        /// <summary>
        /// Creates a new PerformanceTime instance
        /// </summary>
        /// <param name="context">Specifies the context to list before the performance time.</param>
        public PerformanceTimer(string context)
        {
            this.context = context;

            // The frequency is read once, so an unsupported counter fails here and not inside
            // later divisions.
            if (!SafeNativeMethods.QueryPerformanceFrequency(out freq))
                throw new InvalidOperationException("QueryPerformanceFrequency() not supported.");

            // The timer is already running when the constructor returns.
            Start();
        }

        /// <summary>
        /// Disposes the PerformanceTimer.  Free resources.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Gets the performance timer frequency.
        /// </summary>
        public static long Frequency
        {
            get
            {
                long frequency = 0;
                if (!SafeNativeMethods.QueryPerformanceFrequency(out frequency))
                    throw new InvalidOperationException("QueryPerformanceFrequency() not supported.");
                return frequency;
            }
        }

        /// <summary>
        /// Starts the Performance Timer.
        /// </summary>
        public void Start()
        {
            // None of the Stop methods change start, so each one measures from the last Start.
            SafeNativeMethods.QueryPerformanceCounter(out start);
        }

        /// <summary>
        /// Stops the PerformanceTimer.
        /// </summary>
        /// <returns>The counted ticks.</returns>
        public long Stop()
        {
            long stop = 0;

            SafeNativeMethods.QueryPerformanceCounter(out stop);
            // These are raw counter ticks, not seconds. Divide by Frequency to convert them.
            return stop - start;
        }

        /// <summary>
        /// Stops the PerformanceTimer.
        /// </summary>
        /// <returns>The performance time in seconds.</returns>
        public double StopTime()
        {
            long stop = 0;

            SafeNativeMethods.QueryPerformanceCounter(out stop);
            // For example, 3,000,000 ticks at a frequency of 10,000,000 gives 0.3 seconds.
            return (double)(stop - start) / freq;
        }

        /// <summary>
        /// Dump the time to Trace.WriteLine
        /// </summary>
        /// <param name="callContext">The current function context or message.</param>
        public void TraceTime(string callContext)
        {
            TraceTime(callContext, true);
        }

        /// <summary>
        /// Dump the time to Trace.WriteLine
        /// </summary>
        /// <param name="callContext">The current function context or message.</param>
        /// <param name="reset">Specifies whether to reset the PerformanceTimer.</param>
        public void TraceTime(string callContext, bool reset)
        {
            double seconds = StopTime();

            StringBuilder sb = new StringBuilder("Privifen.WsSecurity.PerfTimer");
            if (context != null && context.Length > 0)
            {
                sb.Append(", ");
                sb.Append(context);
            }

            if (callContext != null && callContext.Length > 0)
            {
                sb.Append(", ");
                sb.Append(callContext);
            }

            sb.Append(", Total Time: ");
            // Fixed-point format, using the current culture's default number of decimal digits.
            sb.Append(seconds.ToString("f"));

            Trace.WriteLine(sb.ToString());

            // Restarting makes the next trace measure only the time since this one.
            if (reset)
                Start();
        }

        /// <summary>
        /// Stops the PerformanceTimer.
        /// </summary>
        /// <returns>The measured time in milliseconds.</returns>
        public long StopMS()
        {
            long stop = 0;

            SafeNativeMethods.QueryPerformanceCounter(out stop);
            // Multiplying before dividing keeps sub-second precision under integer division. For
            // example, 25,000 ticks at a frequency of 10,000,000 gives 25,000,000 / 10,000,000 = 2
            // ms, with the remainder truncated.
            return (1000*(stop - start) / freq);
        }

        /// <summary>
        /// Stops the PerformanceTimer.
        /// </summary>
        /// <returns>The measured time in microseconds.</returns>
        public long StopMicroseconds()
        {
            long stop = 0;

            SafeNativeMethods.QueryPerformanceCounter(out stop);
            // Same order of operations as StopMS. For example, 25,000 ticks at a frequency of
            // 10,000,000 gives 2,500 microseconds.
            return (1000000*(stop - start) / freq);
        }
        #endregion
    }
}
