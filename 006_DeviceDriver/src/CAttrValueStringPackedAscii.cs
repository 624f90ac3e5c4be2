/*
 * Wraps a packed-ASCII string value and exposes it as text, its hash code, code page 1252 bytes,
 * or its character count.
 */
using System;
using System.Text;
using DeviceDriverAccess;
using DeviceDriverAccess.Types;

namespace DeviceDriver
{
    public class CAttrValueStringPackedAscii : IParamValueStringPackedAscii
    {
        private string _strValue;

        public CAttrValueStringPackedAscii(string strValue)
        {
            _strValue = strValue;
        }

        public virtual ValueType GetValueAnyType()
        {
            return GetValueString().GetHashCode();
        }

        public virtual string GetValueString()
        {
            return _strValue;
        }

        public virtual byte[] GetValue()
        {
            // Converts the text at one byte per character; a null value throws here and in
            // GetLength.
            return Encoding.GetEncoding(1252).GetBytes(_strValue);
        }

        public virtual Int32 GetLength()
        {
            return _strValue.Length;
        }
    }
}
