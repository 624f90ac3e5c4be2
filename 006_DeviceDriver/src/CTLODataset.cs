/*
 * Keeps every TLO data item in two places: a list indexed by id and a table keyed by name or
 * alias. It also maps packed attribute ids back to items for observation. AddDataItem gives out
 * ids in the order items are added, and nothing here removes an item, so an id keeps pointing to
 * the same item. Adds, aliases and lookups lock the list's SyncRoot. The observe methods look the
 * item up under that lock but call into the item outside it. Online observation also adds items
 * to, and removes them from, the driver's dynamic updates.
 */
#region File details
#endregion

using System;
using System.Collections;
using CoDIA.Infrastructure.Logging;

namespace DeviceDriver
{
    /// <summary>
    /// The data set of top-level objects (TLOs). TLO ids start at 1 (0 means "not found"); an
    /// attribute id is the TLO id in the upper 16 bits and the attribute index in the lower 16.
    /// </summary>
    public class CTLODataset
    {
        #region vars

        private CDeviceDriver _DeviceDriver;
        /// <summary>Items by TLO id - 1.</summary>
        private ArrayList _alDataItems;
        /// <summary>Items by name and alias.</summary>
        private Hashtable _htDataItemNames;
        private CTLODatasetCallbackTimer _CallbackTimer;

        #endregion

        #region creation

        public CTLODataset(CDeviceDriver deviceDriver)
        {
            _DeviceDriver = deviceDriver;
            _alDataItems = new ArrayList();
            _htDataItemNames = new Hashtable();
            _CallbackTimer = new CTLODatasetCallbackTimer();
        }

        #endregion

        #region attribute ids

        public static int GetTLOAttributeIdFromIndex(short tloId, short attributeIndex)
        {
            // The index is cast to ushort so that a negative index cannot set bits in the upper
            // half. For example, id 3 and index 5 give 0x00030005, and id 3 with index -1 gives
            // 0x0003FFFF.
            return ((int)tloId << 16) | (ushort)attributeIndex;
        }

        public static short GetTLOIdFromAttributeId(int attributeId)
        {
            // Shifts the index bits away, so 0x00030005 yields 3.
            return (short)(attributeId >> 16);
        }

        public static short GetAttributesIndexFromAttributeId(int attributeId)
        {
            // Keeps only the lower half, so 0x00030005 yields 5; 0x0003FFFF yields -1 once it is
            // cast to short.
            return (short)(attributeId & 0xFFFF);
        }

        /// <summary>0 for an unknown TLO.</summary>
        public int GetTLOAttributeId(short tloId, short attributeIndex)
        {
            // Id 0, or any id that has not been given out yet, gives 0 instead of a packed id.
            return (GetDataItem(tloId) == null) ? 0 : GetTLOAttributeIdFromIndex(tloId, attributeIndex);
        }

        #endregion

        #region items

        public void AddDataItem(CTLODataItem dataItem)
        {
            lock (_alDataItems.SyncRoot)
            {
                _alDataItems.Add(dataItem);
                // The id is the count after the add, so the first item gets 1 and an item always
                // sits at index id - 1.
                dataItem.setTLOId((short)_alDataItems.Count);
                if (dataItem.getTLOName() != null)
                {
                    // An item with the same name replaces the earlier one in the table; after
                    // that, the earlier item can be reached by id only. Unnamed items are
                    // reachable only by id.
                    _htDataItemNames[dataItem.getTLOName()] = dataItem;
                }
            }
        }

        /// <summary>Registers a further name for an item.</summary>
        public void AddDataItemAlias(CTLODataItem dataItem, string strAlias)
        {
            lock (_alDataItems.SyncRoot)
            {
                // An alias overwrites any entry already stored under that name, including another
                // item's own name.
                _htDataItemNames[strAlias] = dataItem;
            }
        }

        public bool HasDataItem(string strTLOName)
        {
            return GetDataItem(strTLOName) != null;
        }

        public CTLODataItem GetDataItem(short tloId)
        {
            lock (_alDataItems.SyncRoot)
            {
                // Any id outside 1..Count, including 0, gives null.
                return (tloId > 0 && tloId <= _alDataItems.Count) ? _alDataItems[tloId - 1] as CTLODataItem : null;
            }
        }

        public CTLODataItem GetDataItem(string strTLOName)
        {
            // A null name is handled here, because reading a Hashtable with a null key throws.
            if (strTLOName == null)
            {
                return null;
            }
            lock (_alDataItems.SyncRoot)
            {
                return _htDataItemNames[strTLOName] as CTLODataItem;
            }
        }

        public short GetTLOId(string strTLOName)
        {
            CTLODataItem dataItem = GetDataItem(strTLOName);
            return (dataItem == null) ? (short)0 : dataItem.getTLOId();
        }

        public Types.eTLOKind GetTLOKind(short tloId)
        {
            CTLODataItem dataItem = GetDataItem(tloId);
            return (dataItem == null) ? Types.eTLOKind.TLO_UNKNOWN : dataItem.getTLOKind();
        }

