using System;
using SDKTYPELIBLib;
using Logger;

namespace UserInterfaceBase
{
    /// <summary>
    /// Watches one standard attribute of one DD variable and passes each new value on to an
    /// IXPObserverCallback as OnUpdate(handle, attribute, value). It starts watching when a module's
    /// component manager takes it (CBaseControl.ComponentManager.AddComponent) and stops on
    /// Release (RemoveComponent, or the module's release).
    /// </summary>
    public class CSingleObserver : ISDKObserverCallback, IRelease
    {
        #region Variables
        private readonly enumSDKAccessType _enAccessType;
        private readonly string _strVarName;
        private readonly IXPObserverCallback _Callback;
        private readonly int _iHandle;
        private readonly enumSDKStdAttributeObserver _enObserver;

        private ISDKObserver _SDKObserver;
        private int _hObserver = -1;
        #endregion

        #region Constructor
        public CSingleObserver(enumSDKAccessType enAccessType,
                               string strVarName,
                               IXPObserverCallback pCallback,
                               int iHandle,
                               enumSDKStdAttributeObserver enObserver)
        {
            _enAccessType = enAccessType;
            _strVarName = strVarName;
            _Callback = pCallback;
            _iHandle = iHandle;
            _enObserver = enObserver;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Attaches to the variable's attribute observer through pSDKManager and enables it.
        /// Returns false (and logs) when the SDK does not know the variable or the attribute.
        /// </summary>
        internal bool Attach(ISDKManager pSDKManager)
        {
            try
            {
                ISDKDDObjectID oObjectID = pSDKManager.GetObjectID(_enAccessType, _strVarName);
                ISDKObjectObserver oObjectObserver = (oObjectID != null) ? pSDKManager.GetObjectObserver(oObjectID) : null;
                ISDKObserver oObserver = (oObjectObserver != null) ? oObjectObserver.GetStdAttributeObserver(_enObserver) : null;
                if (oObserver == null)
                {
                    CLog.AddToErrorLog("No observer for " + _strVarName + " (" + _enObserver + ")", "[CSingleObserver - Attach] : ");
                    return false;
                }
                _hObserver = oObserver.Attach(_iHandle, this);
                _SDKObserver = oObserver;
                oObserver.Enable(_hObserver);
                return true;
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CSingleObserver - Attach] : ");
                return false;
            }
        }

        /// <summary>
        /// Called by the SDK with each new value.
        /// </summary>
        public void Update(int hObserver, object varNewValue)
        {
            _Callback.OnUpdate(_iHandle, _enObserver, varNewValue);
        }

        /// <summary>
        /// Disables and detaches the SDK observer; a second call does nothing.
        /// </summary>
        public void Release()
        {
            ISDKObserver oObserver = _SDKObserver;
            _SDKObserver = null;
            if (oObserver == null)
                return;
            try
            {
                oObserver.Disable(_hObserver);
                oObserver.Detach(_hObserver);
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CSingleObserver - Release] : ");
            }
        }
        #endregion
    }
}
