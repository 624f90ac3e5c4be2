/*
 * Binds a data item to its online and offline VM block items and refreshes its attributes from
 * them. The per-index Update builds the attribute with the OFC attribute factory, stores it and
 * fires its observers. The mode-wide Update runs this for indices 0 through the maximum, then for
 * every stored extended index (any of bits 0xE000 set). Read and method completion callbacks
 * change the parameter flags and start updates. UpdateActionMethods builds the init, exit and
 * refresh action set. InitializeRefreshMethodHandling then registers TriggerRefreshMethod as
 * observer of a kind-dependent set of attribute ids, plus a cyclic timer for refresh items, and
 * FinalizeRefreshMethodHandling releases them again.
 */
#region File details
#endregion
using System;
using System.Collections;
using System.Threading;

using Microsoft.Win32;
using System.Runtime.InteropServices;
using CoDIA.Infrastructure.Logging;
using CoDIA.Infrastructure.DesignByContract;

namespace DeviceDriver
{
    /// <summary>Introduces additional Device Driver functionality of CTLODataItem
    /// needed only for OFC data items.
    /// </summary>
    public partial class CTLODataItemOFC : CTLODataItem
    {
        /// <summary>
        /// Null after InternalConstructor. ComputeAttributeRelations calls into it for generic
        /// variables that have block data, so it must be set by then.
        /// </summary>
        private CFFDeviceBlock            _FFDeviceBlock;
        /// <summary>
        /// Raw pointer into the parsed block data for online mode. Null means no data:
        /// GetVMBlockItem returns it unchanged, IsCorrectlyParsed reports false, and
        /// UpdateActionMethods keeps the previous action set.
        /// </summary>
        private unsafe VMBlockItem*       _pVMBlockItemOnline;
        private unsafe VMBlockItem*       _pVMBlockItemOffline;
        private Types.tSetValueCallBack   _pSetValueCallBack;
        private bool                      _IsUsedByMethodGUI;
        /// <summary>
        /// DateTime.MinValue until an online value update of a generic variable with the timestamp
        /// flag set. MakeInsecure puts it back to MinValue.
        /// </summary>
        private DateTime                  _LastUpdateTime;
        /// <summary>
        /// Null unless UpdateActionMethods found at least one init, exit or refresh action. Every
        /// Perform* wrapper and HasRefreshActions return false while it is null.
        /// </summary>
        private CTLODataItemOFCActions    _ActionMethods;
        /// <summary>
        /// Non-null marks refresh handling as set up. Initialize skips setup while it is set,
        /// Finalize releases observers only while it is set, and the timer callback does nothing
        /// while it is null.
        /// </summary>
        private Types.tObserverCallBack   _RefreshActionObserverCallBack;
        private tTLODatasetTimerCallbackFunction _RefreshActionTimerCallBack;
        /// <summary>
        /// One entry per observed TLO attribute id, each with its triggered flag.
        /// InitializeRefreshMethodHandling creates it, and FinalizeRefreshMethodHandling clears it
        /// and sets it to null.
        /// </summary>
        private ArrayList                 _RefreshActionAttributeIdList;
        /// <summary>
        /// Gates TriggerRefreshMethod. It is Initialized before the first callback, TriggeredOnce
        /// after it, and Running once a listed attribute reports a second time.
        /// </summary>
        private CTLODataItemOFCRefreshStatus   _RefreshActionProcessStatus;
        /// <summary>
        /// PerformActionMethods sets this to Running and OnMethodComplete sets it back to Idle. The
        /// owning action set reads it to decide whether the refresh timer may start another run.
        /// </summary>
        private CTLODataItemOFCMethodStatus    _MethodExecutionStatus;

        /// <summary>
        /// Returns the online or offline block item pointer, which can be null. Any other mode
        /// fails the contract assertion and, if execution continues, yields null.
        /// </summary>
        public unsafe VMBlockItem* GetVMBlockItem(Types.eOnOfflineIdx enOnOffline)
        {
            VMBlockItem* pVMBlockItem = null;

            switch(enOnOffline)
            {
            case Types.eOnOfflineIdx.ONLINE:
                pVMBlockItem = _pVMBlockItemOnline;
                break;
            case Types.eOnOfflineIdx.OFFLINE:
                pVMBlockItem = _pVMBlockItemOffline;
                break;
            default:
                DbC.Fail(this, "CTLODataItemOFC::GetVMBlockItem(): Types::eOnOfflineIdx is invalid");
                break;
            }
            return pVMBlockItem;
        }

