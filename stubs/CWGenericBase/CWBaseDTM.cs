// Stand-in for CWGenericBase (outside code: the CodeWrights DTM framework, which cannot be had).
// CWBaseDTM plays the framework's part for one DTM instance: it asks the DTM for its catalogue,
// checks the licence before an instance goes on, creates the instance with its device driver,
// configures it, gives its parameters and GUI ProgIds, connects it over a communication channel
// by running the DTM's transactions, and runs upload, download and cancel. The public methods in
// the region "Frame side" are the calls an FDT frame makes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using CodeWrights.ACF;
using CodeWrights.BaseDefinitions;
using CodeWrights.Communication;
using CodeWrights.Tracer.Trace;
using DeviceDriverAccess;
using Microsoft.Win32;

namespace CWGenericBase
{
    /// <summary>Base of every DTM built on the framework.</summary>
    public abstract class CWBaseDTM
    {
        /// <summary>COM category of FDT DTMs, written by RegisterAll.</summary>
        private const string _cstrCatIdDtm = "{036D1490-387B-11D4-86E1-00E0987270B9}";

        private FDT_STATE _enState = FDT_STATE.STATE_CREATED;
        private CWBaseComm _Comm;
        private CWBaseBusinessObject _BO;
        internal IDeviceDriver _DeviceDriver;
        private object _oChannel;

        /// <summary>Parameters of a DTM instance (IDtmParameter), as CalculateParameters fills them.</summary>
        public class ParameterInfo : CatalogueEntry
        {
            public object BusInformation { get; set; }
        }

        protected CWBaseDTM()
        {
            Delegates = new CWDelegates();
            ActiveX = new CWActiveX();
            Functions = new CWFunctions();
            Events = new CWEvents();
            Components = new CWComponents(this);
            Resource = new CWResource();
            Configuration = new CWConfiguration();
            Tracer = new CTracer(GetType().Name);
            Functions.Entries.Add(new CWFunctionEntry(1, "Offline Parameterize", false));
            Functions.Entries.Add(new CWFunctionEntry(2, "Online Parameterize", true));
        }

        #region Members the DTM uses
        public CWDelegates Delegates { get; private set; }
        public CWActiveX ActiveX { get; private set; }
        public CWFunctions Functions { get; private set; }
        public CWEvents Events { get; private set; }
        public CWComponents Components { get; private set; }
        public CWResource Resource { get; private set; }
        public CWConfiguration Configuration { get; private set; }
        public CTracer Tracer { get; private set; }

        /// <summary>The licence client the framework asks through CheckLicense.</summary>
        protected CLicense2 License { private get; set; }

        public FDT_STATE CurrentState
        {
            get { return _enState; }
        }

        /// <summary>Name of the device type of this instance.</summary>
        public string DtmDeviceName { get; private set; }

        /// <summary>The catalogue entry of this instance's device type.</summary>
        public DeviceTypeInfo ThisDeviceType { get; private set; }

        /// <summary>Data folder of the DTM: beside its assembly, named after it.</summary>
        public string DtmDataPath
        {
            get
            {
                string strLocation = GetType().Assembly.Location;
                return Path.Combine(Path.GetDirectoryName(strLocation), Path.GetFileNameWithoutExtension(strLocation));
            }
        }

        public Version AssemblyVersion
        {
            get { return GetType().Assembly.GetName().Version; }
        }

        protected bool InitializeComponents(CWBaseComm pComm, CWBaseBusinessObject pBO)
        {
            if (pComm == null || pBO == null) return false;
            _Comm = pComm;
            _BO = pBO;
            _Comm.DTMModule = this;
            return true;
        }

        /// <summary>Enables the functions that the current state allows.</summary>
        protected void RecalculateFunctions(bool bNotifyFrame)
        {
            foreach (CWFunctionEntry uEntry in Functions.Entries)
            {
                uEntry.Enabled = !uEntry.IsOnline || _enState == FDT_STATE.STATE_ONLINE;
                uEntry.DataSet = _DeviceDriver;
            }
            if (bNotifyFrame)
            {
                Tracer.Trace(CodeWrights.Tracer.TRACE_MODULE.TRM_CONFIG, CodeWrights.Tracer.TRACE_LEVEL.TRCL_INFO, "function list changed");
            }
        }

