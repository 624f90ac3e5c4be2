using System;
using System.Collections;
using System.Threading;

using CoDIA.Infrastructure.Logging;
using DeviceDriverAccess;

namespace DeviceDriver
{

    /// <summary>
    /// Class to implement the background task that handles dynamic attribute updating
    /// </summary>
    public partial class CDynamicUpdates
    {

        #region Embedded classes

        /// <summary>
        /// class to hold information needed to update a parameter from its refresh relation
        /// </summary>
        private class CSpecializedRefreshTime
        {
            private CTLODataItemOFC _AffectedDataItem;
            private CTLODataItemOFC _CausingDataItem;
            private TimeSpan _RefreshTime;

            // Construction:
            //
            /// <summary>
            /// Constructor for internal specialized refresh time info
            /// </summary>
            /// <param name="affectedDataItem"> The TLO attribute that is updated by triggering another one </param>
            /// <param name="causingDataItem"> The TLO attribute that is triggering to update the affected one </param>
            /// <param name="refreshTime"> The time to wait from the last explicit refresh from the causing parameter </param>
            public CSpecializedRefreshTime(
                CTLODataItemOFC affectedDataItem,
                CTLODataItemOFC causingDataItem,
                UInt32 refreshTime)
            {
                _AffectedDataItem = affectedDataItem;
                _CausingDataItem = causingDataItem;
                _RefreshTime = TimeSpan.FromMilliseconds(refreshTime);
            }

            /// <summary>
            /// Constructor for internal specialized refresh time info
            /// </summary>
            /// <param name="affectedDataItem"> The TLO attribute that is updated by triggering another one </param>
            /// <param name="causingDataItem"> The TLO attribute that is triggering to update the affected one </param>
            /// <param name="refreshTime"> The time to wait from the last explicit refresh from the causing parameter </param>
            public CSpecializedRefreshTime(
                CTLODataItemOFC affectedDataItem,
                CTLODataItemOFC causingDataItem,
                TimeSpan refreshTime)
            {
                _AffectedDataItem = affectedDataItem;
                _CausingDataItem = causingDataItem;
                _RefreshTime = refreshTime;
            }


            // Member access:
            //
            /// <summary>
            /// Gets the affected Data Item
            /// </summary>
            public CTLODataItemOFC AffectedDataItem
            {
                get { return _AffectedDataItem; }
            }

            /// <summary>
            /// Gets the causing Data Item
            /// </summary>
            public CTLODataItemOFC CausingDataItem
            {
                get { return _CausingDataItem; }
            }

            /// <summary>
            /// Gets the refresh Time
            /// </summary>
            public TimeSpan RefreshTime
            {
                get { return _RefreshTime; }
            }



