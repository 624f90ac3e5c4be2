using System.Collections.Generic;
using SDKTYPELIBLib;
using Types = DeviceDriverAccess.Types;

namespace SydaTec.DDSDK1Manager
{
    /// <summary>
    /// Observes one attribute of the device driver for any number of SDK callbacks. The driver is
    /// observed while at least one callback is enabled; an enabled callback gets the current value
    /// and every new value after it, converted to the form the observed kind is read in, under the
    /// id it was attached with. The values reach the callbacks through the manager's dispatch (on
    /// the modules' GUI thread, after the call that enabled them), while they are enabled.
    /// </summary>
    public class SDKAttributeObserver : ISDKObserver
    {
        #region Nested types
        private class CAttachment
        {
            internal int _iObserverId;
            internal ISDKObserverCallback _Callback;
            internal bool _bEnabled;
        }
        #endregion

        #region Variables
        private readonly DDSDKManager _Manager;
        private readonly int _iAttributeId;
        private readonly Types.eOnOfflineIdx _enSide;
        private readonly enumSDKStdAttributeObserver _enObserver;
        private readonly Types.tObserverCallBack _delDriverCallback;
        private readonly Dictionary<int, CAttachment> _dictAttachments = new Dictionary<int, CAttachment>();
        private int _hLastHandle;
        private bool _bObserving;
        private object _oLastValue;
        #endregion

        internal SDKAttributeObserver(DDSDKManager oManager, int iAttributeId, Types.eOnOfflineIdx enSide, enumSDKStdAttributeObserver enObserver)
        {
            _enObserver = enObserver;
            _Manager = oManager;
            _iAttributeId = iAttributeId;
            _enSide = enSide;
            _delDriverCallback = new Types.tObserverCallBack(OnDriverUpdate);
        }

        /// <summary>The device driver's attribute id this observer watches.</summary>
        public int AttributeId
        {
            get { return _iAttributeId; }
        }

        #region ISDKObserver
        public int Attach(int iObserverId, ISDKObserverCallback pCallback)
        {
            lock (_dictAttachments)
            {
                _dictAttachments[++_hLastHandle] = new CAttachment { _iObserverId = iObserverId, _Callback = pCallback };
                return _hLastHandle;
            }
        }

        public void Enable(int hObserver)
        {
            CAttachment oAttachment;
            object oValue;
            lock (_dictAttachments)
            {
                if (!_dictAttachments.TryGetValue(hObserver, out oAttachment) || oAttachment._bEnabled) return;
                oAttachment._bEnabled = true;
                if (!_bObserving)
                {
                    Types.tAttributeFlags enAttrFlags = 0;
                    Types.tParamFlags enParamFlags = 0;
                    Types.IAttributeValueBase oCurrent = _Manager.DeviceDriver.StartObserve(_iAttributeId, _enSide, _delDriverCallback, ref enAttrFlags, ref enParamFlags);
                    _bObserving = true;
                    _oLastValue = SDKValueConverter.ToObservedValue(oCurrent, _enObserver, _iAttributeId, _Manager.DeviceDriver, _enSide);
                }
                oValue = _oLastValue;
            }
            if (oValue != null)
            {
                Deliver(oAttachment, oValue);
            }
        }

        public void Disable(int hObserver)
        {
            lock (_dictAttachments)
            {
                CAttachment oAttachment;
                if (_dictAttachments.TryGetValue(hObserver, out oAttachment))
                {
                    oAttachment._bEnabled = false;
                }
                StopWhenUnused();
            }
        }

        public void Detach(int hObserver)
        {
            lock (_dictAttachments)
            {
                _dictAttachments.Remove(hObserver);
                StopWhenUnused();
            }
        }
        #endregion

        /// <summary>Stops observing the driver when no callback is enabled.</summary>
        private void StopWhenUnused()
        {
            if (!_bObserving) return;
            foreach (CAttachment oAttachment in _dictAttachments.Values)
            {
                if (oAttachment._bEnabled) return;
            }
            _Manager.DeviceDriver.StopObserve(_iAttributeId, _enSide, _delDriverCallback);
            _bObserving = false;
        }

        /// <summary>The driver reports a new value: every enabled callback gets it.</summary>
        private void OnDriverUpdate(Types.IAttributeValueBase oValue, Types.tAttributeFlags enAttrFlags, Types.tParamFlags enParamFlags, int iAttributeId, Types.eOnOfflineIdx enSide)
        {
            List<CAttachment> lstEnabled = new List<CAttachment>();
            object oSDKValue = SDKValueConverter.ToObservedValue(oValue, _enObserver, _iAttributeId, _Manager.DeviceDriver, enSide);
            lock (_dictAttachments)
            {
                _oLastValue = oSDKValue;
                foreach (CAttachment oAttachment in _dictAttachments.Values)
                {
                    if (oAttachment._bEnabled) lstEnabled.Add(oAttachment);
                }
            }
            foreach (CAttachment oAttachment in lstEnabled)
            {
                Deliver(oAttachment, oSDKValue);
            }
        }

        /// <summary>Hands a value to a callback that is still enabled when the dispatch runs.</summary>
        private void Deliver(CAttachment oAttachment, object oValue)
        {
            _Manager.Dispatch(delegate
            {
                if (oAttachment._bEnabled) oAttachment._Callback.Update(oAttachment._iObserverId, oValue);
            });
        }
    }
}
