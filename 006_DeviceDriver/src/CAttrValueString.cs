/*
 * Wraps a text parameter value and exposes it as the string, its hash code, code page 1252 bytes,
 * or its character count.
 */
using System;
using System.Text;
using DeviceDriverAccess;
using uint8 = System.Byte;
using int8 = System.SByte;
using uint16 = System.UInt16;
using int16 = System.Int16;
using uint32 = System.UInt32;
using int32 = System.Int32;
using uint64 = System.UInt64;
using float32 = System.Single;
using float64 = System.Double;
using DeviceDriverAccess.Types;

namespace DeviceDriver
{
    /// <summary>
    /// Class for attribute values of type IParamValueString
    /// </summary>
    public class CAttrValueString : IParamValueString
    {
        private String m_ValueString;

        /// <summary>
        /// A null literal binds to this constructor and is stored as null, after which GetValue and
        /// GetLength throw.
        /// </summary>
        public CAttrValueString(String strValueString)
        {
            m_ValueString = strValueString;
        }

        public CAttrValueString(Object value)
        {
            // Convert.ToString gives an empty string for a null object and uses the object's own
            // formatting otherwise.
            m_ValueString = Convert.ToString(value);
        }

        public virtual ValueType GetValueAnyType()
        {
            // The any-type value is the hash code of the string, not the text itself.
            return GetValueString().GetHashCode();
        }

        public virtual String GetValueString()
        {
            return m_ValueString;
        }

        public virtual Byte[] GetValue()
        {
            // Code page 1252 writes one byte per character, so the array length equals GetLength.
            return Encoding.GetEncoding(1252).GetBytes(m_ValueString);
        }

        public virtual Int32 GetLength()
        {
            return m_ValueString.Length;
        }
    }
}
