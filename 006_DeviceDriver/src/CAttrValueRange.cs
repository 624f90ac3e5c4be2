/*
 * Describes a range attribute as a list of items. For each item it derives attribute IDs for the
 * minimum and the maximum from the TLO ID.
 */
using System;
using DeviceDriverAccess;
using DeviceDriverAccess.Types;
using CoDIA.Infrastructure.DesignByContract;
using int8 = System.SByte;
using int16 = System.Int16;
using int32 = System.Int32;

namespace DeviceDriver
{
    public partial class CAttrValueRange : IAttrValueRange
    {
        /// <summary>
        /// TLO-ID to build the attribute IDs of the returned data items
        /// </summary>
        private short _TLOId;

        /// <summary>
        /// number of items in this list (see GetItemCount())
        /// </summary>
        private int _nSize;

        public unsafe CAttrValueRange(short tloID, VMVar* var, eOnOfflineIdx enOnOffline)
        {
            this.InitializeInternal(tloID, var, enOnOffline);
        }

        public virtual Int32 GetMaximumAttributeId(UInt16 ItemNo)
        {
            // The TLO ID fills the upper 16 bits, and the low 13 bits of ItemNo are combined with
            // a fixed tag: TLO 5 and item 3 give 0x0005A003. Item numbers from 0x2000 up wrap to
            // lower ones, and a negative TLO ID makes the result negative.
            return ((int)_TLOId << 16) | ((ItemNo & 0x1FFF) | 0xA000);
        }

        public virtual Int32 GetMinimumAttributeId(UInt16 ItemNo)
        {
            // Uses the same layout with a different tag: TLO 5 and item 3 give 0x0005C003.
            return ((int)_TLOId << 16) | ((ItemNo & 0x1FFF) | 0xC000);
        }

        public virtual tListItemFlags GetItem_Flags(UInt16 ItemNo, IDeviceDriver me, eOnOfflineIdx Status)
        {
            return tListItemFlags.HasNext;
        }

        public virtual UInt16 GetItemCount()
        {
            // Returns the size that InitializeInternal set.
            return (UInt16)_nSize;
        }
    }
}
