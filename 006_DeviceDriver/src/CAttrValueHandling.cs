/*
 * Converts a readable/writable pair into one eHandling value. It reports that value as a boxed
 * enum, its member name, or the enum itself.
 */
using System;
using System.Runtime.InteropServices;
using DeviceDriverAccess;
using DeviceDriverAccess.Types;
using CoDIA.Infrastructure.Logging;

namespace DeviceDriver
{
    public class CAttrValueHandling : IAttrValueHandling
    {
        private eHandling _Handling;

        /// <summary>
        /// Both flags are marshaled as one-byte booleans. A value that is neither readable nor
        /// writable maps to EDD_ACCESS_RESTRICTED.
        /// </summary>
        public CAttrValueHandling([MarshalAs(UnmanagedType.U1)] bool bReadable, [MarshalAs(UnmanagedType.U1)] bool bWritable)
        {
            if (bWritable)
            {
                if (bReadable)
                    _Handling = eHandling.READ_AND_WRITE;
                else
                    _Handling = eHandling.WRITE_ONLY;
            }
            else
            {
                if (bReadable)
                    _Handling = eHandling.READ_ONLY;
                else
                    _Handling = eHandling.EDD_ACCESS_RESTRICTED;
            }
        }
        public virtual ValueType GetValueAnyType()
        {
            return _Handling;
        }

        public virtual String GetValueString()
        {
            // Gives the enum member name, such as READ_ONLY or WRITE_ONLY.
            return _Handling.ToString();
        }

        public virtual eHandling GetValue()
        {
            return _Handling;
        }
    }
}
