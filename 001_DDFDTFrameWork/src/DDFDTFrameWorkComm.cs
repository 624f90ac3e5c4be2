using System;
using System.Runtime.InteropServices;
using CWGenericBase;
using CodeWrights.Communication;
using CodeWrights.BaseDefinitions;
using DeviceDriverAccess;
using Types = DeviceDriverAccess.Types;
using CodeWrights.Communication.FFH1;
using CodeWrights.Tracer;
using System.Threading;

namespace DDFDTFrameWork
{
    /// <summary>
    /// Communication module for an FF H1 device DTM. It identifies the device by PD tag or node
    /// address, opens the connection, and runs upload and download on pool threads so they can be
    /// cancelled.
    /// </summary>
    [ComVisible(false)]
    public class DDFDTFrameWorkComm : CWBaseDeviceComm
    {
        #region Constructors
        
        public DDFDTFrameWorkComm()
        {
            // This DTM uses no addresses. However, the CWBaseDeviceComm base
            //    expects a bus address, so we just hand over a number, here
            BusAddress = 0L;
        }

        #endregion

        #region CWGenericBase

        protected override void OnInitialized()
        {
            // The handler is attached before the base initialization so that the change to
            // STATE_INITIALIZED is seen and the XML converter is set.
            DTMModule.Delegates.DelegateStateChanged +=
                new DelegateStateChanged(OnStateChange);

            // By default there will be multiple transactions performed in the scope of all
            // IDtmOnlineParameter method calls. This must be done in this
            // OnInitialized method, because it stores the information to the configuration
            // document, which is managed by CWBaseDeviceComm.OnInitialized
            Configuration.PerformTransactionsOnDisconnect = true;

            // Forward to Base Implementation
            base.OnInitialized();
        }

        private void OnStateChange(FDT_STATE oldState, FDT_STATE newState)
        {
            if (newState == FDT_STATE.STATE_INITIALIZED)
            {
                DTMModule.ActiveX.AddDelegate(new DelegateActiveXChange(OnActiveXChange));

                // The converter is replaced each time the DTM enters STATE_INITIALIZED, so every
                // connection uses an FF H1 converter.
                SetXMLConverter = new CWFFH1CommXmlConverter();
            }
            else if (oldState == FDT_STATE.STATE_CONNECTED &&
                     newState == FDT_STATE.STATE_ONLINE)
            {
                bool bDialogOpened = DTMModule.ActiveX.IsOnlineDialogOpened;
            }
        }

        /// <summary>
        /// Triggered by any change that is carried out on any activeX dialog.
        /// </summary>
        /// <param name="bOpened">True, if the dialog has been opened, false, if it has been closed.</param>
        /// <param name="functionId">ID of the function as in parent structure</param>
        /// <param name="instanceId">ID of the instance in the parent structure</param>
        /// <param name="nInstances">Number of the instance of the function that is opened</param>
        private void OnActiveXChange(bool bOpened, int functionId, string instanceId, int nInstances)
        {
            if (DTMModule.CurrentState == FDT_STATE.STATE_ONLINE)
            {
                var function = DTMModule.Functions.GetFunctionEntry(functionId);
                var dataSet = function.DataSet;
            }
        }

        #endregion