        public CFFDeviceBlock GetFFDeviceBlock()
        {
            return _FFDeviceBlock;
        }

        public override Types.IAttributeValueBase getAttribute(Int16 attributeIndex, Types.eOnOfflineIdx enOnOffline, ref Types.tAttributeFlags attrFlags)
        {
            Types.IAttributeValueBase attrValue;
            // An extended index is created on demand: when the base holds no value yet, the
            // factory builds one. Plain indices go straight to the base and may come back null.
            if ((attributeIndex & 0xE000) != 0)
            {
                attrValue = base.getAttribute(attributeIndex, enOnOffline, ref attrFlags);
                if (attrValue == null)
                {
                    // If it is an additional attribute observer that isn't an internal one,
                    // return expected attribute type...
                    attrValue = _DeviceDriver.GetTLOAttributeFactoryOFC().createAttribute(this, attributeIndex, enOnOffline, ref attrFlags);
                    // Stored with zero flags, so the next read finds it in the base.
                    // RemoveObserverCallBack drops it from _htAttributes once no observer for that
                    // index remains.
                    setAttribute(attrValue, attributeIndex, enOnOffline, 0);
                }
            }
            else
                attrValue = base.getAttribute(attributeIndex, enOnOffline, ref attrFlags);
            return attrValue;
        }

        /// <summary>Reads the attribute value from the addressed TLO, stores it and notifies
        /// the observers. For the value attribute of a generic variable in online mode
        /// the timestamp of the last update is set.
        /// </summary>
        /// <param name="enOnOffline">The mode of read (online or offline mode)</param>
        /// <param name="attributeIndex">The attribute to read from device</param>
        /// <param name="updateLastUpdateTime">is the timestamp to be updated or not (intern Use only)</param>
        public void Update(Types.eOnOfflineIdx enOnOffline, Int16 attributeIndex, [MarshalAs(UnmanagedType.U1)] bool updateLastUpdateTime)
        {
            // Each call builds a fresh value with the factory instead of reusing the stored one.
            // attrFlags starts at 0, is filled by the factory by ref, and is stored together with
            // the value.
            Types.tAttributeFlags attrFlags = 0;
            Types.IAttributeValueBase attrValue = _DeviceDriver.GetTLOAttributeFactoryOFC().createAttribute(this, attributeIndex, enOnOffline, ref attrFlags);
            setAttribute(attrValue, attributeIndex, enOnOffline, attrFlags);
            // Observers fire only after the new value is stored, so a callback that reads the
            // attribute gets the new value.
            TriggerObservers(attributeIndex, enOnOffline, true, true);

            if (enOnOffline == Types.eOnOfflineIdx.ONLINE)
            {
                // The timestamp moves only for an online update of a generic variable's value
                // attribute with the flag set. The mode-wide Update passes its caller's flag
                // through to this check.
                if (updateLastUpdateTime  &&  _enTLOKind == Types.eTLOKind.TLO_GENERIC_VARIABLE && attributeIndex == (short)Types.eAttributeIndex.kValue)
                {
                    _LastUpdateTime = DateTime.Now;
                }

            // Refresh of dictionary update active variables
            else if((_enTLOKind == Types.eTLOKind.TLO_ENUMERATED_VARIABLE && (attributeIndex == 2 || attributeIndex == 4)) ||
                    (_enTLOKind == Types.eTLOKind.TLO_VARIABLE_LIST && (attributeIndex == 2 || attributeIndex == 4)))
                {
                    // Reached only in online mode when the timestamp branch did not apply. For
                    // enumerated variables and variable lists, indices 2 and 4 register this item
                    // for specialized refresh times with the dynamic updates.
                    _DeviceDriver.GetDynamicUpdates().AddSpecializedRefreshTimes (this);
                }
            }

            // Persistent items mark the dataset modified after every single attribute update, in
            // either mode.
            if(Persistent)
                _DeviceDriver.SetDatasetModified();
        } // Update(Types.eOnOfflineIdx enOnOffline, Int16 attributeIndex, bool updateLastUpdateTime)

        /// <summary>
        /// Updates every attribute of the mode with the timestamp update enabled.
        /// </summary>
        public void Update(Types.eOnOfflineIdx enOnOffline) 
        {
            Update(enOnOffline, true);
        }

