/*
 * Serves one DTM instance's device driver to SDK modules and sits between those modules and the
 * frame. RequestModule finds modules by reflection and creates them, registering each under an
 * instance id "moduleID#n" with its own SDKManagerProxy4Modules. Each module then gets connection
 * state changes derived from the DTM's state events. The DD menu, write-as-one, record and
 * edit-display calls all come down to two driver operations, a scope change and an element
 * execution, and the driver's callback sets the caller's ISDKAsyncStatus at most once. Dialogs and
 * deliveries to modules run on the GUI thread captured by the constructor; deliveries pass through
 * an ordered queue that a single posted call drains.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SDKTYPELIBLib;
using CWBASEINTERFACESLib;
using DeviceDriverAccess;
using CWGenericBase;
using CodeWrights.BaseDefinitions;
using CodeWrights.Communication;
using CodeWrights.Communication.FFH1;
using SDKFFPROTOCOLLib;
using UserInterfaceBase;
using Logger;
using Types = DeviceDriverAccess.Types;

namespace SydaTec.DDSDK1Manager
{
    /// <summary>
    /// The SDK manager of a DTM instance (its component "SDKManager"). It serves the DD objects of
    /// the instance's device driver to the SDK modules: object ids by name and id, observers of
    /// their standard attributes, and the DD menu, write-as-one, record and edit-display
    /// processing. It creates the modules (RequestModule), each with its own
    /// SDKManagerProxy4Modules, collects the audit trail and shows the dialogs the modules and the
    /// device driver ask for.
    /// </summary>
    [ComVisible(false)]
    public class DDSDKManager : ISDKManager, ISDKUserInteraction, ISDKOnlineRequest, ISDKDDProcessing, ISDKAuditTrail,
        ISDKInteractionMessageMediator, ISydaTecManager, ICWComponent
    {
        #region Nested types
        /// <summary>A module created by RequestModule.</summary>
        private class CModuleEntry
        {
            /// <summary>
            /// The object Activator created. It can be a provider whose GetSDKModuleInterface
            /// supplies a separate module object. DestroyModule releases it last, if it implements
            /// IRelease.
            /// </summary>
            internal object _oModule;
            /// <summary>
            /// The hand-over taken from GetSDKModuleInterface, or from the created object itself.
            /// Connection state changes and ReleaseModule go through it, and so do
            /// LockGUI/UnlockGUI when it is also an ISDKModule.
            /// </summary>
            internal IXPSDKModule _HandOver;
            /// <summary>
            /// Kept so that GetModuleProxy can hand the same proxy back by instance id.
            /// </summary>
            internal SDKManagerProxy4Modules _Proxy;
        }

        /// <summary>The DD information of the instance, read when asked.</summary>
        private class SDKDDInformation : ISDKDDInformation3
        {
            /// <summary>
            /// Each property reads through this reference on every access, so a device driver set
            /// later on the manager shows up here too.
            /// </summary>
            private readonly DDSDKManager _Manager;

            internal SDKDDInformation(DDSDKManager oManager)
            {
                _Manager = oManager;
            }

            public string DataPath
            {
                get { return _Manager.DataPath; }
            }

            public string Manufacturer
            {
                // An empty string rather than null when no device driver is available yet.
                get { return (_Manager.DeviceDriver != null) ? _Manager.DeviceDriver.VendorName : string.Empty; }
            }

            public string DtmDescription
            {
                get { return (_Manager.DeviceDriver != null) ? _Manager.DeviceDriver.DeviceName : string.Empty; }
            }
        }

        /// <summary>The communication object of the instance: it carries the device driver's FMS
        /// requests out as FF H1 transactions on the channel the DTM is connected through and
        /// hands back the device's reply or its FMS error. A request that reaches no device ends
        /// with an error.</summary>
        private class SDKCommServer : ISDKCommServer
        {
            /// <summary>
            /// Supplies the DTM that runs the transactions and the device driver that NodeAddress
            /// reads.
            /// </summary>
            private readonly DDSDKManager _Manager;

            internal SDKCommServer(DDSDKManager oManager)
            {
                _Manager = oManager;
            }

            /// <summary>
            /// A null status returns at once and nothing is reported. Otherwise the request becomes
            /// a transaction addressed to the device. Any failure to reach a device ends in
            /// SDK_ASYNC_ERROR. An FMS refusal by the device still ends as completed, with the
            /// error carried in the request's own error fields.
            /// </summary>
            public void AsynchronousTransaction(ISDKAsyncStatus pAsyncStatus, object pRequest)
            {
                if (pAsyncStatus == null) return;
                CWFFH1FmsTransaction oTransaction = TransactionOf(pRequest);
                // The node address is read on every call, so a changed address in the driver's
                // data applies to the next request.
                if (oTransaction != null) oTransaction.NodeAddress = NodeAddress();
                // Short-circuit order matters: RunTransaction runs only when a transaction and a
                // DTM exist, and CommError is read only after a run. An unsupported request type
                // (TransactionOf gives null) ends here with the same "no device answered" error.
                if (oTransaction == null || _Manager._DTM == null || !_Manager._DTM.RunTransaction(oTransaction) || oTransaction.CommError != COMM_ERROR.IEC_COMM_OK)
                {
                    // The message names the request's runtime type, or "the request" when the
                    // request is null.
                    pAsyncStatus.ErrorInformation = "No device answered " + (pRequest == null ? "the request" : pRequest.GetType().Name) + " on the communication channel.";
                    pAsyncStatus.Status = enumSDKAsyncStatus.SDK_ASYNC_ERROR;
                    return;
                }
                // The request itself carries the FMS error fields. From here on it is treated as
                // an ISDKFFFmsServiceError, whatever kind of request it is.
                ISDKFFFmsServiceError oError = (ISDKFFFmsServiceError)pRequest;
                // A refused service fills ErrorType, ErrorClass and ErrorCode, and the status
                // below still becomes completed. Callers must check the request's ErrorType, not
                // only the status, to see a device refusal.
                if (!oTransaction.TransactionSuccessful)
                {
                    oError.ErrorType = enumSDKFFFmsErrorType.FMS_SERVICE_ERROR;
                    oError.ErrorClass = (int)oTransaction.ErrorClass;
                    oError.ErrorCode = (int)oTransaction.ErrorCode;
                    oError.ErrorAdditionalDesc = "The device refused the FMS service on index " + oTransaction.Index + ": " + oTransaction.ErrorCode + ".";
                }
                else if (pRequest is ISDKFFFmsReadIndexRequest)
                {
                    ((ISDKFFFmsReadIndexRequest)pRequest).ReplyData = oTransaction.Data;
                }
                else if (pRequest is ISDKFFFmsGetOdRequest)
                {
                    ((ISDKFFFmsGetOdRequest)pRequest).ReplyData = oTransaction.Data;
                }
                // Set last, after the reply data or error fields are in place, so whoever reacts
                // to the status finds them filled.
                pAsyncStatus.Status = enumSDKAsyncStatus.SDK_ASYNC_STATUS_COMPLETED;
            }

            /// <summary>The bus address of the instance's device (the host value the DTM connects to).</summary>
            private ushort NodeAddress()
            {
                // Looks up the TLO by its name, takes its value attribute, and reads it with
                // TriggerObserve on neither data set (NONE). Both flag outputs are discarded.
                IDeviceDriver pDriver = _Manager.DeviceDriver;
                Types.tAttributeFlags enAttrFlags;
                Types.tParamFlags enParamFlags;
                Types.IAttrValueUnsignedInteger2 oAddress = (pDriver == null) ? null : pDriver.TriggerObserve(pDriver.GetTLOAttributeId(pDriver.GetTLOId("__DDC_ADDONS.0.NODE_ADDRESS"),
                    (short)Types.eAttributeIndex.kValue), Types.eOnOfflineIdx.NONE, out enAttrFlags, out enParamFlags) as Types.IAttrValueUnsignedInteger2;
                // 0 when there is no driver or the value is not an unsigned integer of the
                // expected interface.
                return (oAddress == null) ? (ushort)0 : oAddress.GetValue();
            }

            /// <summary>The FF H1 transaction of an FMS request (null for another request).</summary>
            private static CWFFH1FmsTransaction TransactionOf(object pRequest)
            {
                // One request may implement several interfaces. The checks run read, then write,
                // then get-OD, so the first match wins.
                ISDKFFFmsReadSubIndexRequest oReadSub = pRequest as ISDKFFFmsReadSubIndexRequest;
                ISDKFFFmsReadIndexRequest oRead = pRequest as ISDKFFFmsReadIndexRequest;
                ISDKFFFmsWriteSubIndexRequest oWriteSub = pRequest as ISDKFFFmsWriteSubIndexRequest;
                ISDKFFFmsWriteIndexRequest oWrite = pRequest as ISDKFFFmsWriteIndexRequest;
                ISDKFFFmsGetOdRequest oGetOd = pRequest as ISDKFFFmsGetOdRequest;
                // A sub-index read builds a transaction only when it is also an
                // ISDKFFFmsReadIndexRequest. Its SubIndex is used then; a plain index read uses
                // sub-index 0.
                if (oRead != null) return new CWFFH1FmsReadTransaction(oRead.Index, (oReadSub != null) ? oReadSub.SubIndex : 0);
                // RequestData goes in as a byte array; anything else turns into null through the
                // "as" cast.
                if (oWrite != null) return new CWFFH1FmsWriteTransaction(oWrite.Index, (oWriteSub != null) ? oWriteSub.SubIndex : 0, oWrite.RequestData as byte[]);
                return (oGetOd != null) ? new CWFFH1FmsGetOdTransaction(oGetOd.Index) : null;
            }
        }
        #endregion

        #region Constants
        /// <summary>
        /// The prefix of this class's log sources; each caller appends its method name and "] : ".
        /// </summary>
        private const string _cstrModule = "[DDSDKManager - ";
        /// <summary>The SDK module that shows the dialogs of running DD methods.</summary>
        private const string _cstrMethodModuleId = "MethodGUI.MethodGUIBO";
        /// <summary>The module id of the instance's device driver.</summary>
        private const string _cstrDeviceDriverModuleId = "DeviceDriver";
        #endregion

        #region Variables
        /// <summary>
        /// Set by AttachToDTM. Until then IsOnline is false, DataPath falls back, and the
        /// DeviceDriver property can only return an explicitly set driver.
        /// </summary>
        private CWBaseDTM _DTM;
        /// <summary>
        /// An explicitly set driver. When set, it takes precedence over the DTM's driver.
        /// </summary>
        private IDeviceDriver _DeviceDriver;
        private readonly SDKAuditTrailEventHelper _AuditTrailHelper = new SDKAuditTrailEventHelper();
        /// <summary>
        /// Keyed by instance id ("moduleID#n"), so several instances of the same module can live
        /// side by side.
        /// </summary>
        private readonly Dictionary<string, CModuleEntry> _dictModules = new Dictionary<string, CModuleEntry>();
        /// <summary>
        /// One receiver per module id: a second registration under the same id replaces the first.
        /// </summary>
        private readonly Dictionary<string, ISDKInteractionMessageReceiver> _dictReceivers = new Dictionary<string, ISDKInteractionMessageReceiver>();
        /// <summary>
        /// Components added here are only stored. Nothing in this class releases them.
        /// </summary>
        private readonly Dictionary<string, object> _dictComponents = new Dictionary<string, object>();
        /// <summary>
        /// Incremented under the _dictModules lock, so instance ids are unique per manager. The
        /// first module "X" becomes "X#1", the next one "X#2".
        /// </summary>
        private int _iModuleCount;
        /// <summary>
        /// Instance id of the method module. It stays null while its request fails, so the next
        /// method execution tries again.
        /// </summary>
        private string _strMethodModuleInstance;
        private string _strDataPath;
        private string _strProjectPath;
        /// <summary>
        /// The one progress window. It is touched only on the GUI thread, through ProgressBar.
        /// </summary>
        private Form _frmProgress;
        /// <summary>A control of the GUI thread (the thread the frame creates the DTM and its components on).</summary>
        private Control _ctlGui;
        /// <summary>
        /// Dispatch compares the caller's thread with this id. Only GUI-thread calls made during a
        /// running delivery go into the nested list.
        /// </summary>
        private int _iGuiThreadId;
        /// <summary>The deliveries to the modules not yet run, in the order they run.</summary>
        private readonly LinkedList<SendOrPostCallback> _lstDeliveries = new LinkedList<SendOrPostCallback>();
        /// <summary>The deliveries the one running now asked for (they run right after it).</summary>
        private List<SendOrPostCallback> _lstNested;
        /// <summary>
        /// True from the moment a drain is posted until DrainDeliveries finds the queue empty.
        /// While it is true, new deliveries only queue and post nothing.
        /// </summary>
        private bool _bDrainPosted;
        #endregion

        /// <summary>
        /// Must run on the thread that is to show the dialogs. CreateControl makes the control's
        /// handle on the current thread, and every later Invoke/BeginInvoke lands there. Defaults
        /// are one connect attempt and auditing of reads and writes.
        /// </summary>
        public DDSDKManager()
        {
            MaxReconnectCount = 1;
            AuditTrailState = AUDITTRAIL_STATE.AuditTrailEventForReadAndWrite;
            _ctlGui = new Control();
            _ctlGui.CreateControl();
            _iGuiThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        #region Properties
        /// <summary>How often RequestOnlineConnection tries to connect.</summary>
        public int MaxReconnectCount { get; set; }

        /// <summary>The audit trail of the instance.</summary>
        public SDKAuditTrailEventHelper AuditTrailHelper
        {
            get { return _AuditTrailHelper; }
        }

        /// <summary>Which menu executions of the modules created from now on are audited.</summary>
        public AUDITTRAIL_STATE AuditTrailState { get; set; }

        /// <summary>The device driver served: the one set here, else the DTM instance's.</summary>
        public IDeviceDriver DeviceDriver
        {
            get
            {
                CWDDBaseDTM oDDDtm = _DTM as CWDDBaseDTM;
                // An explicitly set driver wins. Otherwise only a CWDDBaseDTM provides one; any
                // other DTM type gives null.
                return _DeviceDriver ?? ((oDDDtm != null) ? oDDDtm.DeviceDriver : null);
            }
            set { _DeviceDriver = value; }
        }

        /// <summary>The DD data folder (DTM-GUI-Configuration.xml lives there): the one set
        /// here, else the DTM's data folder.</summary>
        public string DataPath
        {
            // Fallback order: the value set here, then the DTM's data path, then the application's
            // base directory when no DTM is attached.
            get { return _strDataPath ?? ((_DTM != null) ? _DTM.DtmDataPath : AppDomain.CurrentDomain.BaseDirectory); }
            set { _strDataPath = value; }
        }

        /// <summary>The frame project's folder (default: under the local application data).</summary>
        public string ProjectPath
        {
            // The default is computed on each read and not created on disk; GetProjectRelatedPath
            // creates the folder.
            get { return _strProjectPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DDSDK1Manager"); }
            set { _strProjectPath = value; }
        }

        private bool IsOnline
        {
            // Only STATE_ONLINE counts. Every other DTM state, and a missing DTM, reads as
            // offline.
            get { return _DTM != null && _DTM.CurrentState == FDT_STATE.STATE_ONLINE; }
        }
        #endregion

        #region ICWComponent
        /// <summary>The DTM that holds this manager as a component; its state changes reach the
        /// modules as connection state changes.</summary>
        public void AttachToDTM(CWBaseDTM pDTM)
        {
            // Subscribes to the DTM's state changes, which drive both the device driver's module
            // initialisation and the modules' connection states.
            _DTM = pDTM;
            _DTM.Delegates.DelegateStateChanged += OnDtmStateChanged;
        }

        private void OnDtmStateChanged(FDT_STATE enOldState, FDT_STATE enNewState)
        {
            enumSDKConnectionState enState;
            // The CREATED-to-INITIALIZED step only initialises the device driver as a module. No
            // connection state reaches the modules for it.
            if (enNewState == FDT_STATE.STATE_INITIALIZED && enOldState == FDT_STATE.STATE_CREATED)
            {
                InitializeDeviceDriverModule();
                return;
            }
            // Entering ONLINE from any state gives READY. Leaving ONLINE for any state, for
            // example ONLINE to INITIALIZED, gives END_CURRENT_METHOD. Every other transition is
            // ignored.
            if (enNewState == FDT_STATE.STATE_ONLINE)
                enState = enumSDKConnectionState.SDK_CONNSTATE_READY;
            else if (enOldState == FDT_STATE.STATE_ONLINE)
                enState = enumSDKConnectionState.END_CURRENT_METHOD;
            else
                return;
            // Iterates a snapshot, so a module can be created or destroyed during its callback
            // without changing the dictionary under the loop.
            foreach (CModuleEntry oEntry in ModuleEntries())
            {
                oEntry._HandOver.ConnectionStateChange(enState);
            }
        }

        /// <summary>The new instance's device driver is an SDK module too: it gets this manager
        /// for user interaction, audit trail and the communication object.</summary>
        private void InitializeDeviceDriverModule()
        {
            // Only a concrete CDeviceDriver is initialised. Any other driver type gets no module
            // hand-over.
            global::DeviceDriver.CDeviceDriver oDriver = DeviceDriver as global::DeviceDriver.CDeviceDriver;
            if (oDriver != null)
            {
                // The driver gets this manager itself, not a proxy, with the module id
                // "DeviceDriver" and an empty init string.
                oDriver.InitializeModule(this, _cstrDeviceDriverModuleId, string.Empty);
            }
        }
        #endregion

        #region DD objects
        /// <summary>The DD attribute index of an SDK standard attribute of a TLO; -1 if the device
        /// driver has no such attribute. An enumeration's items are its enumeration items; a
        /// string's (whose "items" give its maximum length) is its size, any other variable's its
        /// range.</summary>
        private short AttributeIndexOf(enumSDKStdAttributeObserver enObserver, short iTLO)
        {
            // Several SDK observers share one DD attribute index. For example, help and label stay
            // separate, while value, items, members, lists, waveforms, vectors and image data all
            // read kValue.
            switch (enObserver)
            {
                case enumSDKStdAttributeObserver.eSDKSALV_LABEL:
                    return (short)Types.eAttributeIndex.kLabel;
                case enumSDKStdAttributeObserver.eSDKSALV_HELP:
                    return (short)Types.eAttributeIndex.kHelp;
                case enumSDKStdAttributeObserver.eSDKSALV_STYLE:
                    return (short)Types.eAttributeIndex.kStyle;
                case enumSDKStdAttributeObserver.eSDKObserverHandling:
                    return (short)Types.eAttributeIndex.kHandling;
                case enumSDKStdAttributeObserver.eSDKObserverUnit:
                case enumSDKStdAttributeObserver.enumSDKStdAttributeObserverCHART_HISTORICAL_INFO:   // 002 CEVariableChart's unit
                    return (short)Types.eAttributeIndex.kUnit;
                case enumSDKStdAttributeObserver.eSDKObserverValue:
                case enumSDKStdAttributeObserver.eSDKSALV_ITEMS:    // a menu's items are its value
                case enumSDKStdAttributeObserver.FLOAT_OBS_VALID_VALUE:
                case enumSDKStdAttributeObserver.ENUM_VALID_OBS_INDEX:
                case (enumSDKStdAttributeObserver)enumSDKAsciiAttributeObserver.OBSERVER_VAL_LEGALCHARS:    // 002 CEVariableAscii's value
                case enumSDKStdAttributeObserver.sdkObsrvMembers:    // the value of charts, graphs and sources ...
                case enumSDKStdAttributeObserver.eSDKSALV_LIST:
                case enumSDKStdAttributeObserver.eSDKObserverWaveFormData:    // ... waveforms ...
                case enumSDKStdAttributeObserver.sdkObsrvVectors:    // ... grids ...
                case enumSDKStdAttributeObserver.sdkObsrvImageData:    // ... and images
                    return (short)Types.eAttributeIndex.kValue;
                case enumSDKStdAttributeObserver.eSDKSALV_INVALID_MENU:
                case enumSDKStdAttributeObserver.eSDKObserverValidity:
                case enumSDKStdAttributeObserver.BASIC_OBS_VALIDITY:
                    return (short)Types.eAttributeIndex.kValidity;
                case enumSDKStdAttributeObserver.eSDKObserverErrorInformation:
                case enumSDKStdAttributeObserver.enumSDKStdAttributeObserverRESPONSE_CODES:
                    return (short)Types.eAttributeIndex.kErrorInfo;
                case enumSDKStdAttributeObserver.eSDKObserverDisplayFormat:
                    return (short)Types.eAttributeIndex.kDisplayFormat;
                case enumSDKStdAttributeObserver.FLOAT_OBS_EDIT_FORMAT:
                    return (short)Types.eAttributeIndex.kEditFormat;
                case enumSDKStdAttributeObserver.BASIC_OBS_RANGE:
                case enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_MAX_VALUE:
                    return (short)Types.eAttributeIndex.kRange;
                case enumSDKStdAttributeObserver.OBSERVER_TYPE:
                    return (short)Types.eAttributeIndex.kType;
                case enumSDKStdAttributeObserver.OBSERVER_ERRORLEVEL:    // 002 CEVariableAscii's maximum length
                    return (short)Types.eAttributeIndex.kSize;
                case enumSDKStdAttributeObserver.ENUM_OBS_ITEMS:
                    // Chosen by the TLO's DD type. An enumerated or bit-enumerated variable gives
                    // kEnumItems, any string type gives kSize, and any other type, for example a
                    // float, gives kRange.
                    switch (SDKValueConverter.DDSTypeOf(DeviceDriver, iTLO))
                    {
                        case global::DeviceDriver.CAttrValueConversion.DDS_ENUMERATED:
                        case global::DeviceDriver.CAttrValueConversion.DDS_BIT_ENUMERATED:
                            return (short)Types.eAttributeIndex.kEnumItems;
                        case global::DeviceDriver.CAttrValueConversion.DDS_ASCII:
                        case global::DeviceDriver.CAttrValueConversion.DDS_PACKED_ASCII:
                        case global::DeviceDriver.CAttrValueConversion.DDS_PASSWORD:
                        case global::DeviceDriver.CAttrValueConversion.DDS_EUC:
                        case global::DeviceDriver.CAttrValueConversion.DDS_VISIBLESTRING:
                            return (short)Types.eAttributeIndex.kSize;
                        default:
                            return (short)Types.eAttributeIndex.kRange;
                    }
                case enumSDKStdAttributeObserver.sdkObsrvHeight:
                    return (short)Types.eAttributeIndex.kHeight;
                case enumSDKStdAttributeObserver.sdkObsrvWidth:
                    return (short)Types.eAttributeIndex.kWidth;
                case enumSDKStdAttributeObserver.sdkObsrvLength:
                    return (short)Types.eAttributeIndex.kLength;
                case enumSDKStdAttributeObserver.sdkObsrvCycleTime:
                    return (short)Types.eAttributeIndex.kCycleTime;
                case enumSDKStdAttributeObserver.eSSADOXMIN:
                    return (short)Types.eAttributeIndex.kMinValue;
                case enumSDKStdAttributeObserver.eSSADOXMAX:
                    return (short)Types.eAttributeIndex.kMaxValue;
                case enumSDKStdAttributeObserver.eSSADSCALING:
                    return (short)Types.eAttributeIndex.kScaling;
                case enumSDKStdAttributeObserver.eSDKSALV_LINECOLOR:
                    return (short)Types.eAttributeIndex.kLineColor;
                case enumSDKStdAttributeObserver.eSDKSALV_REFERENCE:    // 002 CESource's axis
                case enumSDKStdAttributeObserver.eSDKObserverYAxis:
                    return (short)Types.eAttributeIndex.kYAxis;
                // Unmapped observers give -1, which GetAttributeId logs and turns into 0.
                default:
                    return -1;
            }
        }

        /// <summary>The device driver's attribute id of an object's standard attribute (0: none).</summary>
        internal int GetAttributeId(ISDKDDObjectID pObjectID, enumSDKStdAttributeObserver enObserver)
        {
            // Without a driver, the index is forced to -1, so the same log-and-0 path runs. The
            // object's int ID is narrowed to a short TLO id.
            short iIndex = (DeviceDriver == null) ? (short)-1 : AttributeIndexOf(enObserver, (short)pObjectID.ID);
            if (iIndex < 0)
            {
                CLog.AddToErrorLog("No attribute " + enObserver + " for " + pObjectID.Name, _cstrModule + "GetAttributeId] : ");
                return 0;
            }
            // The driver combines the TLO id and attribute index into the attribute id the
            // observers work with.
            return DeviceDriver.GetTLOAttributeId((short)pObjectID.ID, iIndex);
        }

        /// <summary>The data set an access type reads: the user's offline set, the device, or (through
        /// the server) the device while online and the offline set otherwise.</summary>
        internal Types.eOnOfflineIdx GetSide(enumSDKAccessType enAccess)
        {
            // USER always reads the offline set and DEVICE always the online one. Any other access
            // type follows the connection state at call time, so an object id can switch sides
            // between two calls.
            switch (enAccess)
            {
                case enumSDKAccessType.SDKACCESS_USER:
                    return Types.eOnOfflineIdx.OFFLINE;
                case enumSDKAccessType.SDKACCESS_DEVICE:
                    return Types.eOnOfflineIdx.ONLINE;
                default:
                    return IsOnline ? Types.eOnOfflineIdx.ONLINE : Types.eOnOfflineIdx.OFFLINE;
            }
        }

        public ISDKDDObjectID GetObjectID(enumSDKAccessType enAccessType, string bstrVarName)
        {
            // A missing driver or an empty name returns null without logging. Only a name the
            // driver does not know (TLO id ≤ 0) is logged.
            if (DeviceDriver == null || string.IsNullOrEmpty(bstrVarName)) return null;
            short iTLO = DeviceDriver.GetTLOId(bstrVarName);
            if (iTLO <= 0)
            {
                CLog.AddToErrorLog("Unknown DD object " + bstrVarName, _cstrModule + "GetObjectID] : ");
                return null;
            }
            // A new id object on each call; it carries the access type that GetSide later
            // evaluates.
            return new SDKDDObjectID(bstrVarName, iTLO, enAccessType);
        }

        public ISDKObjectObserver GetObjectObserver(ISDKDDObjectID pDDObject)
        {
            // A new observer object on each call, tied to this manager and the given object id.
            return (pDDObject == null || DeviceDriver == null) ? null : new SDKObjectObserver(this, pDDObject);
        }

        public ISDKDDObjectID GetDDObjectIDFromName(enumSDKAccessType AccessMode, string ObjectName)
        {
            return GetObjectID(AccessMode, ObjectName);
        }

        public ISDKDDObjectID GetDDObjectIDFromID(enumSDKAccessType AccessMode, int ID)
        {
            // Goes from id to name and back through GetObjectID, so an id whose name the driver
            // does not know also ends in null and a log entry.
            return (DeviceDriver == null) ? null : GetObjectID(AccessMode, DeviceDriver.GetTLOName((short)ID));
        }

        public ISDKDDInformation DDInformation
        {
            // A new wrapper on each read; it reads the live manager values, so nothing in it goes
            // stale.
            get { return new SDKDDInformation(this); }
        }

        public ISDKDDProcessing DDProcessing
        {
            // The manager itself implements the processing interface.
            get { return this; }
        }

        public ISDKCommServer CreateCommunicationObject()
        {
            // A new server per call. All of them share this manager's DTM and device driver.
            return new SDKCommServer(this);
        }

        public string GetProjectRelatedPath()
        {
            // CreateDirectory does nothing when the folder exists, so calling this repeatedly is
            // harmless.
            Directory.CreateDirectory(ProjectPath);
            return ProjectPath;
        }

        public string GetInstanceRelatedPath()
        {
            // The DTM's device name, or "Instance" without one. Characters invalid in file names
            // become '_', so "Flow/1" becomes the folder "Flow_1".
            string strInstance = (_DTM != null && !string.IsNullOrEmpty(_DTM.DtmDeviceName)) ? _DTM.DtmDeviceName : "Instance";
            foreach (char cInvalid in Path.GetInvalidFileNameChars()) strInstance = strInstance.Replace(cInvalid, '_');
            string strPath = Path.Combine(GetProjectRelatedPath(), strInstance);
            Directory.CreateDirectory(strPath);
            return strPath;
        }
        #endregion

        #region Modules
        /// <summary>
        /// Creates the module moduleID (a ProgId or full type name, found by reflection in the
        /// loaded assemblies or the assembly named by its first part), wraps this manager for it
        /// in an SDKManagerProxy4Modules and hands it the proxy, its init string (the status'
        /// WorkerData) and this manager as component manager. The status gets the module as
        /// Result and its instance id as OwnerData.
        /// </summary>
        public void RequestModule(string moduleID, ISDKAsyncStatus pSDKAsyncObject)
        {
            // WorkerData counts as the init string only when it is a string; anything else, or a
            // null status, gives an empty string.
            string strInitString = (pSDKAsyncObject != null) ? (pSDKAsyncObject.WorkerData as string) ?? string.Empty : string.Empty;
            try
            {
                // A module asks for the DD objects at once: they are there once the driver's
                // offline initialisation (started when the instance was created) has ended.
                global::DeviceDriver.CDeviceDriver oDriver = DeviceDriver as global::DeviceDriver.CDeviceDriver;
                // Blocks the calling thread until the driver's offline initialisation ends. It is
                // skipped when the driver already reports initialisation errors.
                if (oDriver != null && !oDriver.HasInitialisationErrors) oDriver.WaitForOfflineInitialisation();
                Type tModule = FindModuleType(moduleID);
                if (tModule == null)
                {
                    Report(pSDKAsyncObject, false, "Module " + moduleID + " is not installed.");
                    return;
                }
                object oModule = Activator.CreateInstance(tModule);
                ISDKModuleProvider oProvider = oModule as ISDKModuleProvider;
                // A provider hands out a separate SDK module object. The proxy and the hand-over
                // use that object, while the entry and the status's Result keep the created one.
                object oSDKModule = (oProvider != null) ? oProvider.GetSDKModuleInterface() : oModule;
                IXPSDKModule oHandOver = oSDKModule as IXPSDKModule;
                if (oHandOver == null)
                {
                    Report(pSDKAsyncObject, false, moduleID + " is no SDK module.");
                    return;
                }
                string strInstanceId;
                // The instance id is taken in its own lock section, before the proxy is built.
                lock (_dictModules)
                {
                    strInstanceId = moduleID + "#" + (++_iModuleCount);
                }
                SDKManagerProxy4Modules oProxy = new SDKManagerProxy4Modules(this, DeviceDriver, strInstanceId, oSDKModule as ISDKModule, AuditTrailState);
                lock (_dictModules)
                {
                    // Registered before InitializeModule, so calls the module makes while
                    // initialising (GetModuleProxy, connection changes, LockGUI) already find its
                    // entry.
                    _dictModules[strInstanceId] = new CModuleEntry { _oModule = oModule, _HandOver = oHandOver, _Proxy = oProxy };
                }
                // This manager is passed as the outer component manager, whose AddComponent and
                // RemoveComponent only store and drop entries.
                oHandOver.InitializeModule(oProxy, strInitString, this);
                // Result and OwnerData are filled before the status completes, so a status object
                // that reacts on completion can read both.
                if (pSDKAsyncObject != null)
                {
                    pSDKAsyncObject.Result = oModule;
                    pSDKAsyncObject.OwnerData = strInstanceId;
                }
                Report(pSDKAsyncObject, true, null);
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), _cstrModule + "RequestModule] : ");
                Report(pSDKAsyncObject, false, ex.Message);
            }
        }

        /// <summary>Releases the module with that instance id.</summary>
        public enumSDKQueryDisconnectResult DestroyModule(string moduleID)
        {
            CModuleEntry oEntry;
            lock (_dictModules)
            {
                // A null or unknown instance id releases nothing and returns kSDKCancel.
                if (moduleID == null || !_dictModules.TryGetValue(moduleID, out oEntry))
                {
                    return enumSDKQueryDisconnectResult.kSDKCancel;
                }
                _dictModules.Remove(moduleID);
            }
            // ReleaseModule runs first (OnRelease, label observers, remaining components), then
            // the created object's own Release when it has one. Both outcomes of this method
            // return kSDKCancel.
            oEntry._HandOver.ReleaseModule();
            IRelease oRelease = oEntry._oModule as IRelease;
            if (oRelease != null) oRelease.Release();
            return enumSDKQueryDisconnectResult.kSDKCancel;
        }

        /// <summary>The proxy the module with that instance id was given (null if none).</summary>
        public SDKManagerProxy4Modules GetModuleProxy(string strInstanceId)
        {
            CModuleEntry oEntry;
            lock (_dictModules)
            {
                // Null when no module is registered under that instance id, including after
                // DestroyModule.
                return _dictModules.TryGetValue(strInstanceId, out oEntry) ? oEntry._Proxy : null;
            }
        }

        private List<CModuleEntry> ModuleEntries()
        {
            lock (_dictModules)
            {
                // A copy taken under the lock, so callers can iterate while modules come and go.
                return new List<CModuleEntry>(_dictModules.Values);
            }
        }

        private static Type FindModuleType(string strModuleId)
        {
            // Loaded assemblies come first, in the order the domain lists them; the first match
            // wins.
            foreach (Assembly oAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type tFound = FindModuleType(oAssembly, strModuleId);
                if (tFound != null) return tFound;
            }
            // The file name is the id's part before the first dot, so "MethodGUI.MethodGUIBO"
            // looks for "MethodGUI.dll". The search looks first next to this assembly, then in the
            // application's base directory.
            string strFile = strModuleId.Split('.')[0] + ".dll";
            foreach (string strFolder in new string[] { Path.GetDirectoryName(typeof(DDSDKManager).Assembly.Location), AppDomain.CurrentDomain.BaseDirectory })
            {
                string strPath = Path.Combine(strFolder, strFile);
                if (File.Exists(strPath))
                {
                    // LoadFrom keeps the assembly loaded in the domain even when no matching type
                    // is found in it.
                    Type tFound = FindModuleType(Assembly.LoadFrom(strPath), strModuleId);
                    if (tFound != null) return tFound;
                }
            }
            return null;
        }

        /// <summary>The type of the assembly with that full name or ProgId.</summary>
        private static Type FindModuleType(Assembly oAssembly, string strModuleId)
        {
            // Dynamic assemblies cannot list exported types, so they are skipped before the
            // lookup.
            if (oAssembly.IsDynamic) return null;
            try
            {
                // The full type name is tried first. Only then are exported types searched for a
                // ProgIdAttribute declared on the type itself (not inherited) with exactly this
                // value.
                Type tFound = oAssembly.GetType(strModuleId, false);
                if (tFound != null) return tFound;
                foreach (Type tType in oAssembly.GetExportedTypes())
                {
                    ProgIdAttribute oProgId = Attribute.GetCustomAttribute(tType, typeof(ProgIdAttribute), false) as ProgIdAttribute;
                    if (oProgId != null && oProgId.Value == strModuleId) return tType;
                }
            }
            catch (Exception)
            {
                // assemblies that cannot list their types hold no module
            }
            return null;
        }

        /// <summary>Runs a delivery to the modules on their GUI thread after the current call, as
        /// the SDK's observer callbacks come: in the order asked, and what a delivery asks for on
        /// the GUI thread (the values of the objects it creates) right after it.</summary>
        internal void Dispatch(SendOrPostCallback delDeliver)
        {
            lock (_lstDeliveries)
            {
                // While a delivery is running, a request from the GUI thread belongs to it and is
                // queued to run right after it. A request from any other thread always goes to the
                // end of the queue.
                if (_lstNested != null && Thread.CurrentThread.ManagedThreadId == _iGuiThreadId)
                {
                    _lstNested.Add(delDeliver);
                    return;
                }
                // Only the first delivery after an empty queue posts a drain; the later ones wait
                // in the list for the drain already posted.
                _lstDeliveries.AddLast(delDeliver);
                if (_bDrainPosted) return;
                // The flag is set under the lock and the post happens outside it, with a single
                // DrainDeliveries call running the whole queue in order.
                _bDrainPosted = true;
            }
            // One posted call runs the list: the GUI thread's posted calls may run out of order.
            _ctlGui.BeginInvoke(new SendOrPostCallback(DrainDeliveries), new object[] { null });
        }

        /// <summary>
        /// Runs on the GUI thread until the queue is empty, one delivery per loop, each with a
        /// fresh nested list.
        /// </summary>
        private void DrainDeliveries(object oState)
        {
            while (true)
            {
                SendOrPostCallback delNext;
                lock (_lstDeliveries)
                {
                    // The flag is cleared under the same lock that Dispatch queues under. A
                    // delivery queued after this point sees false and posts a new drain, so none
                    // is left waiting.
                    if (_lstDeliveries.Count == 0)
                    {
                        _bDrainPosted = false;
                        return;
                    }
                    delNext = _lstDeliveries.First.Value;
                    _lstDeliveries.RemoveFirst();
                    // Opening the nested list marks "a delivery is running" for Dispatch calls
                    // from the GUI thread.
                    _lstNested = new List<SendOrPostCallback>();
                }
                try
                {
                    // A failing delivery is logged and the loop goes on with the next, so one
                    // module's exception does not stop the others.
                    delNext(null);
                }
                catch (Exception ex)
                {
                    CLog.AddToErrorLog(ex.ToString(), _cstrModule + "DrainDeliveries] : ");
                }
                lock (_lstDeliveries)
                {
                    // Inserted at the front in reverse, so they run next in the order asked. With
                    // D queued and A asking for B then C, the queue becomes B, C, D.
                    for (int i = _lstNested.Count - 1; i >= 0; i--)
                    {
                        _lstDeliveries.AddFirst(_lstNested[i]);
                    }
                    _lstNested = null;
                }
            }
        }

        /// <summary>A DD method shows its dialogs through the method module: it is requested once.</summary>
        private void EnsureMethodModule()
        {
            // Requested at most once per manager once it succeeds; a failed request left OwnerData
            // null and is retried.
            if (_strMethodModuleInstance != null) return;
            // RequestModule completes synchronously, so OwnerData holds the instance id right
            // after the call.
            SDKAsyncStatus oStatus = new SDKAsyncStatus();
            RequestModule(_cstrMethodModuleId, oStatus);
            _strMethodModuleInstance = oStatus.OwnerData as string;
        }

        public void LockGUI()
        {
            // Only modules whose hand-over is also an ISDKModule are locked; the others are
            // skipped.
            foreach (CModuleEntry oEntry in ModuleEntries())
            {
                ISDKModule oModule = oEntry._HandOver as ISDKModule;
                if (oModule != null) oModule.LockGUI();
            }
        }

        public void UnlockGUI()
        {
            foreach (CModuleEntry oEntry in ModuleEntries())
            {
                ISDKModule oModule = oEntry._HandOver as ISDKModule;
                if (oModule != null) oModule.UnlockGUI();
            }
        }

        /// <summary>Writes the print document into the instance's folder; Result is its path.</summary>
        public void FdtPrint(string xmlDocument, ISDKAsyncStatus pAsyncStatus)
        {
            try
            {
                // The file name carries the local time down to the second, in the instance's
                // folder, which GetInstanceRelatedPath creates.
                string strFile = Path.Combine(GetInstanceRelatedPath(), "Print_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xml");
                // A null document writes an empty file, not an error.
                File.WriteAllText(strFile, xmlDocument ?? string.Empty);
                if (pAsyncStatus != null) pAsyncStatus.Result = strFile;
                Report(pAsyncStatus, true, null);
            }
            catch (Exception ex)
            {
                Report(pAsyncStatus, false, ex.Message);
            }
        }

        /// <summary>Obsolete since FDT 1.2: FdtPrint replaces it.</summary>
        public void Print(object PrintData, int lType, ISDKAsyncStatus pAsyncStatus)
        {
            // The print data goes through Convert.ToString, so null becomes an empty document.
            FdtPrint(Convert.ToString(PrintData), pAsyncStatus);
        }
        #endregion

        #region ISydaTecManager
        public void AddComponent(string strName, object oComponent)
        {
            // A component under an existing name replaces the stored one, which is not released.
            lock (_dictComponents) _dictComponents[strName] = oComponent;
        }

        public void RemoveComponent(string strName)
        {
            // Only forgets the name; the component itself is not released here.
            lock (_dictComponents) _dictComponents.Remove(strName);
        }
        #endregion

        #region ISDKDDProcessing
        /// <summary>Sets the status of a call: completed (the modules go on after it on either data
        /// set), else the error.</summary>
        private void Report(ISDKAsyncStatus pStatus, bool bSuccess, string strError)
        {
            // Success maps to eSDKSAS_COMPLETED and failure to SDK_ASYNC_ERROR.
            Report(pStatus, bSuccess ? enumSDKAsyncStatus.eSDKSAS_COMPLETED : enumSDKAsyncStatus.SDK_ASYNC_ERROR, strError);
        }

        private static void Report(ISDKAsyncStatus pStatus, enumSDKAsyncStatus enStatus, string strError)
        {
            // A null status is ignored. ErrorInformation is set before Status because a status
            // such as CWriteValueSequence's CStepStatus finishes inside the Status setter and
            // reads ErrorInformation there.
            if (pStatus == null) return;
            if (strError != null) pStatus.ErrorInformation = strError;
            pStatus.Status = enStatus;
        }

        /// <summary>The value attribute of a DD object (0: unknown object).</summary>
        private int ValueAttributeOf(ISDKDDObjectID pID)
        {
            // Narrows the object id to the driver's short TLO id. It gives 0 when there is no
            // driver or no object, which the callers treat as unknown.
            return (pID == null || DeviceDriver == null) ? 0 : DeviceDriver.GetTLOAttributeId((short)pID.ID, (short)Types.eAttributeIndex.kValue);
        }

        /// <summary>Enters or leaves the scope of a menu, container or element; the driver's answer
        /// (once) sets the status.</summary>
        private void ChangeScope(ISDKDDObjectID pID, bool bEnter, ISDKAsyncStatus pAsyncStatus)
        {
            // Any id ≤ 0 ends the call with an error before the driver is touched.
            int iAttributeId = ValueAttributeOf(pID);
            if (iAttributeId <= 0)
            {
                Report(pAsyncStatus, false, "Unknown DD object " + ((pID != null) ? pID.Name : "(null)"));
                return;
            }
            // The data set comes from the object's own access mode, evaluated now; see GetSide.
            Types.eOnOfflineIdx enSide = GetSide(pID.AccessMode);
            // Captured by the callback, so a driver that answers more than once still sets the
            // status only once.
            bool bReported = false;
            Types.tChangeScopeCallback delDone = delegate (int iAttr, Types.eOnOfflineIdx enDoneSide, bool bSuccess)
            {
                if (bReported) return;
                bReported = true;
                Report(pAsyncStatus, bSuccess ? enumSDKAsyncStatus.eSDKSAS_COMPLETED : enumSDKAsyncStatus.SDK_ASYNC_ERROR, bSuccess ? null : "Scope of " + pID.Name + " refused");
            };
            try
            {
                // Entering and leaving use the same value attribute, so Start/Exit on a container
                // and Enter/Exit on an element all reduce to this pair.
                if (bEnter)
                    DeviceDriver.AnyMenuItemEnterScope(iAttributeId, enSide, delDone);
                else
                    DeviceDriver.AnyMenuItemExitScope(iAttributeId, enSide, delDone);
            }
            catch (Exception ex)
            {
                // An exception from the driver call is logged and reported as an error.
                CLog.AddToErrorLog(ex.ToString(), _cstrModule + "ChangeScope] : ");
                Report(pAsyncStatus, false, ex.Message);
            }
        }

        /// <summary>Executes an element: a method runs (through the method module's dialogs), a
        /// variable gets the new value. The driver's answer (once) sets the status.</summary>
        private void Execute(ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus)
        {
            int iAttributeId = ValueAttributeOf(pElementID);
            if (iAttributeId <= 0)
            {
                Report(pAsyncStatus, false, "Unknown DD object " + ((pElementID != null) ? pElementID.Name : "(null)"));
                return;
            }
            Types.eOnOfflineIdx enSide = GetSide(pElementID.AccessMode);
            bool bReported = false;
            try
            {
                // The kind is checked before the value. A method ignores NewValue, and only a
                // non-method needs one.
                if (DeviceDriver.GetTLOKind((short)pElementID.ID) == Types.eTLOKind.TLO_METHOD)
                {
                    // The method module must exist before the method runs, because the method's
                    // dialogs are shown through it.
                    EnsureMethodModule();
                    DeviceDriver.MethodMenuItemExecute(iAttributeId, enSide, delegate (int iAttr, Types.eOnOfflineIdx enDoneSide, bool bSuccess)
                    {
                        if (bReported) return;
                        bReported = true;
                        Report(pAsyncStatus, bSuccess ? enumSDKAsyncStatus.eSDKSAS_COMPLETED : enumSDKAsyncStatus.SDK_ASYNC_ERROR, bSuccess ? null : "Method " + pElementID.Name + " failed");
                    });
                }
                else if (NewValue == null)
                {
                    // A null value fails the call without reaching the driver.
                    Report(pAsyncStatus, false, "No value for " + pElementID.Name);
                }
                else
                {
                    // The driver answers with the resulting value and its flags. Only the flags
                    // decide the outcome.
                    DeviceDriver.ValueMenuItemSetValue(iAttributeId, enSide, NewValue, delegate (Types.IAttributeValueBase oValue, Types.tParamFlags enFlags, int iAttr, Types.eOnOfflineIdx enDoneSide)
                    {
                        if (bReported) return;
                        bReported = true;
                        // The driver marks a value it took with RECONCILE.
                        bool bValid = (enFlags & Types.tParamFlags.RECONCILE) != 0;
                        // A value without RECONCILE ends as eSDKSAS_INVALID_INPUT rather than
                        // SDK_ASYNC_ERROR, so the caller can tell a refused value from a failed
                        // call.
                        Report(pAsyncStatus, bValid ? enumSDKAsyncStatus.eSDKSAS_COMPLETED : enumSDKAsyncStatus.eSDKSAS_INVALID_INPUT, bValid ? null : "Value refused for " + pElementID.Name);
                    });
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), _cstrModule + "Execute] : ");
                // Reported only when no callback has reported yet, so an exception after the
                // driver answered does not overwrite the status.
                if (!bReported) Report(pAsyncStatus, false, ex.Message);
            }
        }

        /// <summary>
        /// Menu calls map onto the two driver operations: Start/Exit change the menu's scope,
        /// Enter/Exit change the element's scope, and Execute executes the element. The menu id
        /// plays no part in the element calls.
        /// </summary>
        public void StartMenu(ISDKDDObjectID pMenuID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pMenuID, true, pAsyncStatus); }
        public void EnterMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pElementID, true, pAsyncStatus); }
        public void ExecuteMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus) { Execute(pElementID, NewValue, pAsyncStatus); }
        public void ExitMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pElementID, false, pAsyncStatus); }
        public void ExitMenu(ISDKDDObjectID pMenuID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pMenuID, false, pAsyncStatus); }
        /// <summary>
        /// Write-as-one, record and edit-display below follow exactly the menu mapping, with their
        /// container id in place of the menu id.
        /// </summary>
        public void StartWriteAsOne(ISDKDDObjectID pWriteAsOneID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pWriteAsOneID, true, pAsyncStatus); }
        public void EnterWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pElementID, true, pAsyncStatus); }
        public void ExecuteWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus) { Execute(pElementID, NewValue, pAsyncStatus); }
        public void ExitWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pElementID, false, pAsyncStatus); }
        public void ExitWriteAsOne(ISDKDDObjectID pWriteAsOneID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pWriteAsOneID, false, pAsyncStatus); }
        public void StartRecord(ISDKDDObjectID pRecordID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pRecordID, true, pAsyncStatus); }
        public void EnterRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pElementID, true, pAsyncStatus); }
        public void ExecuteRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus) { Execute(pElementID, NewValue, pAsyncStatus); }
        public void ExitRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pElementID, false, pAsyncStatus); }
        public void ExitRecord(ISDKDDObjectID pRecordID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pRecordID, false, pAsyncStatus); }
        public void StartEditDisplay(ISDKDDObjectID pEditDisplayID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pEditDisplayID, true, pAsyncStatus); }
        public void EnterEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pElementID, true, pAsyncStatus); }
        public void ExecuteEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus) { Execute(pElementID, NewValue, pAsyncStatus); }
        public void ExitEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pElementID, false, pAsyncStatus); }
        public void ExitEditDisplay(ISDKDDObjectID pEditDisplayID, ISDKAsyncStatus pAsyncStatus) { ChangeScope(pEditDisplayID, false, pAsyncStatus); }
        #endregion

        #region ISDKAuditTrail
        public void AuditTrailVariableEvent(ISDKModule pModule, string strVarKey, string strMenuKey, string strDisplay, string strFromValue, string strToValue)
        {
            // Every event is added whatever AuditTrailState holds; that state only goes to each
            // proxy when a module is created. The calling module is not stored.
            _AuditTrailHelper.Add(new SDKAuditTrailData(strVarKey, strMenuKey, strDisplay, strFromValue, strToValue));
        }

        public void AuditTrailFunctionEvent(ISDKModule pModule, string strVarKey, string strMenuKey, string strDisplay)
        {
            _AuditTrailHelper.Add(new SDKAuditTrailData(strVarKey, strMenuKey, strDisplay));
        }
        #endregion

        #region ISDKOnlineRequest
        /// <summary>Connects the instance (up to MaxReconnectCount tries) or disconnects it.</summary>
        public void RequestOnlineConnection(string bstrModuleId, bool bRequestsOnlineConnection, ISDKAsyncStatus pAsyncStatus)
        {
            // Without an attached DTM, both connecting and disconnecting fail at once.
            if (_DTM == null)
            {
                Report(pAsyncStatus, false, "No DTM instance to connect.");
                return;
            }
            if (!bRequestsOnlineConnection)
            {
                // Disconnect is reported completed straight after the call, without checking the
                // resulting state.
                _DTM.Disconnect();
                Report(pAsyncStatus, true, null);
                return;
            }
            // At least one try: MaxReconnectCount 0 or -2 gives one Connect, and 3 gives up to
            // three, stopping as soon as the instance is online.
            for (int i = 0; i < Math.Max(1, MaxReconnectCount) && !IsOnline; i++)
            {
                _DTM.Connect();
            }
            // The outcome is the state after the last try, not any result from Connect itself.
            Report(pAsyncStatus, IsOnline, IsOnline ? null : "The connection to the device could not be established.");
        }
        #endregion

        #region ISDKInteractionMessageMediator
        public void SendMessage(ISDKInteractionMessage message)
        {
            List<ISDKInteractionMessageReceiver> lstReceivers;
            // Delivered from a snapshot, so receivers may register or unregister while a message
            // is going out; the sending module gets its own message too.
            lock (_dictReceivers) lstReceivers = new List<ISDKInteractionMessageReceiver>(_dictReceivers.Values);
            foreach (ISDKInteractionMessageReceiver oReceiver in lstReceivers)
            {
                oReceiver.ReceiveMessage(message);
            }
        }

        public void RegisterReceiver(string moduleID, ISDKInteractionMessageReceiver receiver)
        {
            // A later registration under the same module id replaces the earlier receiver.
            lock (_dictReceivers) _dictReceivers[moduleID] = receiver;
        }

        public void UnregisterReceiver(string moduleID)
        {
            lock (_dictReceivers) _dictReceivers.Remove(moduleID);
        }
        #endregion

        #region ISDKUserInteraction
        // The windows of these calls are shown on the GUI thread, whatever thread calls them: those
        // that answer wait for it, the others are posted (the GUI thread may wait for the caller,
        // as for the driver's offline initialisation), the progress window's in order; the windows
        // that answer nothing (error message, progress) don't hold the GUI thread.

        /// <summary>A WinForms message box; the SDK's button codes are WinForms' (OK = 1, ...).</summary>
        public enumSDKMessageBoxButton MessageBox(string moduleID, string bstrText, enumSDKMessageBoxTypes enType, enumSDKMessageBoxButtonGroup enButtons, enumSDKMessageBoxButton enDefault)
        {
            // Invoke makes the calling thread wait for the user's answer on the GUI thread. The
            // SDK's button group and the returned button are cast directly to and from the
            // WinForms values.
            if (_ctlGui.InvokeRequired) return (enumSDKMessageBoxButton)_ctlGui.Invoke(new Func<enumSDKMessageBoxButton>(() => MessageBox(moduleID, bstrText, enType, enButtons, enDefault)));
            return (enumSDKMessageBoxButton)System.Windows.Forms.MessageBox.Show(bstrText, moduleID, (MessageBoxButtons)enButtons, IconOf(enType));
        }

        public void ErrorMessage(string moduleID, string bstrErrorText)
        {
            if (_ctlGui.InvokeRequired)
            {
                // Posted, not invoked: the caller returns before the window appears, so a thread
                // the GUI thread is waiting for does not block on it.
                _ctlGui.BeginInvoke(new Action<string, string>(ErrorMessage), moduleID, bstrErrorText);
                return;
            }
            // The text goes to the error log as well as to the window.
            CLog.AddToErrorLog(bstrErrorText, _cstrModule + "ErrorMessage] : ");
            Form frmError = new Form { Text = moduleID, FormBorderStyle = FormBorderStyle.FixedDialog, Size = new System.Drawing.Size(400, 150), StartPosition = FormStartPosition.CenterScreen };
            Button btnOK = new Button { Text = "OK", Location = new System.Drawing.Point(295, 75) };
            btnOK.Click += delegate { frmError.Close(); };
            frmError.Controls.AddRange(new Control[] { new Label { Text = bstrErrorText, Location = new System.Drawing.Point(10, 10), Size = new System.Drawing.Size(370, 60) }, btnOK });
            frmError.AcceptButton = btnOK;
            // Show, not ShowDialog: the window is modeless and the GUI thread goes on handling
            // messages.
            frmError.Show();
        }

        public bool PrivateDialogEnabled()
        {
            // Always true: modules may open their own dialogs.
            return true;
        }

        /// <summary>Shows (or, with bShow false, closes) a progress window at sValue percent.</summary>
        public void ProgressBar(string moduleID, string bstrTitle, short sValue, bool bShow)
        {
            if (_ctlGui.InvokeRequired)
            {
                // Through Dispatch rather than BeginInvoke, so progress updates from other threads
                // apply in the order they were asked.
                Dispatch(delegate { ProgressBar(moduleID, bstrTitle, sValue, bShow); });
                return;
            }
            if (!bShow)
            {
                // Closing also forgets the window, so the next show creates a new one.
                if (_frmProgress != null) _frmProgress.Close();
                _frmProgress = null;
                return;
            }
            if (_frmProgress == null)
            {
                _frmProgress = new Form { FormBorderStyle = FormBorderStyle.FixedDialog, Size = new System.Drawing.Size(360, 90), StartPosition = FormStartPosition.CenterScreen };
                _frmProgress.Controls.Add(new ProgressBar { Dock = DockStyle.Fill });
                _frmProgress.Show();
            }
            // The title follows each call, and the value is clamped into 0 to 100: 150 shows as
            // 100 and -5 as 0.
            _frmProgress.Text = bstrTitle;
            ((ProgressBar)_frmProgress.Controls[0]).Value = Math.Max((short)0, Math.Min((short)100, sValue));
        }

        /// <summary>A text input dialog; varResult is the text on OK, else the default.</summary>
        public enumSDKMessageBoxButton InputBox(string moduleID, string bstrText, enumSDKMessageBoxTypes enType, enumSDKMessageBoxButtonGroup enButtons, enumSDKMessageBoxButton enDefault, object varDefault, out object varResult)
        {
            // The out parameter cannot be used inside the lambda, so the GUI-thread call fills a
            // local that is copied out after Invoke returns.
            if (_ctlGui.InvokeRequired)
            {
                object oResult = null;
                enumSDKMessageBoxButton enPressed = (enumSDKMessageBoxButton)_ctlGui.Invoke(new Func<enumSDKMessageBoxButton>(() => InputBox(moduleID, bstrText, enType, enButtons, enDefault, varDefault, out oResult)));
                varResult = oResult;
                return enPressed;
            }
            using (Form frmInput = new Form { Text = moduleID, FormBorderStyle = FormBorderStyle.FixedDialog, Size = new System.Drawing.Size(400, 150), StartPosition = FormStartPosition.CenterScreen })
            {
                TextBox txtValue = new TextBox { Text = Convert.ToString(varDefault), Location = new System.Drawing.Point(10, 40), Width = 360 };
                Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(210, 75) };
                Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(295, 75) };
                frmInput.Controls.AddRange(new Control[] { new Label { Text = bstrText, Location = new System.Drawing.Point(10, 10), Width = 360 }, txtValue, btnOK, btnCancel });
                frmInput.AcceptButton = btnOK;
                frmInput.CancelButton = btnCancel;
                // Modal, so the GUI thread waits here for the user's answer.
                DialogResult enResult = frmInput.ShowDialog();
                // Cancel or closing the window gives back varDefault unchanged; only OK returns
                // the edited text.
                varResult = (enResult == DialogResult.OK) ? txtValue.Text : varDefault;
                return (enumSDKMessageBoxButton)enResult;
            }
        }

        private static MessageBoxIcon IconOf(enumSDKMessageBoxTypes enType)
        {
            // Type codes 1 to 3 map to Warning, Error and Question. Any other code, 0 included,
            // shows the Information icon.
            switch ((int)enType)
            {
                case 1: return MessageBoxIcon.Warning;
                case 2: return MessageBoxIcon.Error;
                case 3: return MessageBoxIcon.Question;
                default: return MessageBoxIcon.Information;
            }
        }
        #endregion
    }
}
