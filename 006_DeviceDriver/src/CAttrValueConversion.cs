/*
 * Moves values between the DD services' EVAL_VAR_VALUE struct and three other forms: attribute
 * value objects (FromEvalVarValue), invariant-culture text (SetEvalVarValue), and the big-endian
 * byte arrays exchanged with the device (SetEvalVarValueFromBytes and GetBytesFromEvalVarValue).
 * Numbers use the val union members by type. Date and time kinds go through ReadBytes and
 * WriteBytes on val.ca, and strings go through val.s with code page 1252 for text. Every method
 * switches on value->type, so the caller must set the type before calling one of the setters.
 */
#region File details
#endregion

using System;
using System.Globalization;
using System.Text;

namespace DeviceDriver
{
    /// <summary>
    /// Conversions between the DD services' EVAL_VAR_VALUE and the attribute value classes. The
    /// type codes are the DDS variable types; multi-byte date and time values are kept in
    /// val.ca, most significant byte first.
    /// </summary>
    public static class CAttrValueConversion
    {
        public const int DDS_INTEGER = 2;
        public const int DDS_UNSIGNED = 3;
        public const int DDS_FLOAT = 4;
        public const int DDS_DOUBLE = 5;
        public const int DDS_ENUMERATED = 6;
        public const int DDS_BIT_ENUMERATED = 7;
        public const int DDS_INDEX = 8;
        public const int DDS_ASCII = 9;
        public const int DDS_PACKED_ASCII = 10;
        public const int DDS_PASSWORD = 11;
        public const int DDS_BITSTRING = 12;
        public const int DDS_DATE = 13;
        public const int DDS_TIME = 14;
        public const int DDS_DATE_AND_TIME = 15;
        public const int DDS_DURATION = 16;
        public const int DDS_EUC = 17;
        public const int DDS_OCTETSTRING = 18;
        public const int DDS_VISIBLESTRING = 19;
        public const int DDS_TIME_VALUE = 20;

        /// <summary>The first bytes of val.ca (at most 8) as a big-endian number.</summary>
        public static unsafe ulong ReadBytes(EVAL_VAR_VALUE* value, int count)
        {
            ulong result = 0;
            // Reads at most 8 bytes, which is all a ulong holds; a size of 0 means count is used.
            // For example, count 7 with size 6 reads 6 bytes.
            int n = Math.Min(Math.Min(count, value->size == 0 ? count : (int)value->size), 8);
            for (int i = 0; i < n; i++)
            {
                // Each byte is shifted in at the low end, so bytes 01 02 03 give 0x010203.
                result = (result << 8) | value->val.ca[i];
            }
            return result;
        }

        public static unsafe void WriteBytes(EVAL_VAR_VALUE* value, ulong data, int count)
        {
            // Fills from the last byte backwards, taking the low byte of data each time, so the
            // most significant byte ends up in ca[0]; this matches ReadBytes.
            for (int i = count - 1; i >= 0; i--)
            {
                value->val.ca[i] = (byte)data;
                data >>= 8;
            }
            // Recording count as the size makes a later ReadBytes read back exactly these bytes.
            value->size = (ushort)count;
        }

        /// <summary>The bytes of a string value (val.s).</summary>
        public static unsafe byte[] ReadStringBytes(EVAL_VAR_VALUE* value)
        {
            // A null buffer gives an empty array rather than an exception.
            byte[] bytes = new byte[value->val.s.str == null ? 0 : value->val.s.len];
            for (int i = 0; i < bytes.Length; i++)
            {
                // The cast from sbyte keeps the bit pattern, so a stored -1 comes back as 0xFF.
                bytes[i] = (byte)value->val.s.str[i];
            }
            return bytes;
        }

