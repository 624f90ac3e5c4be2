using CodeWrights.WinForms.EddDataTypes;

namespace DeviceDriver
{
    public partial class CAttrValueDateTime
    {
        /// <summary>A date and time with an EddDateTime value.</summary>
        public CAttrValueDateTime(EddDateTime dateTime, bool bDaylightSavingTime)
        {
            _DateTime = dateTime;
            _DaylightSavingTime = bDaylightSavingTime;
        }

        /// <summary>Reads the 7-byte DATE_AND_TIME; the daylight saving bit is bit 7 of the hour byte.</summary>
        private unsafe void SetValueInternal(EVAL_VAR_VALUE* var_value)
        {
            ulong data = CAttrValueConversion.ReadBytes(var_value, 7);
            _DaylightSavingTime = ((data >> 24) & 0x80) != 0;
            _DateTime = EddDateTime.FromUInt64(data);
        }
    }
}
