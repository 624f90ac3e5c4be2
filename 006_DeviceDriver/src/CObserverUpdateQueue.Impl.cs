using System;
using System.Threading;

namespace DeviceDriver
{
	public partial class CObserverUpdateQueue
	{
		/// <summary>
		/// Starts the worker thread that triggers the queued observer updates in order.
		/// </summary>
		public void Start()
		{
			lock (_pPendingObserverUpdates.SyncRoot)
			{
				if (_pObserverUpdateThread == null && _iExecutedDispose == 0)
				{
					_bStopObserverUpdateThread = false;
					_pObserverUpdateThread = new Thread(new ThreadStart(ObserverUpdateThreadBody));
					_pObserverUpdateThread.Name = "CDD_FF_DD_ObserverUpdate_Thread";
					_pObserverUpdateThread.IsBackground = true;
					_pObserverUpdateThread.Start();
				}
			}
		}

		private void ObserverUpdateThreadBody()
		{
			while (true)
			{
				_pObserverUpdateThreadTriggerEvent.WaitOne();
				HandleQueuedItems();
				if (_bStopObserverUpdateThread)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Stops the worker thread after it has triggered what is queued. Returns true once released.
		/// </summary>
		private bool Release(bool bDisposing)
		{
			Thread thread = _pObserverUpdateThread;
			_bStopObserverUpdateThread = true;
			_pObserverUpdateThreadTriggerEvent.Set();
			if (thread != null && thread != Thread.CurrentThread)
			{
				thread.Join();
			}
			_pObserverUpdateThread = null;
			return true;
		}
	}
}
