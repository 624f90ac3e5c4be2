/*
 * Wraps an unsigned 32-bit index value with its display text.
 */
using System;
using DeviceDriverAccess;

namespace DeviceDriver
{
	/// <summary>
	/// Represents the value of a (unsigned) integer parameter.
	/// </summary>
	public class CAttrValueIndex4 : Types.IAttrValueIndex4
	{
		private String _strValue;
		private uint _dwValue;

		public CAttrValueIndex4(uint dwValue, String strValue)
		{
			_dwValue = dwValue;
			_strValue = strValue;
		}

		public CAttrValueIndex4(uint dwValue)
		{
			_dwValue = dwValue;
			_strValue = Convert.ToString(dwValue);
		}

		/// <summary>
		/// Convert.ToUInt32 turns null into 0 and throws for negative, too large or non-numeric
		/// input. The text is rebuilt from the converted number, so "007" is shown as 7.
		/// </summary>
		public CAttrValueIndex4(object value)
		{
			uint v = Convert.ToUInt32(value);
			_dwValue = v;
			_strValue = Convert.ToString(v);
		}

		public virtual System.ValueType GetValueAnyType()
		{
			return _dwValue;
		}

		public virtual String GetValueString()
		{
			return _strValue;
		}

		public virtual uint GetValue()
		{
			return _dwValue;
		}
	}
}
