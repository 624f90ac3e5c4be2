using System;
using CodeWrights.WinForms.EddDataTypes;

namespace DeviceDriver
{
    public partial class CAttrValueTimeValue
    {
        /// <summary>A time value with an EddTimeValue value.</summary>
        public CAttrValueTimeValue(EddTimeValue timeValue)
        {
            _TimeValue = timeValue;
        }

        /// <summary>The count of 1/32 ms.</summary>
        public virtual String GetValueString()
        {
            return _TimeValue.Value.ToString();
        }

        /// <summary>Reads the 8-byte TIME_VALUE (signed count of 1/32 ms).</summary>
        private unsafe void SetValueInternal(EVAL_VAR_VALUE* var_value)
        {
            _TimeValue = new EddTimeValue((long)CAttrValueConversion.ReadBytes(var_value, 8));
        }
    }
}
