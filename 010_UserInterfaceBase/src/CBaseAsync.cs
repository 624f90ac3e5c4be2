using System;
using System.Windows.Forms;

namespace UserInterfaceBase
{
    /// <summary>
    /// Hands a value that arrives from the SDK (usually on another thread) back to the control that
    /// owns this object: on the control's UI thread when the control has a window handle, directly
    /// when it has none (or is not a control).
    /// </summary>
    public class CBaseAsync
    {
        #region Delegates and events
        public delegate void delOnAsyncResult(object oUpdatedObject, bool bSuccess);

        /// <summary>
        /// Raised with the updated object and whether the call succeeded.
        /// </summary>
        public event delOnAsyncResult _EventOnAsyncResult;
        #endregion

        #region Variables
        private readonly object _oOwner;
        #endregion

        #region Constructor
        public CBaseAsync(object oOwner)
        {
            _oOwner = oOwner;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Raises _EventOnAsyncResult with oValue and bSuccess; iAsyncObjectID is not passed on.
        /// </summary>
        public void OnAsyncResult(int iAsyncObjectID, object oValue, bool bSuccess)
        {
            delOnAsyncResult delHandlers = _EventOnAsyncResult;
            if (delHandlers == null)
                return;

            Control oControl = _oOwner as Control;
            if (oControl != null && oControl.IsHandleCreated && oControl.InvokeRequired)
            {
                // Queued to the UI thread; the SDK thread does not wait for the control.
                oControl.BeginInvoke(delHandlers, oValue, bSuccess);
            }
            else
            {
                delHandlers(oValue, bSuccess);
            }
        }
        #endregion
    }
}