        /// <summary>Wraps an evaluated value into the attribute value class of its type.</summary>
        public static unsafe Types.IAttributeValueBase FromEvalVarValue(EVAL_VAR_VALUE* value)
        {
            switch (value->type)
            {
                case DDS_INTEGER:
                    // Integers are wrapped as doubles, with their text made in invariant culture;
                    // -5 gives "-5".
                    return new CAttrValueDouble(value->val.i, value->val.i.ToString(CultureInfo.InvariantCulture));
                case DDS_UNSIGNED:
                case DDS_ENUMERATED:
                case DDS_BIT_ENUMERATED:
                case DDS_INDEX:
                    // Unsigned, enumerated, bit enumerated and index types all share val.u and the
                    // same wrapper.
                    return new CAttrValueIndex4(value->val.u);
                case DDS_FLOAT:
                    return new CAttrValueFloat(value->val.f);
                case DDS_DOUBLE:
                    return new CAttrValueDouble(value->val.d);
                case DDS_BITSTRING:
                    return new CAttrValueStringBit(value);
                case DDS_DATE:
                    return new CAttrValueDate(value);
                case DDS_TIME:
                    return new CAttrValueTime(value);
                case DDS_DATE_AND_TIME:
                    return new CAttrValueDateTime(value);
                case DDS_DURATION:
                    return new CAttrValueDuration(value);
                case DDS_TIME_VALUE:
                    return new CAttrValueTimeValue(value);
                case DDS_OCTETSTRING:
                    return new CAttrValueStringOctet(ReadStringBytes(value));
                case DDS_VISIBLESTRING:
                    return new CAttrValueStringVisible(ReadStringBytes(value));
                case DDS_PASSWORD:
                    return new CAttrValueStringPassword(Encoding.GetEncoding(1252).GetString(ReadStringBytes(value)));
                case DDS_PACKED_ASCII:
                    return new CAttrValueStringPackedAscii(Encoding.GetEncoding(1252).GetString(ReadStringBytes(value)));
                default:
                    // The default branch covers ASCII, EUC and any unlisted code, and decodes each
                    // byte through code page 1252.
                    return new CAttrValueString(Encoding.GetEncoding(1252).GetString(ReadStringBytes(value)));
            }
        }

