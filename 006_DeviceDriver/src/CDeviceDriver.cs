/*
 * Exposes a device's top-level objects, menus, device-type data and upload/download to the host,
 * mostly by forwarding calls to components such as _TLODataset, _ControlManagement,
 * _DeviceTypeInformation and _UploadDownloadHost. The OFC layer raises refresh events for a block.
 * Each event is resolved to a VM item, turned into a TLO name through SymbolicNames and applied to
 * the matching data item, but only once the online or offline initialisation flags allow it.
 * Native list and block-instance queries are answered against each block's online VM block and
 * return integer status codes. Shared state includes the block list, guarded by its SyncRoot, and
 * the handle map, guarded by a lock of its own. It also includes the initialisation flags and
 * events, which StopCommunication clears and the Wait methods read.
 */
namespace DeviceDriver
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.IO;
    using System.Reflection;
    using Module = global::Module;
    using System.Text;
    using System.Threading;
    using CoDIA.Infrastructure.Logging; 
    using SDKTYPELIBLib;
    using OFCMETADATALib;
    using System.Collections.Generic;
    
    public partial class CDeviceDriver : 
        DeviceDriverAccess.IDeviceDriver, ISDKModule, IEnumerable
    {
        /// <summary>
        /// Each TLO lookup here and in the next three members passes straight to _TLODataset, so
        /// they follow whatever rules that dataset applies to unknown ids. GetTLOValue and
        /// SetTLOValue further down build on GetTLOKind and GetTLOAttributeId.
        /// </summary>
        public virtual int GetTLOAttributeId(short tloId, short attributeIndex)
        {
            return _TLODataset.GetTLOAttributeId(tloId, attributeIndex);
        }

        public virtual IEnumerator GetTLOEnumerator()
        {
            return _TLODataset.GetTLOEnumerator();
        }

        public virtual Types.eTLOKind GetTLOKind(short tloId)
        {
            return _TLODataset.GetTLOKind(tloId);
        }

        public virtual string GetTLOName(short shTLO)
        {
            return _TLODataset.GetTLOName(shTLO);
        }

        /// <summary>
        /// Menu-item actions are handed unchanged to _ControlManagement together with the caller's
        /// callback. SetTLOValue reuses ValueMenuItemSetValue and passes a null callback.
        /// </summary>
        public virtual void AnyMenuItemEnterScope(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tChangeScopeCallback pCallback)
        {
            _ControlManagement.AnyMenuItemEnterScope(attributeId, enOnOffline, pCallback);
        }

        public virtual void AnyMenuItemExitScope(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tChangeScopeCallback pCallback)
        {
            _ControlManagement.AnyMenuItemExitScope(attributeId, enOnOffline, pCallback);
        }

        public virtual void MethodMenuItemExecute(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tMethodExecCallBack pCallback)
        {
            _ControlManagement.MethodMenuItemExecute(attributeId, enOnOffline, pCallback);
        }

        public virtual void ValueMenuItemSetValue(int attributeId, Types.eOnOfflineIdx enOnOffline, object value, Types.tSetValueCallBack pCallback)
        {
            _ControlManagement.ValueMenuItemSetValue(attributeId, enOnOffline, value, pCallback);
        }

        /// <summary>
        /// The device-type properties in this block are read-only views onto _DeviceTypeInformation
        /// and do no conversion or caching of their own.
        /// </summary>
        public virtual string DeviceTypeVersion
        {
            get
            {
                return _DeviceTypeInformation.DeviceTypeVersion;
            }
        }

        public virtual int ClassificationId
        {
            get
            {
                return _DeviceTypeInformation.ClassificationId;
            }
        }

        public virtual string ClassificationName
        {
            get
            {
                return _DeviceTypeInformation.ClassificationName;
            }
        }

        public virtual DateTime CompileDate
        {
            get
            {
                return _DeviceTypeInformation.CompileDate;
            }
        }

        public virtual uint DDRevisionId
        {
            get
            {
                return _DeviceTypeInformation.DDRevisionId;
            }
        }

        public virtual string DeviceName
        {
            get
            {
                return _DeviceTypeInformation.DeviceName;
            }
        }

        public virtual uint DeviceRevisionId
        {
            get
            {
                return _DeviceTypeInformation.DeviceRevisionId;
            }
        }

        public virtual uint DeviceTypeId
        {
            get
            {
                return _DeviceTypeInformation.DeviceTypeId;
            }
        }

        public virtual string Information
        {
            get
            {
                return _DeviceTypeInformation.Information;
            }
        }

        public virtual uint ManufacturerId
        {
            get
            {
                return _DeviceTypeInformation.ManufacturerId;
            }
        }

        public virtual string SubDeviceType
        {
            get
            {
                return _DeviceTypeInformation.SubDeviceType;
            }
        }

        public virtual string VendorName
        {
            get
            {
                return _DeviceTypeInformation.VendorName;
            }
        }

        public virtual void CancelUpDownload()
        {
            // Cancelling does nothing when no upload/download host exists, so callers need no
            // check of their own before initialisation.
            if (_UploadDownloadHost != null)
            {
                _UploadDownloadHost.Cancel();
            }
        }

        public virtual bool PerformDownloadToDevice()
        {
            // A download is attempted only when symbolic names are loaded, online initialisation
            // has finished and a host exists. In every other case false is returned without
            // contacting the device.
            if (!HasInitialisationErrors && _OnlineInitialisationComplete)
            {
                if (_UploadDownloadHost != null)
                {
                    return _UploadDownloadHost.Download();
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same gate as PerformDownloadToDevice and passes bCopyToOffline to the host
        /// unchanged.
        /// </summary>
        public virtual bool PerformUploadFromDevice(bool bCopyToOffline)
        {
            if (!HasInitialisationErrors && _OnlineInitialisationComplete)
            {
                if (_UploadDownloadHost != null)
                {
                    return _UploadDownloadHost.Upload(bCopyToOffline);
                }
            }
            return false;
        }

        /// <summary>
        /// This parameterless form behaves like PerformUploadFromDevice(true), so uploaded values
        /// are also copied into the offline dataset.
        /// </summary>
        public virtual bool PerformUploadFromDevice()
        {
            if (!HasInitialisationErrors && _OnlineInitialisationComplete)
            {
                if (_UploadDownloadHost != null)
                {
                    return _UploadDownloadHost.Upload(true);
                }
            }
            return false;
        }

        /// <summary>
        /// Persist Device Driver Internal State
        /// </summary>
        public virtual object CreatePersistency()
        {
            // Delegates to _Persistency, which also receives the SetDatasetModified calls made by
            // the list-editing methods below.
            return _Persistency.CreatePersistency();
        }

        public virtual void StopDeviceDriver()
        {
            
        }

        public virtual Types.IAttributeValueBase StartObserve(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tObserverCallBack pObserver, ref Types.tAttributeFlags attrflags, ref Types.tParamFlags paramflags)
        {
            // The observer is registered with the dataset before any initialisation check. The
            // caller therefore gets an attribute value and flags even when HasInitialisationErrors
            // is true; only the follow-up steps are skipped.
            Types.IAttributeValueBase attributeValue = _TLODataset.StartObserve(attributeId, enOnOffline, pObserver, ref attrflags, ref paramflags);
            if(!HasInitialisationErrors)
            {
                if (enOnOffline == Types.eOnOfflineIdx.kOnline)
                {
                    // Each online observer start asks for the online connection, and StopObserve
                    // makes the matching RequestOnlineConnection(false) call, so starts and stops
                    // need to stay paired.
                    RequestOnlineConnection(true);
                }
                else if(enOnOffline == Types.eOnOfflineIdx.kOffline)
                {
                    // For offline observers the owning TLO id is derived from the attribute id. A
                    // missing data item is logged and asserted rather than thrown.
                    short tloId = CTLODataset.GetTLOIdFromAttributeId(attributeId);
                    CTLODataItem tloDataItem = GetTLODataItem(tloId);

                    if(tloDataItem == null)
                    {
                        Log.Error(this, "Requested data item doesn't exist");
                        CAssertion.Fail("Requested data item doesn't exist");
                    }
                    else
                    {
                        tloDataItem.IsSingleStorage();
                    }
                }
            }
            return attributeValue;
        }

        public virtual void StopObserve(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tObserverCallBack pObserver)
        {
            // Unregistering and releasing the online request happen only when there are no
            // initialisation errors and the dataset exists; otherwise the call does nothing.
            if (!HasInitialisationErrors && _TLODataset != null)
            {
                _TLODataset.StopObserve(attributeId, enOnOffline, pObserver);

                if (enOnOffline == Types.eOnOfflineIdx.kOnline)
                {
                    RequestOnlineConnection(false);
                }
            }
        }

        public virtual Types.IAttributeValueBase TriggerObserve(int attributeId, Types.eOnOfflineIdx enOnOffline, out Types.tAttributeFlags attrflags, out Types.tParamFlags paramflags)
        {
            // Returns the attribute's current value without registering an observer, which is how
            // GetTLOValue performs a one-off read.
            return _TLODataset.TriggerObserve(attributeId, enOnOffline, out attrflags, out paramflags);
        }

        public virtual void LockGUI()
        {
        }

        public virtual SDKTYPELIBLib.enumSDKQueryDisconnectResult QueryDestroyModule(string moduleID)
        {
            // Every query is answered with kSDKCancel, whatever moduleID is passed.
            return SDKTYPELIBLib.enumSDKQueryDisconnectResult.kSDKCancel;
        }

        public virtual void UnlockGUI()
        {
        }

        public unsafe void onReadWriteBegins(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, sbyte* varname)
        {
        }

        /// <summary>
        /// Handles a variable change for one block. The DDS name is resolved to the block's VM
        /// item, a TLO name is built from it through symbolic names, and the matching data item is
        /// updated. Online events are acted on only after device initialisation and offline events
        /// only after offline initialisation; events arriving earlier are dropped without logging.
        /// </summary>
        public unsafe void onVariableRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, sbyte* varname)
        {
            CTLODataItemOFC dataItem;

            if (enOnOffline == Types.eOnOfflineIdx.kOnline)
            {
                if (_DeviceInitialisationComplete == true)
                {
                    //online
                    VMBlockItem* vmBlockItem = (VMBlockItem*)block.GetVariableByDDSName(varname, enOnOffline);
                    // Passing false as the second Update argument happens only on the online path;
                    // the offline branches call the one-argument form.
                    dataItem = GetDataItemOFC(block, vmBlockItem);
                    if (dataItem != null)
                    {
                        dataItem.Update(Types.eOnOfflineIdx.kOnline, false);
                    }
                    else
                    {
                        string strClass = "[ONLINE]";
                        string message = string.Format("{0} onVariableRefresh - ignored as CTLODataItemOFC for '{1}' isn't found.",
                            strClass, new string(varname));
                        Log.Error(this, message);
                        // A missing online item is logged as an error and asserted, whereas the
                        // menu and item refresh handlers below only warn.
                        CAssertion.Fail(message);
                    }
                }
            }
            else if (_OfflineInitialisationComplete)
            {
                // The two offline branches differ only in where kSelect goes. While an upload or
                // download is active it is in the first mask next to kDisplay; otherwise it joins
                // kReadOnly and kQuery in the second mask.
                if (_UploadDownloadHost.IsActive)
                {
                    VMBlockItem* vmBlockItem = (VMBlockItem*)block.GetVariableByDDSName(varname, enOnOffline);
                    dataItem = GetDataItemOFC(block, vmBlockItem);
                    if (dataItem != null)
                    {
                        dataItem.updateParamFlags((uint)Types.tParamFlags.kSelect | (uint)Types.tParamFlags.kDisplay, (uint)Types.tParamFlags.kQuery | (uint)Types.tParamFlags.kReadOnly);
                        dataItem.Update(enOnOffline);
                    }
                    else
                    {
                        // A missing offline item both fails the assertion and logs a warning.
                        CAssertion.Fail("onVariableRefresh - ignored as CTLODataItemOFC isn't found.");
                        Log.Warn(this, "[OFFLINE] onVariableRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                    }
                }
                else
                {
                    dataItem = GetDataItemOFC(block, (VMBlockItem*)block.GetVariableByDDSName(varname, enOnOffline));
                    if (dataItem != null)
                    {
                        dataItem.updateParamFlags((uint)Types.tParamFlags.kDisplay, (uint)Types.tParamFlags.kReadOnly | (uint)Types.tParamFlags.kSelect | (uint)Types.tParamFlags.kQuery);
                        dataItem.Update(enOnOffline);
                    }
                    else
                    {
                        CAssertion.Fail("onVariableRefresh - ignored as CTLODataItemOFC isn't found.");
                        Log.Warn(this, "[OFFLINE] onVariableRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                    }
                }
            }
        }

        public unsafe void onVariableValidityChange(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, sbyte* varname)
        {
            CAssertion.Fail("CDeviceDriver::onVariableValidityChange - not implemented.");
        }

        public unsafe void onMenuRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, sbyte* menuname)
        {
            // All refresh handlers from here on follow one pattern. CanHandleOfcEvents gates the
            // event by mode, the native item is found in the block, and a missing data item
            // produces only a warning whose text treats it as not yet initialised.
            if (CanHandleOfcEvents(enOnOffline))
            {
                VMBlockItem *vmBlockItem = (VMBlockItem*)block.GetMenuByDDSName(menuname, enOnOffline);
                CTLODataItemOFC dataItem = GetDataItemOFC(block, vmBlockItem);
                if (dataItem != null)
                {
                    dataItem.Update(enOnOffline);
                }
                else
                {
                    Log.Warn(this, "onMenuRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                }
            }
        }

        public unsafe void onMethodRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, sbyte* methodname)
        {
            if (CanHandleOfcEvents(enOnOffline))
            {
                VMBlockItem* vmBlockItem = (VMBlockItem*)block.GetMethodByDDSName(methodname, enOnOffline);
                CTLODataItemOFC dataItem = GetDataItemOFC(block, vmBlockItem);
                if (dataItem != null)
                {
                    dataItem.Update(enOnOffline);
                }
                else
                {
                    Log.Warn(this, "onMethodRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                }
            }
        }

        public void onReadWriteQueueEmpty(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline)
        {
            // The block answers the queue-empty event itself. WaitForAllBlockReadWriteQueueEmpty
            // and OnBlockReadWriteQueueEmpty track the state across all blocks.
            block.OnReadWriteQueueEmptyResponse();
        }

        public unsafe void onCollectionRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, uint itemId)
        {
            if (CanHandleOfcEvents(enOnOffline))
            {
                // Collections, item arrays, lists, axes, charts, files, graphs, grids, images,
                // waveforms and sources are all fetched by item id from the block's VM block for
                // the event's mode. Each is then cast to VMBlockItem* so a single GetDataItemOFC
                // overload can name it.
                VMCollection* vmCollection = Module.BlockGetCollection(block.GetVMBlock(enOnOffline), itemId);
                CTLODataItemOFC dataItem = GetDataItemOFC(block, (VMBlockItem*)vmCollection);
                if (dataItem != null)
                {
                    dataItem.Update(enOnOffline);
                }
                else
                {
                    Log.Warn(this, "onCollectionRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                }
            }
        }

        public unsafe void onItemArrayRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, uint itemId)
        {
            if (CanHandleOfcEvents(enOnOffline))
            {
                VMItemArray* vmItemArray = Module.BlockGetItemArray(block.GetVMBlock(enOnOffline), itemId);
                CTLODataItemOFC dataItem = GetDataItemOFC(block, (VMBlockItem*)vmItemArray);
                if (dataItem != null)
                {
                    dataItem.Update(enOnOffline);
                }
                else
                {
                    Log.Warn(this, "onItemArrayRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                }
            }
        }

        public void onParameterRestructure(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, uint itemId)
        {
            // Restructure events are handled exactly as parameter refreshes, with the mode gate
            // checked here before onParameterRefresh is called.
            if (CanHandleOfcEvents(enOnOffline))
            {
                //for now, will not consider the restructure info and just call the same method used by onParameterRefresh event
                onParameterRefresh(block, enOnOffline, itemId);
            }
        }

        public unsafe void onListRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, uint itemId)
        {
            if (CanHandleOfcEvents(enOnOffline))
            {
                VMList* vmList = Module.BlockGetList(block.GetVMBlock(enOnOffline), itemId);
                CTLODataItemOFC dataItem = GetDataItemOFC(block, (VMBlockItem*)vmList);
                if (dataItem != null)
                {
                    dataItem.Update(enOnOffline);
                }
                else
                {
                    Log.Warn(this, "onListRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                }
            }
        }

        public unsafe void onAxisRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, uint itemId)
        {
            if (CanHandleOfcEvents(enOnOffline))
            {
                VMAxis* vmAxis = Module.BlockGetAxis(block.GetVMBlock(enOnOffline), itemId);
                CTLODataItemOFC dataItem = GetDataItemOFC(block, (VMBlockItem*)vmAxis);
                if (dataItem != null)
                {
                    dataItem.Update(enOnOffline);
                }
                else
                {
                    Log.Warn(this, "onAxisRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                }
            }
        }

        public unsafe void onChartRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, uint itemId)
        {
            if (CanHandleOfcEvents(enOnOffline))
            {
                VMChart* vmChart = Module.BlockGetChart(block.GetVMBlock(enOnOffline), itemId);
                CTLODataItemOFC dataItem = GetDataItemOFC(block, (VMBlockItem*)vmChart);
                if (dataItem != null)
                {
                    dataItem.Update(enOnOffline);
                }
                else
                {
                    Log.Warn(this, "onChartRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                }
            }
        }

        public unsafe void onFileRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, uint itemId)
        {
            if (CanHandleOfcEvents(enOnOffline))
            {
                VMFile* vmFile = Module.BlockGetFile(block.GetVMBlock(enOnOffline), itemId);
                CTLODataItemOFC dataItem = GetDataItemOFC(block, (VMBlockItem*)vmFile);
                if (dataItem != null)
                {
                    dataItem.Update(enOnOffline);
                }
                else
                {
                    Log.Warn(this, "onFileRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                }
            }
        }

        public unsafe void onGraphRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, uint itemId)
        {
            if (CanHandleOfcEvents(enOnOffline))
            {
                VMGraph* vmGraph = Module.BlockGetGraph(block.GetVMBlock(enOnOffline), itemId);
                CTLODataItemOFC dataItem = GetDataItemOFC(block, (VMBlockItem*)vmGraph);
                if (dataItem != null)
                {
                    dataItem.Update(enOnOffline);
                }
                else
                {
                    Log.Warn(this, "onGraphRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                }
            }
        }

        public unsafe void onGridRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, uint itemId)
        {
            if (CanHandleOfcEvents(enOnOffline))
            {
                VMGrid* vmGrid = Module.BlockGetGrid(block.GetVMBlock(enOnOffline), itemId);
                CTLODataItemOFC dataItem = GetDataItemOFC(block, (VMBlockItem*)vmGrid);
                if (dataItem != null)
                {
                    dataItem.Update(enOnOffline);
                }
                else
                {
                    Log.Warn(this, "onGridRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                }
            }
        }

        public unsafe void onImageRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, uint itemId)
        {
            if (CanHandleOfcEvents(enOnOffline))
            {
                VMImage* vmImage = Module.BlockGetImage(block.GetVMBlock(enOnOffline), itemId);
                CTLODataItemOFC dataItem = GetDataItemOFC(block, (VMBlockItem*)vmImage);
                if (dataItem != null)
                {
                    dataItem.Update(enOnOffline);
                }
                else
                {
                    Log.Warn(this, "onImageRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                }
            }
        }

        public unsafe void onWaveFormRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, uint itemId)
        {
            if (CanHandleOfcEvents(enOnOffline))
            {
                VMWaveForm * vmWaveForm = Module.BlockGetWaveForm(block.GetVMBlock(enOnOffline), itemId);
                CTLODataItemOFC dataItem = GetDataItemOFC(block, (VMBlockItem*)vmWaveForm);
                if (dataItem != null)
                {
                    dataItem.Update(enOnOffline);
                }
                else
                {
                    Log.Warn(this, "onWaveFormRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                }
            }
        }

        public unsafe void onSourceRefresh(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, uint itemId)
        {
            if (CanHandleOfcEvents(enOnOffline))
            {
                VMSource* vmSource = Module.BlockGetSource(block.GetVMBlock(enOnOffline), itemId);
                CTLODataItemOFC dataItem = GetDataItemOFC(block, (VMBlockItem*)vmSource);
                if (dataItem != null)
                {
                    dataItem.Update(enOnOffline);
                }
                else
                {
                    Log.Warn(this, "onSourceRefresh - ignored as CTLODataItemOFC isn't initialized yet.");
                }
            }
        }

        public unsafe int get_block_instance_by_index(uint objectIndex, uint* instance)
        {
            // Only the low 16 bits of objectIndex are compared with each block's StartIndex. For
            // example, 0x00010005 becomes 5 and matches a block whose start index is 5.
            ushort blockOffset = (ushort)objectIndex;

            // The result is 0 when a block is found and -1 otherwise. *instance is cleared first,
            // so it reads 0 on a miss.
            int retVal = -1;
            *instance = 0;

            // The block list is walked under its SyncRoot, the same lock taken by the other block
            // walks in this class, so those walks never overlap.
            System.Threading.Monitor.Enter(_FFDeviceBlocks.SyncRoot);
            try
            {
                foreach (CFFDeviceBlock blockLoop in _FFDeviceBlocks)
                {
                    if (blockLoop.GetBlockInfo().StartIndex == blockOffset)
                    {
                        *instance = (uint)blockLoop.GetInstanceNumber();
                        retVal = 0;
                        break;
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(_FFDeviceBlocks.SyncRoot);
            }

            return retVal;
        }

        /// <summary>
        /// Counts the block instances that share the given DD item id; with two blocks of id 0x800
        /// and one of another id, *count becomes 2. The return value is always 0, even when no
        /// block matches.
        /// </summary>
        public unsafe int get_block_instance_count(uint blockId, uint* count)
        {
            System.Threading.Monitor.Enter(_FFDeviceBlocks.SyncRoot);
            try
            {
                uint instanceCount = 0;
                foreach (CFFDeviceBlock blockLoop in _FFDeviceBlocks)
                {
                    if (blockLoop.GetBlockInfo().DDItemId == blockId)
                    {
                        instanceCount++;
                    }
                }
                *count = instanceCount;
            }
            finally
            {
                System.Threading.Monitor.Exit(_FFDeviceBlocks.SyncRoot);
            }

            return 0; //success indication
        }

        /// <summary>
        /// Inserts into a list of the block's online VM block, whatever mode the caller works in.
        /// It returns 0 on success, 1802 when the online block is missing or the insertion is
        /// refused, and 1803 when the list id isn't found. The int index is cast to uint, so -1
        /// arrives as 4294967295.
        /// </summary>
        public unsafe int listInsertElement(CFFDeviceBlock ffBlock, uint list_id, int index, uint element)
        {
            CoDIA.Infrastructure.DesignByContract.DbC.RequireParameterNotNull(this, ffBlock);

            int ffError;
            VMBlock* vmOnlineBlock = ffBlock.GetVMBlock(Types.eOnOfflineIdx.kOnline);
            if (vmOnlineBlock != null)
            {
                VMList* vmList = Module.BlockGetList(vmOnlineBlock, list_id);
                if (vmList != null)
                {
                    ffError = 1802;

                    //insert the element
                    if (Module.ListInsertElement(vmList, (uint)index, vmOnlineBlock, element))
                    {
                        ffError = 0;

                        //throw the modified flag for needed lists
                        if (vmList->modified != 0)
                        {
                            // The dataset is marked modified only when the list's modified field
                            // is non-zero after the change, so lists that never set it leave
                            // persistency untouched.
                            SetDatasetModified();
                        }
                    }
                }
                else
                {
                    ffError = 1803;
                }
            }
            else
            {
                ffError = 1802;
            }

            return ffError;
        }

        /// <summary>
        /// Uses the same lookups as listInsertElement, but a refused deletion yields 1803 instead
        /// of 1802. Here 1802 means only that the online block is missing.
        /// </summary>
        public unsafe int listDeleteElement(CFFDeviceBlock ffBlock, uint list_id, int index)
        {
            CoDIA.Infrastructure.DesignByContract.DbC.RequireParameterNotNull(this, ffBlock);

            int ffError;
            VMBlock* vmOnlineBlock = ffBlock.GetVMBlock(Types.eOnOfflineIdx.kOnline);
            if (vmOnlineBlock != null)
            {
                VMList* vmList = Module.BlockGetList(vmOnlineBlock, list_id);
                if (vmList != null)
                {
                    if (Module.ListDeleteElement(vmList, (uint)index))
                    {
                        ffError = 0;

                        //throw the modified flag for needed lists
                        if (vmList->modified != 0)
                        {
                            SetDatasetModified();
                        }
                    }
                    else
                    {
                        ffError = 1803;
                    }
                }
                else
                {
                    ffError = 1803;
                }
            }
            else
            {
                ffError = 1802;
            }

            return ffError;
        }

        public unsafe int listReadElement(CFFDeviceBlock ffBlock, uint list_id,
            int index, uint subelement, uint subsubelement, EVAL_VAR_VALUE* out_elem_data)
        {
            CoDIA.Infrastructure.DesignByContract.DbC.RequireParameterNotNull(this, ffBlock);

            // Starts at 1803 and keeps it for a missing block, a missing list or a failed read;
            // only full success replaces it with 0. subelement and subsubelement reach
            // ListReadElement unchanged.
            int ffError = 1803;
            VMBlock* vmOnlineBlock = ffBlock.GetVMBlock(Types.eOnOfflineIdx.kOnline);
            if (vmOnlineBlock != null)
            {
                VMList* vmList = Module.BlockGetList(vmOnlineBlock, list_id);
                if (vmList != null)
                {
                    if (Module.ListReadElement(vmList, out_elem_data, (uint)index, vmOnlineBlock, subelement, subsubelement))
                    {
                        ffError = 0;
                    }
                }
            }
            return ffError;
        }

        public unsafe int listCountElement(CFFDeviceBlock ffBlock, uint list_id, uint* count)
        {
            CoDIA.Infrastructure.DesignByContract.DbC.RequireParameterNotNull(this, ffBlock);

            int ffError = 1803;
            VMBlock* vmOnlineBlock = ffBlock.GetVMBlock(Types.eOnOfflineIdx.kOnline);
            if (vmOnlineBlock != null)
            {
                VMList* vmList = Module.BlockGetList(vmOnlineBlock, list_id);
                if (vmList != null)
                {
                    *count = Module.ListCountElements(vmList);
                    ffError = 0;
                }
            }
            return ffError;
        }

        /// <summary>
        /// query observers
        /// </summary>
        public CObserverUpdateQueue GetObserverUpdateQueue()
        {
            // These accessors hand out the driver's own component instances, so callers work on
            // the same objects the driver uses.
            return _ObserverUpdateQueue;
        }

        /// <summary>
        /// The OFCInterpreter object
        /// </summary>
        public unsafe OFC_DDSWrapper* GetOFCInterpreter()
        {
            return _OFCInterpreter;
        }
        /// <summary>
        /// The TLODataset object
        /// </summary>
        public CTLODataset GetTLODataset()
        {
            return _TLODataset;
        }

        /// <summary>
        /// Configuration management
        /// </summary>
        public CConfiguration GetConfiguration()
        {
            return _Configuration;
        }

        /// <summary>
        /// DDLibrary management
        /// </summary>
        public CDDLibReaderFileSystem GetDDLibReaderFileSystem()
        {
            return _DDLibReaderFileSystem;
        }

        /// <summary>
        /// TLOAttributerFactoryOFC management
        /// </summary>
        public CTLOAttributeFactoryOFC GetTLOAttributeFactoryOFC()
        {
            return _TLOAttributeFactoryOFC;
        }
        /// <summary>
        /// FFCommunication management
        /// </summary>
        public CFFCommunication GetFFCommunication()
        {
            return _FFCommunication;
        }
        /// <summary>
        /// Dynamic update processing management
        /// </summary>
        public CDynamicUpdates GetDynamicUpdates()
        {
            return _DynamicUpdates;
        }

        /// <summary>
        /// ControlManagement
        /// </summary>
        public CControlManagement GetControlManagement()
        {
            return _ControlManagement;
        }

        /// <summary>
        /// MethodUIProvider
        /// </summary>
        public CMethodUIProvider GetMethodUIProvider()
        {
            return _MethodUIProvider;
        }

        public CSymbolicNames SymbolicNames
        {
            get
            {
                return _SymbolicNames;
            }
        }

        public CConnectionStateMonitor ConnectionState
        {
            get
            {
                return _ConnectionState;
            }
        }

        public bool HasInitialisationErrors
        {
            get
            {
                // Missing symbolic names are the only condition this property reports as an
                // initialisation error. The download, upload and observe paths all test it.
                return (_SymbolicNames == null) ? true : false;
            }
        }

        public bool IsOnlineInitialisationComplete
        {
            get
            {
                return _OnlineInitialisationComplete;
            }
        }

        public bool IsOfflineInitialisationComplete
        {
            get
            {
                return _OfflineInitialisationComplete;
            }
        }

        public bool IsUploadDownloadActive
        {
            get
            {
                return _UploadDownloadHost.IsActive;
            }
        }

        public void SetAnyDeviceInitialisationErrorsFlag()
        {
            _AnyDeviceInitialisationErrors = true;
        }

        public void ShowSymbolicNames(bool show)
        {
            // Nothing happens when symbolic names aren't loaded or the requested state equals the
            // current one, so repeated calls with the same value do no work.
            if (_SymbolicNames != null)
            {
                if (_ShowSymbolicNames != show)
                {
                    _ShowSymbolicNames = show;
                    System.Threading.Monitor.Enter(_FFDeviceBlocks.SyncRoot);
                    try
                    {
                        foreach (CFFDeviceBlock blockLoop in _FFDeviceBlocks)
                        {
                            //retrieve the root menu for this block
                            short tloId = _TLODataset.GetTLOId(blockLoop.GetBlockRootMenuName());
                            // Each block's root menu TLO is found by name, and id 0 means no such
                            // TLO. Items that aren't CTLODataItemOFC are skipped by the as-cast.
                            if (tloId != 0)
                            {
                                CTLODataItemOFC dataItemOFC = _TLODataset.GetDataItem(tloId) as CTLODataItemOFC;
                                if (dataItemOFC != null)
                                {
                                    //update the root menu items
                                    dataItemOFC.Update(Types.eOnOfflineIdx.kOnline, 0);
                                    dataItemOFC.TriggerObservers(0, Types.eOnOfflineIdx.kOnline, true, false); //display
                                    dataItemOFC.Update(Types.eOnOfflineIdx.kOffline, 0);
                                    dataItemOFC.TriggerObservers(0, Types.eOnOfflineIdx.kOffline, true, false); //display
                                }
                            }
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(_FFDeviceBlocks.SyncRoot);
                    }

                    // Labels are refreshed after the block lock has been released, so
                    // RefreshLabels runs without holding _FFDeviceBlocks.SyncRoot.
                    _TLODataset.RefreshLabels();
                }
            }
        }

        public bool ShowSymbolicNames()
        {
            return _ShowSymbolicNames;
        }

        public void ShowErrorMessage(string msg)
        {
            // The message is always logged but reaches the user only when the SDK manager
            // implements ISDKUserInteraction.
            Log.Warn(GetType().Name + ".ShowErrorMessage", msg);
            ((_SDKManager as ISDKUserInteraction))?.ErrorMessage(_strModuleId, msg);
        }

        public void ShowProgressBar(string label, short value, bool show)
        {
            bool bShowProgressOnInit = true;
            // The bar is shown when progress-on-initialisation is enabled or the communication
            // state isn't initializing. A null _FFCommunication makes the comparison true, so the
            // bar is shown then as well.
            if ((_progressBarOnInitialization == bShowProgressOnInit) ||
                (_FFCommunication?.iInitProgress != (int)EFFCommunicationState.eFFState_Initializing))
            {
                Log.Info(GetType().Name + ".ShowProgressBar", string.Format("{0} ({1},{2})", label, value, show));

                ISDKUserInteraction userInteraction = _SDKManager as ISDKUserInteraction;
                if (userInteraction != null)
                {
                    //keep track of the sampling time and update, filter rapid updates
                    bool bUpdate = _LastProgressValue != value;
                    if (!bUpdate)
                    {
                        DateTime now = DateTime.Now;
                        TimeSpan elapse = now.Subtract(_LastProgressUpdateTime);
                        TimeSpan irritationThreshold = System.TimeSpan.FromSeconds(4);
                        bUpdate = TimeSpan.Compare(elapse, irritationThreshold) > 0;
                    }
                    if (bUpdate)
                    {
                        userInteraction.ProgressBar(_strModuleId, label, value, show);
                        // Time and value are stored only when the bar actually updates, so a run
                        // of dropped calls keeps measuring from the last visible update.
                        _LastProgressUpdateTime = DateTime.Now;
                        _LastProgressValue = value;
                    }
                }
            }
        }

        public void SetDatasetModified()
        {
            // Called by listInsertElement and listDeleteElement when a list reports a
            // modification.
            _Persistency.SetDatasetModified();
        }

        /// <summary>
        /// Helper methods
        /// </summary>
        public void AddTLODataItem(CTLODataItem dataItem)
        {
            _TLODataset.AddDataItem(dataItem);
        }

        public bool HasTLODataItem(string strTLOName)
        {
            return _TLODataset.HasDataItem(strTLOName);
        }

        public CTLODataItem GetTLODataItem(short tloId)
        {
            return _TLODataset.GetDataItem(tloId);
        }
        public CTLODataItem GetTLODataItem(string strTLOName)
        {
            return _TLODataset.GetDataItem(strTLOName);
        }

        /// <summary>
        /// SymbolicNames builds the TLO name from the block and the VM item, and the data item is
        /// then resolved by that name. The next overload builds the name from the driver itself
        /// instead of a block.
        /// </summary>
        public unsafe CTLODataItemOFC GetDataItemOFC(CFFDeviceBlock block, VMBlockItem * pVMBlockItem)
        {
            string strTLOName = SymbolicNames.CreateTLOName(block, pVMBlockItem);
            return GetDataItemOFC(strTLOName);
        }

        public unsafe CTLODataItemOFC GetDataItemOFC(VMBlockItem* pVMBlockItem)
        {
            string strTLOName = SymbolicNames.CreateTLOName(this, pVMBlockItem);
            return GetDataItemOFC(strTLOName);
        }

        public Types.IAttributeValueBase GetTLOValue(string strTLOName, Types.eOnOfflineIdx enOnOffline)
        {
            // A value is returned only for a known static-attribute TLO that has a value
            // attribute. Any failed step returns null, and TLO id 0 and attribute id 0 both mean
            // not found.
            short TLOId = GetTLOId(strTLOName);
            if (TLOId == 0)
            {
                return null;
            }

            if (GetTLOKind(TLOId) != Types.eTLOKind.kStaticAttribute)
            {
                return null;
            }

            int attributeId = GetTLOAttributeId(TLOId, (short)Types.eAttributeIndex.kValue);
            if (attributeId == 0)
            {
                return null;
            }

            Types.tParamFlags enFlags = 0;
            Types.tAttributeFlags byFlags = 0;
            // The flags that TriggerObserve fills in are discarded; callers receive only the
            // value.
            return TriggerObserve(attributeId, enOnOffline, out byFlags, out enFlags);
        }

        public Types.IAttributeValueBase GetTLOValue(string strTLOName) //assume offline by default
        {
            // With no mode given, the offline dataset is read.
            return GetTLOValue(strTLOName, Types.eOnOfflineIdx.kOffline);
        }

        public bool SetTLOValue(string strTLOName, object value, Types.eOnOfflineIdx enOnOffline)
        {
            // Performs the same three lookups as GetTLOValue and returns false at the first one
            // that fails.
            short TLOId = GetTLOId(strTLOName);
            if (TLOId == 0)
            {
                return false;
            }

            if (GetTLOKind(TLOId) != Types.eTLOKind.kStaticAttribute)
            {
                return false;
            }

            int attributeId = GetTLOAttributeId(TLOId, (short)Types.eAttributeIndex.kValue);
            if (attributeId == 0)
            {
                return false;
            }

            // The set goes through the menu-item path with no callback, so true means the request
            // was passed on, not that the value was accepted.
            ValueMenuItemSetValue(attributeId, enOnOffline, value, null);
            return true;
        }

        public bool SetTLOValue(string strTLOName, object value) //assume values are set offline by default
        {
            // With no mode given, the value is written to the offline dataset.
            return SetTLOValue(strTLOName, value, Types.eOnOfflineIdx.kOffline);
        }

        public uint GetResponseCode(CFFCommunicationException ex)
        {
            // Both response-code methods check through DbC that _ResponseCodeBuilder exists before
            // delegating to it.
            CoDIA.Infrastructure.DesignByContract.DbC.RequireParameterNotNull(this, ex);
            CoDIA.Infrastructure.DesignByContract.DbC.Require(this, _ResponseCodeBuilder != null,
                "ResponseCodeBuilder isn't available");
            return _ResponseCodeBuilder.GetResponseCode(ex);
        }

        public unsafe sbyte* GetResponseCodeString(uint responseCode)
        {
            CoDIA.Infrastructure.DesignByContract.DbC.Require(this, _ResponseCodeBuilder != null,
                "ResponseCodeBuilder isn't available");
            return _ResponseCodeBuilder.GetResponseCodeString(responseCode);
        }

        public void InitializeOffline()
        {
        }

        public void AuditTrailVariableEvent(string strVarKey, string strMenuKey, string strFromValue, string strToValue)
        {
            // Audit events are sent only when the SDK manager implements ISDKAuditTrail and the
            // key resolves to a TLO id. An unknown key is logged as a warning and dropped.
            ISDKAuditTrail auditTrail = _SDKManager as ISDKAuditTrail;
            if (auditTrail != null)
            {
                if (GetTLOId(strVarKey) == 0)
                {
                    Log.Warn(this, string.Format("DeviceDriver::AuditTrailVariableEvent(): Unknown TLO '{0}'", strVarKey));
                }
                else
                {
                    auditTrail.AuditTrailVariableEvent(this, strVarKey, strMenuKey, strVarKey, strFromValue, strToValue);
                }
            }
        }

        public void AuditTrailFunctionEvent(string srtFuncKey, string strMenuKey, string strDisplay)
        {
            // Applies the same conditions as AuditTrailVariableEvent to function keys.
            ISDKAuditTrail auditTrail = _SDKManager as ISDKAuditTrail;
            if (auditTrail != null)
            {
                if (GetTLOId(srtFuncKey) == 0)
                {
                    Log.Warn(this, string.Format("DeviceDriver::AuditTrailVariableEvent(): Unknown TLO '{0}'", srtFuncKey));
                }
                else
                {
                    auditTrail.AuditTrailFunctionEvent(this, srtFuncKey, strMenuKey, strDisplay);
                }
            }
        }

        public bool IsFFDeviceBlockAllowed(CFFDeviceBlockInfo blockInfo)
        {
            //retrieve the configured blocks hashtable
            string strAllowedBlocks = _Configuration.GetString(_cfgKeyAllowedBlocks);
            if (strAllowedBlocks == null)
            {
                return true;
            }
            return CAllowedBlocks.IsFFDeviceBlockAllowed(strAllowedBlocks, blockInfo);
        }

        public ArrayList GetFFDeviceBlocks()
        {
            // Returns a new ArrayList holding the same block objects, so callers can change the
            // returned list without altering _FFDeviceBlocks.
            return new ArrayList(_FFDeviceBlocks);
        }

        public CFFDeviceBlock FindFFDeviceBlock(CFFDeviceBlockInfo blockInfo)
        {
            // A block matches only when both its DD item id and its start index equal those in
            // blockInfo. The first match is returned, or null when there is none.
            CFFDeviceBlock ffDeviceBlock = null;
            System.Threading.Monitor.Enter(_FFDeviceBlocks.SyncRoot);
            try
            {
                foreach (CFFDeviceBlock blockLoop in _FFDeviceBlocks)
                {
                    if ((blockInfo.DDItemId == blockLoop.GetBlockDDItemId()) &&
                        (blockInfo.StartIndex == blockLoop.GetBlockStartIndex()))
                    {
                        ffDeviceBlock = blockLoop;
                        break;
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(_FFDeviceBlocks.SyncRoot);
            }
            return ffDeviceBlock;
        }

        public CFFDeviceBlock GetFFDeviceBlock(int blockHandle)
        {
            // Lookup goes through GetBlockByHandle, so an unknown handle fails the assertion and
            // yields null.
            return GetBlockByHandle(blockHandle);
        }

        public bool WaitForOnlineInitialisation(int timeout)
        {
            // The wait's own result is ignored and the flag is returned instead, so a timed-out
            // wait still returns true if initialisation finished in the meantime.
            _OnlineInitialisationCompleteEvent.WaitOne(timeout, false);
            return _OnlineInitialisationComplete;
        }

        public bool WaitForOnlineInitialisation()
        {
            // Timeout.Infinite blocks until the event is set.
            return WaitForOnlineInitialisation(Timeout.Infinite);
        }

        public bool WaitForOfflineInitialisation(int timeout)
        {
            // Works like WaitForOnlineInitialisation, but for the offline flag and event.
            _OfflineInitialisationCompleteEvent.WaitOne(timeout, false);
            return _OfflineInitialisationComplete;
        }

        public bool WaitForOfflineInitialisation()
        {
            return WaitForOfflineInitialisation(Timeout.Infinite);
        }

        public bool WaitForAllBlockReadWriteQueueEmpty()
        {
            // When device initialisation isn't complete the method returns false at once and posts
            // nothing.
            if (_DeviceInitialisationComplete)
            {
                System.Threading.Monitor.Enter(_FFDeviceBlocks.SyncRoot);
                try
                {
                    //trigger read/write queue empty event
                    _AllBlockReadWriteQueueEmptyEventPending = true;
                    _AllBlockReadWriteQueueEmptyEvent.Reset();
                    foreach(CFFDeviceBlock blockLoop in _FFDeviceBlocks)
                    {
                        blockLoop.PostReadWriteQueueEmptyRequest();
                    }
                    // With no blocks no reply would ever arrive, so the event is set directly and
                    // the WaitOne below returns at once.
                    if (_FFDeviceBlocks.Count == 0)
                    {
                        _AllBlockReadWriteQueueEmptyEventPending = false;
                        _AllBlockReadWriteQueueEmptyEvent.Set();
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(_FFDeviceBlocks.SyncRoot);
                }
                // The wait happens after the lock is released, because OnBlockReadWriteQueueEmpty
                // needs that lock to signal. The result is the device initialisation flag, since
                // OnBlockReadWriteQueueEmpty also releases the wait once initialisation is no
                // longer complete.
                _AllBlockReadWriteQueueEmptyEvent.WaitOne();
                return _DeviceInitialisationComplete;
            }
            return false;
        }

        public void OnBlockReadWriteQueueEmpty(CFFDeviceBlock block)
        {
            if (_DeviceInitialisationComplete)
            {
                // Each report recounts all blocks rather than tracking which block replied. With
                // three blocks, a report that finds two empty queues does nothing, and the one
                // that finds all three sets the event.
                bool bSignalAllReadWriteQueueEmpty = false;
                System.Threading.Monitor.Enter(_FFDeviceBlocks.SyncRoot);
                try
                {
                    if (_AllBlockReadWriteQueueEmptyEventPending)
                    {
                        int blocksReadWriteQueueEmpty = 0;
                        foreach (CFFDeviceBlock blockLoop in _FFDeviceBlocks)
                        {
                            if (blockLoop.IsReadWriteQueueEmpty)
                            {
                                blocksReadWriteQueueEmpty++;
                            }
                        }

                        if (blocksReadWriteQueueEmpty == _FFDeviceBlocks.Count)
                        {
                            _AllBlockReadWriteQueueEmptyEventPending = false;
                            bSignalAllReadWriteQueueEmpty = true;
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(_FFDeviceBlocks.SyncRoot);
                }
                if (bSignalAllReadWriteQueueEmpty)
                {
                    // The event is set after the lock is released. As an AutoResetEvent, it
                    // releases one waiting thread and then resets.
                    _AllBlockReadWriteQueueEmptyEvent.Set();
                }
            }
            else if (_AllBlockReadWriteQueueEmptyEventPending == true)
            {
                // When device initialisation is no longer complete, a pending wait is released
                // here so the waiter doesn't block; WaitForAllBlockReadWriteQueueEmpty then
                // returns false.
                _AllBlockReadWriteQueueEmptyEventPending = false;
                _AllBlockReadWriteQueueEmptyEvent.Set();
            }
        }

        /// <summary>
        /// Helper methods to support the blocks
        /// </summary>
        public int GetDDSDeviceHandle(Types.eOnOfflineIdx enOnOffline)
        {
            int ddsDeviceHandle;

            // Any mode other than kOnline reads the offline handle, and SetDDSDeviceHandle follows
            // the same rule.
            if (enOnOffline == Types.eOnOfflineIdx.kOnline)
            {
                ddsDeviceHandle = _DDSDeviceHandleOnline;
            }
            else
            {
                ddsDeviceHandle = _DDSDeviceHandleOffline;
            }

            return ddsDeviceHandle;
        }

        public void SetDDSDeviceHandle(Types.eOnOfflineIdx enOnOffline, int deviceHandle)
        {
            if (enOnOffline == Types.eOnOfflineIdx.kOnline) 
            {
                _DDSDeviceHandleOnline = deviceHandle;
            }
            else
            {
                _DDSDeviceHandleOffline = deviceHandle;
            }
        }

        public CFFDeviceBlock GetBlockByHandle(int blockHandle)
        {
            CFFDeviceBlock ffDeviceBlock = null;
            System.Threading.Monitor.Enter(_BlockHandleMapping.SyncRoot);
            try
            {
                // HybridDictionary returns null for an unknown key, so an unknown handle fails the
                // assertion and null is returned. The message shows the handle in hex, for example
                // 255 as 0xff.
                ffDeviceBlock = _BlockHandleMapping[blockHandle] as CFFDeviceBlock;
                CAssertion.Assert(ffDeviceBlock != null, string.Format("GetBlockByHandle(): Invalid DDS block handle: 0x{0:x}", blockHandle));
            }
            finally
            {
                System.Threading.Monitor.Exit(_BlockHandleMapping.SyncRoot);
            }
            return ffDeviceBlock;
        }

        public void SetBlockByHandle(int blockHandle, CFFDeviceBlock block)
        {
            System.Threading.Monitor.Enter(_BlockHandleMapping.SyncRoot);
            try
            {
                // The indexer adds a new handle or replaces the block stored under an existing
                // one.
                _BlockHandleMapping[blockHandle] = block;
            }
            finally
            {
                System.Threading.Monitor.Exit(_BlockHandleMapping.SyncRoot);
            }
        }

        public bool Get_IsShowMenusNIView()
        {
            bool showNIView = false;
            //retrieve the configured menus setting
            string strShowMenus = _Configuration.GetString(_cfgKeyShowMenus);
            if (strShowMenus != null)
            {
                // The setting is lowered before comparison, so "NIView" and "niview" both enable
                // the view; a missing setting leaves it off.
                if (strShowMenus.ToLower().Equals(_cfgKeyShowNIView))
                {
                    showNIView = true;
                }
            }
            return showNIView;
        }

        /// <summary>
        /// Internal support methods
        /// </summary>
        private unsafe void GetShowMenusSetting(bool * showBlockMenus, bool * showDeviceMenus)
        {
            *showBlockMenus = false;
            *showDeviceMenus = false;

            //retrieve the configured menus setting
            string strShowMenus = _Configuration.GetString(_cfgKeyShowMenus);
            // "blocks" or "niview" show only block menus, and "devices" shows only device menus.
            // Any other value, including a missing setting read as empty, shows both. For example,
            // "Devices" is lowered to "devices" and gives device menus only.
            if (strShowMenus == null)
            {
                strShowMenus = string.Empty;
            }
            else
            {
                strShowMenus = strShowMenus.ToLower();
            }

            if (!_cfgKeyShowBlockMenus.Equals(strShowMenus) &&          //if not 'blocks'
                !_cfgKeyShowNIView.Equals(strShowMenus))             //or 'niview'
            {
                if (_cfgKeyShowDeviceMenus.Equals(strShowMenus))        //if 'devices'
                {
                    *showDeviceMenus = true;
                }
                else //any other setting
                {
                    *showBlockMenus = true;
                    *showDeviceMenus = true;
                }
            }
            else //'blocks' or 'niview' options
            {
                *showBlockMenus = true;
            }
        }

        private void OnPDTagChange(Types.IAttributeValueBase newValue, Types.tAttributeFlags byFlags, Types.tParamFlags enFlags, int shAttributeId, Types.eOnOfflineIdx enOnline)
        {
            // The new value is stored in the GUI item as a valid online value and its observers
            // are triggered; the incoming flags and attribute id are not used. OnDevIdChange does
            // the same for _GuiDevId.
            _GuiPdTag.setAttribute(newValue, (short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.kOnline, Types.tAttributeFlags.kValid);
            _GuiPdTag.TriggerObservers((short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.kOnline, true, false);
        }

        private void OnDevIdChange(Types.IAttributeValueBase newValue, Types.tAttributeFlags byFlags, Types.tParamFlags enFlags, int shAttributeId, Types.eOnOfflineIdx enOnline)
        {
            _GuiDevId.setAttribute(newValue, (short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.kOnline, Types.tAttributeFlags.kValid);
            _GuiDevId.TriggerObservers((short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.kOnline, true, false);
        }

        private void InitializeZippedLibSupport(string originalLibPath)
        {           
            //using a predefined lib filename convention
            string executingDir = System.Reflection.Assembly.GetExecutingAssembly().Location;
            executingDir = System.IO.Path.GetDirectoryName(executingDir);
            string zipLibPath = System.IO.Path.Combine(executingDir, _FFLibZipFileName);
            string zipLibCustomPath = System.IO.Path.Combine(executingDir, _FFLibCustomZipFileName);
            CZipFileAccessRedirectionProvider.Initialize(originalLibPath, zipLibPath, zipLibCustomPath);
        }

        private void StopCommunication()
        {
            // Initialisation is interrupted through ForceInterrupt before communication stops. The
            // flags and the online event are cleared before the second Interrupt call, so later
            // WaitForOnlineInitialisation calls wait instead of returning at once.
            if (_FFDeviceInitialisation != null)
            {
                _FFDeviceInitialisation.ForceInterrupt();
            }
            if (_FFCommunication != null)
            {
                _FFCommunication.Stop();
            }
            _DeviceInitialisationComplete = false;
            _OnlineInitialisationComplete = false;
            _OnlineInitialisationCompleteEvent.Reset();
            if (_FFDeviceInitialisation != null)
            {
                _FFDeviceInitialisation.Interrupt();
            }
            if (_DynamicUpdates != null)
            {
                _DynamicUpdates.StopProcessing();
            }

            // As the last step, the progress bar is hidden with an empty label and value 0.
            ShowProgressBar(string.Empty, 0, false);
        }

        private bool CanHandleOfcEvents(Types.eOnOfflineIdx enOnOffline)
        {
            // Online events depend on _DeviceInitialisationComplete, not
            // _OnlineInitialisationComplete, while offline events depend on
            // _OfflineInitialisationComplete.
            return enOnOffline == Types.eOnOfflineIdx.kOnline ? 
                _DeviceInitialisationComplete : _OfflineInitialisationComplete;
        }


        private void LoadUploadDownloadMenus(CFFDeviceBlock block, Types.eOnOfflineIdx enOnOffline, bool addToRootMenu)
        {
            string printMenuName = ((IUploadDownloadHost)_UploadDownloadHost).PrintMenuName;
            string uploadMenuName = ((IUploadDownloadHost)_UploadDownloadHost).UploadMenuName;
            string downloadMenuName = ((IUploadDownloadHost)_UploadDownloadHost).DownloadMenuName;
            // Each distinct menu is loaded once and the root menu is never loaded here. For
            // example, print "A", upload "A" and download "B" load A and B only.
            if (!printMenuName.Equals(CDeviceDriver._rootMenuName))
            {
                block.LoadDeviceLevelMenu(printMenuName, enOnOffline, addToRootMenu);
            }
            if (!uploadMenuName.Equals(CDeviceDriver._rootMenuName) && 
                !uploadMenuName.Equals(printMenuName))
            {
                block.LoadDeviceLevelMenu(uploadMenuName, enOnOffline, addToRootMenu);
            }
            if (!downloadMenuName.Equals(CDeviceDriver._rootMenuName) && 
                !downloadMenuName.Equals(printMenuName) && 
                !downloadMenuName.Equals(uploadMenuName))
            {
                block.LoadDeviceLevelMenu(downloadMenuName, enOnOffline, addToRootMenu);
            }
        }

        /// <summary>
        /// Static, so the count is shared by every driver instance in the process rather than kept
        /// per device.
        /// </summary>
        private static int _OFCInterpreter_ReferenceCount = 0;
        private Hashtable _PreInitializeTLOs;
        private CDeviceTypeInformation _DeviceTypeInformation;

        private ISDKManager _SDKManager;
        private ISDKCommServer _SDKCommServer;
        private unsafe OFC_DDSWrapper* _OFCInterpreter;

        private CTLODataset _TLODataset;
        private CTLOAttributeFactoryOFC _TLOAttributeFactoryOFC;
        private CObserverUpdateQueue _ObserverUpdateQueue;
        private CCallbackDispatcher _CallbackDispatcher;

        private CFFCommunication _FFCommunication;
        private CResponseCodeBuilder _ResponseCodeBuilder;
        private CFFDeviceInitialisation _FFDeviceInitialisation;
        private COfflineInitialisation _OfflineInitialisation;
        /// <summary>
        /// Block list whose SyncRoot guards the block walks in this class, including the
        /// queue-empty bookkeeping.
        /// </summary>
        private ArrayList _FFDeviceBlocks;
        /// <summary>
        /// Maps DDS block handles to blocks. Access is locked on its own SyncRoot, separate from
        /// the block list lock.
        /// </summary>
        private HybridDictionary _BlockHandleMapping;
        private CDynamicUpdates _DynamicUpdates;

        private CConfiguration _Configuration;
        private CControlManagement _ControlManagement;
        private CMethodUIProvider _MethodUIProvider;

        private CDDLibReaderFileSystem _DDLibReaderFileSystem;
        private CUploadDownloadHost _UploadDownloadHost;
        private CSymbolicNames _SymbolicNames;

        private string _strModuleId;
        private string _strSDKInitString;
        private string _strDeviceTypeDataPath;  // a.k.a. path to the .ddb file
        private string _strDDLibraryPath;       // a.k.a. path to directory containing .ff6 device type directories
        private CTLODataItemGeneric _RootMenu;

        //
        // Device specific special items
        //
        private CTLODataItemGeneric _GuiPdTag;
        private CTLODataItemGeneric _GuiDevId;

        private CPersistency _Persistency;
        private CConnectionStateMonitor _ConnectionState;

        /// <summary>
        /// Throttling state for ShowProgressBar: the time and value of the last update that was
        /// actually shown.
        /// </summary>
        private DateTime _LastProgressUpdateTime;
        private short _LastProgressValue;

        //initialisation flags
        private bool _AnyDeviceInitialisationErrors;
        private bool _DeviceInitialisationComplete;
        private bool _OnlineInitialisationComplete;
        private bool _OfflineInitialisationComplete;
        private bool _progressBarOnInitialization;
        /// <summary>
        /// Manual-reset events stay set once signalled, so every later waiter returns at once until
        /// StopCommunication resets the online event.
        /// </summary>
        private ManualResetEvent _OnlineInitialisationCompleteEvent;
        private ManualResetEvent _OfflineInitialisationCompleteEvent;
        /// <summary>
        /// Auto-reset, so each Set releases a single waiter;
        /// _AllBlockReadWriteQueueEmptyEventPending records whether such a wait is in progress.
        /// </summary>
        private AutoResetEvent _AllBlockReadWriteQueueEmptyEvent;
        private bool _AllBlockReadWriteQueueEmptyEventPending;

        private bool _ShowSymbolicNames;
        private bool _DeviceMenusLoaded;

        private int _DDSDeviceHandleOnline;                 //assign a device handle for online event lsn
        private int _DDSDeviceHandleOffline;                //assign a device handle for offline event lsn

        //Online Connection State
        private bool _RequestOnlineConnection;          //this flag is being set when an observer for an 
                                                        //online variable is started/stoped
        private int _OnlineRequestCounter;              //number of time an online connection has been requested

        private static string _varName_PdTag = "PdTag";
        private static string _varName_DevId = "DevId";
        private static string _varName_NodeAddress = "FFNodeAddress";
        private static string _varName_VfdTag = "VfdTag";
        private static string _varName_DatasetModified = "DD_DatasetModified";
        private static string _varNameAlias_DatasetModified = "isDatasetModified";
        private static string _varName_DatasetLockState = "DD_DatasetLockState";
        private static string _varNameAlias_DatasetLockState = "isDatasetLocked";
        private static string _varName_FdtUserLevel = "DD_FdtUserLevel";
        private static string _varNameAlias_FdtUserLevel = "UserLevel";
        private static string _varName_HostLocale = "DD_HostLocale";
        private static string _varName_IdentCheckResult = "FFIdentCheckResult";
        private static string _varName_FFLibVersion = "FFLibVersion";
        private static string _varName_FFCustomLibVersion = "FFCustomLibVersion";
        private static string _varName_ShowSymbolicNames = "DD_ShowSymbolicNames";
        private static string _varName_InvokeFunctionIdentifier = "DD_InvokeFunctionIdentifier";
        private static string _label_ShowSymbolicNames = "Symbolic Names";
        private static string _help_ShowSymbolicNames = "Toggle the display of Symbolic Names";
        private static string _varName_GuiPdTag = "GuiPdTag";
        private static string _label_GuiPdTag = "FF PD Tag";
        private static string _varName_GuiDevId = "GuiDevId";
        private static string _label_GuiDevId = "FF Device ID";
        private static string _varName_GuiDigitalValueFormat = "GuiDigitalValueFormat";
        private static string _rootMenuName = "root";
        private static string _rootMenuHelp = "Main Menu";
        private static string _pleaseWaitMenuName = "PleaseWaitMenu";
        private static string _pleaseWaitMenuLabel = "Please Wait...";
        private static string _pleaseWaitMenuErrorLabel = "Error, device wasn't reachable, try again later.";

        private static string _DDLibSubDirectory = "library\\";

        private static string _ConfigurationSchemaFile = "ConfigurationSchema.xml";
        private static string _ConfigurationFile = "ConfigurationFile.xml";
        private static string _FFLibZipFileName = "FFDeviceDriver_ff6.zip";
        private static string _FFLibCustomZipFileName = "FFDeviceDriver_ff6custom.zip";
        private static string _FFLibInfoFileName = "Zipped_FFLibInfo.xml";
        private static string _FFCustomLibInfoFileName = "FFCustomLibInfo.xml";

        //configuration settings
        private static string _cfgKeyAllowedBlocks = "ff-supported-blocks";
        private static string _cfgKeyShowMenus = "ff-show-menus";
        /// <summary>
        /// These values are compared with the lowered configuration setting, so they must stay
        /// lowercase to match.
        /// </summary>
        private static string _cfgKeyShowBlockMenus = "blocks";
        private static string _cfgKeyShowDeviceMenus = "devices";
        private static string _cfgKeyShowNIView = "niview";
        private static string _cfgKeyDynamicUpdateTime = "dynamic-update";
        private static string _cfgKeyStaticUpdateTime = "static-update";
        private static uint _defaultDynamicUpdateTime = 300; //dynamic update 300ms
        private static uint _defaultStaticUpdateTime = 2000; //static update 2000ms

        private static string _errMsg_SymFileLoad = "Symbolic Names aren't available.";
        private static string _InitializeOnlineDatasetProgressMessage = "Initializing Online Device...";
        private static string _InitializeOfflineDatasetProgressMessage = "Initializing Offline Device...";

        public static string _varSubString_MenuTop = ".MENU_TOP";
    }
}
