/*
 * The driver of one device type ties the managed data set to the native DD services and to the
 * device connection. The constructor builds the managed parts and the host items, InitializeModule
 * hands over the SDK manager, and Initialize then loads the DD and starts the offline
 * initialisation. Online use is counted per observer: the first request starts communication and
 * the online initialisation. The blocks then report back until every block has read its initial
 * variables. Blocks are created once per block info and opened separately for the online and the
 * offline side. Callbacks from the DD services reach data items through the block and variable
 * name they pass.
 */
namespace DeviceDriver
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.IO;
    using System.Threading;
    using CoDIA.Infrastructure.Logging;
    using SDKTYPELIBLib;

    public partial class CDeviceDriver
    {
        #region Host items

        /// <summary>
        /// The host values the driver keeps for the DTM, the SDK manager and the GUI modules: own
        /// name first, then the names the other parts look them up by.
        /// </summary>
        private static string[][] _HostItemNames = new string[][]
        {
            new string[] { _varName_PdTag, "__DDC_ADDONS.0.PD_TAG" },
            new string[] { _varName_DevId, "__DDC_ADDONS.0.DEV_ID" },
            new string[] { _varName_VfdTag, "__DDC_ADDONS.0.VFD_TAG" },
            new string[] { _varName_NodeAddress, "__DDC_ADDONS.0.NODE_ADDRESS" },
            new string[] { _varName_DatasetModified, _varNameAlias_DatasetModified },
            new string[] { _varName_DatasetLockState, _varNameAlias_DatasetLockState, "__DDC__DATASETLOCKSTATE" },
            new string[] { _varName_FdtUserLevel, _varNameAlias_FdtUserLevel, "__DDC__FDTUserLevel" },
            new string[] { _varName_HostLocale, "__DDC_ADDONS.0.__DDC__HOSTLOCALE" },
            new string[] { _varName_IdentCheckResult },
            new string[] { _varName_FFLibVersion },
            new string[] { _varName_FFCustomLibVersion },
            new string[] { _varName_ShowSymbolicNames },
            new string[] { _varName_InvokeFunctionIdentifier, "__DDC__INVOKEFUNCTIONID", "__DDC_ADDONS.0.__DDC__INVOKEFUNCTIONID" },
            new string[] { _varName_GuiDigitalValueFormat },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_PDTAG },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_MethodName, "__DDC_ADDONS.0.__DDC__METHODGUI_METHODNAME" },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_MethodStatus, "__DDC_ADDONS.0.__DDC__METHODGUI_METHODSTATUS_ENUM" },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_GUIStatus, "__DDC_ADDONS.0.__DDC__METHODGUI_GUISTATUS_ENUM" },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_MethodAccessMode, "__DDC_ADDONS.0.__DDC__METHODGUI_METHOD_ACCESSMODE_ENUM" },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_ButtonBarAbort, "__DDC_ADDONS.0.__DDC__METHODGUI_BUTTONBARABORT_ENUM" },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_VisibleDialogElements, "__DDC_ADDONS.0.__DDC__METHODGUI_VISIBLEDIALOGELEMENTS" },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_Choices, "__DDC_ADDONS.0.__DDC__METHODGUI_CHOICES" },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_ChoicesResult, "__DDC_ADDONS.0.__DDC__METHODGUI_CHOICESRESULT" },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_MultiChoices, "__DDC_ADDONS.0.__DDC__METHODGUI_MULTI_CHOICES" },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_MultiChoicesResult, "__DDC_ADDONS.0.__DDC__METHODGUI_MULTI_CHOICESRESULT" },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_PromptMessage, "__DDC_ADDONS.0.__DDC__METHODGUI_PROMPTMESSAGE" },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_Icon, "__DDC_ADDONS.0.__DDC__METHODGUI_ICON_ENUM" },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_EditFieldVarName, "__DDC_ADDONS.0.__DDC__METHODGUI_EDITFIELD_VARNAME" },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_DialogButton1, "__DDC_ADDONS.0.__DDC__METHODGUI_DIALOGBUTTON1_ENUM" },
            new string[] { CMethodUIConstants._cstrVarName_MethodGUI_Menu, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU" },
            new string[] { CMethodUIConstants._cstrVarName_MethodExec_ValueString },
        };

        #endregion

        #region Construction

        /// <summary>
        /// Creates the driver of a device type with the managed parts of the driver (data set,
        /// host values, configuration, observer queue, DD library reader); nothing here needs the
        /// native DD services. <see cref="InitializeModule"/> and <see cref="Initialize"/> follow.
        /// </summary>
        public CDeviceDriver(DeviceDriverAccess.IDeviceType deviceType, string strDeviceTypeDataPath, string strDDLibraryPath)
        {
            // Copies the identity of the device type when one is given; with null, the information
            // keeps its defaults.
            _DeviceTypeInformation = new CDeviceTypeInformation();
            if (deviceType != null)
            {
                _DeviceTypeInformation.DeviceTypeVersion = deviceType.DeviceTypeVersion;
                _DeviceTypeInformation.DeviceName = deviceType.DeviceName;
                _DeviceTypeInformation.Information = deviceType.Information;
                _DeviceTypeInformation.ManufacturerId = deviceType.ManufacturerId;
                _DeviceTypeInformation.DeviceTypeId = deviceType.DeviceTypeId;
                _DeviceTypeInformation.DeviceRevisionId = deviceType.DeviceRevisionId;
                _DeviceTypeInformation.DDRevisionId = deviceType.DDRevisionId;
                _DeviceTypeInformation.SubDeviceType = deviceType.SubDeviceType;
                _DeviceTypeInformation.VendorName = deviceType.VendorName;
                _DeviceTypeInformation.ClassificationId = deviceType.ClassificationId;
                _DeviceTypeInformation.ClassificationName = deviceType.ClassificationName;
                _DeviceTypeInformation.CompileDate = deviceType.CompileDate;
            }
            _strDeviceTypeDataPath = strDeviceTypeDataPath;
            _strDDLibraryPath = strDDLibraryPath;

            // The configuration file is looked up next to the executing assembly, not in the data
            // paths; without it, no setting is present and defaults apply.
            string assemblyDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            _Configuration = new CConfiguration(Path.Combine(assemblyDir, _ConfigurationFile));
            _PreInitializeTLOs = new Hashtable();
            _TLODataset = new CTLODataset(this);
            _ObserverUpdateQueue = new CObserverUpdateQueue();
            // The observer queue is started right away, before any data item exists.
            _ObserverUpdateQueue.Start();
            _TLOAttributeFactoryOFC = new CTLOAttributeFactoryOFC(this);
            _ControlManagement = new CControlManagement(this);
            _MethodUIProvider = new CMethodUIProvider(this);
            _Persistency = new CPersistency(this);
            _ConnectionState = new CConnectionStateMonitor();
            _UploadDownloadHost = new CUploadDownloadHost(this);
            _ResponseCodeBuilder = new CResponseCodeBuilder();
            _FFDeviceBlocks = new ArrayList();
            _BlockHandleMapping = new HybridDictionary();
            _OnlineInitialisationCompleteEvent = new ManualResetEvent(false);
            _OfflineInitialisationCompleteEvent = new ManualResetEvent(false);
            _AllBlockReadWriteQueueEmptyEvent = new AutoResetEvent(false);
            // Progress on initialisation is on unless the setting is exactly "false", in any
            // letter case.
            _progressBarOnInitialization = !"false".Equals(_Configuration.GetString("progress-on-init"), StringComparison.OrdinalIgnoreCase);
            _DDSDeviceHandleOnline = -1;
            _DDSDeviceHandleOffline = -1;
            _DDLibReaderFileSystem = new CDDLibReaderFileSystem(strDDLibraryPath);
            _DynamicUpdates = new CDynamicUpdates(this, GetUpdateTime(_cfgKeyDynamicUpdateTime, _defaultDynamicUpdateTime), GetUpdateTime(_cfgKeyStaticUpdateTime, _defaultStaticUpdateTime));
            _OfflineInitialisation = new COfflineInitialisation(this);
            _CallbackDispatcher = CCallbackDispatcher.getInstance();

            // Host items are created last because they go into _TLODataset, which must exist by
            // then.
            CreateHostItems();
        }

        /// <summary>
        /// The SDK module hand-over: the manager for user interaction, audit trail and the
        /// communication object, the module id and the init string.
        /// </summary>
        public void InitializeModule(ISDKManager sdkManager, string strModuleId, string strSDKInitString)
        {
            // Only stores the values; the SDK manager is used later for error messages and for
            // creating the communication object.
            _SDKManager = sdkManager;
            _strModuleId = strModuleId;
            _strSDKInitString = strSDKInitString;
        }

        /// <summary>
        /// Loads the DD through the DD services, registers the symbolic names and starts the offline
        /// initialisation. Returns false (and the driver reports initialisation errors) when the DD
        /// services or the DD are not available.
        /// </summary>
        public bool Initialize()
        {
            // A failure while loading the DD services or the symbolic names is caught here. It is
            // logged, shown only when the SDK manager can interact with the user, and false is
            // returned before the offline initialisation starts.
            try
            {
                InitializeDDServices();
                _SymbolicNames = CSymbolicNames.GetAndRegisterDeviceTypeInstance(this);
            }
            catch (Exception ex)
            {
                Log.Error(this, _errMsg_SymFileLoad, ex);
                if (_SDKManager is ISDKUserInteraction)
                {
                    ShowErrorMessage(_errMsg_SymFileLoad);
                }
                return false;
            }
            _OfflineInitialisation.Initialize();
            return true;
        }

        private unsafe void InitializeDDServices()
        {
            // An interpreter is fetched for each driver, but the wrapper is initialised only when
            // this increment raises the count to 1.
            _OFCInterpreter = Module.GetDDSWrapper();
            if (Interlocked.Increment(ref _OFCInterpreter_ReferenceCount) == 1)
            {
                Module.DDSWrapperInitialise(_OFCInterpreter);
            }
            // Path.Combine with an empty second part returns the first part unchanged, so this is
            // the library path, or the empty string when none was given.
            string libraryPath = Path.Combine(_strDDLibraryPath ?? string.Empty, string.Empty);
            CStringWrapper path = new CStringWrapper(libraryPath);
            try
            {
                // The native string is released in finally, after the call has returned, whether
                // or not the call threw.
                Module.DDSWrapperSetLibraryPath(_OFCInterpreter, path.c_str());
            }
            finally
            {
                path.__dtor();
            }
            InitializeZippedLibSupport(libraryPath);
            // The dispatcher is registered last, once the library path and zipped library support
            // are set.
            Module.RegisterCallbackDispatcher(_OFCInterpreter);
        }

        /// <summary>
        /// A missing or non-numeric setting gives the default; a setting of "250" gives 250.
        /// </summary>
        private uint GetUpdateTime(string strKey, uint defaultTime)
        {
            uint time;
            return uint.TryParse(_Configuration.GetString(strKey), out time) ? time : defaultTime;
        }

        /// <summary>
        /// The first name is the item's own name; every further name is added as an alias for the
        /// same item, so a lookup by any of them finds it.
        /// </summary>
        private CTLODataItemGeneric CreateHostItem(string[] names, Types.eTLOKind kind)
        {
            CTLODataItemGeneric dataItem = new CTLODataItemGeneric();
            dataItem.InitializeDataItem(this, names[0], kind, true);
            _TLODataset.AddDataItem(dataItem);
            for (int i = 1; i < names.Length; i++)
            {
                _TLODataset.AddDataItemAlias(dataItem, names[i]);
            }
            return dataItem;
        }

        private void CreateHostItems()
        {
            foreach (string[] names in _HostItemNames)
            {
                CreateHostItem(names, Types.eTLOKind.kStaticAttribute);
            }
            // ShowSymbolicNames is one of the table's items, so the lookup finds it and the cast
            // to the generic item holds.
            CTLODataItemGeneric showSymbolicNames = (CTLODataItemGeneric)_TLODataset.GetDataItem(_varName_ShowSymbolicNames);
            showSymbolicNames.setAttribute(new CAttrValueString(_label_ShowSymbolicNames), (short)Types.eAttributeIndex.kLabel);
            showSymbolicNames.setAttribute(new CAttrValueString(_help_ShowSymbolicNames), (short)Types.eAttributeIndex.kHelp);
            _GuiPdTag = CreateHostItem(new string[] { _varName_GuiPdTag }, Types.eTLOKind.kStaticAttribute);
            _GuiPdTag.setAttribute(new CAttrValueString(_label_GuiPdTag), (short)Types.eAttributeIndex.kLabel);
            _GuiDevId = CreateHostItem(new string[] { _varName_GuiDevId }, Types.eTLOKind.kStaticAttribute);
            _GuiDevId.setAttribute(new CAttrValueString(_label_GuiDevId), (short)Types.eAttributeIndex.kLabel);
            // The root menu starts with an empty list of menu items, which AddToRootMenu appends
            // to.
            _RootMenu = CreateHostItem(new string[] { _rootMenuName }, Types.eTLOKind.TLO_MENU);
            _RootMenu.setAttribute(new CAttrValueString(_rootMenuHelp), (short)Types.eAttributeIndex.kHelp);
            _RootMenu.setAttribute(new CAttrValueMenuItems(), (short)Types.eAttributeIndex.kValue);
            CTLODataItemGeneric pleaseWait = CreateHostItem(new string[] { _pleaseWaitMenuName }, Types.eTLOKind.TLO_MENU);
            pleaseWait.setAttribute(new CAttrValueString(_pleaseWaitMenuLabel), (short)Types.eAttributeIndex.kLabel);
        }

        #endregion

        #region Data set access

        public virtual short GetTLOId(string strTLOName)
        {
            return _TLODataset.GetTLOId(strTLOName);
        }

        /// <summary>Enumerates the FF device blocks.</summary>
        public IEnumerator GetEnumerator()
        {
            return GetFFDeviceBlocks().GetEnumerator();
        }

        /// <summary>Lists an item in the driver's root menu.</summary>
        public void AddToRootMenu(CTLODataItem dataItem)
        {
            Types.tAttributeFlags flags = 0;
            // The list is read from the online side; CreateHostItems set it, so the cast finds a
            // list.
            CAttrValueMenuItems items = _RootMenu.getAttribute((short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.ONLINE, ref flags) as CAttrValueMenuItems;
            // Each added item becomes a reference holding its name, id and kind at the end of the
            // root menu's list.
            items.AddItem(new CAttrValueReference(dataItem.getTLOName(), dataItem.getTLOId(), dataItem.getTLOKind()), Types.eMenuItemQualifier.NONE);
            // Observers of the root menu's value are triggered after each addition.
            _RootMenu.TriggerObservers((short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.ONLINE, true, true);
        }

        /// <summary>
        /// Null when the name is unknown or names an item that is not DD-based.
        /// </summary>
        public CTLODataItemOFC GetDataItemOFC(string strTLOName)
        {
            return _TLODataset.GetDataItem(strTLOName) as CTLODataItemOFC;
        }

        #endregion

        #region Online connection

        /// <summary>
        /// Counts the online observers: the first starts communication with the device through the
        /// SDK's communication object, the last one stops it.
        /// </summary>
        public void RequestOnlineConnection(bool bRequest)
        {
            // The counter never goes below 0; request, request, release gives 1, 2, 1, and only
            // the first step starts anything.
            int count = _ConnectionState.Request(bRequest);
            _RequestOnlineConnection = count > 0;
            _OnlineRequestCounter = count;
            // Communication starts only on the step from 0 to 1. The comm object is created once
            // from the SDK manager; without one nothing starts, though the count still rises.
            if (bRequest && count == 1)
            {
                if (_SDKCommServer == null && _SDKManager != null)
                {
                    _SDKCommServer = _SDKManager.CreateCommunicationObject();
                }
                if (_SDKCommServer != null)
                {
                    StartCommunication(_SDKCommServer);
                }
            }
            else if (!bRequest && count == 0)
            {
                // Reached whenever a release leaves the count at 0, including a release when
                // nothing was requested.
                StopCommunication();
            }
        }

        /// <summary>Starts the FF communication and the online initialisation of the device.</summary>
        public void StartCommunication(ISDKCommServer commServer)
        {
            _SDKCommServer = commServer;
            // The FF communication object is created once and reused by later connections; its log
            // path comes from the configuration.
            if (_FFCommunication == null)
            {
                _FFCommunication = new CFFCommunication(commServer, _Configuration.GetString("communication-log"));
            }
            // Replies cached during an earlier connection's initialisation must not answer this one.
            _FFCommunication.ClearReadCache();
            _FFCommunication.Start();
            _ConnectionState.IsConnected = true;
            // A new online initialisation is created for every start of communication.
            _FFDeviceInitialisation = new CFFDeviceInitialisation(this);
            _FFDeviceInitialisation.Initialize();
        }

        /// <summary>Called by the online initialisation when it has ended: later reads no longer come from its read cache.</summary>
        public void OnOnlineInitialisationComplete(bool bSuccess)
        {
            // Set on success and failure alike.
            _FFCommunication.iInitProgress = (int)CFFCommunication.enInitProgress.AFTER_INIT;
            _DeviceInitialisationComplete = bSuccess;
            _OnlineInitialisationComplete = bSuccess;
            // The event is set on failure too, so waiters wake up and must check the flags;
            // dynamic updates start only on success.
            _OnlineInitialisationCompleteEvent.Set();
            if (bSuccess)
            {
                _DynamicUpdates.StartProcessing(_FFCommunication);
            }
        }

        #endregion

        #region Block handling

        /// <summary>
        /// Creates (or finds) the block of the block info, opens its side through the DD services
        /// and creates its TLOs.
        /// </summary>
        public CFFDeviceBlock AddFFDeviceBlock(CFFDeviceBlockInfo blockInfo, Types.eOnOfflineIdx enOnOffline)
        {
            // FindFFDeviceBlock decides whether the info already has a block; only a new block is
            // counted and added.
            CFFDeviceBlock block = FindFFDeviceBlock(blockInfo);
            if (block == null)
            {
                // The instance number counts the blocks already added with the same DD item id, so
                // the third block of one item id gets 2.
                int instance = 0;
                lock (_FFDeviceBlocks.SyncRoot)
                {
                    foreach (CFFDeviceBlock blockLoop in _FFDeviceBlocks)
                    {
                        if (blockLoop.GetBlockDDItemId() == blockInfo.DDItemId)
                        {
                            instance++;
                        }
                    }
                    block = new CFFDeviceBlock(this, blockInfo, instance);
                    _FFDeviceBlocks.Add(block);
                }
            }
            // Each side, online and offline, is opened once; a second call for a side already open
            // only returns the block.
            if (!block.IsInitialized(enOnOffline))
            {
                block.Open(enOnOffline);
                // The new handle is mapped and the block registered with the dispatcher before its
                // TLOs and menus are created.
                SetBlockByHandle(block.GetBlockHandle(enOnOffline), block);
                _CallbackDispatcher.registerBlock(this, block, enOnOffline);
                block.CreateTLOs(enOnOffline);
                // The last argument is true only for the offline side.
                LoadUploadDownloadMenus(block, enOnOffline, enOnOffline == Types.eOnOfflineIdx.OFFLINE);
            }
            return block;
        }

        public void OnBlockReadInitialVariablesComplete(CFFDeviceBlock block)
        {
            // Every block must have read its initial variables; an empty block list counts as all
            // read.
            bool bAllRead = true;
            lock (_FFDeviceBlocks.SyncRoot)
            {
                foreach (CFFDeviceBlock blockLoop in _FFDeviceBlocks)
                {
                    bAllRead &= blockLoop.AreInitialVariablesRead;
                }
            }
            // Completion is reported once: after a success _OnlineInitialisationComplete is true,
            // and later calls do nothing.
            if (bAllRead && !_OnlineInitialisationComplete)
            {
                OnOnlineInitialisationComplete(true);
            }
        }

        public void OnOfflineInitialisationComplete(bool bInterrupted)
        {
            // The event is set even when interrupted; the flag tells waiters whether the offline
            // data is complete.
            _OfflineInitialisationComplete = !bInterrupted;
            _OfflineInitialisationCompleteEvent.Set();
        }

        /// <summary>0 and the instance number of the block with the DD item id and tag; -1 if none.</summary>
        public unsafe int get_block_instance_by_tag(uint blockId, sbyte* blockTag, uint* instance)
        {
            // The tag is read as a null-terminated native string and compared case-sensitively;
            // the first block with a matching DD item id and tag wins.
            string tag = new string(blockTag);
            *instance = 0;
            lock (_FFDeviceBlocks.SyncRoot)
            {
                foreach (CFFDeviceBlock blockLoop in _FFDeviceBlocks)
                {
                    if (blockLoop.GetBlockDDItemId() == blockId && string.Equals(blockLoop.GetBlockTag(), tag))
                    {
                        *instance = (uint)blockLoop.GetInstanceNumber();
                        return 0;
                    }
                }
            }
            // No match gives -1, with *instance left at 0.
            return -1;
        }

        #endregion

        #region DD services events

        public unsafe void onParameterRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, uint itemId)
        {
            // Events for a side that CanHandleOfcEvents refuses are dropped.
            if (CanHandleOfcEvents(enOnOffline))
            {
                VMBlockItem* vmBlockItem = (VMBlockItem*)Module.BlockGetParameter(block.GetVMBlock(enOnOffline), itemId);
                // An unknown parameter and an item not created yet both end in the warning.
                CTLODataItemOFC dataItem = (vmBlockItem == null) ? null : GetDataItemOFC(block, vmBlockItem);
                if (dataItem != null)
                {
                    dataItem.Update(enOnOffline);
                }
                else
                {
                    Log.Warn(this, "onParameterRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                }
            }
        }

        /// <summary>A finished read or write (online the initial reads too): the variable's flags and value are refreshed.</summary>
        public unsafe void onReadWriteEnds(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, sbyte* varname)
        {
            // Online events are always handled, offline ones only when CanHandleOfcEvents allows;
            // the DDS variable name leads through the block to its item.
            CTLODataItemOFC dataItem = (enOnOffline == Types.eOnOfflineIdx.ONLINE || CanHandleOfcEvents(enOnOffline)) ? GetDataItemOFC(block, (VMBlockItem*)block.GetVariableByDDSName(varname, enOnOffline)) : null;
            if (dataItem != null)
            {
                dataItem.OnReadComplete(true, enOnOffline);
            }
        }

        public unsafe void onReadWriteError(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, sbyte* varname)
        {
            CTLODataItemOFC dataItem = (enOnOffline == Types.eOnOfflineIdx.ONLINE || CanHandleOfcEvents(enOnOffline)) ? GetDataItemOFC(block, (VMBlockItem*)block.GetVariableByDDSName(varname, enOnOffline)) : null;
            if (dataItem != null)
            {
                // The lookup is the same as in onReadWriteEnds; a failed read or write completes
                // the item with false and then marks a communication error.
                dataItem.OnReadComplete(false, enOnOffline);
                dataItem.SetComError(enOnOffline);
            }
        }

        #endregion
    }
}
