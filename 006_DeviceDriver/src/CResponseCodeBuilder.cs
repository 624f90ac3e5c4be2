#region File details
#endregion

using System;
using System.Collections;
using System.Runtime.InteropServices;
using SDKFFPROTOCOLLib;

namespace DeviceDriver
{
    /// <summary>
    /// Turns a communication exception into the response code reported to the DD services:
    /// error class in bits 16 and up, error code in bits 8-15, additional code in bits 0-7; 0 means
    /// no error.
    /// </summary>
    public class CResponseCodeBuilder
    {
        /// <summary>Response code to its unmanaged text, kept for the life of the builder.</summary>
        private Hashtable _htResponseCodeStrings = new Hashtable();

        public uint GetResponseCode(CFFCommunicationException ex)
        {
            ISDKFFFmsServiceError fmsError = ex.GetFmsError();
            if (fmsError == null)
            {
                return 8u << 16;
            }
            return ((uint)fmsError.ErrorClass << 16) | (((uint)fmsError.ErrorCode & 0xFF) << 8) | ((uint)fmsError.ErrorAdditionalCode & 0xFF);
        }

        public string GetResponseCodeText(uint responseCode)
        {
            if (responseCode == 0)
            {
                return "No error";
            }
            return string.Format("Communication error (class {0}, code {1}, additional code {2})",
                responseCode >> 16, (responseCode >> 8) & 0xFF, responseCode & 0xFF);
        }

        /// <summary>The text as an unmanaged ANSI string owned by this builder.</summary>
        public unsafe sbyte* GetResponseCodeString(uint responseCode)
        {
            lock (_htResponseCodeStrings)
            {
                object unmanagedText = _htResponseCodeStrings[responseCode];
                if (unmanagedText == null)
                {
                    unmanagedText = Marshal.StringToHGlobalAnsi(GetResponseCodeText(responseCode));
                    _htResponseCodeStrings[responseCode] = unmanagedText;
                }
                return (sbyte*)((IntPtr)unmanagedText).ToPointer();
            }
        }
    }
}
