using System;
using SDKFFPROTOCOLLib;
using System.Runtime.InteropServices;

namespace DeviceDriver
{
    /// <summary>
    /// Class implementing the 'ISDKFFFmsGetOdRequest' interface.
    /// <para>
    /// Parameters:
    ///   <br/>vfdHandle   - the VFD handle of the VFD that contains the Object Description
    ///                      (only evaluated, if a specific OD should be accessed)
    ///   <br/>startFlag   - indicates, if a new sequence of Get OD requests should start
    ///   <br/>allAttributes - indicates, if all attributes of the Object Description or
    ///                        only the type attribute should be returned
    ///   <br/>moreFollows - indicates, if there are more attributes of the current
    ///                      Object Description to be read
    ///   <br/>index       - the start index of the Object Descriptions to be read
    ///   <br/>nrOfOds     - the number of Object Descriptions to be read
    ///   <br/>name        - the name of the Object Description to be accessed
    /// </para>
    /// </summary>
    public class CSDKFFFmsGetOdRequest :
        CSDKFFFmsServiceError,
        SDKFFPROTOCOLLib.ISDKFFFmsGetOdRequest
    {
        private UInt32 _VfdHandle;
        private Boolean _StartFlag;
        private Boolean _AllAttributes;
        private Object _ReplyData;
        private Boolean _MoreFollows;
        private UInt32 _Index;
        private UInt32 _NumObjectDescriptions;
        private String _Name;
        private enumSDKFFFmsOdAccessSpecificationType _Type;

        /// <summary>
        /// Every field starts at zero, false or null. The request means nothing until the caller
        /// sets at least the index and the count.
        /// </summary>
        public CSDKFFFmsGetOdRequest()
        {
            _VfdHandle = 0;
            _StartFlag = false;
            _AllAttributes = false;
            _ReplyData = null;
            _MoreFollows = false;
            _Index = 0;
            _NumObjectDescriptions = 0;
            _Name = null;
            _Type = default(enumSDKFFFmsOdAccessSpecificationType);
        }

        public virtual UInt32 VfdHandle
        {
            get
            {
                return _VfdHandle;
            }
            set
            {
                _VfdHandle = value;
            }
        }

        /// <summary>
        /// The U1 marshalling makes this Boolean cross COM as a single byte, not as a 4-byte or
        /// VARIANT_BOOL value. The other Boolean accessors here do the same, and the getter and
        /// setter of each pair must stay in step.
        /// </summary>
        public virtual Boolean StartFlag
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _StartFlag;
            }
            [param: MarshalAs(UnmanagedType.U1)] set
            {
                _StartFlag = value;
            }
        }

        public virtual Boolean AllAttributes
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _AllAttributes;
            }
            [param: MarshalAs(UnmanagedType.U1)] set
            {
                _AllAttributes = value;
            }
        }

        /// <summary>
        /// The reply data is held as an untyped Object. The caller that reads it has to know which
        /// shape the service put there.
        /// </summary>
        public virtual Object ReplyData
        {
            get
            {
                return _ReplyData;
            }
            // <summary>
            // Stores the reply as given. Fields set earlier on the request are not changed.
            // </summary>
            set
            {
                _ReplyData = value;
            }
        }

        public virtual Boolean MoreFollows
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _MoreFollows;
            }
            // <summary>
            // Only stores the flag. Going on to the next part of a sequence of requests is left to the
            // caller.
            // </summary>
            [param: MarshalAs(UnmanagedType.U1)] set
            {
                _MoreFollows = value;
            }
        }

        public virtual UInt32 Index
        {
            get
            {
                return _Index;
            }
            set
            {
                _Index = value;
            }
        }

        public virtual UInt32 NumObjectDescriptions
        {
            get
            {
                return _NumObjectDescriptions;
            }
            set
            {
                _NumObjectDescriptions = value;
            }
        }

        public virtual String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public virtual enumSDKFFFmsOdAccessSpecificationType Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }
    }
}
