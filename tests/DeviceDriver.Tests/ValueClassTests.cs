/*
 * Checks CAttrValueConversion on DD-services date, time and string values. Raw bytes are placed in
 * an EVAL_VAR_VALUE and converted to a value object, whose typed accessors are compared with
 * expected values. The value's text is then written back into a fresh EVAL_VAR_VALUE. The size and
 * bytes must match the originals, so parsing and formatting agree. Strings are passed by pointer
 * and must map to the right wrapper class.
 */
using System;
using DeviceDriver;
using Xunit;
using Types = DeviceDriverAccess.Types;

namespace DeviceDriver.Tests
{
    /// <summary>Value classes built from DD-services values give their value back; a date or time written as its text gives the same bytes.</summary>
    public unsafe class ValueClassTests
    {
        /// <summary>
        /// Copies the bytes into the value's inline char array, sets type and size, and converts
        /// it. It then formats the result as text and parses that text back. Any encoding whose
        /// text form loses information fails the size or byte comparison here.
        /// </summary>
        private static Types.IAttributeValueBase FromBytes(int type, params byte[] bytes)
        {
            EVAL_VAR_VALUE value = new EVAL_VAR_VALUE();
            value.type = (ushort)type;
            value.size = (ushort)bytes.Length;
            for (int i = 0; i < bytes.Length; i++)
            {
                // val.ca holds the raw encoding; the type code alone decides how FromEvalVarValue
                // reads it.
                value.val.ca[i] = bytes[i];
            }
            Types.IAttributeValueBase result = CAttrValueConversion.FromEvalVarValue(&value);
            // written back as its text, as the driver writes a value
            EVAL_VAR_VALUE written = new EVAL_VAR_VALUE();
            written.type = (ushort)type;
            // Only the type is set on the target, so SetEvalVarValue must work out the size from
            // the type and text. That size is then checked against the original length.
            Assert.True(CAttrValueConversion.SetEvalVarValue(&written, ((Types.IAttrValueSingleValueBase)result).GetValueString()));
            Assert.Equal(bytes.Length, written.size);
            Assert.Equal(CAttrValueConversion.ReadBytes(&value, bytes.Length), CAttrValueConversion.ReadBytes(&written, bytes.Length));
            return result;
        }

        [Fact]
        public void DatesRoundTripThroughTheirEncodingsAndTheirText()
        {
            // DATE: day 15, month 6, year 124 (2024)
            Types.IParamValueDate date = (Types.IParamValueDate)FromBytes(CAttrValueConversion.DDS_DATE, 15, 6, 124);
            Assert.Equal(new DateTime(2024, 6, 15), date.GetDateValue());
            Assert.Equal(new byte[] { 15, 6, 124 }, date.GetValueBytes());

            // DATE_AND_TIME: 12.345 s, 30 min, 8 h, Saturday (6) the 15th, June 2024
            Types.IParamValueDateTime dateTime = (Types.IParamValueDateTime)FromBytes(CAttrValueConversion.DDS_DATE_AND_TIME, 0x30, 0x39, 30, 8, (6 << 5) | 15, 6, 124);
            // The fifth byte is (6 << 5) | 15 = 192 + 15 = 207. The top three bits carry the
            // weekday and the low five bits the day of the month.
            Assert.Equal(new DateTime(2024, 6, 15, 8, 30, 12, 345), dateTime.GetDateAndTimeValue());
            Assert.Equal(new byte[] { 0x30, 0x39, 30, 8, (6 << 5) | 15, 6, 124 }, dateTime.GetValueBytes());

            // TIME_OF_DAY: 1000 ms after midnight, day 2 after 1 Jan 1984
            Types.IParamValueTime time = (Types.IParamValueTime)FromBytes(CAttrValueConversion.DDS_TIME, 0, 0, 0x03, 0xE8, 0, 2);
            // Worked through: day 2 after 1 Jan 1984 is 3 Jan, and 0x03E8 = 1000 ms adds one
            // second, giving 00:00:01.
            Assert.Equal(new DateTime(1984, 1, 3, 0, 0, 1), time.GetTimeValue());
            uint ms = 0; ushort days = 0;
            time.GetValueParts(ref ms, ref days);
            Assert.Equal(1000u, ms);
            Assert.Equal(2, days);

            // DURATION: 1000 ms and 2 days
            FromBytes(CAttrValueConversion.DDS_DURATION, 0, 0, 0x03, 0xE8, 0, 2);

            // TIME_VALUE: 32 units of 1/32 ms = 1 ms
            Types.IParamValueTimeValue timeValue = (Types.IParamValueTimeValue)FromBytes(CAttrValueConversion.DDS_TIME_VALUE, 0, 0, 0, 0, 0, 0, 0, 32);
            Assert.Equal(TimeSpan.FromMilliseconds(1), timeValue.GetTimeSpanValue());
        }

        private static Types.IAttributeValueBase FromBytesOfString(int type, params byte[] bytes)
        {
            // String values carry a pointer, not inline bytes. The array is pinned for the
            // pointer's lifetime, and the conversion runs inside this block, while the pointer is
            // still valid.
            fixed (byte* pBytes = bytes)
            {
                EVAL_VAR_VALUE value = new EVAL_VAR_VALUE();
                value.type = (ushort)type;
                value.val.s.str = (sbyte*)pBytes;
                value.val.s.len = (ushort)bytes.Length;
                return CAttrValueConversion.FromEvalVarValue(&value);
            }
        }

        [Fact]
        public void StringsAreWrappedByTheirTypeAndGiveTheirTextBack()
        {
            Types.IAttrValueSingleValueBase visible = (Types.IAttrValueSingleValueBase)FromBytesOfString(CAttrValueConversion.DDS_VISIBLESTRING, 0x44, 0x72, 0x75, 0x63, 0x6B, 0x20, 0x31);
            Assert.IsType<CAttrValueStringVisible>(visible);
            Assert.Equal("Druck 1", visible.GetValueString());

            Types.IAttrValueSingleValueBase octets = (Types.IAttrValueSingleValueBase)FromBytesOfString(CAttrValueConversion.DDS_OCTETSTRING, 0x0A, 0xFF);
            Assert.IsType<CAttrValueStringOctet>(octets);
            // An octet string's text is each byte as two upper-case hex digits, separated by
            // single spaces.
            Assert.Equal("0A FF", octets.GetValueString());
        }
    }
}
