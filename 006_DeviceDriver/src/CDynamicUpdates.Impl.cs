using System;
using System.Collections;
using System.Threading;

using CoDIA.Infrastructure.Logging;

namespace DeviceDriver
{
    public partial class CDynamicUpdates
    {
        /// <summary>When each observed item was last asked for a refresh (against repeated requests).</summary>
        private Hashtable _htLastRequests;

        /// <summary>
        /// Creates the scheduler; dynamic and static refresh times in milliseconds. With the
        /// "triggered-static-refresh" setting static values are re-read when their block's static
        /// revision changes instead of cyclically.
        /// </summary>
        public CDynamicUpdates(CDeviceDriver deviceDriver, uint dynamicRefreshTime, uint staticRefreshTime)
        {
            _DeviceDriver = deviceDriver;
            _DynamicRefreshTime = TimeSpan.FromMilliseconds(dynamicRefreshTime);
            _StaticRefreshTime = TimeSpan.FromMilliseconds(staticRefreshTime);
            _bUseTriggeredStaticRefresh = "true".Equals(deviceDriver.GetConfiguration().GetString("triggered-static-refresh"), StringComparison.OrdinalIgnoreCase);
            _htObservedTLOValues = new Hashtable();
            _htSpecializedRefreshTimes = new Hashtable();
            _htMinimalRefreshTimes = new Hashtable();
            _htLastRequests = new Hashtable();
            _StRevObserverInfo = new CStRevObserverInfo(this);
            _DynamicRefreshThreadTriggerEvent = new AutoResetEvent(false);
        }

        #region observed items

        /// <summary>Counts one more observer of the item's online values.</summary>
        public void AddObservedDataItem(CTLODataItemOFC dataItem)
        {
            bool first;
            lock (_htObservedTLOValues)
            {
                object count = _htObservedTLOValues[dataItem];
                first = count == null;
                _htObservedTLOValues[dataItem] = first ? 1 : (int)count + 1;
            }
            if (first && _bUseTriggeredStaticRefresh)
            {
                ObserveStRevOfBlock(dataItem.FFDeviceBlock);
            }
            ForceProcessing();
        }

        public void RemoveObservedDataItem(CTLODataItemOFC dataItem)
        {
            lock (_htObservedTLOValues)
            {
                object count = _htObservedTLOValues[dataItem];
                if (count == null || (int)count <= 1)
                {
                    _htObservedTLOValues.Remove(dataItem);
                }
                else
                {
                    _htObservedTLOValues[dataItem] = (int)count - 1;
                }
            }
        }

        public bool IsObserved(CTLODataItemOFC dataItem)
        {
            lock (_htObservedTLOValues)
            {
                return _htObservedTLOValues.ContainsKey(dataItem);
            }
        }

        /// <summary>Starts observing the static revision of the block the first time one of its items is observed.</summary>
        private unsafe void ObserveStRevOfBlock(CFFDeviceBlock block)
        {
            if (block == null || !block.IsInitialized(Types.eOnOfflineIdx.ONLINE))
            {
                return;
            }
            uint blockIdx = (uint)block.GetVMBlock(Types.eOnOfflineIdx.ONLINE)->stRevIndex;
            if (_StRevObserverInfo.BlockIsAlreadyObserved(blockIdx))
            {
                return;
            }
            _StRevObserverInfo.AddObservedBlockInfo(_StRevObserverInfo.CreateObservedBlockInfo(null, blockIdx, 1));
            foreach (CTLODataItemOFC dataItem in block.GetDataItems())
            {
                if (dataItem.IsStRevParameter())
                {
                    _StRevObserverInfo.UpdateInfoData(dataItem, blockIdx);
                    break;
                }
            }
        }

        /// <summary>
        /// Registers the refresh relation of an item whose dictionary attributes change (enumerated
        /// variables, variable lists): it is refreshed at least at the dynamic refresh time.
        /// </summary>
        public void AddSpecializedRefreshTimes(CTLODataItemOFC dataItem)
        {
            CSpecializedRefreshTime refreshTime = new CSpecializedRefreshTime(dataItem, dataItem, _DynamicRefreshTime);
            lock (_htMinimalRefreshTimes)
            {
                _htSpecializedRefreshTimes[refreshTime] = refreshTime;
            }
            RecalculateMinimalRefreshTime(dataItem);
        }

        #endregion

        #region processing thread

        /// <summary>Starts the refresh thread (once) on the given communication.</summary>
        public void StartProcessing(CFFCommunication communication)
        {
            _FFCommunication = communication;
            if (_DynamicRefreshThread == null || !_DynamicRefreshThread.IsAlive)
            {
                _bStopDynamicRefreshThread = false;
                _DynamicRefreshThread = new Thread(new ThreadStart(DynamicRefreshThreadBody));
                _DynamicRefreshThread.Name = "CDD_FF_DD_DynamicUpdates_Thread";
                _DynamicRefreshThread.IsBackground = true;
                _DynamicRefreshThread.Start();
            }
        }

        /// <summary>Stops the refresh thread and waits for its end.</summary>
        public void StopProcessing()
        {
            Thread thread = _DynamicRefreshThread;
            if (thread != null && thread.IsAlive)
            {
                _bStopDynamicRefreshThread = true;
                _DynamicRefreshThreadTriggerEvent.Set();
                if (thread != Thread.CurrentThread)
                {
                    thread.Join();
                }
            }
            _DynamicRefreshThread = null;
        }

        /// <summary>
        /// Refreshes the observed item that is due next, waiting until it is due (or until new
        /// items are observed); an item is not asked again within the dynamic refresh time.
        /// </summary>
        private void DynamicRefreshThreadBody()
        {
            while (!_bStopDynamicRefreshThread)
            {
                CTLODataItemOFC next = null;
                DateTime due = DateTime.MaxValue;
                try
                {
                    next = GetNextTLOToUpdate();
                    if (next != null)
                    {
                        due = GetNextUpdateTime(next);
                        object lastRequest = _htLastRequests[next];
                        if (lastRequest != null && (DateTime)lastRequest + _DynamicRefreshTime > due)
                        {
                            due = (DateTime)lastRequest + _DynamicRefreshTime;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(this, "Dynamic update scheduling failed", ex);
                }
                TimeSpan wait = (next == null) ? _StaticRefreshTime : due - DateTime.Now;
                if (wait > TimeSpan.Zero)
                {
                    _DynamicRefreshThreadTriggerEvent.WaitOne(wait < _StaticRefreshTime ? wait : _StaticRefreshTime, false);
                    continue;
                }
                if (_FFCommunication != null && !_FFCommunication.IsAvailable())
                {
                    _DynamicRefreshThreadTriggerEvent.WaitOne(_StaticRefreshTime, false);
                    continue;
                }
                _htLastRequests[next] = DateTime.Now;
                try
                {
                    next.RefreshFromDevice();
                }
                catch (Exception ex)
                {
                    Log.Error(this, "Refresh of " + next.getTLOName() + " failed", ex);
                }
            }
        }

        #endregion
    }
}
