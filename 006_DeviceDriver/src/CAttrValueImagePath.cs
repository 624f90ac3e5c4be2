/*
 * Wraps an image path string and exposes it as text, its hash code, or code page 1252 bytes.
 */
using System;
using System.Text;
using DeviceDriverAccess;

namespace DeviceDriver
{
    /// <summary>
    /// Class for attribute values of type IAttrValueImagePath
    /// </summary>
    public class CAttrValueImagePath : Types.IAttrValueImagePath
    {
        private String _strValue;

        public CAttrValueImagePath(String strValue)
        {
            _strValue = strValue;
        }

        public virtual ValueType GetValueAnyType()
        {
            return GetValueString().GetHashCode();
        }

        public virtual String GetValueString()
        {
            return _strValue;
        }

        public virtual Byte[] GetValue()
        {
            // Code page 1252 writes one byte per character, so the array length matches GetLength.
            return Encoding.GetEncoding(1252).GetBytes(_strValue);
        }

        public virtual Int32 GetLength()
        {
            // Counts characters. A null path throws here and in GetValue.
            return _strValue.Length;
        }
    }
}