        /// <summary>
        /// Single attribute update with the timestamp update enabled.
        /// </summary>
        public void Update(Types.eOnOfflineIdx enOnOffline, Int16 attributeIndex)
        {
            Update(enOnOffline, attributeIndex, true);
        }

        public void Update(Types.eOnOfflineIdx enOnOffline, [MarshalAs(UnmanagedType.U1)] bool updateLastUpdateTime)
        {
            Int16 attrId, maxAttrIdx;

            maxAttrIdx = getMaxAttributeIndex();

            if (enOnOffline == Types.eOnOfflineIdx.ONLINE)
            {
                // In online mode, refresh and mode-handling items rebuild their action set before
                // any attribute is read. A rebuild without online block data leaves the old set in
                // place.
                if (_enTLOKind == Types.eTLOKind.TLO_REFRESH ||
                    _enTLOKind == Types.eTLOKind.TLO_MODE_HANDLING)
                {
                    // perform refresh based handling of attributes ...
                    UpdateActionMethods();
                }
            }

            attrId = 0;
            // The guard makes a negative maximum update nothing. With a maximum of 3, indices 0,
            // 1, 2 and 3 are updated in that order.
            if(attrId <= maxAttrIdx)
            {
                do
                {
                    Update(enOnOffline, attrId, updateLastUpdateTime);
                    attrId++;
                }
                while(attrId <= maxAttrIdx);
            }
            // update for additional attributes
            // (device specific)
            UpdateObservedExtendedAttributes(enOnOffline);
        } // Update(Types.eOnOfflineIdx enOnOffline, bool updateLastUpdateTime).

        /// <summary>Exposes <see cref="_FFDeviceBlock"/>.</summary>
        public CFFDeviceBlock FFDeviceBlock
        {
            get
            {
                return _FFDeviceBlock;
            }
        }

        /// <summary>
        /// Builds only the error info attribute with the factory, stores it and fires its
        /// observers. The timestamp, refresh-time and persistence steps of Update are skipped.
        /// </summary>
        public void SetComError(Types.eOnOfflineIdx enOnOffline)
        {
            Types.IAttributeValueBase attrValue;
            Types.tAttributeFlags attrFlags = 0;
            attrValue = _DeviceDriver.GetTLOAttributeFactoryOFC().createAttribute(this, (short)Types.eAttributeIndex.kErrorInfo, enOnOffline, ref attrFlags);
            setAttribute(attrValue, (short)Types.eAttributeIndex.kErrorInfo, enOnOffline, attrFlags);
            TriggerObservers((short)Types.eAttributeIndex.kErrorInfo, enOnOffline, true, false);
        }

        public bool IsUsedByMethodGUI
        {
            // U1 marshalling here and on the boolean methods passes the bool across the native
            // boundary as a single byte.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _IsUsedByMethodGUI;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                _IsUsedByMethodGUI = value;
            }
        }

        /// <summary>Checks for dynamic variable</summary>
        /// <returns><see langword="true"/> if the variables is dynamic.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDynamic()
        {
            // Variable whose device value changes without host intervention.
            return (((int)this._enParamFlags & 0x10000) > 0);
        }

        /// <summary>returns is the variables static.</summary>
        /// <returns><see langword="true"/> if the variables is static.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsStatic()
        {
            // static is not dynamic and not local in ofc
            return (((int)this._enParamFlags & 0x90000) == 0);
        }

        /// <summary>
        /// Returns DateTime.MinValue until a qualifying online value update, and again after
        /// MakeInsecure.
        /// </summary>
        public DateTime GetLastUpdateTime()
        {
            return _LastUpdateTime;
        }

