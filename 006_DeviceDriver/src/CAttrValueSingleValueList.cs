/*
 * Holds a list of attribute values of one element type, filled through AddItem and read back by
 * index.
 */
using System;
using DeviceDriverAccess;
using DeviceDriverAccess.Types;
using CoDIA.Infrastructure.DesignByContract;

namespace DeviceDriver
{
    /// <summary>
    /// Represents the value of a list parameter containing elements of the same type.
    /// </summary>
    public class CAttrValueSingleValueList : IAttrValueSingleValueList
    {
        private System.Collections.ArrayList _Values;

        public CAttrValueSingleValueList()
        {
            _Values = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Items are stored in call order; null is accepted and is read back as null.
        /// </summary>
        public void AddItem(IAttributeValueBase item)
        {
            _Values.Add(item);
        }

        public virtual IAttributeValueBase GetItem(UInt16 ItemNo)
        {
            // An index at or beyond the count throws ArgumentOutOfRangeException.
            return _Values[ItemNo] as IAttributeValueBase;
        }

        public virtual tListItemFlags GetItem_Flags(UInt16 ItemNo, IDeviceDriver me, eOnOfflineIdx Status)
        {
            // Returns HasNext for every index, whatever the arguments.
            return tListItemFlags.HasNext;
        }

        public virtual UInt16 GetItemCount()
        {
            // A count above 65535 wraps in the UInt16 cast.
            return (UInt16)_Values.Count;
        }
    }
}
