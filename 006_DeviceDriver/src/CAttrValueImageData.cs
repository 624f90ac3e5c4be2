/*
 * Wraps raw image bytes. The string form is their Base64 text, and the any-type value is the hash
 * code of that text.
 */
using System;
using DeviceDriverAccess;

namespace DeviceDriver
{
    /// <summary>
    /// Class for attribute values of type IAttrValueImageData
    /// </summary>
    public class CAttrValueImageData : Types.IAttrValueImageData
    {
        private Byte[] _ImageData;

        public CAttrValueImageData(Byte[] imageData)
        {
            // Keeps the caller's array itself, so later changes through either reference are
            // shared; null is allowed.
            _ImageData = imageData;
        }

        public virtual ValueType GetValueAnyType()
        {
            return GetValueString().GetHashCode();
        }

        public virtual String GetValueString()
        {
            String strValue = String.Empty;
            // A null array gives an empty string here, and GetLength likewise gives 0.
            if (_ImageData != null)
            {
                strValue = Convert.ToBase64String(_ImageData);
            }
            return strValue;
        }

        public virtual Byte[] GetValue()
        {
            return _ImageData;
        }

        public virtual Int32 GetLength()
        {
            int iLength = 0;
            if (_ImageData != null)
            {
                iLength = _ImageData.Length;
            }
            return iLength;
        }
    }
}
