#region File details
#endregion

using System;
using System.Collections;

namespace DeviceDriver
{
    /// <summary>
    /// A top-level object (TLO) of the data set: a block, variable, menu, method or host value.
    /// Keeps per attribute index the value, its flags and its observers, separately for the online
    /// and the offline side (single-storage items keep one side for both).
    /// </summary>
    public class CTLODataItem
    {
        #region Embedded classes

        /// <summary>Value, flags and observers of one attribute.</summary>
        protected class CAttributeSlot
        {
            public Types.IAttributeValueBase[] Values = new Types.IAttributeValueBase[3];
            public Types.tAttributeFlags[] Flags = new Types.tAttributeFlags[3];
            public ArrayList[] Observers = new ArrayList[] { new ArrayList(), new ArrayList(), new ArrayList() };
        }

        #endregion

        #region vars

        protected CDeviceDriver _DeviceDriver;
        protected Types.eTLOKind _enTLOKind;
        protected Types.tParamFlags _enParamFlags;
        protected short _TLOId;
        protected string _strTLOName;
        /// <summary>Attribute index (short) to <see cref="CAttributeSlot"/>.</summary>
        protected Hashtable _htAttributes;
        protected bool _bPersistent;
        protected bool _bSingleStorage;

        #endregion

        #region creation

        public CTLODataItem()
        {
            _htAttributes = new Hashtable();
            _enTLOKind = Types.eTLOKind.TLO_UNKNOWN;
        }

        /// <summary>
        /// Sets the owner, name and kind of an item created without them (host items).
        /// </summary>
        public void InitializeDataItem(CDeviceDriver deviceDriver, string strTLOName, Types.eTLOKind enTLOKind, bool bSingleStorage)
        {
            _DeviceDriver = deviceDriver;
            _strTLOName = strTLOName;
            _enTLOKind = enTLOKind;
            _bSingleStorage = bSingleStorage;
        }

        #endregion

        #region identity

        public short getTLOId()
        {
            return _TLOId;
        }

        /// <summary>Assigned by the data set when the item is added.</summary>
        internal void setTLOId(short tloId)
        {
            _TLOId = tloId;
        }

        public string getTLOName()
        {
            return _strTLOName;
        }

        public Types.eTLOKind getTLOKind()
        {
            return _enTLOKind;
        }

        public Types.tParamFlags getParamFlags()
        {
            return _enParamFlags;
        }

        public CDeviceDriver GetDeviceDriver()
        {
            return _DeviceDriver;
        }

        /// <summary>True if the item keeps one value for the online and the offline side.</summary>
        public bool IsSingleStorage()
        {
            return _bSingleStorage;
        }

        public virtual bool Persistent
        {
            get { return _bPersistent; }
            set { _bPersistent = value; }
        }

        #endregion

        #region attributes

        /// <summary>Slot index of a side: single-storage items and NONE use the online slot.</summary>
        protected int SideIndex(Types.eOnOfflineIdx enOnOffline)
        {
            if (_bSingleStorage || enOnOffline == Types.eOnOfflineIdx.NONE)
            {
                return (int)Types.eOnOfflineIdx.ONLINE;
            }
            return (enOnOffline == Types.eOnOfflineIdx.OFFLINE) ? (int)Types.eOnOfflineIdx.OFFLINE : (int)Types.eOnOfflineIdx.ONLINE;
        }

        protected CAttributeSlot GetSlot(short attributeIndex, bool bCreate)
        {
            lock (_htAttributes)
            {
                CAttributeSlot slot = _htAttributes[attributeIndex] as CAttributeSlot;
                if (slot == null && bCreate)
                {
                    slot = new CAttributeSlot();
                    _htAttributes[attributeIndex] = slot;
                }
                return slot;
            }
        }

        public virtual Types.IAttributeValueBase getAttribute(short attributeIndex, Types.eOnOfflineIdx enOnOffline, ref Types.tAttributeFlags attrFlags)
        {
            CAttributeSlot slot = GetSlot(attributeIndex, false);
            if (slot == null)
            {
                return null;
            }
            int side = SideIndex(enOnOffline);
            attrFlags = slot.Flags[side];
            return slot.Values[side];
        }

        public void setAttribute(Types.IAttributeValueBase attributeValue, short attributeIndex, Types.eOnOfflineIdx enOnOffline, Types.tAttributeFlags attrFlags)
        {
            CAttributeSlot slot = GetSlot(attributeIndex, true);
            int side = SideIndex(enOnOffline);
            slot.Values[side] = attributeValue;
            slot.Flags[side] = attrFlags;
        }

        /// <summary>Highest plain attribute index (below the additional ones) that is present.</summary>
        public virtual short getMaxAttributeIndex()
        {
            short maxIndex = -1;
            foreach (short index in getAttributeList(Types.eOnOfflineIdx.ONLINE))
            {
                if ((index & 0xE000) == 0 && index > maxIndex)
                {
                    maxIndex = index;
                }
            }
            return maxIndex;
        }

        /// <summary>Indices of the attributes that hold a value or an observer on the side.</summary>
        public ArrayList getAttributeList(Types.eOnOfflineIdx enOnOffline)
        {
            ArrayList list = new ArrayList();
            int side = SideIndex(enOnOffline);
            lock (_htAttributes)
            {
                foreach (DictionaryEntry entry in _htAttributes)
                {
                    CAttributeSlot slot = (CAttributeSlot)entry.Value;
                    if (slot.Values[side] != null || slot.Observers[side].Count > 0)
                    {
                        list.Add(entry.Key);
                    }
                }
            }
            list.Sort();
            return list;
        }

