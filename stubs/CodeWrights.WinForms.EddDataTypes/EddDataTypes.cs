// Stand-in for the outside assembly CodeWrights.WinForms.EddDataTypes: the EDD date and time value
// types with their FF encodings (DATE, DATE_AND_TIME, TIME_DIFFERENCE, TIME_OF_DAY, TIME_VALUE).
using System;

namespace CodeWrights.WinForms.EddDataTypes
{
    /// <summary>EDD DATE: day, month and year since 1900, packed as day&lt;&lt;16 | month&lt;&lt;8 | year.</summary>
    public struct EddDate
    {
        private readonly byte _Year, _Month, _Day;

        public EddDate(byte yearSince1900, byte month, byte day)
        {
            _Year = yearSince1900; _Month = month; _Day = day;
        }

        public EddDate(DateTime value) : this((byte)(value.Year - 1900), (byte)value.Month, (byte)value.Day) { }

        public uint ToUInt32()
        {
            return ((uint)_Day << 16) | ((uint)_Month << 8) | _Year;
        }

        public static EddDate FromUInt32(uint value)
        {
            return new EddDate((byte)value, (byte)(value >> 8), (byte)(value >> 16));
        }

        public DateTime Value
        {
            get { return new DateTime(1900 + _Year, Math.Max((int)_Month, 1), Math.Max((int)_Day, 1)); }
        }
    }

    /// <summary>
    /// EDD DATE_AND_TIME, 7 bytes: milliseconds of the minute (2), minute, hour, day of week (3 bits,
    /// Monday = 1) with day of month (5 bits), month, year since 1900.
    /// </summary>
    public struct EddDateTime
    {
        private readonly DateTime _Value;

        public EddDateTime(byte yearSince1900, byte month, byte day, byte hour, byte minute, byte second, int millisecond)
        {
            _Value = new DateTime(1900 + yearSince1900, Math.Max((int)month, 1), Math.Max((int)day, 1), hour, minute, second).AddMilliseconds(millisecond);
        }

        public EddDateTime(DateTime value) { _Value = value; }

        public ulong ToUInt64()
        {
            ulong ms = (ulong)(_Value.Second * 1000 + _Value.Millisecond);
            ulong dow = _Value.DayOfWeek == DayOfWeek.Sunday ? 7UL : (ulong)_Value.DayOfWeek;
            return (ms << 40) | ((ulong)_Value.Minute << 32) | ((ulong)_Value.Hour << 24)
                | (((dow << 5) | (ulong)_Value.Day) << 16) | ((ulong)_Value.Month << 8) | (ulong)(byte)(_Value.Year - 1900);
        }

        public static EddDateTime FromUInt64(ulong value)
        {
            int ms = (int)((value >> 40) & 0xFFFF);
            return new EddDateTime((byte)value, (byte)(value >> 8), (byte)((value >> 16) & 0x1F),
                (byte)((value >> 24) & 0x1F), (byte)((value >> 32) & 0x3F), (byte)(ms / 1000), ms % 1000);
        }

        public DateTime Value { get { return _Value; } }
    }

    /// <summary>EDD TIME_DIFFERENCE, 6 bytes: milliseconds of the day (4) then days (2).</summary>
    public struct EddDuration
    {
        private readonly ushort _Days;
        private readonly int _Milliseconds;

        public EddDuration(ushort days, int milliseconds) { _Days = days; _Milliseconds = milliseconds; }

        public EddDuration(TimeSpan value) : this((ushort)value.Days, (int)(value - TimeSpan.FromDays(value.Days)).TotalMilliseconds) { }

        public ulong ToUInt64() { return ((ulong)(uint)_Milliseconds << 16) | _Days; }

        public static EddDuration FromUInt64(ulong value) { return new EddDuration((ushort)value, (int)(uint)(value >> 16)); }

        public TimeSpan Value { get { return TimeSpan.FromDays(_Days) + TimeSpan.FromMilliseconds(_Milliseconds); } }
    }

    /// <summary>EDD TIME_OF_DAY, 6 bytes: milliseconds since midnight (28 bits) then days since 1 Jan 1984 (2).</summary>
    public struct EddTime
    {
        private static readonly DateTime _Epoch = new DateTime(1984, 1, 1);
        private readonly ushort _Days;
        private readonly int _Milliseconds;

        public EddTime(ushort daysSince1984, int msSinceMidnight) { _Days = daysSince1984; _Milliseconds = msSinceMidnight; }

        public EddTime(DateTime value) : this((ushort)(value.Date - _Epoch).Days, (int)value.TimeOfDay.TotalMilliseconds) { }

        public ulong ToUInt64() { return ((ulong)((uint)_Milliseconds & 0x0FFFFFFF) << 16) | _Days; }

        public static EddTime FromUInt64(ulong value) { return new EddTime((ushort)value, (int)((value >> 16) & 0x0FFFFFFF)); }

        public DateTime Value { get { return _Epoch.AddDays(_Days).AddMilliseconds(_Milliseconds); } }
    }

    /// <summary>EDD TIME_VALUE: a signed count of 1/32 milliseconds.</summary>
    public struct EddTimeValue
    {
        private readonly long _Value;

        public EddTimeValue(long value) { _Value = value; }

        public EddTimeValue(TimeSpan value) { _Value = value.Ticks * 2 / 625; }

        public long Value { get { return _Value; } }
    }
}