        /// <summary>
        /// Connection validation is a single SM Identify sent to the node address stored in the DD
        /// add-on variable. The zero arguments are passed through unchanged.
        /// </summary>
        public override bool GetValidationTransactions(ref TransactionQueue TValidation, ref CodeWrights.Communication.ITransactionCallback TCallback)
        {
            IDeviceDriver pDeviceDriver = (IDeviceDriver)GetDeviceDriver();
            short aTLOId = pDeviceDriver.GetTLOId("__DDC_ADDONS.0.NODE_ADDRESS");
            int nAttrID = pDeviceDriver.GetTLOAttributeId(aTLOId, (short)Types.eAttributeIndex.kValue);

            Types.tAttributeFlags pAttributeFlags;
            Types.tParamFlags pParamFlags;
            // This throws if the cast fails, so the device driver must implement ISimpleObserve
            // and the value must be an unsigned 16-bit attribute.
            Types.IAttributeValueBase value = ((ISimpleObserve)GetDeviceDriver()).TriggerObserve(nAttrID, Types.eOnOfflineIdx.NONE, out pAttributeFlags, out pParamFlags);

            Types.IAttrValueUnsignedInteger2 val = (Types.IAttrValueUnsignedInteger2)value;
            UInt16 nNodeAddress = val.GetValue();

            TValidation.Enqueue(new CWFFH1SmIdentifyTransaction((ushort)0, nNodeAddress, (ushort)0));

            return true;
        }

        #region GetUp/DownloadTransactions

        /// <summary>
        /// No transactions are queued. The upload runs on a pool thread and reports through
        /// OnUploadFinished with the same invokeID.
        /// </summary>
        public override void GetUploadTransactions(
            string invokeID,
            ref TransactionQueue TUpload,
            ref CodeWrights.Communication.ITransactionCallback TCallback)
        {
            lock (_UploadDownloadSyncObject)
            {
                // The flag is set before the work is queued, so a cancel that arrives before the
                // thread starts still sees an active operation.
                _UploadDownloadActive = true;
            }

            CallUpDownloadContainer container = new CallUpDownloadContainer(this, invokeID);
            // This returns at once. TUpload stays empty and TCallback is not used.
            ThreadPool.QueueUserWorkItem(new WaitCallback(execPerformUpload), container);
        }

        private static void execPerformUpload(object o)
        {
            CallUpDownloadContainer container = (CallUpDownloadContainer)o;

            // This blocks the pool thread until the driver finishes or is cancelled, and it runs
            // outside the lock so that a cancel can get in.
            bool bResult = container.GetDeviceDriver().PerformUploadFromDevice();

            lock (container.CommModule._UploadDownloadSyncObject)
            {
                // A cancelled run sends no finish event, because the host has already been told by
                // the cancel path.
                if (!container.CommModule._UploadDownloadCancelled)
                {
                    container.DtmModule.Events.OnUploadFinished(container.InvokeID, bResult);
                }

                // Both flags are reset under the lock, whatever the result, so the next upload or
                // download starts clean.
                container.CommModule._UploadDownloadCancelled =
                        false;
                container.CommModule._UploadDownloadActive =
                        false;
            }
        }

        /// <summary>
        /// This mirrors GetUploadTransactions. Both share one pair of flags, so only one transfer
        /// can be tracked at a time.
        /// </summary>
        public override void GetDownloadTransactions(
            string invokeID,
            ref TransactionQueue TDownload,
            ref CodeWrights.Communication.ITransactionCallback TCallback)
        {
            lock (_UploadDownloadSyncObject)
            {
                _UploadDownloadActive = true;
            }

            CallUpDownloadContainer container = new CallUpDownloadContainer(this, invokeID);
            ThreadPool.QueueUserWorkItem(new WaitCallback(execPerformDownload), container);
        }

        private static void execPerformDownload(object o)
        {
            CallUpDownloadContainer container = (CallUpDownloadContainer)o;

            bool bResult = container.GetDeviceDriver().PerformDownloadToDevice();

            lock (container.CommModule._UploadDownloadSyncObject)
            {
                // A cancelled download sends no OnDownloadFinished event.
                if (!container.CommModule._UploadDownloadCancelled)
                {
                    container.DtmModule.Events.OnDownloadFinished(container.InvokeID, bResult);
                }

                container.CommModule._UploadDownloadCancelled = false;
                container.CommModule._UploadDownloadActive = false;
            }
        }

        #endregion

        #region Cancel Command

