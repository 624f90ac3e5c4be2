/*
 * Holds a time parameter value from a native evaluation result. It exposes the value as a packed
 * 64-bit number, a DateTime, six big-endian bytes, or a day count plus milliseconds since
 * midnight. SetValueParts rebuilds _Time from those two parts.
 */
using System;
using DeviceDriverAccess;
using DeviceDriverAccess.Types;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;
using uint8 = System.Byte;
using int8 = System.SByte;
using int16 = System.Int16;
using int32 = System.Int32;
using uint16 = System.UInt16;
using uint32 = System.UInt32;
using uint64 = System.UInt64;
using CodeWrights.WinForms.EddDataTypes;

namespace DeviceDriver
{
    public partial class CAttrValueTime : IParamValueTime
    {
        private EddTime _Time;

        public unsafe CAttrValueTime(EVAL_VAR_VALUE* var_value)
        {
            SetValueInternal(var_value);
        }

        public virtual ValueType GetValueAnyType()
        {
            return _Time.ToUInt64();
        }

        public virtual String GetValueString()
        {
            return _Time.ToUInt64().ToString();
        }

        public virtual DateTime GetTimeValue()
        {
            return _Time.Value;
        }

        public virtual Byte[] GetValueBytes()
        {
            ulong time = this._Time.ToUInt64();
            Byte[] timebyte = new Byte[6];
            timebyte.Initialize();
            // Six bytes, most significant first, covering bits 47 down to 0.
            timebyte[0] = Convert.ToByte((time >> 40) & 0xFF);
            timebyte[1] = Convert.ToByte((time >> 32) & 0xFF);
            timebyte[2] = Convert.ToByte((time >> 24) & 0xFF);
            timebyte[3] = Convert.ToByte((time >> 16) & 0xFF);
            timebyte[4] = Convert.ToByte((time >> 8) & 0xFF);
            timebyte[5] = Convert.ToByte((time) & 0xFF);
            return timebyte;
        }

        public virtual void GetValueParts(ref uint32 msSinceMidnight, ref uint16 numOfDaysSince1stJan84)
        {
            ulong timeULongValue = this._Time.ToUInt64();

            // The day count is the low 16 bits, and the milliseconds are the next 28 bits. For
            // example, 0x03E80005 gives 5 days and 1000 ms.
            numOfDaysSince1stJan84 = (uint16)(timeULongValue);
            // The cast comes before the mask, so only bits 16 through 43 of the packed value reach
            // msSinceMidnight.
            msSinceMidnight = (uint32)(timeULongValue >> 16) & 0x0FFFFFFF;
        }

        public virtual void SetValueParts(uint32 msSinceMidnight, uint16 numOfDaysSince1stJan84)
        {
            // EddTime takes days before milliseconds; a millisecond value above int.MaxValue turns
            // negative in the int cast.
            this._Time = new EddTime(numOfDaysSince1stJan84, (int)msSinceMidnight);
        }
    }
}
