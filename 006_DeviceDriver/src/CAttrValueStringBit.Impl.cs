using System.Collections;

namespace DeviceDriver
{
    public partial class CAttrValueStringBit
    {
        /// <summary>A bit string of the given bytes, first bit in the low bit of byte 0.</summary>
        public CAttrValueStringBit(byte[] abValue)
        {
            _bitArray = new BitArray(abValue);
        }

        /// <summary>Reads the bit string bytes of the value.</summary>
        private unsafe void SetValueInternal(EVAL_VAR_VALUE* var_value)
        {
            _bitArray = new BitArray(CAttrValueConversion.ReadStringBytes(var_value));
        }
    }
}
