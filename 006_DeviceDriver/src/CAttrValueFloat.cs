/*
 * Wraps a single-precision attribute value together with its display text.
 */
using System;
using DeviceDriverAccess;

namespace DeviceDriver
{
    /// <summary>
    /// Represents the attribute value of a parameter of type 'Single precision floating point(4 bytes)'
    /// </summary>
    public class CAttrValueFloat : Types.IAttrValueReal4
    {
        private String _strValue;
        private float _flValue;

        /// <summary>
        /// The given text is stored unchanged and is not checked against flValue.
        /// </summary>
        public CAttrValueFloat(float flValue, String strValue)
        {
            _flValue = flValue;
            _strValue = strValue;
        }

        public CAttrValueFloat(float flValue)
        {
            _flValue = flValue;
            // Without explicit text, Convert.ToString formats the float with the current culture.
            _strValue = Convert.ToString(flValue);
        }

        public virtual System.ValueType GetValueAnyType()
        {
            // The value is returned boxed as a float.
            return _flValue;
        }

        public virtual String GetValueString()
        {
            return _strValue;
        }

        public virtual float GetValue()
        {
            return _flValue;
        }
    }
}