        /// <summary>
        /// Cancel a thread, that is performing a complex operation.
        /// For the case, that there is no such thread, this package
        /// simply returns false.
        /// Note, that helper threads are non-locking, thus all classes
        /// performing such a complex operation have to be thread proof.
        /// 
        /// All threads will work with a copy of the original data, but
        /// return a result (both, result data and/or success bool).
        /// Threads will only write their result data, if it has not been
        /// canceled in the meantime.
        /// </summary>
        /// <param name="invokeId">The invoked id of the operation to cancel</param>
        /// <returns>true, if cancel was performed, or false, if it could not have been canceled</returns>
        protected override bool HandleIDtmOnlineParameter_CancelAction(string invokeId)
        {
            // Base transaction cancels are tried first. The upload or download flags are only
            // checked when the base found nothing to cancel.
            bool bCancelDone = base.HandleIDtmOnlineParameter_CancelAction(invokeId);
            if (!bCancelDone)
            {
                lock (_UploadDownloadSyncObject)
                {
                    // The method returns false when no transfer is running, so the host knows
                    // nothing was cancelled.
                    bCancelDone = _UploadDownloadActive;
                    // Only perform a cancel, when there is an operation to cancel
                    if (_UploadDownloadActive)
                    {
                        // The flag is set before the driver cancel, inside the same lock the
                        // worker uses, so the worker cannot send a finish event after it.
                        _UploadDownloadCancelled = true;
                        ((IDriverManagement)GetDeviceDriver()).CancelUpDownload();
                    }
                }
            }
            return bCancelDone;
        }

        #endregion

