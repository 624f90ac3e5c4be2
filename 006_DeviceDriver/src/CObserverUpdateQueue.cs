using System;
using System.Collections;
using System.Threading;
using DeviceDriverAccess;
using CoDIA.Infrastructure.Logging;

namespace DeviceDriver
{
	/// <summary>
	/// Observer Update queue object that encapsulates queued triggering of observers
	/// </summary>
	public partial class CObserverUpdateQueue
	{
		private int _iExecutedDispose;
		private bool _bStopObserverUpdateThread;
		private AutoResetEvent _pObserverUpdateThreadTriggerEvent;
		private ManualResetEvent _pObserverUpdateQueueEmpty;
		private Thread _pObserverUpdateThread;
		private Queue _pPendingObserverUpdates;

		/// <summary>
		/// Creates a new instance of CObserverUpdateQueue
		/// </summary>
		public CObserverUpdateQueue()
		{
			_iExecutedDispose = 0;
			_pPendingObserverUpdates = new Queue();
			_pObserverUpdateThreadTriggerEvent = new AutoResetEvent(false);
			_pObserverUpdateQueueEmpty = new ManualResetEvent(true);
		}
		/// <summary>
		/// Destructor of Observer Update queue object that encapsulates queued triggering of observers
		/// </summary>	
		public void Dispose()
		{
			// Only the first Dispose call runs Release, even when called from several threads at
			// once.
			if (Interlocked.CompareExchange(ref _iExecutedDispose, 1, 0) == 0)
				if (Release(true))
					GC.SuppressFinalize(this);
		}	
	
		/// <summary>
		/// Adds a new Observer status update item to the queue
		/// </summary>
		/// <param name="pObserverCallBack">Pointer to Observer callback function </param>   
		/// <param name="pAttributeValueObject">Current value of the attribute </param>
		/// <param name="enAttributeFlags">FF Attribute and Param flags</param>
		/// <param name="enParamFlags">FF Attribute and Param flags</param>
		/// <param name="attributeId">The attribute id of the observed attribute</param>	
		/// <param name="enOnOffline">Online or offline device</param>
		public void AddObserverUpdate(
			Types.tObserverCallBack pObserverCallBack,
			Types.IAttributeValueBase pAttributeValueObject,
			Types.tAttributeFlags enAttributeFlags,
			Types.tParamFlags enParamFlags,
			int attributeId,
			Types.eOnOfflineIdx enOnOffline)
		{
			// add a new observer update item to the queue
			CObserverUpdateItem newItem = new CObserverUpdateItem(pObserverCallBack, pAttributeValueObject, enAttributeFlags, enParamFlags,
				attributeId, enOnOffline);
			lock(_pPendingObserverUpdates.SyncRoot)
			{
				_pPendingObserverUpdates.Enqueue(newItem);
				// The empty event is reset inside the lock so a waiter cannot see "empty" between
				// enqueue and reset.
				_pObserverUpdateQueueEmpty.Reset();
			}
			// trigger the observer thread
			_pObserverUpdateThreadTriggerEvent.Set();
		}

		/// <summary>
		/// Blocks until the queue is empty
		/// </summary>
		public void WaitQueueEmpty()
		{
			_pObserverUpdateQueueEmpty.WaitOne();
		}

		/// <summary>
		/// Triggers all queued observer updates and signals the empty queue afterwards
		/// </summary>
		/// <returns>Returns true, if triggered observers, otherwise false.</returns>
		private bool HandleQueuedItems()
		{
			bool bAnyItems = false;
			bool bMoreItems = false;
			CObserverUpdateItem currentItem= null;

			do
			{
				// synchronise queue access
				lock(_pPendingObserverUpdates.SyncRoot)
				{
					// fetch next item (FIFO)
					if (_pPendingObserverUpdates.Count > 0)
					{
						currentItem = _pPendingObserverUpdates.Dequeue() as CObserverUpdateItem;
					}
					// The remaining count is read in the same lock as the dequeue so the loop exit
					// matches the queue state.
					bMoreItems = _pPendingObserverUpdates.Count > 0;
				}
				// trigger the item
				if (currentItem != null)
				{
					try
					{
						// Callbacks run outside the lock so they can queue new updates without
						// deadlocking.
						currentItem.Trigger();
					}
					catch(Exception x)
					{
                        // A throwing observer is logged with its message only and does not stop
                        // the remaining updates.
                        Log.Error(this, x.Message);
					}
					bAnyItems = true;																			
				}
			} while (bMoreItems);
			// Set after the loop only if the queue is still empty; items added since the last check
			// wait for the next trigger, which sets the event once they are handled.
			lock(_pPendingObserverUpdates.SyncRoot)
			{
				if (_pPendingObserverUpdates.Count == 0)
					_pObserverUpdateQueueEmpty.Set();
			}
			return bAnyItems;
		}
	}
}
