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

        public virtual UInt32 get_VfdHandle()
        {
            return _VfdHandle;
        }

        public virtual void set_VfdHandle(UInt32 vfdHandle)
        {
            _VfdHandle = vfdHandle;
        }

        /// <summary>
        /// The U1 marshalling makes this Boolean cross COM as a single byte, not as a 4-byte or
        /// VARIANT_BOOL value. The other Boolean accessors here do the same, and the getter and
        /// setter of each pair must stay in step.
        /// </summary>
        [return
        : MarshalAs(UnmanagedType.U1)]
        public virtual Boolean get_StartFlag()
        {
            return _StartFlag;
        }

        public virtual void set_StartFlag([MarshalAs(UnmanagedType.U1)] Boolean startFlag)
        {
            _StartFlag = startFlag;
        }

        [return
        : MarshalAs(UnmanagedType.U1)]
        public virtual Boolean get_AllAttributes()
        {
            return _AllAttributes;
        }

        public virtual void set_AllAttributes([MarshalAs(UnmanagedType.U1)] Boolean allAttributes)
        {
            _AllAttributes = allAttributes;
        }

        /// <summary>
        /// The reply data is held as an untyped Object. The caller that reads it has to know which
        /// shape the service put there.
        /// </summary>
        public virtual Object get_ReplyData()
        {
            return _ReplyData;
        }

        /// <summary>
        /// Stores the reply as given. Fields set earlier on the request are not changed.
        /// </summary>
        public virtual void set_ReplyData(Object replyData)
        {
            _ReplyData = replyData;
        }

        [return
        : MarshalAs(UnmanagedType.U1)]
        public virtual Boolean get_MoreFollows()
        {
            return _MoreFollows;
        }

        /// <summary>
        /// Only stores the flag. Going on to the next part of a sequence of requests is left to the
        /// caller.
        /// </summary>
        public virtual void set_MoreFollows([MarshalAs(UnmanagedType.U1)] Boolean moreFollows)
        {
            _MoreFollows = moreFollows;
        }

        public virtual UInt32 get_Index()
        {
            return _Index;
        }

        public virtual void set_Index(UInt32 index)
        {
            _Index = index;
        }

        public virtual UInt32 get_NumObjectDescriptions()
        {
            return _NumObjectDescriptions;
        }

        public virtual void set_NumObjectDescriptions(UInt32 numObjectDescriptions)
        {
            _NumObjectDescriptions = numObjectDescriptions;
        }

        public virtual String get_Name()
        {
            return _Name;
        }

        public virtual void set_Name(String name)
        {
            _Name = name;
        }

        public virtual enumSDKFFFmsOdAccessSpecificationType get_Type()
        {
            return _Type;
        }

        public virtual void set_Type(enumSDKFFFmsOdAccessSpecificationType type)
        {
            _Type = type;
        }
    }
}