        public override void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
            // Only responses inside the start-connection block are handled. Other responses are
            // ignored.
            if (TInfo.TBlock.Type == TRANSACTION_TYPE.START_CONNECTION)
            {
                if (TInfo is CWFFH1SmIdentifyTransaction)
                {
                    CWFFH1SmIdentifyTransaction info = TInfo as CWFFH1SmIdentifyTransaction;

                    // Any negative reason code or communication error fails the whole connection
                    // block.
                    if (info.ReasonCode == FF_REASON_CODE.FF_RC_POSITIVE && info.CommError == COMM_ERROR.IEC_COMM_OK)
                    {
                        string strPDTag;

                        string strDevID = string.Empty;

                        short aTLOId = GetDeviceDriver().GetTLOId("__DDC_ADDONS.0.PD_TAG");
                        int nAttrID = GetDeviceDriver().GetTLOAttributeId(aTLOId, (short)Types.eAttributeIndex.kValue);

                        Types.tAttributeFlags pAttributeFlags;
                        Types.tParamFlags pParamFlags;
                        Types.IAttributeValueBase value = ((ISimpleObserve)GetDeviceDriver()).TriggerObserve(nAttrID, Types.eOnOfflineIdx.NONE, out pAttributeFlags, out pParamFlags);

                        Types.IParamValueString val = (Types.IParamValueString)value;
                        strPDTag = val.GetValueString();

                        // When there are no response entries, strDevID stays empty, DEV_ID is not
                        // written, and Initiate uses the stored PD tag.
                        if (info.ResponseEntries.Count > 0)
                        {
                            bool bFound = false;
                            foreach (CWFFH1SmIdentifyResponseEntry entry in info.ResponseEntries)
                            {
                                // An exact PD tag match wins over any later entry.
                                if (entry.PDTag == strPDTag)
                                {
                                    strDevID = entry.DevId;
                                    bFound = true;
                                    break;
                                }
                            }

                            // Fallback when no entry matches the stored tag. If no node address
                            // was requested, the first entry with a non-empty tag is adopted.
                            if (!bFound)
                            {
                                foreach (CWFFH1SmIdentifyResponseEntry entry in info.ResponseEntries)
                                {
                                    // If no node address was sent, any address is accepted from
                                    // identify transaction as predefined PD_Tag !
                                    // Otherwise only a device with defined node address is supported and
                                    // PD_Tag will be replaced by the one read from device
                                    if (info.NodeId == 0 && entry.PDTag != string.Empty)
                                    {
                                        strDevID = entry.DevId;
                                        strPDTag = entry.PDTag;

                                        // Store PD_TAG in DD variables
                                        aTLOId = GetDeviceDriver().GetTLOId("__DDC_ADDONS.0.PD_TAG");
                                        // Leaving the loop skips both the write and the wait, but
                                        // strPDTag is already replaced and is still used for
                                        // Initiate.
                                        if (aTLOId <= 0) break;
                                        nAttrID = GetDeviceDriver().GetTLOAttributeId(aTLOId, (short)Types.eAttributeIndex.kValue);
                                        if (nAttrID <= 0) break;

                                        // The event is created before the set call, so a callback
                                        // that runs synchronously can still signal it.
                                        _SetSignal = new AutoResetEvent(false);
                                        ((IControlManagement)GetDeviceDriver()).ValueMenuItemSetValue(nAttrID, Types.eOnOfflineIdx.NONE, strPDTag, new Types.tSetValueCallBack(SetValueCallback));
                                        // This waits with no timeout. It is released only by a
                                        // callback with Status NONE and the RECONCILE flag set,
                                        // otherwise the connection thread hangs.
                                        _SetSignal.WaitOne();
                                        _SetSignal = null;

                                        break;
                                    }

                                    // When a node address was given, or the entry's tag is empty,
                                    // each entry overwrites the previous one, so the last entry's
                                    // DevId and tag are used and each is written in turn.
                                    strDevID = entry.DevId;
                                    strPDTag = entry.PDTag;
                                    // Store PD_TAG in DD variables
                                    aTLOId = GetDeviceDriver().GetTLOId("__DDC_ADDONS.0.PD_TAG");
                                    if (aTLOId > 0)
                                    {
                                        nAttrID = GetDeviceDriver().GetTLOAttributeId(aTLOId, (short)Types.eAttributeIndex.kValue);
                                        if (nAttrID > 0)
                                        {
                                            _SetSignal = new AutoResetEvent(false);
                                            ((IControlManagement)GetDeviceDriver()).ValueMenuItemSetValue(nAttrID, Types.eOnOfflineIdx.NONE, strPDTag, new Types.tSetValueCallBack(SetValueCallback));
                                            _SetSignal.WaitOne();
                                            _SetSignal = null;
                                        }
                                    }
                                }
                            }

                            // DEV_ID is written as an ONLINE value without waiting. The callback
                            // ignores non-NONE status, so nothing is signalled.
                            aTLOId = GetDeviceDriver().GetTLOId("__DDC_ADDONS.0.DEV_ID");
                            if (aTLOId > 0)
                            {
                                nAttrID = GetDeviceDriver().GetTLOAttributeId(aTLOId, (short)Types.eAttributeIndex.kValue);
                                if (nAttrID > 0)
                                    ((IControlManagement)GetDeviceDriver()).ValueMenuItemSetValue(nAttrID, Types.eOnOfflineIdx.ONLINE, strDevID, new Types.tSetValueCallBack(SetValueCallback));
                            }
                        }

                        // Initiate is added to the same block, so it runs after Identify and uses
                        // the matched or adopted PD tag.
                        TInfo.TBlock.AddTransaction(GetInitiateTransaction(strPDTag));
                    }
                    else
                    {
                        TInfo.TBlock.BlockResult = BLOCK_RESULT.FAILED;

                        DTMModule.Events.OnErrorMessage("Connection to device couldn't be established");
                    }
                }
                else if (TInfo is CWFFH1FmsInitiateTransaction)
                {
                    CWFFH1FmsInitiateTransaction info = (CWFFH1FmsInitiateTransaction)TInfo;

                    // Success here requires exactly the APPLICATION and OTHER error class and code
                    // together with a successful transaction. Any other combination fails the
                    // block.
                    if (info.ErrorClass != FF_ERROR_CLASS.FF_ER_CLASS_APPLICATION ||
                         info.ErrorCode != FF_ERROR_CODE.FF_ER_CODE_OTHER ||
                         !info.TransactionSuccessful)
                    {
                        TInfo.TBlock.BlockResult = BLOCK_RESULT.FAILED;

                        DTMModule.Events.OnErrorMessage("Connection to device couldn't be established");
                    }
                }
            }
        }

