using System.Collections.Generic;

namespace UserInterfaceBase
{
    /// <summary>
    /// The component manager a module sees (CBaseControl.ComponentManager): it keeps the module's
    /// components, starts a CSingleObserver with the module's SDK manager when it is added,
    /// releases a component when it is removed, and passes both on to the component manager the
    /// module was handed (if any). What is still there when the module is released is released
    /// with it.
    /// </summary>
    internal class CModuleComponentManager : ISydaTecManager
    {
        #region Variables
        private readonly CBaseControl _Module;
        private readonly ISydaTecManager _OuterManager;
        private readonly Dictionary<string, object> _dictComponents = new Dictionary<string, object>();
        #endregion

        #region Constructor
        internal CModuleComponentManager(CBaseControl oModule, ISydaTecManager pOuterManager)
        {
            _Module = oModule;
            _OuterManager = pOuterManager;
        }
        #endregion

        #region ISydaTecManager
        /// <summary>
        /// A component added again under the same name replaces (and releases) the earlier one.
        /// </summary>
        public void AddComponent(string strName, object oComponent)
        {
            RemoveComponent(strName);
            lock (_dictComponents)
            {
                _dictComponents[strName] = oComponent;
            }
            CSingleObserver oObserver = oComponent as CSingleObserver;
            if (oObserver != null)
                oObserver.Attach(_Module.SDKManager);
            if (_OuterManager != null)
                _OuterManager.AddComponent(strName, oComponent);
        }

        /// <summary>
        /// An unknown name is ignored.
        /// </summary>
        public void RemoveComponent(string strName)
        {
            object oComponent;
            lock (_dictComponents)
            {
                if (!_dictComponents.TryGetValue(strName, out oComponent))
                    return;
                _dictComponents.Remove(strName);
            }
            if (_OuterManager != null)
                _OuterManager.RemoveComponent(strName);
            IRelease oRelease = oComponent as IRelease;
            if (oRelease != null)
                oRelease.Release();
        }
        #endregion

        #region Methods
        internal void ReleaseAll()
        {
            List<string> lstNames;
            lock (_dictComponents)
            {
                lstNames = new List<string>(_dictComponents.Keys);
            }
            foreach (string strName in lstNames)
                RemoveComponent(strName);
        }
        #endregion
    }
}
