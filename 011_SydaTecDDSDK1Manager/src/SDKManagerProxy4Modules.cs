using System;
using Types = DeviceDriverAccess.Types;
using CodeWrights.BaseDefinitions;
using SDKTYPELIBLib;
using System.Xml.XPath;
using DeviceDriverAccess;
using CodeWrights.Tracer;

namespace SydaTec.DDSDK1Manager
{
    /// <summary>
    /// Class is a proxy to ensure ModuleID. Inited with modulID and calls the functions with modulID.
    /// Implements all ISDKxx interfaces with inherited modul. (old interfaces ISDKManager + (2) and ISDKUserInteraction + (1))
    /// </summary>
    public class SDKManagerProxy4Modules : ISDKManager, ISDKUserInteraction, ISDKOnlineRequest, ISDKDDProcessing, ISDKAuditTrail, ISDKInteractionMessageMediator
    {
        private DDSDKManager _DDDKManager;
        private ISDKManager _SDKManager;
        private ISDKDDProcessing _DDProcessing;
        private IDeviceDriver _DeviceDriver;
        private readonly string _strInstanceModuleId;
        private readonly ISDKModule _SDKModule;
        /// <summary>
        /// <c>SDKManagerProxy4Modules</c> needs Audit Trail information without touching the ISDKManager
        /// </summary>
        private AUDITTRAIL_STATE _eAuditTrailState;

        #region accessors

        /// <summary>
        /// Returns the InstanceModuleId for this proxy object
        /// </summary>
        public string InstanceModuleId
        {
            get { return _strInstanceModuleId; }
        }

        /// <summary>
        /// Requests the <c>ISDKModule</c> object from the Device Driver
        /// </summary>
        /// <returns>Requested <c>ISDKModule</c> from the </returns>
        public ISDKModule Module
        {
            get { return _SDKModule; }
        }

        #endregion

        /// <summary>
        /// Constructor is called from DD module with DDSDKManager, Module instanceID and Module.
        /// </summary>
        /// <param name="ddkManager"> AccessManager / DDSDKManager</param>
        /// <param name="deviceDriver">DD for requesting the SDKModule of the given instance</param>
        /// <param name="strInstanceModuleId"> DD module instance ID</param>
        /// <param name="pSDKModule"> SDKModule object</param>
        /// <param name="bIsAuditTrailActive"> If <c>true</c>, note that the ISDKManager is an <c>ISDKAuditTrail</c> object</param>
        public SDKManagerProxy4Modules(DDSDKManager ddkManager, IDeviceDriver deviceDriver, string strInstanceModuleId, ISDKModule pSDKModule, AUDITTRAIL_STATE bIsAuditTrailActive)
        {
            // Both fields refer to the same object. _SDKManager is used for interface forwarding
            // and _DDDKManager for AuditTrailHelper access.
            _SDKManager = ddkManager;
            _DDDKManager = ddkManager;
            _DeviceDriver = deviceDriver;
            _strInstanceModuleId = strInstanceModuleId;
            _SDKModule = pSDKModule;
            _DDProcessing = null;
            // The audit state is fixed for the whole life of the proxy. It decides which menu
            // executions are wrapped and whether audit events are forwarded.
            _eAuditTrailState = bIsAuditTrailActive;
        }

        #region implementation ISDK functions

        #region implementation ISDKManager functions
        public ISDKCommServer CreateCommunicationObject()
        {
            return _SDKManager.CreateCommunicationObject();
        }

        /// <summary>
        /// DDInformation for direct call
        /// </summary>
        public ISDKDDInformation DDInformation
        {
            get { return _SDKManager.DDInformation; }
        }

        /// <summary>
        /// DDProcessing: this proxy, which forwards to internalDDProcessing.
        /// </summary>
        public ISDKDDProcessing DDProcessing
        {
            // Returning this instead of the manager's object lets ExecuteMenuObject and the other
            // calls run through this proxy, so they are audited.
            get { return this; }
        }

        /// <summary>
        /// DDProcessing: _DDProcessing or  _SDKManager.DDProcessing.
        /// </summary>
        private ISDKDDProcessing internalDDProcessing
        {
            // The processing object is fetched from the manager on first use and then cached.
            // Because a null result is not cached, it is requested again on the next call.
            get
            {
                if (_DDProcessing == null)
                {
                    _DDProcessing = _SDKManager.DDProcessing;
                }

                return _DDProcessing;
            }
        }

