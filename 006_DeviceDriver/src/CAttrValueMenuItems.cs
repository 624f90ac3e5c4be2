using System;
using DeviceDriverAccess.Types;

namespace DeviceDriver
{
    /// <summary>
    /// The items of a menu: references in menu order, each with its qualifier.
    /// </summary>
    public class CAttrValueMenuItems : CAttrValueReferenceListItems
    {
        private System.Collections.ArrayList _Qualifiers;

        public CAttrValueMenuItems()
        {
            _Qualifiers = new System.Collections.ArrayList();
        }

        public void AddItem(CAttrValueReference item, eMenuItemQualifier qualifier)
        {
            _Qualifiers.Add(qualifier);
            AddItem(item);
        }

        public virtual eMenuItemQualifier GetItemAttribute_Qualifier(UInt16 ItemNo)
        {
            return (eMenuItemQualifier)_Qualifiers[ItemNo];
        }
    }
}
