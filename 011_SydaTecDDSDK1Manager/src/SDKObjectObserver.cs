using System.Collections.Generic;
using SDKTYPELIBLib;

namespace SydaTec.DDSDK1Manager
{
    /// <summary>
    /// Gives the standard-attribute observers of one DD object of the device driver (one per
    /// attribute kind, kept while this object lives). Null for an attribute the driver has not.
    /// </summary>
    public class SDKObjectObserver : ISDKObjectObserver
    {
        #region Variables
        private readonly DDSDKManager _Manager;
        private readonly ISDKDDObjectID _ObjectID;
        private readonly Dictionary<enumSDKStdAttributeObserver, SDKAttributeObserver> _dictObservers = new Dictionary<enumSDKStdAttributeObserver, SDKAttributeObserver>();
        #endregion

        internal SDKObjectObserver(DDSDKManager oManager, ISDKDDObjectID pObjectID)
        {
            _Manager = oManager;
            _ObjectID = pObjectID;
        }

        public ISDKObserver GetStdAttributeObserver(enumSDKStdAttributeObserver enObserver)
        {
            lock (_dictObservers)
            {
                SDKAttributeObserver oObserver;
                if (!_dictObservers.TryGetValue(enObserver, out oObserver))
                {
                    int iAttributeId = _Manager.GetAttributeId(_ObjectID, enObserver);
                    if (iAttributeId <= 0)
                    {
                        return null;
                    }
                    oObserver = new SDKAttributeObserver(_Manager, iAttributeId, _Manager.GetSide(_ObjectID.AccessMode), enObserver);
                    _dictObservers[enObserver] = oObserver;
                }
                return oObserver;
            }
        }
    }
}