        /// <summary>
        /// DestroyModul for direct call
        /// </summary>
        public enumSDKQueryDisconnectResult DestroyModule(string moduleID)
        {
            return _SDKManager.DestroyModule(moduleID);
        }

        /// <summary>
        /// FdtPrint for direct call
        /// </summary>
        public void FdtPrint(string xmlDocument, ISDKAsyncStatus pAsyncStatus)
        {
            _SDKManager.FdtPrint(xmlDocument, pAsyncStatus);
        }

        /// <summary>
        /// GetInstanceRelatedPath for direct call
        /// </summary>
        public string GetInstanceRelatedPath()
        {
            return _SDKManager.GetInstanceRelatedPath();
        }

        /// <summary>
        /// GetObjectID for direct call
        /// </summary>
        public ISDKDDObjectID GetObjectID(enumSDKAccessType enAccessType, string bstrVarName)
        {
            return _SDKManager.GetObjectID(enAccessType, bstrVarName);
        }

        /// <summary>
        /// GetObjectObserver for direct call
        /// </summary>
        public ISDKObjectObserver GetObjectObserver(ISDKDDObjectID pDDObject)
        {
            return _SDKManager.GetObjectObserver(pDDObject);
        }

        /// <summary>
        /// GetProjectRelatedPath for direct call
        /// </summary>
        public string GetProjectRelatedPath()
        {
            return _SDKManager.GetProjectRelatedPath();
        }

        /// <summary>
        /// LockGUI for direct call
        /// </summary>
        public void LockGUI()
        {
            // nothing to do atm
        }

        /// <summary>
        /// Print for direct call
        /// </summary>
        public void Print(object PrintData, int lType, ISDKAsyncStatus pAsyncStatus)
        {
            // must not call _SDKManager.Print(), because it is obsolete since FDT 1.2
        }

        /// <summary>
        /// RequestModule for direct call
        /// </summary>
        public void RequestModule(string moduleID, ISDKAsyncStatus pSDKAsyncObject)
        {
            _SDKManager.RequestModule(moduleID, pSDKAsyncObject);
        }

        /// <summary>
        /// UnlockGUI for direct call
        /// </summary>
        public void UnlockGUI()
        {
            // nothing to do atm
        }

        #endregion

        #region implementation ISDKUserInteraction functions
        /// <summary>
        /// MessageBox for direct call
        /// </summary>
        public enumSDKMessageBoxButton MessageBox(string moduleID, string bstrText, enumSDKMessageBoxTypes enType, enumSDKMessageBoxButtonGroup enButtons, enumSDKMessageBoxButton enDefault)
        {
            // If the manager does not implement ISDKUserInteraction, no dialog is shown and the
            // button result is 0.
            enumSDKMessageBoxButton resultButton = 0;
            if (_SDKManager is ISDKUserInteraction)
            {
                resultButton = ((ISDKUserInteraction)_SDKManager).MessageBox(moduleID, bstrText, enType, enButtons, enDefault);
            }

            return resultButton;
        }

        /// <summary>
        /// ProgressBar for direct call
        /// </summary>
        public void ProgressBar(string moduleID, string bstrTitle, short sValue, bool bShow)
        {
            if (_SDKManager is ISDKUserInteraction)
            {
                ((ISDKUserInteraction)_SDKManager).ProgressBar(moduleID, bstrTitle, sValue, bShow);
            }
        }

        /// <summary>
        /// ErrorMessage forwarded to DD Module via SDKManager
        /// </summary>
        public void ErrorMessage(string moduleID, string bstrErrorText)
        {
            if (_SDKManager is ISDKUserInteraction)
            {
                ((ISDKUserInteraction)_SDKManager).ErrorMessage(moduleID, bstrErrorText);
            }
        }

        /// <summary>
        /// PrivateDialogEnabled forwarded to DD Module via SDKManager
        /// </summary>
        public bool PrivateDialogEnabled()
        {
            bool result = false;
            if (_SDKManager is ISDKUserInteraction)
            {
                result = ((ISDKUserInteraction)_SDKManager).PrivateDialogEnabled();
            }

            return result;
        }

