/*
 * Holds an octet-string parameter value as a byte array, built either from bytes or from text.
 */
using System;
using System.Text;
using DeviceDriverAccess;

namespace DeviceDriver
{
    /// <summary>
    /// Represents the value of an octet string parameter.
    /// </summary>
    public partial class CAttrValueStringOctet : Types.IParamValueStringOctet
    {
        private byte[] _value;

        public CAttrValueStringOctet(byte[] abValue)
        {
            // Stores the caller's array itself, and GetValue hands out that same reference.
            _value = abValue;
        }

        public CAttrValueStringOctet(String strValue)
        {
            // ASCII encoding turns each character outside 0 to 127 into '?'.
            _value = new System.Text.ASCIIEncoding().GetBytes(strValue);
        }

        public virtual ValueType GetValueAnyType()
        {
            return GetValueString().GetHashCode();
        }

        public virtual byte[] GetValue()
        {
            return _value;
        }

        public virtual Int32 GetLength()
        {
            // A null array throws here.
            return _value.Length;
        }
    }
}
