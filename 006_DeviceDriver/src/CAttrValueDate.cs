/*
 * Holds a date parameter value taken from a native evaluation result. It exposes the value as a
 * packed number, a DateTime, three big-endian bytes, or separate day, month and year parts. The
 * constructor fills _Date through SetValueInternal; every getter then reads _Date, and
 * SetValueParts replaces it.
 */
using System;
using DeviceDriverAccess;
using DeviceDriverAccess.Types;
using uint8 = System.Byte;
using int8 = System.SByte;
using uint32 = System.UInt32;
using CodeWrights.WinForms.EddDataTypes;

namespace DeviceDriver
{
    public partial class CAttrValueDate : IParamValueDate
    {
        private EddDate _Date;

        public unsafe CAttrValueDate(EVAL_VAR_VALUE* var_value)
        {
            SetValueInternal(var_value);
        }

        public virtual ValueType GetValueAnyType()
        {
            return _Date.ToUInt32();
        }

        public virtual String GetValueString()
        {
            return _Date.ToUInt32().ToString();
        }

        public virtual DateTime GetDateValue()
        {
            return (DateTime)(_Date.Value);
        }

        public virtual Byte[] GetValueBytes()
        {
            uint32 date = this._Date.ToUInt32();
            Byte[] datebyte = new Byte[3];
            datebyte.Initialize();
            // Bytes go out most significant first, so a packed value 0x0F0C64 yields {0x0F, 0x0C,
            // 0x64}; the top byte of the uint is dropped.
            datebyte[0] = Convert.ToByte((date >> 16) & 0xFF);
            datebyte[1] = Convert.ToByte((date >> 8) & 0xFF);
            datebyte[2] = Convert.ToByte((date) & 0xFF);
            return datebyte;
        }

        public virtual void GetValueParts(ref uint8 byDayOfMonth, ref uint8 byMonth, ref uint8 byYearSince1900)
        {
            uint32 dateULongValue = _Date.ToUInt32();

            // Uses the same layout as GetValueBytes: with 0x0F0C64 the day is 15, the month 12 and
            // the year offset 100.
            byDayOfMonth = Convert.ToByte((dateULongValue >> 16) & 0xFF);
            byMonth = Convert.ToByte((dateULongValue >> 8) & 0xFF);
            byYearSince1900 = Convert.ToByte((dateULongValue) & 0xFF);
        }

        public virtual void SetValueParts(uint8 byDayOfMonth, uint8 byMonth, uint8 byYearSince1900)
        {
            // EddDate takes year, month and day, the reverse of this method's parameter order.
            this._Date = new EddDate(byYearSince1900, byMonth, byDayOfMonth); 
        }
    }
}