        public enumSDKMessageBoxButton InputBox(string moduleID, string bstrText, enumSDKMessageBoxTypes enType, enumSDKMessageBoxButtonGroup enButtons, enumSDKMessageBoxButton enDefault, object varDefault, out object varResult)
        {
            {
                // The out value must be assigned on every path, so it starts as null for the case
                // where no dialog is shown.
                varResult = null;
                enumSDKMessageBoxButton resultButton = 0;
                if (_SDKManager is ISDKUserInteraction)
                {
                    resultButton = ((ISDKUserInteraction)_SDKManager).InputBox(moduleID, bstrText, enType, enButtons, enDefault, varDefault, out varResult);
                }

                return resultButton;
            }
        }
        #endregion

        #region implementation ISDKOnlineRequest functions

        /// <summary>
        /// RequestOnlineConnection forwarded to DD Module instance via SDKManager
        /// </summary>
        public void RequestOnlineConnection(string bstrModuleId, bool bRequestsOnlineConnection, ISDKAsyncStatus pAsyncStatus)
        {
            if (_SDKManager is ISDKOnlineRequest)
            {
                ((ISDKOnlineRequest)_SDKManager).RequestOnlineConnection(bstrModuleId, bRequestsOnlineConnection, pAsyncStatus);
            }
        }
        #endregion

        #region implementation ISDKDDProcessing functions
        /// <summary>
        /// StartMenu for direct call 
        /// </summary>
        public void StartMenu(ISDKDDObjectID pMenuID, ISDKAsyncStatus pAsyncStatus)
        {
            // Nothing to do with SDKManager
            this.internalDDProcessing.StartMenu(pMenuID, pAsyncStatus);
        }


        /// <summary>
        /// EnterMenuObject for direct call 
        /// </summary>
        public void EnterMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.EnterMenuObject(pMenuID, pElementID, pAsyncStatus);
        }

