/*
 * Turns the last communication error recorded for a device block into one packed error number. The
 * data-item constructor captures the exception once, so later errors on the block are not
 * reflected. GetErrorNumber packs the FMS error class, code and additional code into bit fields,
 * or returns a fixed value when no FMS details exist.
 */
using DeviceDriverAccess;
using DeviceDriverAccess.Types;

namespace DeviceDriver
{
    public class CAttrValueErrorInfo : IAttrValueErrorInfo
    {
        /// <summary>
        /// Null after the default constructor, or when the block had no recorded exception;
        /// GetErrorNumber then returns 0.
        /// </summary>
        private CFFCommunicationException _ffCommunicationException;
        /// <summary>
        /// Bit widths of the additional-code field and the error-code field inside the packed
        /// number; together they put the class at bit 16.
        /// </summary>
        private static int _iAdditionalErrorWidth = 4;
        private static int _iErrorCodeWidth = 12;
        private static string[] _strErrorClasses =
        {
            "SERVICE",
            "OD",
            "DOMAIN",
            "VA",
            "VFD",
            "APPLICATION-RELATIONSHIP",
            "ER",
         "MISCELLANEOUS",
         "SYSTEM",
         "SDK+IRX"
        };

        private static string[] _strErrorTypes1 =
        {
            "RESERVED",
            "SERVICE TIMEOUT",
            "SERVICE UNSUPPORTED",
            "INVALID RESPONSE",
            "INVOKED ERROR",
            "BUSY",
            "REJECT",
         "ALREADY QUEUED",
         "FBAPI IRX REQUEST",
         "IRX COMMUNICATION"
        };

        private static string[] _strErrorTypes2 =
        {
            "RESERVED",
            "OBJECT UNDEFINED",
            "OBJECT ATTRIBUTE INCONSISTENT",
            "OBJECT ACCESS DENIED",
            "OBJECT ACCESS UNSUPPORTED",
            "OBJECT NON EXISTENT",
            "OBJECT INVALIDATED",
         "OBJECT ACCESS RETRY",
         "OBJECT ACCESS DATA ERROR",
         "VALUE CHANGED IN ERROR"
        };

        private static string[] _strErrorTypes3 =
        {
            "RESERVED",
            "DOMAIN UNDEFINED",
            "DOMAIN UNAVAILABLE",
            "DOMAIN UPLOADED",
            "DOMAIN NON EXISTENT",
            "DOMAIN DOWNLOADED",
            "DOMAIN INCOMPATIBLE",
         "DOMAIN INVALIDATED"
        };

        private static string[] _strErrorTypes4 =
        {
            "RESERVED",
            "VA TYPE",
            "VA SIZE",
            "VA OUT OF RANGE",
            "VA READ ONLY",
            "VA ATTRIBUTE DENIED WRITE",
         "VA ATTRIBUTE NOT SUPPORTED",
         "VA ACCESS DATA ERROR"
        };

        private static string[] _strErrorTypes5 =
        {
            "RESERVED",
            "VFD DEVICE PROBLEM",
            "VFD CENSORED ALARM SELF",
            "VFD UNCENSORED ALARM SELF"
        };

        private static string[] _strErrorTypes6 =
        {
            "RESERVED",
            "APP_REL ID INVALID",
            "ACSE DISRUPTED",
            "PLC APPLICATION RELEASE"
        };

        private static string[] _strErrorTypes7 =
        {
            "RESERVED",
            "EVENT CONDITION INVALID",
            "EVENT ACTION TIMEOUT",
            "EVENT ENROLLMENT INVALID",
            "EVENT NOTIFICATION LOST",
            "ALARM ACK REJECTED"
        };

        private static string[] _strErrorTypes8 =
        {
            "PARAM CALLBACK TIMEOUT",
            "EVT CALLBACK TIMEOUT",
            "RESERVED",
            "INVALID CALLBACK HANDLE",
            "EVT CALLBACK RESULT VALUE INVALID",
            "EVT CALLBACK ENTRY NOT FOUND"
        };

        public CAttrValueErrorInfo()
        {
            _ffCommunicationException = null;
        }

        public CAttrValueErrorInfo(CTLODataItemOFC dataItem)
        {
            // Throws a NullReferenceException if dataItem or its FFDeviceBlock is null.
            _ffCommunicationException = dataItem.FFDeviceBlock.GetLastCommException();
        }

        public virtual int GetErrorNumber()
        {
            int iErrorNumber = 0;
            if (this._ffCommunicationException != null)
            {
                if (_ffCommunicationException.GetFmsError() != null)
                {
                    // Shift binds looser than +, so the class lands at bit 16, the code at bit 4
                    // and the additional code at bit 0. For example, class 3, code 2 and
                    // additional code 1 give 0x30021. A field wider than its slot overlaps the
                    // next one.
                    iErrorNumber = _ffCommunicationException.GetFmsError().ErrorClass << CAttrValueErrorInfo._iErrorCodeWidth + CAttrValueErrorInfo._iAdditionalErrorWidth | _ffCommunicationException.GetFmsError().ErrorCode << CAttrValueErrorInfo._iAdditionalErrorWidth | _ffCommunicationException.GetFmsError().ErrorAdditionalCode;
                }
                else
                {
                    // With an exception but no FMS details, the class field holds 8 and the rest
                    // is zero: 8 << 16 = 524288.
                    iErrorNumber = 8 << CAttrValueErrorInfo._iErrorCodeWidth + CAttrValueErrorInfo._iAdditionalErrorWidth;
                }
            }
            return iErrorNumber;
        }
    }
}
