using System;

namespace DeviceDriver
{
    public partial class CTLODataItemProxy
    {
        /// <summary>The observer through which the original item's updates reach the proxy.</summary>
        private Types.tObserverCallBack _OriginalObserver;

        private uint _BitMask;

        public CTLODataItemProxy(CTLODataItemOFC originalDataItem, string tloName)
        {
            _OriginalDataItem = originalDataItem;
            InitializeDataItem(originalDataItem.GetDeviceDriver(), tloName, originalDataItem.getTLOKind(), false);
            _OriginalObserver = new Types.tObserverCallBack(OnOriginalTLOUpdate);
        }

        public uint BitMask
        {
            get { return _BitMask; }
        }

        /// <summary>
        /// Makes the proxy the single bit of the original's bit enumeration given by the mask: it
        /// observes the original's attributes on the side (once per side) and keeps its own value,
        /// the masked bit, with the bit name as label when TLO names are shown.
        /// </summary>
        public void SetSingleBitReference(Types.eOnOfflineIdx enOnOffline, uint mask, bool showTLONames)
        {
            _ProxyType = ProxyType.BitEnumWithMask;
            _BitMask = mask;
            bool initialized = (enOnOffline == Types.eOnOfflineIdx.ONLINE) ? _InitializedOnline : _InitializedOffline;
            if (!initialized)
            {
                short maxIndex = _OriginalDataItem.getMaxAttributeIndex();
                for (short index = 0; index <= maxIndex; index++)
                {
                    Types.tAttributeFlags attrFlags = 0;
                    Types.tParamFlags paramFlags = 0;
                    _DeviceDriver.StartObserve(CTLODataset.GetTLOAttributeIdFromIndex(_OriginalDataItem.getTLOId(), index), enOnOffline, _OriginalObserver, ref attrFlags, ref paramFlags);
                }
                if (enOnOffline == Types.eOnOfflineIdx.ONLINE) _InitializedOnline = true; else _InitializedOffline = true;
            }
            Types.tAttributeFlags flags = 0;
            Types.IAttrValueIndex4 originalValue = _OriginalDataItem.getAttribute((short)Types.ATTR.ATTR_VALUE, enOnOffline, ref flags) as Types.IAttrValueIndex4;
            setAttribute(new CAttrValueIndex4(originalValue == null ? 0 : originalValue.GetValue() & mask), (short)Types.ATTR.ATTR_VALUE, enOnOffline, flags);
            if (showTLONames)
            {
                setAttribute(new CAttrValueString(_strTLOName), (short)Types.eAttributeIndex.kLabel, enOnOffline, Types.tAttributeFlags.kValid);
            }
        }
    }
}
