using CodeWrights.WinForms.EddDataTypes;

namespace DeviceDriver
{
    public partial class CAttrValueDate
    {
        /// <summary>A date with an EddDate value.</summary>
        public CAttrValueDate(EddDate date)
        {
            _Date = date;
        }

        /// <summary>Reads the 3-byte DATE (day, month, year since 1900).</summary>
        private unsafe void SetValueInternal(EVAL_VAR_VALUE* var_value)
        {
            _Date = EddDate.FromUInt32((uint)CAttrValueConversion.ReadBytes(var_value, 3));
        }
    }
}