        /// <summary>
        /// ExecuteMenuObject for direct call 
        /// </summary>
        public void ExecuteMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus)
        {
            // modStatus starts as the caller's status, so when no audit condition matches, the
            // call below is forwarded with the original status object unchanged.
            ISDKAsyncStatus modStatus = pAsyncStatus;

            #region start AuditTrail informations?
            // start AuditTrailVariableEvent
            bool bStartAuditTrail;
            // Decides whether this call is audited at all. ReadAndWrite audits every element,
            // ReadOnly audits only elements whose access mode is SDK_READ, and any other state,
            // including DontAuditTrail, audits nothing.
            switch (this._eAuditTrailState)
            {
                case AUDITTRAIL_STATE.AuditTrailEventForReadAndWrite:
                    bStartAuditTrail = true;
                    break;
                case AUDITTRAIL_STATE.AuditTrailEventForReadOnly:
                    bStartAuditTrail = pElementID.AccessMode == enumSDKAccessType.SDK_READ;
                    break;
                default:
                    bStartAuditTrail = false;
                    break;
            }

            // AuditTrail values from now
            if ((pMenuID is SDKDDObjectID)
                && (pElementID is SDKDDObjectID)
                && bStartAuditTrail)
            {
                SDKDDObjectID sdkDDObjectIDVar = (SDKDDObjectID)pElementID;
                SDKDDObjectID sdkDDObjectIDMenu = (SDKDDObjectID)pMenuID;

                // Was NewValue given as value or X? 
                // Write values from the menu have to provide a correct value
                // Problem: with "X" the value is NULL;
                if (NewValue != null)
                {
                    #region old value needed
                    // The old value is read from the online side for SDK_READ elements and from
                    // the offline side otherwise, so the logged "from" value matches the side the
                    // access mode refers to.
                    Types.eOnOfflineIdx eOnoffLine = (pElementID.AccessMode == enumSDKAccessType.SDK_READ) ? Types.eOnOfflineIdx.eOnline : Types.eOnOfflineIdx.eOffline;
                    Types.tAttributeFlags attrib;
                    Types.tParamFlags parmFlags;
                    // The element ID is converted with Convert.ToInt16, so an ID outside the Int16
                    // range throws OverflowException here, before ExecuteMenuObject is reached.
                    int iAttrId = _DeviceDriver.GetTLOAttributeId(System.Convert.ToInt16(pElementID.ID), (short)caParamAttributeOffsets.caValueOffset);    // TLO_VALUE

                    // if Variable is not a function => __DDC_INVOKEFUNCTIONID, get old value
                    if (!sdkDDObjectIDVar.Name.Equals("__DDC__INVOKEFUNCTIONID"))
                    {
                        // using TriggerObserve (not changing, just requestint)
                        // of the old (current) value after entering the Menuitem
                        Types.IAttributeValueBase oldValue = _DeviceDriver.TriggerObserve(iAttrId, eOnoffLine, out attrib, out parmFlags);
                        // Only single-value attributes produce a readable old value. For any other
                        // attribute type, including null, no wrapper is created and the write goes
                        // through without an audit entry.
                        if (oldValue is Types.IAttrValueSingleValueBase)
                        {
                            string strOldValue = ((Types.IAttrValueSingleValueBase)oldValue).GetValueString();
                            // The new value is captured as text now, before the write. The entry
                            // itself is only added later, when the wrapper's Status setter
                            // receives a success value.
                            modStatus = new SDKManagerProxyAsyncStatus(this, pAsyncStatus, this._DDDKManager.AuditTrailHelper, sdkDDObjectIDVar.Name, sdkDDObjectIDMenu.Name, strOldValue, NewValue.ToString());
                        }
                    }
                    #endregion
                }
                else
                {
                    #region old value is not available ('X' was pressed); OK for minor events
                    // start AuditTrailFunctionEvent
                    if (this._DDDKManager.AuditTrailHelper != null)
                    {
                        // Example: menu "M1" and element "F1" give the start text "M1\F1 Start".
                        // The wrapper later writes the matching "M1\F1 End (success)" or "M1\F1
                        // End (error)" to close the sequence.
                        string strStartText = sdkDDObjectIDMenu.Name + "\\" + sdkDDObjectIDVar.Name + " Start";
                        SDKAuditTrailData auditTrailData = new SDKAuditTrailData(sdkDDObjectIDVar.Name, sdkDDObjectIDMenu.Name, strStartText);
                        this._DDDKManager.AuditTrailHelper.AddAndStartSequence(auditTrailData);
                    }

                    // The wrapper is created even when AuditTrailHelper is null. It still forwards
                    // every status value, but it writes no start or end entry in that case.
                    modStatus = new SDKManagerProxyAsyncStatus(this, pAsyncStatus, this._DDDKManager.AuditTrailHelper, sdkDDObjectIDVar.Name, sdkDDObjectIDMenu.Name);
                    #endregion
                }
            }
            #endregion

            // Now call internalDDProcessing.ExecuteMenuObject  
            internalDDProcessing.ExecuteMenuObject(pMenuID, pElementID, NewValue, modStatus);
        }

        /// <summary>
        /// ExitMenuObject for direct call 
        /// </summary>
        public void ExitMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitMenuObject(pMenuID, pElementID, pAsyncStatus);
        }

        /// <summary>
        /// ExitMenu for direct call 
        /// </summary>
        public void ExitMenu(ISDKDDObjectID pMenuID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitMenu(pMenuID, pAsyncStatus);
        }

        /// <summary>
        /// StartWriteAsOne for direct call 
        /// </summary>
        public void StartWriteAsOne(ISDKDDObjectID pWriteAsOneID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.StartWriteAsOne(pWriteAsOneID, pAsyncStatus);
        }

        /// <summary>
        /// ExitWriteAsOne for direct call 
        /// </summary>
        public void ExitWriteAsOne(ISDKDDObjectID pWriteAsOneID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitWriteAsOne(pWriteAsOneID, pAsyncStatus);
        }

        /// <summary>
        /// ExitWriteAsOneObject for direct call 
        /// </summary>
        public void ExitWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitWriteAsOneObject(pWriteAsOneID, pElementID, pAsyncStatus);
        }

        /// <summary>
        /// ExecuteEditDisplayObject for direct call 
        /// </summary>
        public void ExecuteEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExecuteEditDisplayObject(pEditDisplayID, pElementID, NewValue, pAsyncStatus);
        }

        /// <summary>
        /// GetDDObjectIDFromName for direct call 
        /// </summary>
        public ISDKDDObjectID GetDDObjectIDFromName(enumSDKAccessType AccessMode, string ObjectName)
        {
            return internalDDProcessing.GetDDObjectIDFromName(AccessMode, ObjectName);
        }

        /// <summary>
        /// EnterRecordObject for direct call 
        /// </summary>
        public void EnterRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.EnterRecordObject(pRecordID, pElementID, pAsyncStatus);
        }

        /// <summary>
        /// ExitRecordObject for direct call 
        /// </summary>
        public void ExitRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitRecordObject(pRecordID, pElementID, pAsyncStatus);
        }

        /// <summary>
        /// ExecuteRecordObject for direct call 
        /// </summary>
        public void ExecuteRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExecuteRecordObject(pRecordID, pElementID, NewValue, pAsyncStatus);
        }

        /// <summary>
        /// GetDDObjectIDFromID for direct call 
        /// </summary>
        public ISDKDDObjectID GetDDObjectIDFromID(enumSDKAccessType AccessMode, int ID)
        {
            return internalDDProcessing.GetDDObjectIDFromID(AccessMode, ID);
        }

        /// <summary>
        /// ExitRecord for direct call 
        /// </summary>
        public void ExitRecord(ISDKDDObjectID pRecordID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitRecord(pRecordID, pAsyncStatus);
        }

        /// <summary>
        /// StartRecord for direct call 
        /// </summary>
        public void StartRecord(ISDKDDObjectID pRecordID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.StartRecord(pRecordID, pAsyncStatus);
        }

        /// <summary>
        /// ExitEditDisplay for direct call 
        /// </summary>
        public void ExitEditDisplay(ISDKDDObjectID pEditDisplayID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitEditDisplay(pEditDisplayID, pAsyncStatus);
        }

        /// <summary>
        /// ExitEditDisplayObject for direct call 
        /// </summary>
        public void ExitEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExitEditDisplayObject(pEditDisplayID, pElementID, pAsyncStatus);
        }

        /// <summary>
        /// EnterEditDisplayObject for direct call 
        /// </summary>
        public void EnterEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.EnterEditDisplayObject(pEditDisplayID, pElementID, pAsyncStatus);
        }

        /// <summary>
        /// ExecuteWriteAsOneObject for direct call 
        /// </summary>
        public void ExecuteWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.ExecuteWriteAsOneObject(pWriteAsOneID, pElementID, NewValue, pAsyncStatus);
        }

        /// <summary>
        /// StartEditDisplay for direct call 
        /// </summary>
        public void StartEditDisplay(ISDKDDObjectID pEditDisplayID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.StartEditDisplay(pEditDisplayID, pAsyncStatus);
        }

        /// <summary>
        /// EnterWriteAsOneObject for direct call 
        /// </summary>
        public void EnterWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus)
        {
            internalDDProcessing.EnterWriteAsOneObject(pWriteAsOneID, pElementID, pAsyncStatus);
        }
        #endregion

        #region implementation ISDKAuditTrail functions
        /// <summary>
        /// This method is designed for Audit Trail purposes.
        /// XPCom has to send the pertinent Audit Trail evetn depending on user activity.
        /// <see cref="ISDKAuditTrail.AuditTrailVariableEvent"/>
        /// </summary>
        public void AuditTrailVariableEvent(ISDKModule pModule, string strVarKey, string strMenuKey, string strDisplay, string strFromValue, string strToValue)
        {
            // Both checks must pass before an event is forwarded. DontAuditTrail suppresses events
            // even when the manager supports auditing.
            if (this._eAuditTrailState != AUDITTRAIL_STATE.DontAuditTrail)
            {
                if (_SDKManager is ISDKAuditTrail)
                {
                    ((ISDKAuditTrail)_SDKManager).AuditTrailVariableEvent(pModule, strVarKey, strMenuKey, strDisplay, strFromValue, strToValue);
                }
            }
        }

        /// <summary>
        /// This method is designed for Audit Trail purposes.
        /// XPCom has to send the pertinent Audit Trail evetn depending on user activity.
        /// <see cref="ISDKAuditTrail.AuditTrailFunctionEvent"/>
        /// </summary>
        public void AuditTrailFunctionEvent(ISDKModule pModule, string strVarKey, string strMenuKey, string strDisplay)
        {
            if (this._eAuditTrailState != AUDITTRAIL_STATE.DontAuditTrail)
            {
                if (_SDKManager is ISDKAuditTrail)
                {
                    ((ISDKAuditTrail)_SDKManager).AuditTrailFunctionEvent(pModule, strVarKey, strMenuKey, strDisplay);
                }
            }
        }
        #endregion

        #region private implementation ISDKInteractionMessageMediator

        /// <summary>
        /// An as-cast is used with no null check, so a manager that does not implement the mediator
        /// interface causes a NullReferenceException here rather than a silent skip.
        /// </summary>
        void ISDKInteractionMessageMediator.SendMessage(ISDKInteractionMessage message)
        {
            (_SDKManager as ISDKInteractionMessageMediator).SendMessage(message);
        }

        void ISDKInteractionMessageMediator.RegisterReceiver(string moduleID, ISDKInteractionMessageReceiver receiver)
        {
            (_SDKManager as ISDKInteractionMessageMediator).RegisterReceiver(moduleID, receiver);
        }

        void ISDKInteractionMessageMediator.UnregisterReceiver(string moduleID)
        {
            (_SDKManager as ISDKInteractionMessageMediator).UnregisterReceiver(moduleID);
        }
        #endregion

        #endregion

        /// <summary>
        /// inner class to provide AsyncStatus information to XPCom/DeviceDriver
        /// </summary>
        private class SDKManagerProxyAsyncStatus : ISDKAsyncStatus
        {
            #region members
            private ISDKAsyncStatus _OrigAsyncStatus;
            private SDKAuditTrailEventHelper _AuditTrailHelper;
            private SDKManagerProxy4Modules _Parent;

            private string _strKey;
            private string _strMenuKey;
            private string _strOldValue;
            private string _strNewValue;

            /// <summary>
            /// Need to know if it was a variable OR a function
            /// </summary>
            private readonly bool _bIsVaraible;
            #endregion

            #region internal classification
            private bool IsVariable
            {
                get { return this._bIsVaraible; }
            }

            private bool IsFunction
            {
                get { return !this._bIsVaraible; }
            }
            #endregion

            #region CTOR
            /// <summary>
            /// SDKManagerProxyAsyncStatus with all AuditTrail data <see cref="SDKAuditTrailData"/>
            /// </summary>
            /// <param name="parent"><see cref="SDKManagerProxy4Modules"/></param>
            /// <param name="asyncStatus"><see cref="ISDKAsyncStatus"/></param>
            /// <param name="auditTrail"><see cref="SDKAuditTrailEventHelper"/></param>
            /// <param name="strKey">string from <see cref="ISDKDDObjectID.Name"/></param>
            /// <param name="strMenuKey">string from <see cref="ISDKDDObjectID.Name"/></param>
            /// <param name="strOldValue"></param>
            /// <param name="strNewValue"></param>
            public SDKManagerProxyAsyncStatus(SDKManagerProxy4Modules parent, ISDKAsyncStatus asyncStatus, SDKAuditTrailEventHelper auditTrail, string strKey, string strMenuKey, string strOldValue, string strNewValue)
            {
                this._Parent = parent;
                this._OrigAsyncStatus = asyncStatus;
                this._AuditTrailHelper = auditTrail;
                this._strKey = strKey;
                this._strMenuKey = strMenuKey;
                this._strOldValue = strOldValue;
                this._strNewValue = strNewValue;

                // This constructor carries old and new values and marks the wrapper as a variable,
                // so only variable entries are written on success.
                this._bIsVaraible = true;
            }

            /// <summary>
            /// SDKManagerProxyAsyncStatus with all AuditTrail data <see cref="SDKAuditTrailData"/>
            /// </summary>
            /// <param name="parent"><see cref="SDKManagerProxy4Modules"/></param>
            /// <param name="asyncStatus"><see cref="ISDKAsyncStatus"/></param>
            /// <param name="auditTrail"><see cref="SDKAuditTrailEventHelper"/></param>
            /// <param name="strKey">string key from <see cref="ISDKDDObjectID.Name"/></param>
            /// <param name="strMenuKey">string key from <see cref="ISDKDDObjectID.Name"/></param>
            public SDKManagerProxyAsyncStatus(SDKManagerProxy4Modules parent, ISDKAsyncStatus asyncStatus, SDKAuditTrailEventHelper auditTrail, string strKey, string strMenuKey)
            {
                this._Parent = parent;
                this._OrigAsyncStatus = asyncStatus;
                this._AuditTrailHelper = auditTrail;
                this._strKey = strKey;
                this._strMenuKey = strMenuKey;

                // This constructor has no values and marks the wrapper as a function, so start/end
                // sequence entries are written on success or error.
                this._bIsVaraible = false;
            }
            #endregion

            #region implementation ISDKAsyncStatus functions
            public object WorkerData
            {
                get { return this._OrigAsyncStatus == null ? null : this._OrigAsyncStatus.WorkerData; }
                set { if (this._OrigAsyncStatus != null) this._OrigAsyncStatus.WorkerData = value; }
            }

            public object Result
            {
                get { return this._OrigAsyncStatus == null ? null : this._OrigAsyncStatus.Result; }
                set { if (this._OrigAsyncStatus != null) this._OrigAsyncStatus.Result = value; }
            }

            public object OwnerData
            {
                get { return this._OrigAsyncStatus == null ? null : this._OrigAsyncStatus.OwnerData; }
                set
                {
                    if (this._OrigAsyncStatus != null)
                    {
                        this._OrigAsyncStatus.OwnerData = value;
                    }
                }
            }

            public string ErrorInformation
            {
                get { return this._OrigAsyncStatus == null ? null : this._OrigAsyncStatus.ErrorInformation; }
                set
                {
                    if (this._OrigAsyncStatus != null)
                    {
                        this._OrigAsyncStatus.ErrorInformation = value;
                    }
                }
            }

            /// <summary>
            /// default if _OrigAsyncStatus == null: Error
            /// </summary>
            public enumSDKAsyncStatus Status
            {
                // With no caller status to forward to, reads report SDK_ASYNC_ERROR. Nothing can
                // then be read back as OK from a wrapper built on a null status.
                get { return this._OrigAsyncStatus == null ? enumSDKAsyncStatus.SDK_ASYNC_ERROR : this._OrigAsyncStatus.Status; }
                set
                {
                    if (this._OrigAsyncStatus != null)
                    {
                        // The caller's status is updated before any audit entry is written, so the
                        // caller sees the result even if the audit helper throws afterwards.
                        this._OrigAsyncStatus.Status = value;
                    }

                    // if status is success or success OFF then add item to list
                    string strDisplay;
                    switch (value)
                    {
                        // Both success values, offline and online, count as a completed write or
                        // function. Other values apart from SDK_ASYNC_ERROR write no entry.
                        case enumSDKAsyncStatus.SDK_ASYNC_OK_OFF:
                        case enumSDKAsyncStatus.SDK_ASYNC_OK_ONLINE:
                            {
                                #region variable euthynch
                                if (this.IsVariable &&
                                    this._AuditTrailHelper != null &&
                                    !this._strKey.StartsWith("__DDC_ADDONS"))
                                {
                                    // Example: menu "M1" and variable "V1" give the key "M1\V1".
                                    // This entry carries both the old and the new value text.
                                    strDisplay = _strMenuKey + "\\" + _strKey;
                                    SDKAuditTrailData varTrailValue = new SDKAuditTrailData(_strKey, _strMenuKey, strDisplay, _strOldValue, _strNewValue);
                                    this._AuditTrailHelper.Add(varTrailValue);
                                }
                                #endregion

                                #region function euthynch
                                if (this.IsFunction && this._AuditTrailHelper != null)
                                {
                                    strDisplay = _strMenuKey + "\\" + this._strKey + " End (success)";
                                    SDKAuditTrailData funcTrail = new SDKAuditTrailData(this._strKey, this._strMenuKey, strDisplay);
                                    // This closes the sequence opened with AddAndStartSequence in
                                    // ExecuteMenuObject. If the status is set to success more than
                                    // once, the end entry is added again each time.
                                    this._AuditTrailHelper.AddAndEndSequence(funcTrail);
                                }
                                #endregion
                            }
                            break;
                        case enumSDKAsyncStatus.SDK_ASYNC_ERROR:
                            {
                                #region function euthynch
                                // A failed variable write produces no entry, so only successful
                                // value changes appear in the audit trail. A failed function still
                                // gets a closing entry so its sequence ends.
                                if (this.IsFunction && this._AuditTrailHelper != null)
                                {
                                    strDisplay = _strMenuKey + "\\" + this._strKey + " End (error)";
                                    SDKAuditTrailData funcTrail = new SDKAuditTrailData(this._strKey, this._strMenuKey, strDisplay);
                                    this._AuditTrailHelper.AddAndEndSequence(funcTrail);
                                }
                                #endregion
                            }
                            break;
                    }
                }
            }
            #endregion
        }
    }
}
