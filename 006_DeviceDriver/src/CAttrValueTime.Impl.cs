using CodeWrights.WinForms.EddDataTypes;

namespace DeviceDriver
{
    public partial class CAttrValueTime
    {
        /// <summary>A time of day with an EddTime value.</summary>
        public CAttrValueTime(EddTime time)
        {
            _Time = time;
        }

        /// <summary>Reads the 6-byte TIME_OF_DAY (milliseconds since midnight, days since 1984).</summary>
        private unsafe void SetValueInternal(EVAL_VAR_VALUE* var_value)
        {
            _Time = EddTime.FromUInt64(CAttrValueConversion.ReadBytes(var_value, 6));
        }
    }
}
