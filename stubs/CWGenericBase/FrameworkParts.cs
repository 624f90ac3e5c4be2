// Part of the stand-in for CWGenericBase (outside code: the CodeWrights DTM framework): the parts a
// DTM reaches through its members (delegates, ActiveX bookkeeping, functions, events to the frame,
// components, configuration, host resource) and the delegates it declares.
using System;
using System.Collections.Generic;
using CodeWrights.BaseDefinitions;
using DeviceDriverAccess;

namespace CWGenericBase
{
    public delegate void DelegateStateChanged(FDT_STATE oldState, FDT_STATE newState);

    public delegate void DelegateActiveXChange(bool bOpened, int functionId, string instanceId, int nInstances);

    /// <summary>A component that the framework hands the DTM it was added to.</summary>
    public interface ICWComponent
    {
        void AttachToDTM(CWBaseDTM pDTM);
    }

    /// <summary>The DTM's notification delegates.</summary>
    public class CWDelegates
    {
        public event DelegateStateChanged DelegateStateChanged;

        internal void RaiseStateChanged(FDT_STATE enOld, FDT_STATE enNew)
        {
            DelegateStateChanged handler = DelegateStateChanged;
            if (handler != null) handler(enOld, enNew);
        }
    }

    /// <summary>The open ActiveX (GUI) instances per function.</summary>
    public class CWActiveX
    {
        private readonly List<DelegateActiveXChange> _lstDelegates = new List<DelegateActiveXChange>();
        private readonly Dictionary<int, List<string>> _dicOpen = new Dictionary<int, List<string>>();

        public void AddDelegate(DelegateActiveXChange delChange)
        {
            _lstDelegates.Add(delChange);
        }

        /// <summary>True while any GUI of the instance is open.</summary>
        public bool IsOnlineDialogOpened
        {
            get { return _dicOpen.Count > 0; }
        }

        /// <summary>Records an opened or closed GUI and tells the delegates.</summary>
        public void OnActiveXChanged(bool bOpened, int iFunctionId, string strInstanceId)
        {
            List<string> lstInstances;
            if (!_dicOpen.TryGetValue(iFunctionId, out lstInstances))
            {
                lstInstances = new List<string>();
                _dicOpen[iFunctionId] = lstInstances;
            }
            if (bOpened) lstInstances.Add(strInstanceId); else lstInstances.Remove(strInstanceId);
            int nInstances = lstInstances.Count;
            if (nInstances == 0) _dicOpen.Remove(iFunctionId);
            foreach (DelegateActiveXChange delChange in _lstDelegates.ToArray())
            {
                delChange(bOpened, iFunctionId, strInstanceId, nInstances);
            }
        }
    }

    /// <summary>One function the DTM offers to the frame.</summary>
    public class CWFunctionEntry
    {
        public CWFunctionEntry(int iFunctionId, string strName, bool bOnline)
        {
            FunctionId = iFunctionId;
            Name = strName;
            IsOnline = bOnline;
        }

        public int FunctionId { get; private set; }
        public string Name { get; private set; }
        public bool IsOnline { get; private set; }
        public bool Enabled { get; internal set; }

        /// <summary>The data set the function works on (the device driver's online or offline side).</summary>
        public object DataSet { get; internal set; }
    }

    /// <summary>The functions of the DTM instance.</summary>
    public class CWFunctions
    {
        private readonly List<CWFunctionEntry> _lstEntries = new List<CWFunctionEntry>();

        public IList<CWFunctionEntry> Entries
        {
            get { return _lstEntries; }
        }

        public CWFunctionEntry GetFunctionEntry(int iFunctionId)
        {
            return _lstEntries.Find(e => e.FunctionId == iFunctionId);
        }
    }

    /// <summary>Events the DTM sends to the frame.</summary>
    public class CWEvents
    {
        public event Action<string, bool> UploadFinished;
        public event Action<string, bool> DownloadFinished;
        public event Action<string> ErrorMessage;

        public void OnUploadFinished(string strInvokeId, bool bSuccess)
        {
            Action<string, bool> handler = UploadFinished;
            if (handler != null) handler(strInvokeId, bSuccess);
        }

        public void OnDownloadFinished(string strInvokeId, bool bSuccess)
        {
            Action<string, bool> handler = DownloadFinished;
            if (handler != null) handler(strInvokeId, bSuccess);
        }

        public void OnErrorMessage(string strMessage)
        {
            System.Diagnostics.Trace.WriteLine("DTM error: " + strMessage);
            Action<string> handler = ErrorMessage;
            if (handler != null) handler(strMessage);
        }
    }

    /// <summary>The named components of a DTM instance.</summary>
    public class CWComponents
    {
        private readonly CWBaseDTM _DTM;
        private readonly Dictionary<string, object> _dicComponents = new Dictionary<string, object>();

        internal CWComponents(CWBaseDTM pDTM)
        {
            _DTM = pDTM;
        }

        public void AddComponent(string strName, object oComponent)
        {
            _dicComponents[strName] = oComponent;
            ICWComponent uComponent = oComponent as ICWComponent;
            if (uComponent != null) uComponent.AttachToDTM(_DTM);
        }

        public object GetComponent(string strName)
        {
            object oComponent;
            _dicComponents.TryGetValue(strName, out oComponent);
            return oComponent;
        }

        public void RemoveComponent(string strName)
        {
            _dicComponents.Remove(strName);
        }
    }

    /// <summary>Settings of a DTM instance.</summary>
    public class CWConfiguration
    {
        public bool TriggerGCOnShutDown { get; set; }
        public bool AuditTrailEnabled { get; set; }
        public bool IsInterpreterDTM { get; set; }
        /// <summary>Milliseconds the release may take before the shutdown is forced.</summary>
        public int ReleaseTimeOut { get; set; } = 30000;
    }

    /// <summary>Settings of a communication module.</summary>
    public class CWCommConfiguration
    {
        public bool PerformTransactionsOnDisconnect { get; set; }
    }

    /// <summary>Access to the host's resources for the device driver.</summary>
    public class CHostResource
    {
        public IDeviceDriver DeviceDriver { get; set; }

        public void Release()
        {
            DeviceDriver = null;
        }
    }

    /// <summary>The resource manager of a DTM.</summary>
    public class CWResource
    {
        public CHostResource ResourceManager { get; private set; }

        public void SetResourceManager(CHostResource uResource)
        {
            ResourceManager = uResource;
        }
    }
}
