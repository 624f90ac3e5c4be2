/*
 * Wraps a fixed ushort that is set in the constructor and returned as a boxed value, as text, or
 * as a ushort.
 */
using System;
using DeviceDriverAccess;

namespace DeviceDriver
{
    /// <summary>
    /// Represents the value of a 16-bit unsigned integer parameter.
    /// </summary>
    public class CAttrValueUnsignedInt2 : Types.IAttrValueUnsignedInteger2
    {
        private ushort _wValue;

        public CAttrValueUnsignedInt2(ushort wValue)
        {
            _wValue = wValue;
        }

        public virtual ValueType GetValueAnyType()
        {
            // The value is boxed as a ushort, so unboxing it to int throws InvalidCastException;
            // cast to ushort first.
            return _wValue;
        }

        public virtual String GetValueString()
        {
            // Plain decimal digits with no separators; 65535 gives "65535".
            return Convert.ToString(_wValue);
        }

        public virtual ushort GetValue()
        {
            return _wValue;
        }
    }
}
