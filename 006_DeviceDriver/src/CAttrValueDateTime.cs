/*
 * Holds a date-and-time parameter value plus a separate daylight-saving flag, both filled from a
 * native evaluation result through SetValueInternal. Getters read _DateTime as a packed 64-bit
 * number, a DateTime, seven big-endian bytes, or individual fields. SetValueParts rebuilds
 * _DateTime from those fields and stores the flag alongside it.
 */
using System;
using DeviceDriverAccess;
using DeviceDriverAccess.Types;
using System.Runtime.InteropServices;
using CoDIA.Infrastructure.DesignByContract;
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
    public partial class CAttrValueDateTime : IParamValueDateTime
    {
        private EddDateTime _DateTime;
        /// <summary>
        /// Kept outside _DateTime, so it shows up only in GetValueParts and never in the packed
        /// number or the bytes.
        /// </summary>
        private bool _DaylightSavingTime;
        
        public unsafe CAttrValueDateTime(EVAL_VAR_VALUE* var_value)
        {
            SetValueInternal(var_value);
        }

        public virtual ValueType GetValueAnyType()
        {
            return _DateTime.ToUInt64();
        }

        public virtual String GetValueString()
        {
            return _DateTime.ToUInt64().ToString();
        }

        public virtual DateTime GetDateAndTimeValue()
        {
            return _DateTime.Value;
        }

        public virtual Byte[] GetValueBytes()
        {
            ulong dateTime = this._DateTime.ToUInt64();
            Byte[] dateTimeByte = new Byte[7];
            dateTimeByte.Initialize();
            // Seven bytes, most significant first, covering bits 55 down to 0; the top byte of the
            // 64-bit value is not emitted.
            dateTimeByte[0] = Convert.ToByte((dateTime >> 48) & 0xFF);
            dateTimeByte[1] = Convert.ToByte((dateTime >> 40) & 0xFF);
            dateTimeByte[2] = Convert.ToByte((dateTime >> 32) & 0xFF);
            dateTimeByte[3] = Convert.ToByte((dateTime >> 24) & 0xFF);
            dateTimeByte[4] = Convert.ToByte((dateTime >> 16) & 0xFF);
            dateTimeByte[5] = Convert.ToByte((dateTime >> 8) & 0xFF);
            dateTimeByte[6] = Convert.ToByte((dateTime) & 0xFF);
            return dateTimeByte;
        }

        public virtual void GetValueParts(ref uint16 millisec, ref uint8 minute, ref uint8 hour, ref uint8 dayOfWeek, ref uint8 dayOfMonth, ref uint8 month, ref uint8 yearSince1900, ref bool dst)
        {
            DateTime date = this._DateTime.Value; 

            // Seconds and milliseconds share one field: 12 s and 345 ms give 12345.
            millisec = (ushort)(date.Second * 1000 + date.Millisecond);
            minute = (uint8)date.Minute;
            hour = (uint8)date.Hour;

            // Maps Monday to 1 through Sunday to 7, unlike DayOfWeek, where Sunday is 0; that is
            // why Sunday needs its own case.
            switch(date.DayOfWeek) 
            {
                case System.DayOfWeek.Sunday:    dayOfWeek = 7; break;
                case System.DayOfWeek.Monday:    dayOfWeek = 1; break;
                case System.DayOfWeek.Tuesday:   dayOfWeek = 2; break;
                case System.DayOfWeek.Wednesday: dayOfWeek = 3; break;
                case System.DayOfWeek.Thursday:  dayOfWeek = 4; break;
                case System.DayOfWeek.Friday:    dayOfWeek = 5; break;
                case System.DayOfWeek.Saturday:  dayOfWeek = 6; break;
            }

            dayOfMonth = (uint8)date.Day;
            month = (uint8)date.Month;
            // The byte cast keeps only years 1900 through 2155; 2024 gives 124, and 2156 would
            // wrap to 0.
            yearSince1900 = (byte)(date.Year - 1900);
            dst = _DaylightSavingTime;
        }

        public virtual void SetValueParts(uint16 millisec, uint8 minute, uint8 hour, uint8 dayOfWeek, uint8 dayOfMonth, uint8 month, uint8 yearSince1900, [MarshalAs(UnmanagedType.U1)] bool dst)
        {
            // Splits the combined field back: 12345 becomes second 12 and millisecond 345. The
            // dayOfWeek argument is not passed on, because the date itself fixes the weekday.
            this._DateTime = new EddDateTime(yearSince1900, month, dayOfMonth,
                hour , minute , (uint8)(millisec / 1000), millisec % 1000);
                
            this._DaylightSavingTime = dst;
        }
    }
}
