using System;
using SDKTYPELIBLib;

namespace IxmeMex
{
    /// <summary>
    /// Status object of one asynchronous SDK call (a step of a method run): the SDK sets Status
    /// and the owner hears of it through StatusChanged.
    /// </summary>
    public class CAsyncStatus : ISDKAsyncStatus
    {
        #region Variable Declaration
        private enumSDKAsyncStatus eStatus;
        /// <summary>
        /// Raised with this object as sender whenever the SDK sets a status.
        /// </summary>
        public event EventHandler StatusChanged;
        #endregion

        /// <param name="iAsyncID">Number of the call (not used by the SDK).</param>
        /// <param name="oOwnerData">Data the owner keeps with the call.</param>
        public CAsyncStatus(int iAsyncID, object oOwnerData)
        {
            OwnerData = oOwnerData;
        }

        public object WorkerData { get; set; }
        public object Result { get; set; }
        public object OwnerData { get; set; }
        public string ErrorInformation { get; set; }

        public enumSDKAsyncStatus Status
        {
            get { return eStatus; }
            set
            {
                eStatus = value;
                if (StatusChanged != null)
                {
                    StatusChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
