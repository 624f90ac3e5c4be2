/*
 * Holds the state of one asynchronous SDK operation (worker and owner payloads, result, error text
 * and status) and ties it to a retrying status context. The context keeps a reference to one
 * ISDKAsyncStatus, copies some of its own status changes into it, and reports success once that
 * status reads finished.
 */
using SDKTYPELIBLib;
using CodeWrights.Communication;
using CodeWrights.Tracer;

namespace SydaTec.DDSDK1Manager
{
	/// <summary>
	/// Zusammenfassung für SDKAsyncStatus.
	/// </summary>
	public class SDKAsyncStatus : ISDKAsyncStatus	
	{
		private object				_objWorkerData			= null;
		private object				_objResult				= null;
		private object				_objOwnerData			= null;
		private string				_strErrorInformation;
		private enumSDKAsyncStatus	_enStatus;

		public SDKAsyncStatus()
		{
		}

		#region ISDKAsyncStatus Members

		public object WorkerData
		{
			set 
			{
				_objWorkerData	= value;
			}
			get 
			{
				return _objWorkerData; 
			}
		}

		public object Result
		{
			set 
			{
				_objResult	= value;
			}
			get 
			{
				return _objResult; 
			}

		}
		public object OwnerData
		{
			set 
			{
				_objOwnerData = value;	
			}
			get 
			{
				return _objOwnerData; 
			}

		}
		public string ErrorInformation
		{
			set 
			{
				_strErrorInformation = value;	
			}
			get 
			{
				return _strErrorInformation; 
			}

		}

		public enumSDKAsyncStatus Status
		{
			set 
			{
				_enStatus = value;	
			}
			get 
			{
				return _enStatus; 
			}

		}
		#endregion
	}

	#region AsyncWorkerData
	/// <summary>
	/// StatusContextInfo für eine UnitManager
	/// </summary>
	public class SDKAsyncStatusContextInfo : BaseStatusContextInfo
	{
		/// <summary>
		/// May be null; every use below checks for null first, so without it only the base status
		/// is tracked.
		/// </summary>
		private ISDKAsyncStatus _AsyncStatus;

		public ISDKAsyncStatus AsyncStatus
		{
			get { return _AsyncStatus; }
		}

		public SDKAsyncStatusContextInfo( ISDKAsyncStatus pAsyncStatus, uint nRetries) : base("","",nRetries)
		{
			_AsyncStatus = pAsyncStatus;
		}

		public void SetAsyncStatus(enumSDKAsyncStatus enNewAsyncStatus)
		{
		}

		/// <summary>
		/// wird ausgeführt, wenn der Status gesetzt wird.
		/// überträgt den neuen Status auf den asynchronen Status.
		/// </summary>
		/// <param name="newStatus"></param>
		protected override void OnStatusChange(enumStatus newStatus)
		{
			
			// Only three states reach the async status: ready becomes ready, working becomes
			// sending, and reaching the error limit becomes error; single errors, retries and
			// success leave it unchanged.
			switch ( newStatus )
			{
				
				case enumStatus.enReady:
					if (_AsyncStatus != null)
						_AsyncStatus.Status = enumSDKAsyncStatus.enReady;
					break;
				
				case enumStatus.enWorking:
					if ( _AsyncStatus != null)
						_AsyncStatus.Status = enumSDKAsyncStatus.enSending;
					break;

				case enumStatus.enRSC:
				case enumStatus.enCommunicationError:
				case enumStatus.enError:
					break;
				
				case enumStatus.enErrorlimitReached:
					if ( _AsyncStatus != null)
						_AsyncStatus.Status = enumSDKAsyncStatus.enError;
					break;

				case enumStatus.enRetryError:
					break;

				case enumStatus.enSucess:
					break;
			}

			// The mapping runs before base handling, so the async status is already updated when
			// the base reacts.
			base.OnStatusChange ( newStatus );
		}

		public override enumStatus GetCurrentState()
		{
			// Example: the base reports working, but the async status was set to finished
			// elsewhere, so success is returned.
			enumStatus enRet = base.GetCurrentState();

			if ( _AsyncStatus != null   &&
				 _AsyncStatus.Status == enumSDKAsyncStatus.enFinished)
			{
				enRet = enumStatus.enSucess;
			}

			return enRet;
		}


	}
	#endregion
}