        /// <summary>
        /// This builds an FMS Initiate from the PD tag, the VFD tag and the node address read from
        /// the DD add-on variables.
        /// </summary>
        private BaseTransactionInfo GetInitiateTransaction(string strPDTag)
        {
            string strVfdId;

            short aTLOId = GetDeviceDriver().GetTLOId("__DDC_ADDONS.0.VFD_TAG");
            int nAttrID = GetDeviceDriver().GetTLOAttributeId(aTLOId, (short)Types.eAttributeIndex.kValue);

            Types.tAttributeFlags pAttributeFlags;
            Types.tParamFlags pParamFlags;
            Types.IAttributeValueBase value = ((ISimpleObserve)GetDeviceDriver()).TriggerObserve(nAttrID, Types.eOnOfflineIdx.NONE, out pAttributeFlags, out pParamFlags);

            Types.IParamValueString val = (Types.IParamValueString)value;

            // This throws if the VFD tag value is null, because Trim is called on it directly.
            strVfdId = val.GetValueString();
            // Remove any leading and tailing padding characters (space or \0)
            // found in the string. This is CRC relevant!
            strVfdId = strVfdId.Trim().Trim(new char[] { '\0' });

            // The node address is read again, not cached, so Initiate always uses the current DD
            // value.
            aTLOId = GetDeviceDriver().GetTLOId("__DDC_ADDONS.0.NODE_ADDRESS");
            nAttrID = GetDeviceDriver().GetTLOAttributeId(aTLOId, (short)Types.eAttributeIndex.kValue);

            Types.IAttributeValueBase oNodeAddressAttr = ((ISimpleObserve)GetDeviceDriver()).TriggerObserve(nAttrID, Types.eOnOfflineIdx.NONE, out pAttributeFlags, out pParamFlags);

            Types.IAttrValueUnsignedInteger2 oNodeAddressValue = (Types.IAttrValueUnsignedInteger2)oNodeAddressAttr;

            UInt16 nNodeAddress = oNodeAddressValue.GetValue();

            return new CWFFH1FmsInitiateTransaction(FF_CONNECT_OPTION.FF_CO_UNDEFINED, strPDTag, (ushort)0, nNodeAddress, (ushort)0, strVfdId);
        }

        /// <summary>
        /// Non-null only while a PD tag write is waiting. SetValueCallback signals it, and it is
        /// reset to null after each wait.
        /// </summary>
        AutoResetEvent _SetSignal = null;

        private void SetValueCallback(// Value which is set
                                  Types.IAttributeValueBase value,
                                  // flags the attribute command from device description idata
            Types.tParamFlags flags,
                                  // ID of the attribute to set
                                  int Attr,
                                  // current state of the device (online/offline)
                                  Types.eOnOfflineIdx Status)
        {
            // Only NONE-status callbacks that carry the RECONCILE flag release the waiting write.
            // The null check covers callbacks that come after the wait ends.
            if (Status == Types.eOnOfflineIdx.NONE && _SetSignal != null)
            {
                if ((flags & Types.tParamFlags.RECONCILE) != 0)
                    _SetSignal.Set();
            }
        }

        #region Refactored members

        /// <summary>
        /// This convencience method returns the device driver for the $this channel
        /// </summary>
        /// <returns>The device driver object</returns>
        /// <remarks>
        /// This is a convenience delegate to the respective static method
        /// </remarks>
        private IDeviceDriver GetDeviceDriver()
        {
            return GetDeviceDriver(DTMModule);
        }

