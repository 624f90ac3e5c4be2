/*
 * Exception for communication failures, carrying an ISDKFFFmsServiceError and a flag recording
 * that no data was returned. The string-only and parameterless constructors build a
 * CSDKFFFmsServiceError with fixed codes, so GetFmsError returns an object for them.
 */
using System;
using SDKFFPROTOCOLLib;

namespace DeviceDriver
{
	public class CFFCommunicationException : System.ApplicationException
	{
		private ISDKFFFmsServiceError _FmsError;
		private bool _NoDataReturned;

		/// <summary>
		/// Leaves _FmsError null, so GetFmsError returns null for exceptions built this way.
		/// </summary>
		public CFFCommunicationException(string msg, Exception innerException) : base(msg, innerException)
		{
			_NoDataReturned = false;
		}

		public CFFCommunicationException(ISDKFFFmsServiceError fmsError, string msg, bool noDataReturned) : base(msg)
		{
			_FmsError = fmsError;
			_NoDataReturned = noDataReturned;
		}

		public CFFCommunicationException(ISDKFFFmsServiceError fmsError, bool noDataReturned)
		{
			_FmsError = fmsError;
			_NoDataReturned = noDataReturned;
		}

		public CFFCommunicationException(ISDKFFFmsServiceError fmsError, string msg) : base(msg)
		{
			_FmsError = fmsError;
			_NoDataReturned = false;
		}

		public CFFCommunicationException(ISDKFFFmsServiceError fmsError)
		{
			_FmsError = fmsError;
			_NoDataReturned = false;
		}


		public CFFCommunicationException(string msg) : base(msg)
		{
			_NoDataReturned = false;
			// The message is also stored in the service error, so it reaches readers of
			// GetFmsError as well as Message.
			_FmsError = new CSDKFFFmsServiceError(
				    8,
					0,
					0,
					msg);
		}


		public CFFCommunicationException ()
		{
			_NoDataReturned = false;
			_FmsError = new CSDKFFFmsServiceError (
				8,
				0,
				0,
				"Unknown Error");
		}

		public ISDKFFFmsServiceError GetFmsError()
		{
			return _FmsError;
		}

		public bool IsNoDataReturned()
		{
			return _NoDataReturned;
		}
	}
}