        /// <summary>
        /// Writes a value given as text into an evaluated value of its type; strings are copied
        /// into the value's own buffer, dates and times are given as their packed number (as
        /// GetValueString gives it). False if the text does not fit the type or the buffer.
        /// </summary>
        public static unsafe bool SetEvalVarValue(EVAL_VAR_VALUE* value, string text)
        {
            switch (value->type)
            {
                case DDS_INTEGER:
                    int i;
                    // Integer style allows a sign and surrounding white space but no group
                    // separators, so "1,000" is rejected.
                    if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return false;
                    value->val.i = i;
                    return true;
                case DDS_UNSIGNED:
                case DDS_ENUMERATED:
                case DDS_BIT_ENUMERATED:
                case DDS_INDEX:
                    uint u;
                    // A leading minus fails here, so "-1" returns false for unsigned and index
                    // types.
                    if (!uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out u)) return false;
                    value->val.u = u;
                    return true;
                case DDS_FLOAT:
                    float f;
                    if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return false;
                    value->val.f = f;
                    return true;
                case DDS_DOUBLE:
                    double d;
                    if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return false;
                    value->val.d = d;
                    return true;
                case DDS_DATE:
                case DDS_TIME:
                case DDS_DATE_AND_TIME:
                case DDS_DURATION:
                case DDS_TIME_VALUE:
                    long packed;
                    // Byte widths by type: DATE 3, DATE_AND_TIME 7, TIME_VALUE 8, and TIME and
                    // DURATION 6.
                    int count = value->type == DDS_DATE ? 3 : value->type == DDS_DATE_AND_TIME ? 7 : value->type == DDS_TIME_VALUE ? 8 : 6;
                    // Below 8 bytes, the number must be non-negative and fit in count bytes. For
                    // DATE, 16777215 fits, while 16777216 shifted right by 24 gives 1 and is
                    // rejected. TIME_VALUE accepts any long, and negatives are stored as two's
                    // complement.
                    if (!long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out packed) || (count < 8 && (packed < 0 || packed >> (8 * count) != 0))) return false;
                    WriteBytes(value, (ulong)packed, count);
                    return true;
                case DDS_ASCII:
                case DDS_PACKED_ASCII:
                case DDS_PASSWORD:
                case DDS_VISIBLESTRING:
                case DDS_EUC:
                    byte[] bytes = Encoding.GetEncoding(1252).GetBytes(text);
                    // value->size is treated here as the buffer capacity, so it must hold that
                    // capacity before the call.
                    if (value->val.s.str == null || bytes.Length > value->size) return false;
                    for (int n = 0; n < bytes.Length; n++)
                    {
                        value->val.s.str[n] = (sbyte)bytes[n];
                    }
                    value->val.s.len = (ushort)bytes.Length;
                    return true;
                // Bit strings and octet strings are not handled here and return false.
                default:
                    return false;
            }
        }
            /// <summary>
        /// Fills an evaluated value of its (already set) type from the big-endian bytes read
        /// from the device; strings go into the value's own buffer. False if they do not fit.
        /// </summary>
        public static unsafe bool SetEvalVarValueFromBytes(EVAL_VAR_VALUE* value, byte[] data)
        {
            ulong number = 0;
            // Bytes beyond the eighth are ignored for the number, although string types still copy
            // all of them below.
            for (int i = 0; i < data.Length && i < 8; i++)
            {
                number = (number << 8) | data[i];
            }
            switch (value->type)
            {
                case DDS_INTEGER:
                    // This sign-extends from the received width. For bytes FF FE, the shift is 48,
                    // 0xFFFE shifted left by 48 and then arithmetically right by 48 gives -2.
                    // Empty data gives 0.
                    int shift = 64 - 8 * Math.Min(Math.Max(data.Length, 1), 8);
                    value->val.i = (int)((long)(number << shift) >> shift);
                    break;
                case DDS_UNSIGNED:
                case DDS_ENUMERATED:
                case DDS_BIT_ENUMERATED:
                case DDS_INDEX:
                    // Only the low four bytes survive the cast, so for 5 bytes the first byte is
                    // dropped.
                    value->val.u = (uint)number;
                    break;
                case DDS_FLOAT:
                    if (data.Length != 4) return false;
                    uint bits = (uint)number;
                    // Reinterprets the bits as an IEEE 754 single; 3F 80 00 00 gives 1.0.
                    value->val.f = *(float*)&bits;
                    break;
                case DDS_DOUBLE:
                    if (data.Length != 8) return false;
                    value->val.d = BitConverter.Int64BitsToDouble((long)number);
                    break;
                case DDS_DATE:
                case DDS_TIME:
                case DDS_DATE_AND_TIME:
                case DDS_DURATION:
                case DDS_TIME_VALUE:
                    // WriteBytes stores the bytes and sets size, so this case returns before the
                    // size assignment below.
                    if (data.Length > 8) return false;
                    WriteBytes(value, number, data.Length);
                    return true;
                default:
                    if (value->val.s.str == null) return false;
                    for (int n = 0; n < data.Length; n++)
                    {
                        value->val.s.str[n] = (sbyte)data[n];
                    }
                    // String types set len and return early, so their size is left unchanged.
                    value->val.s.len = (ushort)data.Length;
                    return true;
            }
            // Reached only by the numeric cases, which record the received width.
            value->size = (ushort)data.Length;
            return true;
        }

        /// <summary>The big-endian device bytes of an evaluated value of the given size.</summary>
        public static unsafe byte[] GetBytesFromEvalVarValue(EVAL_VAR_VALUE* value, int size)
        {
            ulong number;
            switch (value->type)
            {
                // Sign-extended to 64 bits first, so -2 with size 2 yields FF FE.
                case DDS_INTEGER: number = (ulong)(long)value->val.i; break;
                case DDS_UNSIGNED:
                case DDS_ENUMERATED:
                case DDS_BIT_ENUMERATED:
                // Only the low bytes are kept: 300 (0x12C) with size 1 yields 2C.
                case DDS_INDEX: number = value->val.u; break;
                // Float and double override the size parameter with their fixed widths.
                case DDS_FLOAT: float f = value->val.f; number = *(uint*)&f; size = 4; break;
                case DDS_DOUBLE: number = (ulong)BitConverter.DoubleToInt64Bits(value->val.d); size = 8; break;
                case DDS_DATE:
                case DDS_TIME:
                case DDS_DATE_AND_TIME:
                case DDS_DURATION:
                case DDS_TIME_VALUE:
                    // Date and time kinds use their own stored size and ignore the size parameter.
                    return BitConverterBigEndian(ReadBytes(value, value->size), value->size);
                default:
                    byte[] bytes = ReadStringBytes(value);
                    // Short strings are padded with spaces up to size ("AB" with size 4 gives 41
                    // 42 20 20); longer strings are returned whole, without truncation.
                    byte[] padded = new byte[Math.Max(size, bytes.Length)];
                    for (int n = 0; n < padded.Length; n++)
                    {
                        padded[n] = n < bytes.Length ? bytes[n] : (byte)' ';
                    }
                    return padded;
            }
            // The width is clamped to between 1 and 8, so size 0 still produces one byte.
            return BitConverterBigEndian(number, Math.Min(Math.Max(size, 1), 8));
        }

        /// <summary>
        /// Writes the low byte last, giving the most significant byte first, as WriteBytes does.
        /// </summary>
        private static byte[] BitConverterBigEndian(ulong number, int count)
        {
            byte[] bytes = new byte[count];
            for (int i = count - 1; i >= 0; i--)
            {
                bytes[i] = (byte)number;
                number >>= 8;
            }
            return bytes;
        }
    }
}
