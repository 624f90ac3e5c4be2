/*
 * Wraps a double-precision attribute value together with its display text.
 */
using System;
using DeviceDriverAccess;

namespace DeviceDriver
{
    /// <summary>
    /// Class for attribute values of type IAttrValueReal8
    /// </summary>
    public class CAttrValueDouble : Types.IAttrValueReal8
    {
        private String _strValue;
        private double _dblValue;

        /// <summary>
        /// The given text is stored as is and is not checked against dblValue.
        /// </summary>
        public CAttrValueDouble(double dblValue, String strValue)
        {
            _dblValue = dblValue;
            _strValue = strValue;
        }

        public CAttrValueDouble(double dblValue)
        {
            _dblValue = dblValue;
            // Without explicit text, the display string comes from Convert.ToString, which formats
            // with the current culture.
            _strValue = Convert.ToString(dblValue);
        }

        public virtual ValueType GetValueAnyType()
        {
            // The value is returned boxed as a double.
            return _dblValue;
        }

        public virtual String GetValueString()
        {
            return _strValue;
        }

        public virtual double GetValue()
        {
            return _dblValue;
        }
    }
}
