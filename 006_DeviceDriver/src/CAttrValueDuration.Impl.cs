using CodeWrights.WinForms.EddDataTypes;

namespace DeviceDriver
{
    public partial class CAttrValueDuration
    {
        /// <summary>A duration with an EddDuration value.</summary>
        public CAttrValueDuration(EddDuration duration)
        {
            _Duration = duration;
        }

        /// <summary>Reads the 6-byte TIME_DIFFERENCE (milliseconds, days).</summary>
        private unsafe void SetValueInternal(EVAL_VAR_VALUE* var_value)
        {
            _Duration = EddDuration.FromUInt64(CAttrValueConversion.ReadBytes(var_value, 6));
        }
    }
}
