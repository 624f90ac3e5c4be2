/*
 * Runs each registered callback repeatedly on its own System.Threading.Timer, keyed by the
 * callback in a hashtable that both add and remove lock; adding the same callback again replaces
 * its timer.
 */
#region File details
#endregion

using System;
using System.Collections;
using System.Threading;
using CoDIA.Infrastructure.Logging;

namespace DeviceDriver
{
    /// <summary>
    /// Calls registered callbacks cyclically, each on its own period, on thread-pool threads.
    /// </summary>
    public class CTLODatasetCallbackTimer
    {
        /// <summary>Callback to its System.Threading.Timer.</summary>
        private Hashtable _htTimers = new Hashtable();

        public void AddCyclicCallback(int cycleTimeMs, tTLODatasetTimerCallbackFunction callback)
        {
            lock (_htTimers)
            {
                // Disposes any timer this callback already has, so adding it again changes its
                // period instead of running it twice.
                RemoveCallback(callback);
                // A cycle time of zero or less becomes 1 ms, e.g. 0 gives a 1 ms period.
                int period = Math.Max(cycleTimeMs, 1);
                _htTimers[callback] = new Timer(OnTimer, callback, period, period);
            }
        }

        public void RemoveCallback(tTLODatasetTimerCallbackFunction callback)
        {
            lock (_htTimers)
            {
                Timer timer = _htTimers[callback] as Timer;
                if (timer != null)
                {
                    timer.Dispose();
                    _htTimers.Remove(callback);
                }
            }
        }

        private void OnTimer(object state)
        {
            try
            {
                ((tTLODatasetTimerCallbackFunction)state)();
            }
            catch (Exception ex)
            {
                // Logging the exception keeps it from escaping onto the thread-pool thread.
                Log.Error(this, "Timer callback failed", ex);
            }
        }
    }
}
