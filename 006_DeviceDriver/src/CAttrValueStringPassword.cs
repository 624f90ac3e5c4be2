/*
 * Wraps a password value as plain text, with the same accessors as the other string values: the
 * text, its hash code, code page 1252 bytes and its character count.
 */
using System;
using System.Text;
using DeviceDriverAccess;

namespace DeviceDriver
{
    /// <summary>
    /// Represents the value of a password parameter.
    /// </summary>
    public class CAttrValueStringPassword : Types.IParamValueStringPassword
    {
        private string _strValue;

        public CAttrValueStringPassword(string strValue)
        {
            _strValue = strValue;
        }

        public virtual ValueType GetValueAnyType()
        {
            // The any-type value is the hash code of the text.
            return GetValueString().GetHashCode();
        }

        public virtual string GetValueString()
        {
            return _strValue;
        }

        public virtual byte[] GetValue()
        {
            // One byte per character, so the array length equals GetLength; a null value throws.
            return Encoding.GetEncoding(1252).GetBytes(_strValue);
        }

        public virtual Int32 GetLength()
        {
            return _strValue.Length;
        }
    }
}