        public void OnReadComplete(
            [MarshalAs(UnmanagedType.U1)]bool success,
            Types.eOnOfflineIdx enOnOffline
            )
        {
            if (success)
            {
                // remove pending refresh flag...
                int pendingFlags = ~(int)((uint)_enParamFlags >> 9) & 0x400;
                // pendingFlags is 0x400 when bit 0x80000 of the current flags is clear, and 0 when
                // it is set: shifting right by 9 moves 0x80000 onto 0x400 before the complement.
                // This mask depends only on whether the read was online, and is combined with
                // 0x80C0 below.
                int readFlags = (enOnOffline != Types.eOnOfflineIdx.ONLINE) ? 0x2001100 : 0x4000801;

                this.updateParamFlags(pendingFlags, readFlags | 0x80C0);
                // After the flags change, a successful read refreshes every attribute of that mode
                // with the timestamp update enabled.
                Update(enOnOffline);
            }
            else
            {
                // indicate false value...
                updateParamFlags((int)Types.tParamFlags.kInvalidValue, 0x40);
                // On failure no attribute is rebuilt; only the value attribute's observers are
                // fired so they see the changed flags.
                TriggerObservers((short)Types.eAttributeIndex.kValue, enOnOffline, true, true);
            }
        }

        public void OnMethodComplete([MarshalAs(UnmanagedType.U1)]bool success)
        {
            // Sets Idle whatever success is. TriggerTimerRefreshMethod only starts refresh actions
            // once every refresh action reports Idle.
            MethodExecutionStatus = CTLODataItemOFCMethodStatus.Idle;
        }

