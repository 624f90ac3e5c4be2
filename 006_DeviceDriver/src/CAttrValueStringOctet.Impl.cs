/*
 * Formats the octet value as upper-case two-digit hex pairs separated by single spaces.
 */
using System;
using System.Text;

namespace DeviceDriver
{
    public partial class CAttrValueStringOctet
    {
        /// <summary>The octets as hex text, e.g. "0A FF".</summary>
        public virtual String GetValueString()
        {
            StringBuilder text = new StringBuilder();
            foreach (byte b in _value)
            {
                // The separator goes before every byte except the first, so there is no trailing
                // space: { 1, 0xAB, 0 } gives "01 AB 00".
                if (text.Length > 0)
                {
                    text.Append(' ');
                }
                text.AppendFormat("{0:X2}", b);
            }
            return text.ToString();
        }
    }
}