        /// <summary>
        /// This method encapsulates the access to the device driver
        /// encapsulated by the framework.
        /// This is one of the places that has to be changed when 
        /// new device drivers of a different type will be implemented.
        /// This method is implemented static to be usable by static
        /// classes like the upload and download implementations.
        /// </summary>
        internal static DeviceDriverAccess.IDeviceDriver GetDeviceDriver(object dtmModule)
        {
            // Returns null for any module that is not one of the two DD DTM types. Callers
            // dereference the result without a check.
            DeviceDriverAccess.IDeviceDriver pDeviceDriver = null;
            if (dtmModule is DDDeviceDTM)
                pDeviceDriver = ((DDDeviceDTM)dtmModule).DeviceDriver;
            else if (dtmModule is DDDeviceDTMWithoutOnlineDataDTM)
                pDeviceDriver = ((DDDeviceDTMWithoutOnlineDataDTM)dtmModule).DeviceDriver;
            return pDeviceDriver;
        }
        #endregion

        #region Global fields

        // These flags needs to be global here, in the communication object, 
        // because the Cancel may happen from a different thread.
        bool _UploadDownloadCancelled = false;
        /// <summary>
        /// Set by the Get*Transactions methods and cleared by the worker. It is read and written
        /// only under _UploadDownloadSyncObject.
        /// </summary>
        bool _UploadDownloadActive = false;
        /// <summary>
        /// Private lock shared by the request methods, the workers and the cancel path.
        /// </summary>
        object _UploadDownloadSyncObject = new object();

        #endregion
    }

    /// <summary>
    /// The ComContainer class is used to carry an object
    /// for comunication in a single container or parameter
    /// used in context with ThreadPool function calls.
    /// </summary>
    [ComVisible(false)]
    class CallUpDownloadContainer
    {
        /// <summary>
        /// Container used to store other class references needed by an
        /// upload or download.
        /// </summary>
        /// <param name="commModule">Communication module</param>
        /// <param name="invokeID">InvokeID of the started event</param>
        public CallUpDownloadContainer(
            DDFDTFrameWorkComm commModule,
            string invokeID)
        {
            // Upload and download workers need CommModule for the lock and the flags, so they must
            // use this constructor.
            CommModule = commModule;
            DtmModule = commModule.DTMModule;
            InvokeID = invokeID;
            // Job stays null here. The other constructors leave CommModule null, and the static
            // workers would throw on it.
            Job = null;
        }

        /// <summary>
        /// Container used to store other class references needed by an
        /// upload or download.
        /// </summary>
        /// <param name="job">Communication module</param>
        /// <param name="invokeID">InvokeID of the started event</param>
        public CallUpDownloadContainer(
            JobOnlineDocumentation job,
            string invokeID)
        {
            Job = job;
            DtmModule = job.DTMModule;
            InvokeID = invokeID;
            CommModule = null;
        }

        /// <summary>
        /// Container used to store other class references needed by an
        /// upload or download.
        /// </summary>
        /// <param name="dtmModule">Communication module</param>
        /// <param name="invokeID">InvokeID of the started event</param>
        public CallUpDownloadContainer(
            CWBaseDTM dtmModule,
            string invokeID)
        {
            DtmModule = dtmModule;
            InvokeID = invokeID;
            CommModule = null;
            Job = null;
        }

        /// <summary>
        /// Resolves the driver on the pool thread from DtmModule, so it returns null if the module
        /// is not a DD DTM.
        /// </summary>
        public DeviceDriverAccess.IDeviceDriver GetDeviceDriver()
        {
            return DDFDTFrameWorkComm.GetDeviceDriver(DtmModule);
        }

        public readonly DDFDTFrameWorkComm CommModule;
        public readonly CWBaseDTM DtmModule;
        public readonly string InvokeID;
        public readonly JobOnlineDocumentation Job;
    }
}
