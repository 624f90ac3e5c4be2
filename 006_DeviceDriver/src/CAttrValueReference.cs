/*
 * Holds a TLO reference's name, id and kind, set once in the constructor and returned unchanged by
 * the three virtual getters.
 */
using System;
using DeviceDriverAccess.Types;

namespace DeviceDriver
{
    /// <summary>
    /// A reference to a TLO: its name, id and kind.
    /// </summary>
    public class CAttrValueReference : IAttrValueReference
    {
        private string _strName;
        private short _TLOId;
        private eTLOKind _enKind;

        /// <summary>
        /// Stores the arguments as given with no checks, so a null name is kept and GetName returns
        /// null.
        /// </summary>
        public CAttrValueReference(string strName, short tloId, eTLOKind enKind)
        {
            _strName = strName;
            _TLOId = tloId;
            _enKind = enKind;
        }

        public virtual string GetName()
        {
            return _strName;
        }

        public virtual short GetTLOId()
        {
            return _TLOId;
        }

        public virtual eTLOKind GetKind()
        {
            return _enKind;
        }
    }
}
