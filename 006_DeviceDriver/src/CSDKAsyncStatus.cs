#region File details
#endregion

using System.Threading;
using SDKTYPELIBLib;

namespace DeviceDriver
{
    /// <summary>
    /// Status object of one synchronous FMS transaction: the communication server sets Status when
    /// the transaction ends, which releases the thread waiting in <see cref="WaitOne"/>;
    /// <see cref="Break"/> releases it without completion.
    /// </summary>
    public class CSDKAsyncStatus : ISDKAsyncStatus
    {
        private ManualResetEvent _DoneEvent = new ManualResetEvent(false);
        private enumSDKAsyncStatus _enStatus = enumSDKAsyncStatus.enReady;
        private object _objWorkerData;
        private object _objResult;
        private object _objOwnerData;
        private string _strErrorInformation;

        public CSDKAsyncStatus()
        {
        }

        #region ISDKAsyncStatus Members

        public object WorkerData
        {
            get { return _objWorkerData; }
            set { _objWorkerData = value; }
        }

        public object Result
        {
            get { return _objResult; }
            set { _objResult = value; }
        }

        public object OwnerData
        {
            get { return _objOwnerData; }
            set { _objOwnerData = value; }
        }

        public string ErrorInformation
        {
            get { return _strErrorInformation; }
            set { _strErrorInformation = value; }
        }

        /// <summary>A final status (completed, refused or error) ends the wait.</summary>
        public enumSDKAsyncStatus Status
        {
            get { return _enStatus; }
            set
            {
                _enStatus = value;
                if (value >= enumSDKAsyncStatus.eSDKSAS_COMPLETED)
                {
                    _DoneEvent.Set();
                }
            }
        }

        #endregion

        /// <summary>Blocks until the transaction ends or is broken.</summary>
        public bool WaitOne()
        {
            return _DoneEvent.WaitOne();
        }

        /// <summary>Releases the waiting thread; the status stays as it is (not completed).</summary>
        public void Break()
        {
            _DoneEvent.Set();
        }
    }
}
