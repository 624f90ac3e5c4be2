#region File details
#endregion

namespace DeviceDriver
{
    /// <summary>
    /// Counts the online observers of the driver: the connection is wanted while any is active.
    /// </summary>
    public class CConnectionStateMonitor
    {
        private int _OnlineRequestCount;
        private bool _IsConnected;

        public int OnlineRequestCount
        {
            get { return _OnlineRequestCount; }
        }

        public bool IsOnlineRequested
        {
            get { return _OnlineRequestCount > 0; }
        }

        public bool IsConnected
        {
            get { return _IsConnected; }
            set { _IsConnected = value; }
        }

        /// <summary>Adds or removes one request; returns the new count (never below 0).</summary>
        public int Request(bool bRequest)
        {
            lock (this)
            {
                _OnlineRequestCount = bRequest ? _OnlineRequestCount + 1 : System.Math.Max(0, _OnlineRequestCount - 1);
                return _OnlineRequestCount;
            }
        }
    }
}
