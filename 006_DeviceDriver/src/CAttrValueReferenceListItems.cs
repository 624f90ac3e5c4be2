/*
 * Keeps an ordered list of references and reads each item's name, TLO ID and kind from the stored
 * reference.
 */
using System;
using DeviceDriverAccess;
using DeviceDriverAccess.Types;

namespace DeviceDriver
{
    public class CAttrValueReferenceListItems : IAttrValueReferenceList
    {
        private System.Collections.ArrayList _References;

        /// <summary>
        /// Protected, so only subclasses add items. It accepts only CAttrValueReference, so the
        /// casts in the getters never yield null.
        /// </summary>
        protected void AddItem(CAttrValueReference item)
        {
            _References.Add(item);
        }

        public CAttrValueReferenceListItems()
        {
            _References = new System.Collections.ArrayList();
        }

        public virtual String GetItemAttribute_Name(UInt16 ItemNo)
        {
            // An index at or beyond the count throws ArgumentOutOfRangeException.
            return (_References[ItemNo] as CAttrValueReference).GetName();
        }

        public virtual Int16 GetItemAttribute_TLOId(UInt16 ItemNo)
        {
            return (_References[ItemNo] as CAttrValueReference).GetTLOId();
        }

        public virtual tListItemFlags GetItem_Flags(UInt16 ItemNo, IDeviceDriver me, eOnOfflineIdx Status)
        {
            // Returns HasNext for every index, whatever the arguments.
            return tListItemFlags.HasNext;
        }

        public virtual eTLOKind GetItemAttribute_Kind(UInt16 ItemNo)
        {
            return (_References[ItemNo] as CAttrValueReference).GetKind();
        }

        public virtual UInt16 GetItemCount()
        {
            // A count above 65535 wraps in the UInt16 cast.
            return (UInt16)_References.Count;
        }
    }
}