            // Overridden methods
            //
            /// <summary>
            /// Compares this instance to another object.
            /// </summary>
            /// <param name="obj">The object to compare to</param>
            /// <returns>Returns true on equality, otherwise false.</returns>
            public override bool Equals(Object obj)
            {
                if (obj is CSpecializedRefreshTime)
                {
                    // Equality uses reference identity of both data items and ignores the refresh
                    // time, so two entries for the same pair count as one key whatever their
                    // times.
                    return Object.ReferenceEquals(this.AffectedDataItem, (obj as CSpecializedRefreshTime).AffectedDataItem) && Object.ReferenceEquals(this.CausingDataItem, (obj as CSpecializedRefreshTime).CausingDataItem);
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Gets the hashcode for this instance to be used in hashtable operations
            /// </summary>
            public override int GetHashCode()
            {

                int affectedHashCode = 0;
                int causingHashCode = 0;
                if (_AffectedDataItem != null)
                {
                    affectedHashCode = _AffectedDataItem.GetHashCode();
                }
                if (_CausingDataItem != null)
                {
                    causingHashCode = _CausingDataItem.GetHashCode();
                }

                // XOR of both hashes matches Equals; a null item contributes 0, and swapping
                // affected and causing items gives the same hash.
                return causingHashCode ^ affectedHashCode;
            }
        } // CSpecializedRefreshTime


        /// <summary>
        /// class to hold extended information to observe the static revision counters
        /// </summary>
        private class CStRevObserverInfo
        {

            #region Nested classes

            /// <summary>
            /// class to hold all information needed to observe the static revision counter for a block
            /// </summary>
            public class infoData
            {
                public CTLODataItemOFC _pStRevDataItemOFC;
                public uint _stRevValue;
                public uint _blockIdx;
                public uint _ObservedParametersCount;
            } // class infoData

            #endregion //nested classes




            #region vars

            ArrayList _ObservedBlocks;
            uint _InfoItemCount;
            CDynamicUpdates _DynamicUpdates;

            #endregion //vars

            #region creation

            /// <summary>
            /// construction
            /// </summary>
            /// <param name="parent"> Dynamic updates parent </param>
            public CStRevObserverInfo(CDynamicUpdates parent)
            {
                _ObservedBlocks = new ArrayList();
                _InfoItemCount = 0;
                _DynamicUpdates = parent;
            }

            #endregion //creation


            /// <summary>
            /// Adds an observed stRev info item
            /// </summary>
            /// <param name="newItem"> The info item to add </param>
            public void AddObservedBlockInfo(infoData newItem)
            {
                _ObservedBlocks.Add(newItem);
                // The count is not decreased by RemoveObservedBlockInfo, so it counts additions,
                // not entries currently held.
                _InfoItemCount++;
            }

            /// <summary>
            /// Remove an block info entry
            /// </summary>
            /// <param name="blockIdx">The index of the block info to remove</param>
            public void RemoveObservedBlockInfo(uint blockIdx)
            {
                infoData rItem = GetInfoItemByBlockIdx(blockIdx);
                if (rItem != null)
                {
                    _ObservedBlocks.Remove(rItem);
                }
            }

            /// <summary>
            /// Updates the data of the given observer info item
            /// </summary>
            /// <param name="dataItem"> The corresponding observed information item </param>
            /// <param name="blockIdx"> observed block index </param>
            public void UpdateInfoData(
                CTLODataItemOFC dataItem,
                uint blockIdx)
            {

                infoData rItem = GetInfoItemByBlockIdx(blockIdx);
                if (rItem != null)
                {
                    // The observer is registered only for the first data item of a block; later
                    // items for the same block do not register it again.
                    if (rItem._pStRevDataItemOFC == null)
                    {
                        rItem._pStRevDataItemOFC = dataItem;
                        // Only blocks already added through AddObservedBlockInfo are updated; an
                        // unknown block index is ignored.
                        _DynamicUpdates.StartObserveStRev(
                            (ushort)dataItem.getTLOId());
                    }
                }
            }

            /// <summary>
            /// tests whether a block is already in the list
            /// </summary>
            /// <param name="blockIdx"> block index to test </param>
            /// <returns> true, if the block is in list </returns>
            public bool BlockIsAlreadyObserved(uint blockIdx)
            {
                bool bRet = false;

                if (null != GetInfoItemByBlockIdx(blockIdx))
                {
                    bRet = true;
                }

                return bRet;
            }


            /// <summary>
            /// Tests whether a block has observed params
            /// </summary>
            /// <param name="blockIdx"> The block index of the block to test</param>
            /// <returns> Returns true, if the block consists of params which are currently being observed </returns>
            public bool BlockHasObservedParameters(uint blockIdx)
            {
                infoData infoItem;
                bool bRet = false;

                // get the block as observer item                                
                infoItem = GetInfoItemByBlockIdx(blockIdx);
                if (infoItem != null && infoItem._ObservedParametersCount > 0)
                {
                    bRet = true;
                }
                return bRet;
            }

            /// <summary>
            /// Gets the info item for a given block index
            /// </summary>
            /// <param name="blockIdx"> Block index of the block </param>
            /// <returns> The observer info item of the block, or null </returns>
            public infoData GetInfoItemByBlockIdx(uint blockIdx)
            {
                //iterate the known observed blocks
                IEnumerator items;
                infoData nextItem = null;
                items = _ObservedBlocks.GetEnumerator();
                if (items.MoveNext())
                {
                    do
                    {
                        infoData currentItem = items.Current as infoData;
                        if (currentItem._blockIdx == blockIdx)
                        {
                            nextItem = currentItem;
                        }

                    } while (null == nextItem && items.MoveNext());
                }
                return nextItem;
            }


            /// <summary>
            /// Creates a new unsynchronized, not added info entry
            /// </summary>
            /// <param name="dataItem">DataItem to use</param>
            /// <param name="blockIdx">block index to use</param>
            /// <param name="initialCount">initial oberver count to use</param>
            /// <returns> the created info entry</returns>
            public infoData CreateObservedBlockInfo(CTLODataItemOFC dataItem, uint blockIdx, uint initialCount)
            {
                infoData ret = new infoData();
                ret._stRevValue = 0;
                ret._blockIdx = blockIdx;
                ret._ObservedParametersCount = initialCount;
                ret._pStRevDataItemOFC = dataItem;
                return ret;
            }


            // member access
            //
            /// <summary>
            /// Member accessor for info item count
            /// </summary>
            public uint InfoItemCount
            {
                get { return _InfoItemCount; }
            }
        } // class CStRevObserverInfo




        #endregion //Embedded classes



        #region vars

        private Thread _DynamicRefreshThread;                   // execution thread for updates
        private bool _bStopDynamicRefreshThread;                // to control execution
        bool _bUseTriggeredStaticRefresh;                       // whether to use triggered refreshes of static params

        private AutoResetEvent _DynamicRefreshThreadTriggerEvent;// event to trigger refresh after device is set

        private Hashtable _htObservedTLOValues;                 // contains the observed TLO's
        private CDeviceDriver _DeviceDriver;                    // reference to the 'parent' device driver
        private CFFCommunication _FFCommunication;              // communication interface
        private TimeSpan _DynamicRefreshTime;                   // poll time for dynamic parameters (after last update)
        private TimeSpan _StaticRefreshTime;                    // poll time for static parameters (after last update)


        private CStRevObserverInfo _StRevObserverInfo;          // holds some extra informations about the observed staticRevisions
        private Hashtable _htSpecializedRefreshTimes;           // hashtable to hold the specialised refresh times

        private Hashtable _htMinimalRefreshTimes;               // hashtable to hold the same as above, but only the minimal refresh time for a single attribute

        #endregion

        #region methods

        /// <summary>
        /// Force processing
        /// </summary>
        public void ForceProcessing()
        {
            _DynamicRefreshThreadTriggerEvent.Set();
        }


        /// <summary>
        /// Updates the internal stRev observer infos
        /// </summary>
        /// <param name="dataItem">dataitem to extract observer info from</param>
        public unsafe void UpdateStRevObserverInfo(CTLODataItemOFC dataItem)
        {
            VMBlock* vmBlock;
            vmBlock = dataItem.FFDeviceBlock.GetVMBlock(Types.eOnOfflineIdx.ONLINE);
            // The online VM block's stRevIndex serves as the block key in the observer info.
            _StRevObserverInfo.UpdateInfoData(dataItem, (uint)vmBlock->stRevIndex);
        }

        /// <summary>
        /// StRev callback handler
        /// </summary>
        /// <param name="value"> changed value </param>
        /// <param name="enAttrflags"> related attribute flags </param>
        /// <param name="enParamflags"> related param flags </param>
        /// <param name="AttributeIdx"> attribute ID </param>
        /// <param name="enStatus"> online/offline </param>
        public unsafe void OnStRevValueChanged(
                Types.IAttributeValueBase value,
                Types.tAttributeFlags enAttrflags,
                Types.tParamFlags enParamflags,
                int AttributeIdx,
                Types.eOnOfflineIdx enStatus)
        {
            // Changes are ignored until online initialisation is complete and only when triggered
            // static refresh is enabled.
            if (_bUseTriggeredStaticRefresh && _DeviceDriver.IsOnlineInitialisationComplete)
            {
                int stRevValue;
                CTLODataset dataset = _DeviceDriver.GetTLODataset();
                short tloId = CTLODataset.GetTLOIdFromAttributeId(AttributeIdx);
                CTLODataItemOFC dataItem = dataset.GetDataItem(tloId) as CTLODataItemOFC;
                VMBlock* vmBlock;
                int blockIdx;

                vmBlock = dataItem.FFDeviceBlock.GetVMBlock(Types.eOnOfflineIdx.ONLINE);
                blockIdx = (*vmBlock).stRevIndex;
                // Expects an info entry for this block; the callback is only registered after one
                // was added.
                CStRevObserverInfo.infoData currentBlock = _StRevObserverInfo.GetInfoItemByBlockIdx((uint)blockIdx);

                uint oldVal = currentBlock._stRevValue;
                stRevValue = (value as CAttrValueUnsignedInt2).GetValue();

                // only action if there is a change in the StRev
                if (oldVal != stRevValue)
                {
                    // store last observed value
                    currentBlock._stRevValue = (uint)stRevValue;
                    dataItem.GetFFDeviceBlock().RefreshAllStaticParameters();
                }
            }

        }

        /// <summary>
        /// Refresh the parameters of the specified block except the passed stRev dataItem
        /// </summary>
        /// <param name="blockIdx"> Block idx to look for </param>
        /// <param name="stRevItemOFC"> DataItem representing the stRev revision counter </param>
        private unsafe void RefreshBlockStaticParameters(uint blockIdx, CTLODataItemOFC stRevItemOFC)
        {
            Hashtable htObservedTLOValues = null;
            lock (_htObservedTLOValues)
            {
                // A copy is iterated so other threads can change the observed set while the
                // refresh runs without breaking the enumerator.
                htObservedTLOValues = _htObservedTLOValues.Clone() as Hashtable;
            }

            IDictionaryEnumerator iterator = htObservedTLOValues.GetEnumerator();
            if (iterator.MoveNext())
            {

                do
                {
                    // only refresh the static parameters of the given block
                    CTLODataItemOFC dataItem = iterator.Key as CTLODataItemOFC;
                    VMBlock* vmBlock = dataItem.FFDeviceBlock.GetVMBlock(Types.eOnOfflineIdx.ONLINE);
                    int dataItemBlockIdx = (*vmBlock).stRevIndex;
                    if (dataItem.IsStatic() && (dataItemBlockIdx == blockIdx) && dataItem != stRevItemOFC)
                    {
                        // Marked insecure before reading so the value counts as stale until the
                        // device answers.
                        dataItem.MakeInsecure();
                        dataItem.RefreshFromDevice();
                    }
                } while (iterator.MoveNext());
            }
        }

        /// <summary>
        /// Registers the StRev observer on the specified block
        /// </summary>
        /// <param name="tloId"> Block to observe </param>
        private void StartObserveStRev(UInt16 tloId)
        {
            Types.tObserverCallBack callback;
            // Attribute 7 of the block TLO is the one observed as the static revision counter.
            int attrId = _DeviceDriver.GetTLOAttributeId((short)tloId, (short)Types.eAttributeIndex.kValue);
            Types.tAttributeFlags attributeFlags;
            Types.tParamFlags paramFlags = Types.tParamFlags.eParam_Uninitialized;
            attributeFlags = Types.tAttributeFlags.eAttrFlag_NoCheck;
            callback = new Types.tObserverCallBack(this.OnStRevValueChanged);
            _DeviceDriver.StartObserve(attrId, Types.eOnOfflineIdx.ONLINE, callback,
                ref attributeFlags, ref paramFlags);
        }

        /// <summary>
        /// Removes the StRev observer from the specified block
        /// </summary>
        /// <param name="tloId"> Block id to unobserve </param>
        private void StopObserveStRev(UInt16 tloId)
        {
            Types.tObserverCallBack callback;
            int attrId = _DeviceDriver.GetTLOAttributeId((short)tloId, (short)Types.eAttributeIndex.kValue);
            // A new delegate for the same method and target compares equal to the one registered,
            // so it can be used to unregister.
            callback = new Types.tObserverCallBack(this.OnStRevValueChanged);
            _DeviceDriver.StopObserve(attrId, Types.eOnOfflineIdx.ONLINE, callback);
        }

        /// <summary>
        /// Gets the next update time for the given dataitem
        /// </summary>
        /// <param name="dataItem"> DataItem to check </param>
        /// <returns> The time of the next update </returns>
        private DateTime GetNextUpdateTime(CTLODataItemOFC dataItem)
        {
            DateTime nextUpTime = new DateTime();

            // if dynamic, use dynamic update time
            if (dataItem.IsDynamic())
            {
                DateTime lastUpTime = dataItem.GetLastUpdateTime();
                // For example a last update at 10:00:00 with a 2 second dynamic time gives
                // 10:00:02.
                nextUpTime = lastUpTime + _DynamicRefreshTime;
            }// if static
            else
            {
                // test wether triggered or timed update for sats
                if (_bUseTriggeredStaticRefresh)
                {
                    // is never refreshed, do it ASAP to get stRev
                    DateTime lastUpTime = dataItem.GetLastUpdateTime();
                    // A static item never read has MinValue as its last update; it is read at once
                    // so the revision counter becomes known.
                    if (lastUpTime == DateTime.MinValue)
                    {
                        dataItem.RefreshFromDevice();
                    }
                    // In triggered mode static items are never picked by time; only a revision
                    // change or a shorter specialised time refreshes them.
                    nextUpTime = DateTime.MaxValue;
                }
                else
                {
                    // timed refresh
                    DateTime lastUpTime = dataItem.GetLastUpdateTime();
                    nextUpTime = lastUpTime + _StaticRefreshTime;
                }
            }
            // now test if there is a minimal refresh time to fulfill

            CSpecializedRefreshTime minimalrefreshInfo = GetMinimalRefreshTime(dataItem);
            if (minimalrefreshInfo != null)
            {
                TimeSpan minimalRefreshTimeSpan = minimalrefreshInfo.RefreshTime;
                DateTime lastUpTime = dataItem.GetLastUpdateTime();
                DateTime minimalRefreshDateTime = lastUpTime + minimalRefreshTimeSpan;
                // A specialised refresh time can only bring the next update forward, never delay
                // it.
                if (minimalRefreshDateTime < nextUpTime)
                {
                    nextUpTime = minimalRefreshDateTime;
                }
            }


            return nextUpTime;
        }

        /// <summary>
        /// gets the minimal refresh time for a given data item. which is the smallest refresh time between all causing parameters and 
        /// this one
        /// </summary>
        /// <param name="dataItem">The affected data item</param>
        /// <returns>returns the minimal refresh timer</returns>
        private CSpecializedRefreshTime GetMinimalRefreshTime(CTLODataItemOFC dataItem)
        {
            CSpecializedRefreshTime minimalrefreshTime = null;
            lock (_htMinimalRefreshTimes)
            {
                minimalrefreshTime = _htMinimalRefreshTimes[dataItem] as CSpecializedRefreshTime;
            }
            return minimalrefreshTime;
        }

        /// <summary>
        /// Recalculates the minimal refresh time for one of ite child parameters
        /// It only calcs again for the given parameter and stores it in the MinimalRefreshTime
        /// hashtable
        /// </summary>
        /// <param name="dataItem">DataItem to check</param>
        private void RecalculateMinimalRefreshTime(CTLODataItemOFC dataItem)
        {
            lock (_htMinimalRefreshTimes)
            {
                RecalculateMinimalRefreshTimeUnsynchronized(dataItem);
            }
        }


        /// <summary>
        /// Recalculates the minimal refresh times
        /// for all invalid attributes
        /// </summary>
        private void RecalculateMinimalRefreshTimes()
        {
            lock (_htMinimalRefreshTimes)
            {
                // Keys are copied first because the recalculation may remove entries from the
                // table being enumerated.
                ArrayList visitedKeys = new ArrayList(_htMinimalRefreshTimes.Keys);
                IEnumerator iDataItems = visitedKeys.GetEnumerator();
                while (iDataItems.MoveNext())
                {
                    RecalculateMinimalRefreshTimeUnsynchronized(iDataItems.Current as CTLODataItemOFC);
                }
            }
        }

        /// <summary>
        /// Recalculates the minimal refresh time
        /// for the given attribute
        /// </summary>
        /// <param name="dataItem">dataItem to recalculate</param>
        private void RecalculateMinimalRefreshTimeUnsynchronized(CTLODataItemOFC dataItem)
        {
            TimeSpan currentMinimalRefreshTime = TimeSpan.FromMilliseconds(0);
            TimeSpan minimalRefreshTime = TimeSpan.MaxValue;
            CSpecializedRefreshTime currentSpc = null;

            // collect all causing parameters and calc the minimal refresh time
            System.Collections.IDictionaryEnumerator iSpecRefTimes = _htSpecializedRefreshTimes.GetEnumerator();
            if (iSpecRefTimes.MoveNext())
            {
                do
                {
                    CSpecializedRefreshTime nextSpc = (iSpecRefTimes.Value as CSpecializedRefreshTime);

                    // compare only the target parameter
                    if (Object.ReferenceEquals(nextSpc.AffectedDataItem, dataItem))
                    {
                        // Zero times are skipped because they must be strictly greater than 0; the
                        // smallest positive time wins.
                        if (nextSpc.RefreshTime > currentMinimalRefreshTime)
                        {
                            if (nextSpc.RefreshTime < minimalRefreshTime)
                            {
                                minimalRefreshTime = nextSpc.RefreshTime;
                                currentSpc = nextSpc;
                            }
                        }
                    }
                } while (iSpecRefTimes.MoveNext());
            }
            if (null != currentSpc) // if there is a minimal refresh time that activates faster
            {
                _htMinimalRefreshTimes[dataItem] = currentSpc;
            }
            else
            {
                // With no positive specialised time left, the entry is removed and the item falls
                // back to its normal refresh time.
                _htMinimalRefreshTimes.Remove(dataItem);
            }

        }


        /// <summary>
        /// Gets the next TLO item to be updated
        /// </summary>
        /// <returns>dataItem to be updated</returns>
        private CTLODataItemOFC GetNextTLOToUpdate()
        {
            Hashtable htObservedTLOValues = null;
            lock (_htObservedTLOValues)
            {
                htObservedTLOValues = _htObservedTLOValues.Clone() as Hashtable;
            }
            IDictionaryEnumerator iterator = htObservedTLOValues.GetEnumerator();
            DateTime nextUpTime = new DateTime();
            CTLODataItemOFC nextTLOToUpdate = null;
            // Only items due before MaxValue can be picked, so null is returned when the set is
            // empty or every item waits on a trigger.
            DateTime earliestUpTime = DateTime.MaxValue;
            if (iterator.MoveNext())
            {
                do
                {
                    CTLODataItemOFC currentDataItem = iterator.Key as CTLODataItemOFC;
                    nextUpTime = GetNextUpdateTime(currentDataItem);
                    // On equal times the item met first in hashtable order is kept, which is not a
                    // stable order.
                    if (nextUpTime < earliestUpTime)
                    {
                        nextTLOToUpdate = currentDataItem;
                        earliestUpTime = nextUpTime;
                    }
                }
                while (iterator.MoveNext());
            }
            return nextTLOToUpdate;
        }
        #endregion

    }
}