        public string GetTLOName(short tloId)
        {
            CTLODataItem dataItem = GetDataItem(tloId);
            return (dataItem == null) ? null : dataItem.getTLOName();
        }

        /// <summary>Enumerates the TLO ids (short) of all items.</summary>
        public IEnumerator GetTLOEnumerator()
        {
            ArrayList ids = new ArrayList();
            lock (_alDataItems.SyncRoot)
            {
                // The ids are copied while the lock is held, so items added later do not change an
                // enumeration already handed out.
                for (int i = 1; i <= _alDataItems.Count; i++)
                {
                    ids.Add((short)i);
                }
            }
            return ids.GetEnumerator();
        }

        /// <summary>Notifies the label observers (attribute 0) of every item on both sides.</summary>
        public void RefreshLabels()
        {
            ArrayList items;
            lock (_alDataItems.SyncRoot)
            {
                // Works on a copy so the observers run without the lock held. Adding to the list
                // while the loop runs then cannot break the enumeration.
                items = new ArrayList(_alDataItems);
            }
            foreach (CTLODataItem dataItem in items)
            {
                dataItem.TriggerObservers((short)Types.eAttributeIndex.kLabel, Types.eOnOfflineIdx.ONLINE, true, true);
                dataItem.TriggerObservers((short)Types.eAttributeIndex.kLabel, Types.eOnOfflineIdx.OFFLINE, true, true);
            }
        }

        public CTLODatasetCallbackTimer callbackTimer
        {
            get { return _CallbackTimer; }
        }

        #endregion

        #region observation

        /// <summary>
        /// Registers the observer and returns the current value. Observed online values of generic
        /// variables (the items the dynamic updates time by their last update) are handed to the
        /// dynamic updates to be kept fresh.
        /// </summary>
        public Types.IAttributeValueBase StartObserve(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tObserverCallBack pObserver, ref Types.tAttributeFlags attrflags, ref Types.tParamFlags paramflags)
        {
            // The upper 16 bits of the attribute id select the item; an id that matches no item is
            // logged and gives null.
            CTLODataItem dataItem = GetDataItem(GetTLOIdFromAttributeId(attributeId));
            if (dataItem == null)
            {
                Log.Warn(this, string.Format("StartObserve: unknown attribute id 0x{0:x}", attributeId));
                return null;
            }
            short attributeIndex = GetAttributesIndexFromAttributeId(attributeId);
            dataItem.AddObserverCallBack(attributeIndex, enOnOffline, pObserver);
            CTLODataItemOFC dataItemOFC = dataItem as CTLODataItemOFC;
            // Only generic variables observed online go to the dynamic updates; enumerated
            // variables and offline observers do not.
            if (dataItemOFC != null && dataItemOFC.getTLOKind() == Types.eTLOKind.TLO_GENERIC_VARIABLE && enOnOffline == Types.eOnOfflineIdx.ONLINE && _DeviceDriver != null && _DeviceDriver.GetDynamicUpdates() != null)
            {
                _DeviceDriver.GetDynamicUpdates().AddObservedDataItem(dataItemOFC);
            }
            // The parameter flags are set before the value is read, so the caller gets both from
            // one call.
            paramflags = dataItem.getParamFlags();
            return dataItem.getAttribute(attributeIndex, enOnOffline, ref attrflags);
        }

        public void StopObserve(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tObserverCallBack pObserver)
        {
            CTLODataItem dataItem = GetDataItem(GetTLOIdFromAttributeId(attributeId));
            if (dataItem != null)
            {
                dataItem.RemoveObserver(GetAttributesIndexFromAttributeId(attributeId), enOnOffline, pObserver);
                CTLODataItemOFC dataItemOFC = dataItem as CTLODataItemOFC;
                // Removal from the dynamic updates happens for any OFC item stopped on the online
                // side, whatever its kind.
                if (dataItemOFC != null && enOnOffline == Types.eOnOfflineIdx.ONLINE && _DeviceDriver != null && _DeviceDriver.GetDynamicUpdates() != null)
                {
                    _DeviceDriver.GetDynamicUpdates().RemoveObservedDataItem(dataItemOFC);
                }
            }
        }

        /// <summary>The current value and flags of an attribute, without observing it.</summary>
        public Types.IAttributeValueBase TriggerObserve(int attributeId, Types.eOnOfflineIdx enOnOffline, out Types.tAttributeFlags attrflags, out Types.tParamFlags paramflags)
        {
            // Both out values start at 0, so an unknown attribute id returns null with empty
            // flags.
            attrflags = 0;
            paramflags = 0;
            CTLODataItem dataItem = GetDataItem(GetTLOIdFromAttributeId(attributeId));
            if (dataItem == null)
            {
                return null;
            }
            paramflags = dataItem.getParamFlags();
            return dataItem.getAttribute(GetAttributesIndexFromAttributeId(attributeId), enOnOffline, ref attrflags);
        }

        #endregion
    }
}
