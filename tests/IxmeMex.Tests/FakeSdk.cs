using System;
using System.Collections.Generic;
using SDKTYPELIBLib;

// 002 keeps process-wide state (CEData.ioDataLayer, the CDataLayer singleton, Common.Global) and
// its controls belong to the thread that made them, so the tests of this assembly run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IxmeMex.Tests
{
    /// <summary>
    /// Plays the SDK manager for 002's data objects: hands out object ids and attribute observers,
    /// lets a test push attribute values to the attached callbacks, and records the DD menu calls
    /// (a value write is StartMenu, EnterMenuObject, ExecuteMenuObject with the value, ...).
    /// Every asynchronous call completes at once.
    /// </summary>
    public class FakeSdk : ISDKManager, ISDKDDProcessing
    {
        /// <summary>
        /// A plain property bag; GetObjectID never sets ID, so it stays 0.
        /// </summary>
        public class ObjectID : ISDKDDObjectID
        {
            public enumSDKAccessType AccessMode { get; set; }
            public int ID { get; set; }
            public string Name { get; set; }
        }

        /// <summary>One attribute observer of one object.</summary>
        public class Observer : ISDKObserver
        {
            /// <summary>
            /// Maps each handle to the observer id given at Attach and its callback. That observer
            /// id is passed back to Update on every push.
            /// </summary>
            private readonly Dictionary<int, KeyValuePair<int, ISDKObserverCallback>> _Attached = new Dictionary<int, KeyValuePair<int, ISDKObserverCallback>>();
            private readonly HashSet<int> _Enabled = new HashSet<int>();
            /// <summary>
            /// Handles start at 1 and only increase, so a detached handle is never reused and a
            /// stale entry in _Enabled can never match a new attachment.
            /// </summary>
            private int _iNextHandle = 1;

            public int Attach(int iObserverId, ISDKObserverCallback pCallback)
            {
                int iHandle = _iNextHandle++;
                _Attached[iHandle] = new KeyValuePair<int, ISDKObserverCallback>(iObserverId, pCallback);
                return iHandle;
            }
            /// <summary>
            /// Enabling is tracked apart from attaching. A handle gets values only once both have
            /// happened, and Disable stops delivery without detaching.
            /// </summary>
            public void Enable(int hObserver) { _Enabled.Add(hObserver); }
            public void Disable(int hObserver) { _Enabled.Remove(hObserver); }
            /// <summary>
            /// Detach does not touch _Enabled. Delivery still stops, because Push also requires the
            /// handle to be attached.
            /// </summary>
            public void Detach(int hObserver) { _Attached.Remove(hObserver); }

            /// <summary>
            /// It counts attached handles whether or not they are enabled.
            /// </summary>
            public int Count { get { return _Attached.Count; } }

            internal void Push(object oValue)
            {
                // The loop works on a snapshot, so a callback that attaches or detaches during
                // Update cannot break the enumeration.
                foreach (var oPair in new List<KeyValuePair<int, KeyValuePair<int, ISDKObserverCallback>>>(_Attached))
                {
                    // The ContainsKey check skips handles that an earlier callback in this same
                    // push has detached. Handles attached during the push are not in the snapshot
                    // and miss this value.
                    if (_Enabled.Contains(oPair.Key) && _Attached.ContainsKey(oPair.Key))
                        oPair.Value.Value.Update(oPair.Value.Key, oValue);
                }
            }
        }

        private class ObjectObserver : ISDKObjectObserver
        {
            /// <summary>
            /// Keyed by the int value of the attribute enum. The first request creates the Observer
            /// and later requests return the same instance.
            /// </summary>
            internal readonly Dictionary<int, Observer> Observers = new Dictionary<int, Observer>();
            public ISDKObserver GetStdAttributeObserver(enumSDKStdAttributeObserver enObserver)
            {
                Observer oObserver;
                if (!Observers.TryGetValue((int)enObserver, out oObserver))
                    Observers[(int)enObserver] = oObserver = new Observer();
                return oObserver;
            }
        }

        /// <summary>
        /// Keyed by object name only, so ids with the same name but different access types share
        /// one set of observers.
        /// </summary>
        private readonly Dictionary<string, ObjectObserver> _Objects = new Dictionary<string, ObjectObserver>();

        /// <summary>The DD menu calls made, e.g. "ExecuteMenuObject menu element value".</summary>
        public readonly List<string> Calls = new List<string>();

        /// <summary>Sends a value of one attribute of the named object to every attached callback.</summary>
        public void Push(string sName, enumSDKStdAttributeObserver eAttribute, object oValue)
        {
            ((Observer)GetObserver(sName, eAttribute)).Push(oValue);
        }

        /// <summary>The observer of one attribute of the named object.</summary>
        public Observer GetObserver(string sName, enumSDKStdAttributeObserver eAttribute)
        {
            // The access type passed here makes no difference to which observer is found, because
            // lookup uses only the name.
            return (Observer)GetObjectObserver(GetObjectID(enumSDKAccessType.SDKAccessServer, sName)).GetStdAttributeObserver(eAttribute);
        }

        #region ISDKManager
        public ISDKDDObjectID GetObjectID(enumSDKAccessType enAccessType, string bstrVarName)
        {
            // Every call returns a new object. Code that compares ids by reference would see two
            // requests for one name as different objects.
            return new ObjectID { AccessMode = enAccessType, Name = bstrVarName };
        }
        public ISDKObjectObserver GetObjectObserver(ISDKDDObjectID pDDObject)
        {
            ObjectObserver oObjectObserver;
            if (!_Objects.TryGetValue(pDDObject.Name, out oObjectObserver))
                _Objects[pDDObject.Name] = oObjectObserver = new ObjectObserver();
            return oObjectObserver;
        }
        public ISDKDDProcessing DDProcessing { get { return this; } }
        public ISDKCommServer CreateCommunicationObject() { throw new NotSupportedException(); }
        /// <summary>
        /// A null DD information makes a caller that needs it fail visibly.
        /// </summary>
        public ISDKDDInformation DDInformation { get { return null; } }
        public enumSDKQueryDisconnectResult DestroyModule(string moduleID) { throw new NotSupportedException(); }
        public void FdtPrint(string xmlDocument, ISDKAsyncStatus pAsyncStatus) { throw new NotSupportedException(); }
        public string GetInstanceRelatedPath() { return string.Empty; }
        public string GetProjectRelatedPath() { return string.Empty; }
        public void LockGUI() { }
        public void UnlockGUI() { }
        public void Print(object PrintData, int lType, ISDKAsyncStatus pAsyncStatus) { throw new NotSupportedException(); }
        public void RequestModule(string moduleID, ISDKAsyncStatus pSDKAsyncObject) { throw new NotSupportedException(); }
        #endregion

        #region ISDKDDProcessing (menu calls are recorded and complete at once)
        private void Done(string sCall, ISDKAsyncStatus pAsyncStatus)
        {
            // The call is recorded before the status is set. A caller that reacts to completion
            // therefore already finds its call in Calls, and a null status still gets recorded.
            Calls.Add(sCall);
            if (pAsyncStatus != null)
                pAsyncStatus.Status = enumSDKAsyncStatus.eSDKSAS_COMPLETED;
        }
        public void StartMenu(ISDKDDObjectID m, ISDKAsyncStatus s) { Done("StartMenu " + m.Name, s); }
        public void EnterMenuObject(ISDKDDObjectID m, ISDKDDObjectID e, ISDKAsyncStatus s) { Done("EnterMenuObject " + m.Name + " " + e.Name, s); }
        /// <summary>
        /// The value is joined in by string concatenation, so a null value leaves the last field
        /// empty. Calls lines are split on spaces, so a value containing spaces spreads over
        /// several fields.
        /// </summary>
        public void ExecuteMenuObject(ISDKDDObjectID m, ISDKDDObjectID e, object v, ISDKAsyncStatus s) { Done("ExecuteMenuObject " + m.Name + " " + e.Name + " " + v, s); }
        public void ExitMenuObject(ISDKDDObjectID m, ISDKDDObjectID e, ISDKAsyncStatus s) { Done("ExitMenuObject " + m.Name + " " + e.Name, s); }
        public void ExitMenu(ISDKDDObjectID m, ISDKAsyncStatus s) { Done("ExitMenu " + m.Name, s); }
        /// <summary>
        /// The write-as-one, record and edit-display groups are not expected in these tests. Any
        /// use of them throws at the point of the call.
        /// </summary>
        public void StartWriteAsOne(ISDKDDObjectID a, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void EnterWriteAsOneObject(ISDKDDObjectID a, ISDKDDObjectID e, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExecuteWriteAsOneObject(ISDKDDObjectID a, ISDKDDObjectID e, object v, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExitWriteAsOneObject(ISDKDDObjectID a, ISDKDDObjectID e, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExitWriteAsOne(ISDKDDObjectID a, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void StartRecord(ISDKDDObjectID a, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void EnterRecordObject(ISDKDDObjectID a, ISDKDDObjectID e, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExecuteRecordObject(ISDKDDObjectID a, ISDKDDObjectID e, object v, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExitRecordObject(ISDKDDObjectID a, ISDKDDObjectID e, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExitRecord(ISDKDDObjectID a, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void StartEditDisplay(ISDKDDObjectID a, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void EnterEditDisplayObject(ISDKDDObjectID a, ISDKDDObjectID e, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExecuteEditDisplayObject(ISDKDDObjectID a, ISDKDDObjectID e, object v, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExitEditDisplayObject(ISDKDDObjectID a, ISDKDDObjectID e, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExitEditDisplay(ISDKDDObjectID a, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        /// <summary>
        /// It goes through GetObjectID, so ids looked up by name follow the same name-keyed
        /// observer lookup.
        /// </summary>
        public ISDKDDObjectID GetDDObjectIDFromName(enumSDKAccessType AccessMode, string ObjectName) { return GetObjectID(AccessMode, ObjectName); }
        public ISDKDDObjectID GetDDObjectIDFromID(enumSDKAccessType AccessMode, int ID) { throw new NotSupportedException(); }
        #endregion
    }
}
