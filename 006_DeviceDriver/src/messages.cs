using System;
using SDKFFPROTOCOLLib;

namespace DeviceDriver
{

	/// <summary>
	/// ISDKFFFmsServiceError implementation
	/// </summary>
	public class CSDKFFFmsServiceError : ISDKFFFmsServiceError
	{
		private int _ErrorCode;
		private int _ErrorAdditionalCode;
		private int _ErrorClass;
		private enumSDKFFFmsErrorType _ErrorType;
		private string _ErrorAdditionalDesc;
		private uint _ErrorOdIndex;

		/// <summary>
		/// Constructor for initialized CSDKFFFmsServiceError instance
		/// </summary>
		public CSDKFFFmsServiceError(
			int errorClass,
			int errorCode,
			int errorAdditionalCode,
			string errorAdditionalDescription)
		{
			_ErrorCode = errorCode;
			_ErrorAdditionalCode = errorAdditionalCode;
			_ErrorClass = errorClass;
			// A service error built with codes is marked FMS_SERVICE_ERROR; the object index
			// always starts at 0.
			_ErrorType = enumSDKFFFmsErrorType.FMS_SERVICE_ERROR;
			_ErrorAdditionalDesc = errorAdditionalDescription;
			_ErrorOdIndex = 0;
		}

		/// <summary>
		/// This constructor creates an empty service error with the best cause no error
		/// </summary>
		public CSDKFFFmsServiceError()
		{
			_ErrorCode = 0;
			_ErrorAdditionalCode = 0;
			_ErrorClass = 0;
			// FMS_NONE together with all-zero codes means no error has occurred.
			_ErrorType = enumSDKFFFmsErrorType.FMS_NONE;
			_ErrorAdditionalDesc = null;
			_ErrorOdIndex = 0;
		}

		#region ISDKFFFmsServiceError Members


		public virtual int get_ErrorCode()
		{
			return _ErrorCode;
		}

		public virtual void set_ErrorCode(int errorCode)
		{
			_ErrorCode = errorCode;
		}

		public virtual int get_ErrorAdditionalCode()
		{
			return _ErrorAdditionalCode;
		}

		public virtual void set_ErrorAdditionalCode(int errorAdditionalCode)
		{
			_ErrorAdditionalCode = errorAdditionalCode;
		}

		public virtual int get_ErrorClass()
		{
			return _ErrorClass;
		}

		public virtual void set_ErrorClass(int errorClass)
		{
			_ErrorClass = errorClass;
		}

		public virtual enumSDKFFFmsErrorType get_ErrorType()
		{
			return _ErrorType;
		}

		public virtual void set_ErrorType(enumSDKFFFmsErrorType errorType)
		{
			_ErrorType = errorType;
		}

		public virtual string get_ErrorAdditionalDesc()
		{
			return _ErrorAdditionalDesc;
		}

		public virtual void set_ErrorAdditionalDesc(string errorAdditionalDesc)
		{
			_ErrorAdditionalDesc = errorAdditionalDesc;
		}

		public virtual uint get_ErrorOdIndex()
		{
			return _ErrorOdIndex;
		}

		public virtual void set_ErrorOdIndex(uint errorOdIndex)
		{
			_ErrorOdIndex = errorOdIndex;
		}

		#endregion
	}


	/// <summary>
	/// Send class for a FMS read index request.
	/// </summary>
	public class CSDKFFFmsReadIndexRequest : CSDKFFFmsServiceError,
		ISDKFFFmsReadIndexRequest
	{
		private uint _VfdHandle;
		private uint _Index;
		private Object _ReplyData;

		/// <summary>
		/// Handle, index and reply start at 0 and null and must be set before the request is sent.
		/// </summary>
		public CSDKFFFmsReadIndexRequest()
			: base()
		{
			_VfdHandle = 0;
			_Index = 0;
			_ReplyData = null;
		}


		#region ISDKFFFmsReadIndexRequest Members

		public virtual uint get_VfdHandle()
		{
			return _VfdHandle;
		}

		public virtual void set_VfdHandle(uint vfdHandle)
		{
			_VfdHandle = vfdHandle;
		}

		public virtual uint get_Index()
		{
			return _Index;
		}
		
		public virtual void set_Index(uint index)
		{
			_Index = index;
		}

		public virtual object get_ReplyData()
		{
			return _ReplyData;
		}

		public virtual void set_ReplyData(object replyData)
		{
			_ReplyData = replyData;
		}

		#endregion



	}


	/// <summary>
	/// Send class for a FMS read sub index request.
	/// </summary>
	public class CSDKFFFmsReadSubIndexRequest : CSDKFFFmsReadIndexRequest,
		ISDKFFFmsReadSubIndexRequest
	{
		private uint _SubIndex;

		/// <summary>
		/// The sub index starts at 0 on top of the index request defaults.
		/// </summary>
		public CSDKFFFmsReadSubIndexRequest()
			: base()
		{
			_SubIndex = 0;
		}

		#region ISDKFFFmsReadSubIndexRequest Members

		public virtual uint get_SubIndex()
		{
			return _SubIndex;
		}

		public virtual void set_SubIndex(uint subIndex)
		{
			_SubIndex = subIndex;
		}

		#endregion

	}

	/// <summary>
	/// Send class for a FMS Write index request.
	/// </summary>
	public class CSDKFFFmsWriteIndexRequest : CSDKFFFmsServiceError,
		ISDKFFFmsWriteIndexRequest
	{
		private uint _VfdHandle;
		private uint _Index;
		private Object _RequestData;

		/// <summary>
		/// Handle, index and request data start at 0 and null and must be set before the request is
		/// sent.
		/// </summary>
		public CSDKFFFmsWriteIndexRequest()
			: base()
		{
			_VfdHandle = 0;
			_Index = 0;
			_RequestData = null;
		}


		#region ISDKFFFmsWriteIndexRequest Members

		public virtual uint get_VfdHandle()
		{
			return _VfdHandle;
		}

		public virtual void set_VfdHandle(uint vfdHandle)
		{
			_VfdHandle = vfdHandle;
		}

		public virtual uint get_Index()
		{
			return _Index;
		}

		public virtual void set_Index(uint index)
		{
			_Index = index;
		}

		public virtual object get_RequestData()
		{
			return _RequestData;
		}

		public virtual void set_RequestData(object requestData)
		{
			_RequestData = requestData;
		}

		#endregion



	}


	/// <summary>
	/// Send class for a FMS write sub index request.
	/// </summary>
	public class CSDKFFFmsWriteSubIndexRequest : CSDKFFFmsWriteIndexRequest,
		ISDKFFFmsWriteSubIndexRequest
	{
		private uint _SubIndex;

		/// <summary>
		/// The sub index starts at 0 on top of the write request defaults.
		/// </summary>
		public CSDKFFFmsWriteSubIndexRequest()
			: base()
		{
			_SubIndex = 0;
		}

		#region ISDKFFFmsWriteSubIndexRequest Members

		public virtual uint get_SubIndex()
		{
			return _SubIndex;
		}

		public virtual void set_SubIndex(uint subIndex)
		{
			_SubIndex = subIndex;
		}

		#endregion

	}
}
