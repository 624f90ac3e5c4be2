/*
 * Holds a bit-string parameter value as a BitArray, filled from a native evaluation result or left
 * empty by the default constructor. It renders the bits as hexadecimal text.
 */
using System;
using System.Collections;
using System.Text;
using CoDIA.Infrastructure.DesignByContract;
using DeviceDriverAccess;
using uint8 = System.Byte;
using int8 = System.SByte;
using uint64 = System.UInt64;

namespace DeviceDriver
{
    public partial class CAttrValueStringBit : Types.IParamValueStringBit
    {
        private BitArray _bitArray;

        public unsafe CAttrValueStringBit(EVAL_VAR_VALUE* var_value)
        {
            SetValueInternal(var_value);
        }

        public CAttrValueStringBit()
        {
            _bitArray = new BitArray(0x0);
        }

        public virtual ValueType GetValueAnyType()
        {
            return GetValueString().GetHashCode();
        }

        public virtual String GetValueString()
        {
            // Rounds up to whole bytes: 10 bits need (10 + 7) / 8 = 2 bytes.
            System.Array byteValue = Array.CreateInstance(typeof (uint8), (_bitArray.Length + 7)/8);
            // Bit 0 goes to the lowest bit of the first byte. With 10 bits where bits 0 and 9 are
            // set, the bytes are 0x01 and 0x02, and the text is 0x0102.
            _bitArray.CopyTo(byteValue, 0);
            System.Text.StringBuilder value = new System.Text.StringBuilder("0x");
            if (byteValue.Length == 0)
            {
                // An empty bit array yields 0x0 instead of a bare prefix.
                value.Append("0");
            }
            else
            {
                for (int i = 0; i < byteValue.Length; i++)
                    value.Append(String.Format("{0:X2}", byteValue.GetValue(i)));
            }
            return value.ToString().Trim();
        }

        public virtual BitArray GetValue()
        {
            // Returns a copy, so callers cannot change the stored bits.
            return new BitArray(_bitArray);
        }

        public virtual Int32 GetLength()
        {
            return _bitArray.Length;
        }
    }
}
