/*
 * Plain data holders for FMS read and write requests built on the SDKFFPROTOCOLLib interfaces.
 * Each request class derives from the service error class, so one object carries the addressing
 * (VFD handle, index and, in the sub index variants, a sub index), the payload and the error
 * result fields together. The sub index classes extend the matching index classes by one field.
 * Every property is a virtual get/set pair with no checks, so values are stored and returned
 * exactly as given.
 */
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
			// This constructor marks the object as an FMS service error; the object dictionary
			// index stays 0 and can be set afterwards through ErrorOdIndex.
			_ErrorCode = errorCode;
			_ErrorAdditionalCode = errorAdditionalCode;
			_ErrorClass = errorClass;
			_ErrorType = enumSDKFFFmsErrorType.FMS_SERVICE_ERROR;
			_ErrorAdditionalDesc = errorAdditionalDescription;
			_ErrorOdIndex = 0;
		}

		/// <summary>
		/// This constructor creates an empty service error with the best cause no error
		/// </summary>
		public CSDKFFFmsServiceError()
		{
			// All codes zero, type FMS_NONE and a null description together mean no error; the
			// request classes start from this state through base().
			_ErrorCode = 0;
			_ErrorAdditionalCode = 0;
			_ErrorClass = 0;
			_ErrorType = enumSDKFFFmsErrorType.FMS_NONE;
			_ErrorAdditionalDesc = null;
			_ErrorOdIndex = 0;
		}

		#region ISDKFFFmsServiceError Members


		/// <summary>
		/// The setter lets callers or subclasses overwrite the error state after construction, and
		/// no range is checked on the codes.
		/// </summary>
		public virtual int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
			set
			{
				_ErrorCode = value;
			}
		}

		public virtual int ErrorAdditionalCode
		{
			get
			{
				return _ErrorAdditionalCode;
			}
			set
			{
				_ErrorAdditionalCode = value;
			}
		}

		public virtual int ErrorClass
		{
			get
			{
				return _ErrorClass;
			}
			set
			{
				_ErrorClass = value;
			}
		}

		public virtual enumSDKFFFmsErrorType ErrorType
		{
			get
			{
				return _ErrorType;
			}
			set
			{
				_ErrorType = value;
			}
		}

		public virtual string ErrorAdditionalDesc
		{
			get
			{
				return _ErrorAdditionalDesc;
			}
			set
			{
				_ErrorAdditionalDesc = value;
			}
		}

		public virtual uint ErrorOdIndex
		{
			get
			{
				return _ErrorOdIndex;
			}
			set
			{
				_ErrorOdIndex = value;
			}
		}

		#endregion
	}


	/// <summary>
	/// Send class for a FMS read index request.
	/// </summary>
	public class CSDKFFFmsReadIndexRequest : CSDKFFFmsServiceError,
		ISDKFFFmsReadIndexRequest
	{
		/// <summary>
		/// Together with the inherited error fields, a read request holds its result next to its
		/// address.
		/// </summary>
		private uint _VfdHandle;
		private uint _Index;
		/// <summary>
		/// Typed as object and null until set; nothing here checks or converts what is stored.
		/// </summary>
		private Object _ReplyData;

		public CSDKFFFmsReadIndexRequest()
			: base()
		{
			_VfdHandle = 0;
			_Index = 0;
			_ReplyData = null;
		}


		#region ISDKFFFmsReadIndexRequest Members

		public virtual uint VfdHandle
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

		public virtual uint Index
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

		public virtual object ReplyData
		{
			get
			{
				return _ReplyData;
			}
			set
			{
				_ReplyData = value;
			}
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
		/// Chains through the index request constructor to the service error default, so every
		/// inherited field starts at zero, null or FMS_NONE.
		/// </summary>
		public CSDKFFFmsReadSubIndexRequest()
			: base()
		{
			_SubIndex = 0;
		}

		#region ISDKFFFmsReadSubIndexRequest Members

		public virtual uint SubIndex
		{
			get
			{
				return _SubIndex;
			}
			set
			{
				_SubIndex = value;
			}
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
		/// <summary>
		/// Untyped and null until set; no conversion or check is done here before it is handed on.
		/// </summary>
		private Object _RequestData;

		public CSDKFFFmsWriteIndexRequest()
			: base()
		{
			_VfdHandle = 0;
			_Index = 0;
			_RequestData = null;
		}


		#region ISDKFFFmsWriteIndexRequest Members

		public virtual uint VfdHandle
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

		public virtual uint Index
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

		public virtual object RequestData
		{
			get
			{
				return _RequestData;
			}
			set
			{
				_RequestData = value;
			}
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
		/// Chains through the write index request constructor to the service error default, so the
		/// inherited fields start at zero, null or FMS_NONE.
		/// </summary>
		public CSDKFFFmsWriteSubIndexRequest()
			: base()
		{
			_SubIndex = 0;
		}

		#region ISDKFFFmsWriteSubIndexRequest Members

		public virtual uint SubIndex
		{
			get
			{
				return _SubIndex;
			}
			set
			{
				_SubIndex = value;
			}
		}

		#endregion

	}
}