        public void MakeInsecure()
        {
            // Only generic variables are affected. The timestamp goes back to MinValue, the flags
            // change, and the online value observers fire without the value being rebuilt.
            if (_enTLOKind == Types.eTLOKind.TLO_GENERIC_VARIABLE)
            {
                _LastUpdateTime = DateTime.MinValue;

                updateParamFlags(0x881, (int)Types.tParamFlags.kInvalidValue);

                TriggerObservers((short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.ONLINE, false, true);
            }
        }

        public unsafe void ComputeAttributeRelations(Types.eOnOfflineIdx enOnOffline)
        {
            VMBlockItem* pVMBlockItem;

            // Other kinds do nothing. For generic variables, any mode other than OFFLINE is
            // treated as online when picking the block item.
            if (_enTLOKind == Types.eTLOKind.TLO_GENERIC_VARIABLE)
            {
                if (enOnOffline == Types.eOnOfflineIdx.OFFLINE)
                {
                    pVMBlockItem = _pVMBlockItemOffline;
                }
                else
                {
                    pVMBlockItem = _pVMBlockItemOnline;
                }

                if (pVMBlockItem == null)
                {
                    string mode;
                    if(enOnOffline == Types.eOnOfflineIdx.OFFLINE)
                    {
                        mode = "OFFLINE";
                    }
                    else
                    {
                        mode = "ONLINE";
                    }
                    // Missing block data only logs a warning; no relations are computed for that
                    // mode.
                    Log.Warn(this, string.Format("ComputeAttributeRelations({0}): Data missing for variable: TLOid={1}, TLOname={2}", mode, _TLOId, _strTLOName));
                }
                else
                {
                    // Requires _FFDeviceBlock to be assigned, because its result is used without a
                    // null check.
                    GetFFDeviceBlock().ComputeVariableAttributeRelations(this, enOnOffline);
                }
            }
        } // ComputeAttributeRelations(Types.eOnOfflineIdx enOnOffline).

        public unsafe void UpdateActionMethods()
        {
            // Without online block data the previous action set stays unchanged. Otherwise a new
            // set is built from this item and dropped to null when it holds no init, exit or
            // refresh actions.
            if (_pVMBlockItemOnline != null)
            {
                _ActionMethods = new CTLODataItemOFCActions(this);
                if (!_ActionMethods.HasActions())
                {
                    _ActionMethods = null;
                }
            }
        } // UpdateActionMethods()

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PerformInitActions()
        {
            bool methodSequenceExecuteRequested = false;

            if (_ActionMethods != null)
            {
                // This wrapper and the two below return false when no action set exists. Otherwise
                // they return the action set's result, which is true only when a method sequence
                // was requested.
                methodSequenceExecuteRequested = _ActionMethods.PerformInitActions();
            }
            return methodSequenceExecuteRequested;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool PerformExitActions()
        {
            bool methodSequenceExecuteRequested = false;

            if (_ActionMethods != null)
            {
                methodSequenceExecuteRequested = _ActionMethods.PerformExitActions();
            }
            return methodSequenceExecuteRequested;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PerformRefreshActions()
        {
            bool methodSequenceExecuteRequested = false;

            if (_ActionMethods != null)
            {
                methodSequenceExecuteRequested = _ActionMethods.PerformRefreshActions();
            }
            return methodSequenceExecuteRequested;
        }        

        public void TriggerRefreshMethod(
            Types.IAttributeValueBase attributeValue,
            Types.tAttributeFlags attributeFlags,
            Types.tParamFlags paramFlags,
            int forAttributeID,
            Types.eOnOfflineIdx onOffline)
        {
            CTLODataItemOFCRefreshObserverId refreshObserverId = null;

            // Worked sequence for a generic variable whose value reports for attributes A, B, then
            // A again. The first A marks A and, since the status is Initialized, runs the actions
            // and moves to TriggeredOnce. B only marks B and is logged as skipped. The second A
            // finds A already marked, switches to Running and runs the actions. After that, every
            // callback takes the else branch.
            if (_RefreshActionProcessStatus != CTLODataItemOFCRefreshStatus.Running)
            {
                // first determine if the observed update value should be considered
                // or if REFRESH methods are also executed after initial callback orgie ...
                System.Collections.IEnumerator arlEnum = _RefreshActionAttributeIdList.GetEnumerator();

                if(arlEnum.MoveNext())
                {
                    bool found = false;
                    do
                    {
                        refreshObserverId = arlEnum.Current as CTLODataItemOFCRefreshObserverId;

                        // Matching is by attribute id only, and the search stops at the first
                        // entry with that id.
                        if (refreshObserverId._attributeId == forAttributeID)
                        {
                            found = true;
                            break;
                        }
                    }
                    while(arlEnum.MoveNext());


                    if (found)
                    {
                        if (refreshObserverId._isTriggered)
                        {
                            // Suppress recursive callbacks ...
                            this._RefreshActionProcessStatus = CTLODataItemOFCRefreshStatus.Running;

                            PerformRefreshActions();
                            Log.Info(this, string.Format("REFRESH_ACTION performed (AttributeID={0})!", forAttributeID));
                        }
                        else
                        {
                            // The first report for a listed attribute only marks it; the actions
                            // run for it from its second report on.
                            refreshObserverId.setTriggered();
                        }
                    }
                }

                // The very first callback after setup runs the actions even when its attribute is
                // not in the list, or when the list is empty, as for refresh items.
                if (this._RefreshActionProcessStatus == CTLODataItemOFCRefreshStatus.Initialized)
                {
                    PerformRefreshActions();
                    this._RefreshActionProcessStatus = CTLODataItemOFCRefreshStatus.TriggeredOnce;
                    Log.Info(this, string.Format("REFRESH_ACTION performed(initial phase)(AttributeID={0})!", forAttributeID));
                }
                else
                {
                    Log.Info(this, string.Format("REFRESH_ACTION skipped (initial phase)(AttributeID={0})!", forAttributeID));
                }
            }
            else
            {
                // Multi observing of status values *does* throw recursive callbacks here ...
                PerformRefreshActions();
                Log.Info(this, string.Format("REFRESH_ACTION performed (AttributeID={0})!", forAttributeID));
            }
        }

        public void InitializeRefreshMethodHandling(Types.eOnOfflineIdx enOnOffline, int cycleTimeValue)
        {
            // Does nothing unless UpdateActionMethods produced refresh actions. Setup runs once,
            // because a non-null observer callback marks it as done until
            // FinalizeRefreshMethodHandling clears it.
            if (_ActionMethods != null && _ActionMethods.HasRefreshActions())
            {
                if (this._RefreshActionObserverCallBack == null)
                {
                    Int16[]   attributeArr;
                    Int32 currentAttrIdIndex;
                    Types.tAttributeFlags cbAttrFlags;
                    Types.tParamFlags     cbParamFlags;
                    CTLODataItemOFCRefreshObserverId refreshObserverId;
                    Log.Info(this, string.Format("added observers needed by REFRESH_ACTION (ID={0}; Kind={1})!", _TLOId, _enTLOKind));
                    // preset callback functions and values ...
                    _RefreshActionObserverCallBack = new Types.tObserverCallBack(this.TriggerRefreshMethod);
                    _RefreshActionAttributeIdList  = new System.Collections.ArrayList();
                    _RefreshActionProcessStatus = CTLODataItemOFCRefreshStatus.Initialized;

                    switch (_enTLOKind)
                    {
                    // Adding the variable observers ...
                    case Types.eTLOKind.TLO_GENERIC_VARIABLE:
                        // Indices of this item's own attributes that a generic variable observes;
                        // each one is mapped to a TLO attribute id below.
                        attributeArr = new Int16[14] { 7, 5, 8, 6, 0, 11, 1, 9, 10, 2, 4, 3, 12, 14 };
                        break;


                    // REFRESH_ACTION methods are time-driven only ...
                    case Types.eTLOKind.TLO_REFRESH:
                        attributeArr = new Int16[0];
                        break;


                    // Adding the referenced command observers ...
                    case Types.eTLOKind.TLO_MODE_HANDLING:
                        // For mode handling, indices 0 through 8 are mapped to attribute ids of
                        // the item that attribute 3 references, not of this item.
                        int[] commandObserver = new int[9] { 0, 1, 2, 3, 4, 5, 6, 7, 8 };

                        Types.tAttributeFlags aflag = 0;
                        // Attribute 3 must hold a reference value here, because its target TLO id
                        // is read without a null check.
                        CAttrValueReference attrCommand = getAttribute(3, enOnOffline, ref aflag) as CAttrValueReference;
                        for(int currentCmdIndex = 0; currentCmdIndex < commandObserver.Length; currentCmdIndex++)
                        {
                            refreshObserverId = new CTLODataItemOFCRefreshObserverId();
                            refreshObserverId._attributeId = _DeviceDriver.GetTLOAttributeId(attrCommand.GetTLOId(), (short)commandObserver[currentCmdIndex]);
                            this._RefreshActionAttributeIdList.Add(refreshObserverId);
                        }        

                        attributeArr = new Int16[0];
                        break;


                    default:
                        // Unsupported kinds observe nothing after the log and the assertion. The
                        // callback stays set, so setup is not retried for them.
                        attributeArr = new Int16[0];

                        Log.Error(this, string.Format("REFRESH_ACTION methods detected for unsupported DataItem  (ID={0}; Kind={1})!", _TLOId, _enTLOKind));
                        CAssertion.Fail(string.Format("REFRESH_ACTION methods detected for unsupported DataItem  (ID={0}; Kind={1})!", _TLOId, _enTLOKind));
                        break;
                    }


                    // now, collect each observe-able attribute ...
                    for(currentAttrIdIndex = 0; currentAttrIdIndex < attributeArr.Length; currentAttrIdIndex++)
                    {
                        refreshObserverId = new CTLODataItemOFCRefreshObserverId();
                        // These ids combine this item's TLO id with each listed index and are
                        // appended after any command entries.
                        refreshObserverId._attributeId = _DeviceDriver.GetTLOAttributeId(getTLOId(), attributeArr[currentAttrIdIndex]);
                        this._RefreshActionAttributeIdList.Add(refreshObserverId);
                    }        

                    // now, call _DeviceDriver.StartObserve()...
                    for(currentAttrIdIndex = 0; currentAttrIdIndex < this._RefreshActionAttributeIdList.Count; currentAttrIdIndex++)
                    {
                        // Both flag values are reset on each pass because StartObserve takes them
                        // by ref.
                        cbAttrFlags = 0;
                        cbParamFlags = 0;
                        refreshObserverId = this._RefreshActionAttributeIdList[currentAttrIdIndex] as CTLODataItemOFCRefreshObserverId;
                        _DeviceDriver.StartObserve(refreshObserverId._attributeId,
                                                   enOnOffline,
                                                   this._RefreshActionObserverCallBack,
                                                   ref cbAttrFlags,
                                                   ref cbParamFlags
                                                  );
                    }
                    // ... and kick out time-driven REFRESH_ACTION methods ...
                    switch (_enTLOKind)
                    {
                    case Types.eTLOKind.TLO_REFRESH:
                        // register timer callback...
                        _DeviceDriver.GetTLODataset().callbackTimer.AddCyclicCallback(cycleTimeValue, this.RefreshActionTimerCallBack);
                        break;
                    default:
                        break;
                    }
                } // if (this._RefreshActionObserverCallBack == null)
            } // if (_ActionMethods != null && _ActionMethods.HasRefreshActions())
        }


        public void FinalizeRefreshMethodHandling(Types.eOnOfflineIdx enOnOffline)
        {
            // Observers are released only if Initialize set them up. The same delegate instance
            // given to StartObserve is passed to StopObserve so that the registration matches.
            if (this._RefreshActionObserverCallBack != null)
            {
            IEnumerator arlEnum;

                switch (_enTLOKind)
                {
                    case Types.eTLOKind.TLO_GENERIC_VARIABLE:
                    case Types.eTLOKind.TLO_REFRESH:
                    case Types.eTLOKind.TLO_MODE_HANDLING:
                        Log.Info(this, string.Format("release observers needed by REFRESH_ACTION (ID={0}; Kind={1})!", _TLOId, _enTLOKind));
                        arlEnum = this._RefreshActionAttributeIdList.GetEnumerator();

                        if(arlEnum.MoveNext())
                        {
                            do
                            {
                                CTLODataItemOFCRefreshObserverId refreshObserverId = arlEnum.Current as CTLODataItemOFCRefreshObserverId;

                                this._DeviceDriver.StopObserve(refreshObserverId._attributeId, enOnOffline, _RefreshActionObserverCallBack);
                            }
                            while(arlEnum.MoveNext());
                        }
                        break;

                    default:
                        // Other kinds log and assert, but the state below is still reset.
                        Log.Error(this, string.Format("REFRESH_ACTION free observers failed for unsupported DataItem  (ID={0}; Kind={1})!", _TLOId, _enTLOKind));
                        CAssertion.Fail(string.Format("REFRESH_ACTION free observers failed for unsupported DataItem  (ID={0}; Kind={1})!", _TLOId, _enTLOKind));
                        break;
                }

                // Clearing the callback and the list and returning the status to Initialized lets
                // a later Initialize start again.
                this._RefreshActionObserverCallBack = null;
                _RefreshActionAttributeIdList.Clear();
                _RefreshActionAttributeIdList = null;
                this._RefreshActionProcessStatus = CTLODataItemOFCRefreshStatus.Initialized;
            }

            // The timer delegate is removed separately from the observer state, because it exists
            // once the property has been read.
            if (_RefreshActionTimerCallBack != null)
            {
                _DeviceDriver.GetTLODataset().callbackTimer.RemoveCallback(this.RefreshActionTimerCallBack);
                this._RefreshActionTimerCallBack = null;
            }
        } // FinalizeRefreshMethodHandling(Types.eOnOfflineIdx enOnOffline)

        public tTLODatasetTimerCallbackFunction RefreshActionTimerCallBack
        {
            get
            {
                // Lazily creates one delegate for TriggerTimerRefreshMethod and returns the same
                // instance afterwards, so adding it to and removing it from the timer use equal
                // delegates.
                if (this._RefreshActionTimerCallBack == null)
                {
                    this._RefreshActionTimerCallBack = new tTLODatasetTimerCallbackFunction(this.TriggerTimerRefreshMethod);
                }
                    
                return this._RefreshActionTimerCallBack;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasRefreshActions()
        {
            bool methodSequenceExecuteRequested = false;

            // Returns false when no action set exists.
            if (_ActionMethods != null)
            {
                methodSequenceExecuteRequested = _ActionMethods.HasRefreshActions();
            }
            return methodSequenceExecuteRequested;
        }        


        public CTLODataItemOFCMethodStatus MethodExecutionStatus
        {
            get
            {
                return _MethodExecutionStatus;
            }

            set
            {
                // The write happens inside this item's monitor; the getter reads the field without
                // taking it.
                Monitor.Enter(this);
                try
                {
                    _MethodExecutionStatus = value;
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool RemoveObserverCallBack(Int16 attributeIndex, Types.eOnOfflineIdx enOnOffline, Types.tObserverCallBack pObserverCallbackToRemove)
        {
            bool bRetVal = base.RemoveObserverCallBack(attributeIndex, enOnOffline, pObserverCallbackToRemove);

            // For extended indices, the attribute that getAttribute created on demand is dropped
            // once no observer callback remains for it. The next read then creates it again
            // through the factory.
            if ((attributeIndex & 0xE000) != 0)
            {
                if (GetObserverCallback(attributeIndex, enOnOffline) == null)
                {
                    // The check and the removal happen under the same lock on the table.
                    lock (_htAttributes)
                    {
                        if (_htAttributes.Contains(attributeIndex))
                        {
                            _htAttributes.Remove(attributeIndex);
                        }
                    }
                }
            }
            return bRetVal;
        }

        private unsafe void InternalConstructor(CDeviceDriver deviceDriver,
                                                string        tloName,
                                                Types.eTLOKind tloKind)
        {
            this._strTLOName = tloName;
            this._enTLOKind = tloKind;

            // The block pointers start null, so IsCorrectlyParsed reports false and
            // UpdateActionMethods does nothing until they are assigned.
            this._FFDeviceBlock               = null;
            this._pVMBlockItemOnline          = null;
            this._pVMBlockItemOffline         = null;

            this._enParamFlags                = 0;
            this._LastUpdateTime              = DateTime.MinValue;
            this._IsUsedByMethodGUI           = false;
            this._ActionMethods               = null;
            this._RefreshActionObserverCallBack = null;
            this._RefreshActionTimerCallBack  = null;
            this._RefreshActionAttributeIdList= null;
            this._MethodExecutionStatus       = CTLODataItemOFCMethodStatus.Idle;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool IsCorrectlyParsed(Types.eOnOfflineIdx  enOnOffline)
        {
            VMBlockItem *pVMBlockItem;
            bool         initialized;

            pVMBlockItem = GetVMBlockItem(enOnOffline);

            if (pVMBlockItem == null)
            {
                initialized = false;
            }
            else
            {
                initialized = true;
            }

            // A missing block item already means false. With block data present, a generic
            // variable also needs a nonzero variable type and an item of unknown kind fails;
            // either failure asserts, logs and returns false. All other kinds pass.
            if (initialized)
            {
                if (_enTLOKind == Types.eTLOKind.TLO_GENERIC_VARIABLE)
                {
                    // For generic variables, the block item is read as a VMVar to query its
                    // variable type.
                    if (VMVarConvAccess.OFCGetVarType((VMVar*)pVMBlockItem) == 0)
                    {
                       CAssertion.Fail(string.Format("::IsCorrectlyParsed() failed: The variable type is unknown: {0}", this.getTLOName()));
                       Log.Error(this, string.Format("::IsCorrectlyParsed() failed: The variable type is unknown: {0}", this.getTLOName()));
                       initialized = false;
                    }
                }
                else if (_enTLOKind == Types.eTLOKind.TLO_UNKNOWN )
                {
                    CAssertion.Fail(string.Format("::IsCorrectlyParsed() failed: The TLO kind is unknown: {0}", this.getTLOName()));
                    Log.Error(this, string.Format("::IsCorrectlyParsed() failed: The TLO kind is unknown: {0}", this.getTLOName()));
                    initialized = false;
                }
            }
            return initialized;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool TriggerTimerRefreshMethod()
        {
            bool methodSequenceExecuteRequested = false;

            // Refresh actions start only while the action set, both refresh delegates and an
            // all-Idle refresh action status are present. A tick that arrives while a sequence is
            // still running therefore returns false instead of starting another.
            if ( _ActionMethods != null
              && this._RefreshActionTimerCallBack != null
              && this._RefreshActionObserverCallBack != null
              && _ActionMethods.getRefreshActionsStatus() == CTLODataItemOFCMethodStatus.Idle
               )
            {
                methodSequenceExecuteRequested = _ActionMethods.PerformRefreshActions();
            }
            return methodSequenceExecuteRequested;
        }

        private void UpdateObservedExtendedAttributes(Types.eOnOfflineIdx enOnOffline)
        {
            // update only additional attributes...

            // MEMO: Be careful: _htAttributes is being modified by update()!
            IEnumerator arlEnum = getAttributeList(enOnOffline).GetEnumerator();

            if(arlEnum.MoveNext())
            {
                do
                {
                    Int16 attrId = System.Convert.ToInt16(arlEnum.Current);

                    // Only extended indices are updated here, since the numeric range loop already
                    // covered the others. Each one takes the default timestamp flag of true.
                    if((attrId & 0xE000) != 0)
                    {
                        Update(enOnOffline, attrId);
                    }
                }
                while(arlEnum.MoveNext());
            }
        } // UpdateObservedExtendedAttributes(Types.eOnOfflineIdx enOnOffline).


        private void ForceVariableValueUpdateFromDeviceAsync(object tloDataItem)
        {
            // Takes an object argument and ignores anything that is not a CTLODataItemOFC.
            CTLODataItemOFC tloDataItemOFC = tloDataItem as CTLODataItemOFC;
            if(tloDataItemOFC != null)
            {
                tloDataItemOFC.ForceVariableValueUpdateFromDevice();
            }
        }
    }
}