        /// <summary>
        /// Carries one transaction of the instance or of a component (the SDK manager's FMS
        /// requests) out on the channel while the instance is online; false otherwise.
        /// </summary>
        public bool RunTransaction(BaseTransactionInfo TInfo)
        {
            if (_enState != FDT_STATE.STATE_ONLINE) return false;
            TransactionBlock uBlock = new TransactionBlock(TRANSACTION_TYPE.TRANSACTION, string.Empty);
            uBlock.AddTransaction(TInfo);
            return uBlock.Run(_oChannel, TResponse => { }) == BLOCK_RESULT.SUCCEEDED;
        }

        public static void RegisterAll(string strKey, string strClsId)
        {
            using (RegistryKey uKey = Registry.ClassesRoot.CreateSubKey(@"CLSID\{" + strClsId + @"}\Implemented Categories\" + _cstrCatIdDtm))
            {
            }
        }

        public static void UnregisterAll(string strKey, string strClsId)
        {
            Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\{" + strClsId + "}", false);
        }
        #endregion

        #region Overridables
        protected virtual void HandleIDtmInformation_GetInformation(ref InformationInfo DtmInfo)
        {
        }

        protected virtual bool CheckLicense(string strDtmDeviceName)
        {
            return false;
        }

        protected virtual void UncheckLicense()
        {
        }

        protected virtual void OnConfigured()
        {
        }

        protected virtual bool CalculateParameters(ref ParameterInfo ParamInfo)
        {
            return false;
        }

        protected virtual bool HandleIDtmActiveXInformation_GetActiveXProgId(string functionCall, int iFunctionId, ref string ProgId)
        {
            ProgId = CWGUIContainer.ProgIdOf(typeof(CWGUIContainer));
            return Functions.GetFunctionEntry(iFunctionId) != null;
        }

        protected virtual bool HandleIDtmActiveXInformation_GetActiveXGuid(string functionCall, int iFunctionId, ref string Guid)
        {
            Guid = typeof(CWGUIContainer).GUID.ToString();
            return Functions.GetFunctionEntry(iFunctionId) != null;
        }

        /// <summary>The device driver of an instance of the device type (none here: no instance).</summary>
        protected virtual IDeviceDriver CreateDeviceDriver(DeviceTypeInfo pDeviceType)
        {
            return null;
        }

        protected virtual bool ReleaseComponents()
        {
            SetState(FDT_STATE.STATE_CREATED);
            _DeviceDriver = null;
            _Comm = null;
            _BO = null;
            return true;
        }
        #endregion

        #region Frame side
        /// <summary>IDtmInformation.GetInformation: the catalogue.</summary>
        public InformationInfo GetInformation()
        {
            InformationInfo uInfo = new InformationInfo();
            HandleIDtmInformation_GetInformation(ref uInfo);
            return uInfo;
        }

        /// <summary>
        /// The frame asks for an instance of a device type. The licence is checked first; without
        /// one the instance is refused and the frame is told why.
        /// </summary>
        public bool InitNew(DeviceTypeInfo pDeviceType)
        {
            if (!CheckLicense(pDeviceType.Name))
            {
                string strReason = "No licence for '" + pDeviceType.Name + "': the instance is not created.";
                if (License != null && License.LastRefusal.Length > 0) strReason += " " + License.LastRefusal;
                Events.OnErrorMessage(strReason);
                return false;
            }
            return CreateInstance(pDeviceType);
        }

        /// <summary>
        /// The step behind the licence check with the device driver the framework creates for
        /// the device type (see CreateDeviceDriver). Without a driver the instance is not created
        /// and the frame is told why.
        /// </summary>
        public bool CreateInstance(DeviceTypeInfo pDeviceType)
        {
            IDeviceDriver pDeviceDriver = CreateDeviceDriver(pDeviceType);
            if (pDeviceDriver == null)
            {
                Events.OnErrorMessage("The device driver of '" + pDeviceType.Name + "' could not be initialised: the instance is not created.");
                return false;
            }
            return CreateInstance(pDeviceType, pDeviceDriver);
        }

        /// <summary>
        /// The step behind the licence check: the instance gets its device type and device driver,
        /// its communication module is initialised, it enters STATE_INITIALIZED and is configured.
        /// </summary>
        public bool CreateInstance(DeviceTypeInfo pDeviceType, IDeviceDriver pDeviceDriver)
        {
            ThisDeviceType = pDeviceType;
            DtmDeviceName = pDeviceType.Name;
            _DeviceDriver = pDeviceDriver;
            CWBaseDeviceComm uDeviceComm = _Comm as CWBaseDeviceComm;
            if (uDeviceComm != null)
            {
                uDeviceComm.OnInitialized();
            }
            SetState(FDT_STATE.STATE_INITIALIZED);
            RecalculateFunctions(false);
            OnConfigured();
            return true;
        }

        /// <summary>IDtmParameter.GetParameters.</summary>
        public ParameterInfo GetParameters()
        {
            ParameterInfo uInfo = new ParameterInfo();
            return CalculateParameters(ref uInfo) ? uInfo : null;
        }

        /// <summary>IDtmActiveXInformation.GetActiveXProgId of a function.</summary>
        public string GetActiveXProgId(int iFunctionId)
        {
            string strProgId = null;
            return HandleIDtmActiveXInformation_GetActiveXProgId(string.Empty, iFunctionId, ref strProgId) ? strProgId : null;
        }

        /// <summary>IDtmActiveXInformation.GetActiveXGuid of a function.</summary>
        public string GetActiveXGuid(int iFunctionId)
        {
            string strGuid = null;
            return HandleIDtmActiveXInformation_GetActiveXGuid(string.Empty, iFunctionId, ref strGuid) ? strGuid : null;
        }

        /// <summary>The frame attaches the instance to its communication channel (an FF H1 bus).</summary>
        public bool SetCommunication(object oChannel)
        {
            if (_enState != FDT_STATE.STATE_INITIALIZED) return false;
            _oChannel = oChannel;
            SetState(FDT_STATE.STATE_CONNECTED);
            return true;
        }

        /// <summary>
        /// Establishes the connection: runs the DTM's validation transactions as one
        /// START_CONNECTION block on the channel; on success the instance goes online.
        /// </summary>
        public bool Connect()
        {
            CWBaseDeviceComm uComm = _Comm as CWBaseDeviceComm;
            if (_enState != FDT_STATE.STATE_CONNECTED || uComm == null) return false;
            TransactionQueue uQueue = new TransactionQueue();
            ITransactionCallback uCallback = null;
            if (!uComm.GetValidationTransactions(ref uQueue, ref uCallback)) return false;
            if (uComm.RunBlock(TRANSACTION_TYPE.START_CONNECTION, "Connect", uQueue, _oChannel) != BLOCK_RESULT.SUCCEEDED)
            {
                return false;
            }
            SetState(FDT_STATE.STATE_ONLINE);
            RecalculateFunctions(true);
            return true;
        }

        /// <summary>Ends the connection; the instance stays attached to its channel.</summary>
        public void Disconnect()
        {
            if (_enState == FDT_STATE.STATE_ONLINE)
            {
                SetState(FDT_STATE.STATE_CONNECTED);
                RecalculateFunctions(true);
            }
        }

        /// <summary>IDtmOnlineParameter.Upload; the end is reported by Events.UploadFinished.</summary>
        public bool Upload(string strInvokeId)
        {
            return RunUpDownload(true, strInvokeId);
        }

        /// <summary>IDtmOnlineParameter.Download; the end is reported by Events.DownloadFinished.</summary>
        public bool Download(string strInvokeId)
        {
            return RunUpDownload(false, strInvokeId);
        }

        /// <summary>IDtmOnlineParameter.CancelAction.</summary>
        public bool CancelAction(string strInvokeId)
        {
            CWBaseDeviceComm uComm = _Comm as CWBaseDeviceComm;
            return uComm != null && uComm.HandleIDtmOnlineParameter_CancelAction(strInvokeId);
        }

        /// <summary>IDtm.ReleaseComponents: the instance ends.</summary>
        public bool Release()
        {
            return ReleaseComponents();
        }
        #endregion

        private bool RunUpDownload(bool bUpload, string strInvokeId)
        {
            CWBaseDeviceComm uComm = _Comm as CWBaseDeviceComm;
            if (_enState != FDT_STATE.STATE_ONLINE || uComm == null)
            {
                Events.OnErrorMessage((bUpload ? "Upload" : "Download") + " needs an online connection.");
                return false;
            }
            TransactionQueue uQueue = new TransactionQueue();
            ITransactionCallback uCallback = null;
            if (bUpload)
            {
                uComm.GetUploadTransactions(strInvokeId, ref uQueue, ref uCallback);
            }
            else
            {
                uComm.GetDownloadTransactions(strInvokeId, ref uQueue, ref uCallback);
            }
            return uComm.RunBlock(bUpload ? TRANSACTION_TYPE.UPLOAD : TRANSACTION_TYPE.DOWNLOAD, strInvokeId, uQueue, _oChannel) == BLOCK_RESULT.SUCCEEDED;
        }

        private void SetState(FDT_STATE enNewState)
        {
            FDT_STATE enOldState = _enState;
            _enState = enNewState;
            if (enOldState != enNewState)
            {
                Delegates.RaiseStateChanged(enOldState, enNewState);
            }
        }
    }
}
