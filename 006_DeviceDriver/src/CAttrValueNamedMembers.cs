/*
 * Extends the reference list with one identifier per member. The identifiers are held in a list
 * parallel to the base class's references.
 */
using System;
using DeviceDriverAccess;
using DeviceDriverAccess.Types;

namespace DeviceDriver
{
    /// <summary>
    /// Class representing an attribute 'Members' of type 'Named list'
    /// </summary>
    public class CAttrValueNamedMembers : CAttrValueReferenceListItems, IAttrValueNamedMembers
    {
        private System.Collections.ArrayList _Identifiers;

        public CAttrValueNamedMembers()
        {
            _Identifiers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Adds the identifier first and then the reference, so identifier i names reference i;
        /// this pairing holds only while members are added through this method.
        /// </summary>
        public void AddItem(String identifier, CAttrValueReference item)
        {
            _Identifiers.Add(identifier);
            AddItem(item);
        }

        [Obsolete("This function is obsolete, please use the 'GetItemAttribute_Identifier' function instead.")]
        public virtual String GetItemAttribute_Qualifier(UInt16 ItemNo)
        {
            return GetItemAttribute_Identifier(ItemNo);
        }

        public virtual String GetItemAttribute_Identifier(UInt16 ItemNo)
        {
            // An index at or beyond the count throws ArgumentOutOfRangeException.
            return _Identifiers[ItemNo] as String;
        }

        /// <summary>
        /// Always returns 0, because no label or help is stored per member; GetItemAttribute_Help
        /// behaves the same way.
        /// </summary>
        public virtual Int32 GetItemAttribute_Label(UInt16 ItemNo)
        {
            return 0;
        }

        public virtual Int32 GetItemAttribute_Help(UInt16 ItemNo)
        {
            return 0;
        }
    }
}