        /// <summary>Sets and/or resets parameter flag bits.</summary>
        public void updateParamFlags(int setFlags, int resetFlags)
        {
            _enParamFlags = (Types.tParamFlags)(((int)_enParamFlags & ~resetFlags) | setFlags);
        }

        public void updateParamFlags(uint setFlags, uint resetFlags)
        {
            updateParamFlags((int)setFlags, (int)resetFlags);
        }

        #endregion

        #region observers

        public void AddObserverCallBack(short attributeIndex, Types.eOnOfflineIdx enOnOffline, Types.tObserverCallBack pObserverCallBack)
        {
            CAttributeSlot slot = GetSlot(attributeIndex, true);
            lock (_htAttributes)
            {
                slot.Observers[SideIndex(enOnOffline)].Add(pObserverCallBack);
            }
        }

        protected virtual bool RemoveObserverCallBack(short attributeIndex, Types.eOnOfflineIdx enOnOffline, Types.tObserverCallBack pObserverCallbackToRemove)
        {
            CAttributeSlot slot = GetSlot(attributeIndex, false);
            if (slot == null)
            {
                return false;
            }
            lock (_htAttributes)
            {
                ArrayList observers = slot.Observers[SideIndex(enOnOffline)];
                int index = observers.IndexOf(pObserverCallbackToRemove);
                if (index < 0)
                {
                    return false;
                }
                observers.RemoveAt(index);
                return true;
            }
        }

        /// <summary>Public entry to <see cref="RemoveObserverCallBack"/> for the data set.</summary>
        public bool RemoveObserver(short attributeIndex, Types.eOnOfflineIdx enOnOffline, Types.tObserverCallBack pObserverCallbackToRemove)
        {
            return RemoveObserverCallBack(attributeIndex, enOnOffline, pObserverCallbackToRemove);
        }

        /// <summary>The observers of an attribute combined into one delegate, or null.</summary>
        public Types.tObserverCallBack GetObserverCallback(short attributeIndex, Types.eOnOfflineIdx enOnOffline)
        {
            CAttributeSlot slot = GetSlot(attributeIndex, false);
            if (slot == null)
            {
                return null;
            }
            lock (_htAttributes)
            {
                Types.tObserverCallBack combined = null;
                foreach (Types.tObserverCallBack callback in slot.Observers[SideIndex(enOnOffline)])
                {
                    combined = (Types.tObserverCallBack)Delegate.Combine(combined, callback);
                }
                return combined;
            }
        }

        /// <summary>
        /// Calls every observer of the attribute with its current value and flags. bNotify false
        /// skips the call; bQueued hands the calls to the driver's observer update queue (when it
        /// has one) instead of calling them on this thread.
        /// </summary>
        public void TriggerObservers(short attributeIndex, Types.eOnOfflineIdx enOnOffline, bool bNotify, bool bQueued)
        {
            if (!bNotify)
            {
                return;
            }
            CAttributeSlot slot = GetSlot(attributeIndex, false);
            if (slot == null)
            {
                return;
            }
            int side = SideIndex(enOnOffline);
            object[] observers;
            lock (_htAttributes)
            {
                observers = slot.Observers[side].ToArray();
            }
            int attributeId = CTLODataset.GetTLOAttributeIdFromIndex(_TLOId, attributeIndex);
            CObserverUpdateQueue queue = (bQueued && _DeviceDriver != null) ? _DeviceDriver.GetObserverUpdateQueue() : null;
            foreach (Types.tObserverCallBack callback in observers)
            {
                if (queue != null)
                {
                    queue.AddObserverUpdate(callback, slot.Values[side], slot.Flags[side], _enParamFlags, attributeId, enOnOffline);
                }
                else
                {
                    callback(slot.Values[side], slot.Flags[side], _enParamFlags, attributeId, enOnOffline);
                }
            }
        }

        #endregion

        #region value changes

        /// <summary>
        /// Stores a new value of an attribute, notifies its observers and reports the write through
        /// the callback. Values that are no attribute value are wrapped by their type.
        /// </summary>
        public virtual void SetValue(short attributeIndex, Types.eOnOfflineIdx enOnOffline, object value, Types.tSetValueCallBack pCallback)
        {
            Types.IAttributeValueBase attrValue = CreateAttributeValue(value);
            setAttribute(attrValue, attributeIndex, enOnOffline, Types.tAttributeFlags.kValid);
            if (Persistent && _DeviceDriver != null)
            {
                _DeviceDriver.SetDatasetModified();
            }
            TriggerObservers(attributeIndex, enOnOffline, true, false);
            if (pCallback != null)
            {
                pCallback(attrValue, _enParamFlags | Types.tParamFlags.RECONCILE, CTLODataset.GetTLOAttributeIdFromIndex(_TLOId, attributeIndex), enOnOffline);
            }
        }

        /// <summary>Wraps a plain .NET value into the matching attribute value class.</summary>
        public static Types.IAttributeValueBase CreateAttributeValue(object value)
        {
            if (value == null || value is Types.IAttributeValueBase)
            {
                return value as Types.IAttributeValueBase;
            }
            if (value is double) return new CAttrValueDouble((double)value);
            if (value is float) return new CAttrValueFloat((float)value);
            if (value is ushort) return new CAttrValueUnsignedInt2((ushort)value);
            if (value is bool) return new CAttrValueIndex4((bool)value ? 1u : 0u);
            if (value is byte[]) return new CAttrValueStringOctet((byte[])value);
            if (value is string) return new CAttrValueString((string)value);
            if (value is int || value is uint || value is short || value is byte || value is long || value is sbyte || value is ulong)
            {
                return new CAttrValueIndex4(value);
            }
            return new CAttrValueString(value);
        }

        #endregion
    }
}
