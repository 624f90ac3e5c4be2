/*
 * Menu-item requests from the host arrive as an attribute id, which CTLODataset splits into a data
 * item and an attribute index. Value writes and scope changes are passed straight to that item.
 * Method runs are packed into requests on a shared queue. A single background worker takes the
 * requests off that queue one at a time, runs each sequence's methods in order, then invokes the
 * request's callback. The worker exits when the queue is empty, and the next request starts a new
 * one.
 */
#region File details
#endregion

using System;
using System.Collections;
using System.Threading;
using CoDIA.Infrastructure.Logging;

namespace DeviceDriver
{
    /// <summary>
    /// Carries out the actions on menu items: writing values, entering and leaving the scope of
    /// an item (its INIT and EXIT actions) and running methods, one method sequence after the
    /// other on a worker thread.
    /// </summary>
    public class CControlManagement
    {
        private CDeviceDriver _DeviceDriver;
        /// <summary>
        /// Each entry is an object array of {methods, attribute id, on/offline index, callback};
        /// the queue object is also the lock that guards _MethodThread.
        /// </summary>
        private Queue _MethodSequences = new Queue();
        /// <summary>
        /// Null or a finished thread while no worker runs; it is set and cleared only under the
        /// queue lock.
        /// </summary>
        private Thread _MethodThread;

        public CControlManagement(CDeviceDriver deviceDriver)
        {
            _DeviceDriver = deviceDriver;
        }

        /// <summary>
        /// The attribute id yields the TLO id used to find the item; an unknown id logs a warning
        /// with the id in hex and yields null, which each caller treats as failure or skips.
        /// </summary>
        private CTLODataItem GetDataItem(int attributeId)
        {
            CTLODataItem dataItem = _DeviceDriver.GetTLODataItem(CTLODataset.GetTLOIdFromAttributeId(attributeId));
            if (dataItem == null)
            {
                Log.Warn(this, string.Format("Unknown attribute id 0x{0:x}", attributeId));
            }
            return dataItem;
        }

        public void ValueMenuItemSetValue(int attributeId, Types.eOnOfflineIdx enOnOffline, object value, Types.tSetValueCallBack pCallback)
        {
            CTLODataItem dataItem = GetDataItem(attributeId);
            // For an unknown id nothing is written and pCallback is never called.
            if (dataItem != null)
            {
                dataItem.SetValue(CTLODataset.GetAttributesIndexFromAttributeId(attributeId), enOnOffline, value, pCallback);
            }
        }

        public void AnyMenuItemEnterScope(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tChangeScopeCallback pCallback)
        {
            CTLODataItem dataItem = GetDataItem(attributeId);
            // INIT actions run only for DD-based items on the online side; generic or offline
            // items just get the callback.
            if (dataItem is CTLODataItemOFC && enOnOffline == Types.eOnOfflineIdx.ONLINE)
            {
                ((CTLODataItemOFC)dataItem).PerformInitActions();
            }
            if (pCallback != null)
            {
                // The result is true for any known item, even when no actions ran.
                pCallback(attributeId, enOnOffline, dataItem != null);
            }
        }

        public void AnyMenuItemExitScope(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tChangeScopeCallback pCallback)
        {
            CTLODataItem dataItem = GetDataItem(attributeId);
            if (dataItem is CTLODataItemOFC && enOnOffline == Types.eOnOfflineIdx.ONLINE)
            {
                ((CTLODataItemOFC)dataItem).PerformExitActions();
            }
            if (pCallback != null)
            {
                pCallback(attributeId, enOnOffline, dataItem != null);
            }
        }

        /// <summary>Runs a method item; the callback reports its end.</summary>
        public void MethodMenuItemExecute(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tMethodExecCallBack pCallback)
        {
            CTLODataItemOFC dataItem = GetDataItem(attributeId) as CTLODataItemOFC;
            // Anything but a DD method item fails at once on the caller's thread, without touching
            // the queue.
            if (dataItem == null || dataItem.getTLOKind() != Types.eTLOKind.TLO_METHOD)
            {
                if (pCallback != null)
                {
                    pCallback(attributeId, enOnOffline, false);
                }
                return;
            }
            // Marked running before queuing, so the status already shows while earlier sequences
            // are still executing.
            dataItem.MethodExecutionStatus = CTLODataItemOFCMethodStatus.Running;
            Enqueue(new CTLODataItemOFC[] { dataItem }, attributeId, enOnOffline, pCallback);
        }

        /// <summary>Queues the methods to run one after the other.</summary>
        public void ExecuteMethodSequence(CTLODataItemOFC[] methods)
        {
            // Internal sequences carry no callback; attribute id 0 and ONLINE are passed but would
            // only reach a callback, and there is none.
            Enqueue(methods, 0, Types.eOnOfflineIdx.ONLINE, null);
        }

        private void Enqueue(CTLODataItemOFC[] methods, int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tMethodExecCallBack pCallback)
        {
            lock (_MethodSequences)
            {
                _MethodSequences.Enqueue(new object[] { methods, attributeId, enOnOffline, pCallback });
                // Checked under the same lock the worker uses to clear _MethodThread, so a request
                // added just as the worker finds the queue empty still gets a worker.
                if (_MethodThread == null || !_MethodThread.IsAlive)
                {
                    _MethodThread = new Thread(new ThreadStart(MethodThreadBody));
                    _MethodThread.Name = "CDD_FF_DD_MethodExecution_Thread";
                    // A background thread does not keep the process alive at shutdown.
                    _MethodThread.IsBackground = true;
                    _MethodThread.Start();
                }
            }
        }

        private void MethodThreadBody()
        {
            while (true)
            {
                object[] request;
                lock (_MethodSequences)
                {
                    // Clearing _MethodThread inside the lock before returning lets the next
                    // Enqueue start a fresh worker.
                    if (_MethodSequences.Count == 0)
                    {
                        _MethodThread = null;
                        return;
                    }
                    request = (object[])_MethodSequences.Dequeue();
                }
                bool bSuccess = true;
                foreach (CTLODataItemOFC method in (CTLODataItemOFC[])request[0])
                {
                    bool bOk = false;
                    // A thrown exception counts as failure; each method still gets
                    // OnMethodComplete, and the rest of the sequence still runs.
                    try
                    {
                        bOk = method.ExecuteMethod();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(this, "Method execution failed: " + method.getTLOName(), ex);
                    }
                    method.OnMethodComplete(bOk);
                    // bSuccess stays true only if every method returned true; an empty array gives
                    // true.
                    bSuccess &= bOk;
                }
                Types.tMethodExecCallBack pCallback = request[3] as Types.tMethodExecCallBack;
                if (pCallback != null)
                {
                    // The callback runs on the worker thread, after all methods of its sequence.
                    pCallback((int)request[1], (Types.eOnOfflineIdx)request[2], bSuccess);
                }
            }
        }
    }
}
