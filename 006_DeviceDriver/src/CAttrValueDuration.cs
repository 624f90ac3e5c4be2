/*
 * Holds a duration parameter value from a native evaluation result. It exposes the value as a
 * packed 64-bit number, six big-endian bytes, or a day count plus milliseconds. SetValueParts and
 * GetValueParts convert between those parts and _Duration.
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
    public partial class CAttrValueDuration : IParamValueDuration
    {
        private EddDuration _Duration;

        public unsafe CAttrValueDuration(EVAL_VAR_VALUE* var_value)
        {
            SetValueInternal(var_value);
        }

        public virtual ValueType GetValueAnyType()
        {
            return _Duration.ToUInt64();
        }

        public virtual String GetValueString()
        {
            return _Duration.ToUInt64().ToString();
        }

        public virtual Byte[] GetValueBytes()
        {
            ulong duration = this._Duration.ToUInt64();
            Byte[] durationbyte = new Byte[6];
            durationbyte.Initialize();
            // Six bytes, most significant first, covering bits 47 down to 0; the upper two bytes
            // of the 64-bit value are not emitted.
            durationbyte[0] = Convert.ToByte((duration >> 40) & 0xFF);
            durationbyte[1] = Convert.ToByte((duration >> 32) & 0xFF);
            durationbyte[2] = Convert.ToByte((duration >> 24) & 0xFF);
            durationbyte[3] = Convert.ToByte((duration >> 16) & 0xFF);
            durationbyte[4] = Convert.ToByte((duration >> 8) & 0xFF);
            durationbyte[5] = Convert.ToByte((duration) & 0xFF);
            return durationbyte;
        }

        public virtual void GetValueParts(ref uint32 numberOfMillisecondsSinceMidnight, ref uint16 numberOfDays)
        {
            TimeSpan td, tmp;
            TimeSpan tdp = _Duration.Value;
            TimeSpan tsp = tdp;

            // Whole days go to numberOfDays; a count above 65535 wraps in the ushort cast.
            numberOfDays = (ushort) tsp.Days;

            // Subtracts the whole days so only the part below one day remains. For example, 1 day
            // 2 h leaves 2 h, reported as 7200000 ms; fractions of a millisecond are cut off by
            // the uint cast.
            td = new TimeSpan(tsp.Days, 0, 0, 0);
            tmp = tsp.Subtract(td);
            tsp = tmp;
            numberOfMillisecondsSinceMidnight = (uint) tsp.TotalMilliseconds;
        }

        public virtual void SetValueParts(uint32 numberOfMillisecondsSinceMidnight, uint16 numberOfDays)
        {
            // EddDuration takes days before milliseconds; a millisecond count above int.MaxValue
            // turns negative in the int cast.
            this._Duration = new EddDuration(numberOfDays, (int) numberOfMillisecondsSinceMidnight);
        }
    }
}
