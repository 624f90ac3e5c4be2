/*
 * Holds a time value counted in units of 1/32 ms, read from a native evaluation result or set
 * directly. It exposes the value as a TimeSpan, the raw count, or big-endian bytes.
 */
using System;
using System.Text;
using DeviceDriverAccess;
using DeviceDriverAccess.Types;
using CoDIA.Infrastructure.Logging;
using CodeWrights.WinForms.EddDataTypes;

namespace DeviceDriver
{
    public partial class CAttrValueTimeValue : IParamValueTimeValue
    {
        private EddTimeValue _TimeValue;

        public unsafe CAttrValueTimeValue(EVAL_VAR_VALUE* var_value)
        {
            SetValueInternal(var_value);
        }

        public virtual TimeSpan GetTimeSpanValue()
        {
            // One unit is 625 / 2 = 312.5 ticks, so 64 units give 20000 ticks, which is 2 ms.
            // Dividing first drops half a unit on odd counts, so 3 gives 625 ticks.
            return new TimeSpan(_TimeValue.Value / 2 * 625);
        }

        public virtual ValueType GetValueAnyType()
        {
            return _TimeValue.Value;
        }

        public virtual Byte[] GetValueBytes()
        {
            // The bytes are reversed on little-endian machines so that the most significant byte
            // comes first.
            Byte[] value = BitConverter.GetBytes(this._TimeValue.Value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(value);

            return value;
        }

        public virtual void GetValueParts(ref Int64 numberOfMillisecondsDiv32)
        {
            // Hands back the raw unit count without conversion.
            numberOfMillisecondsDiv32 = this._TimeValue.Value;
        }

        public virtual void SetValueParts(Int64 numberOfMillisecondsDiv32)
        {
            _TimeValue = new EddTimeValue(numberOfMillisecondsDiv32);
        }
    }
}
