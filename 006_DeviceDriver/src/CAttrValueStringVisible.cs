/*
 * Holds a visible-string parameter value as bytes and converts to and from text with ASCII
 * encoding.
 */
using System;
using System.Text;
using DeviceDriverAccess;

namespace DeviceDriver
{
    /// <summary>
    /// Represents the value of an visible string parameter.
    /// </summary>
    public class CAttrValueStringVisible : Types.IParamValueStringVisible
    {
        private byte[] _value;

        public CAttrValueStringVisible(byte[] abValue)
        {
            // Stores the caller's array itself, and GetValue returns that same reference.
            _value = abValue;
        }

        public CAttrValueStringVisible(String strValue)
        {
            // Characters outside 0 to 127 are stored as '?'.
            _value = new System.Text.ASCIIEncoding().GetBytes(strValue);
        }

        public virtual ValueType GetValueAnyType()
        {
            return GetValueString().GetHashCode();
        }

        public virtual String GetValueString()
        {
            // Decodes bytes above 127 as '?', so text built from a byte array can differ from the
            // bytes held.
            return new System.Text.ASCIIEncoding().GetString(_value);
        }

        public virtual byte[] GetValue()
        {
            return _value;
        }

        public virtual Int32 GetLength()
        {
            return _value.Length;
        }
    }
}
