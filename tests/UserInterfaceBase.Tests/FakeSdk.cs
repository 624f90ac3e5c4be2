/*
 * Stands in for the SDK manager in the CBaseControl tests. Observers are kept per object name and
 * standard attribute and created on first use, so a test's Push and a module's
 * GetStdAttributeObserver meet on the same instance. Menu calls log a readable call string into
 * Calls and complete at once by setting the status synchronously; write-as-one, record and
 * edit-display processing and some manager calls throw NotSupportedException, so a module that
 * uses them fails its test.
 */
using System;
using System.Collections.Generic;
using SDKTYPELIBLib;

namespace UserInterfaceBase.Tests
{
    /// <summary>
    /// The test's SDK: DD objects by name, one observer per object and attribute whose Push hands
    /// a value to every enabled callback, and menu processing that records each call and sets the
    /// status it is given to completed (to error for the step named by FailingStep).
    /// </summary>
    internal class FakeSdk : ISDKManager, ISDKDDProcessing
    {
        /// <summary>
        /// Only what is set is carried: GetObjectID fills access mode and name and ID stays 0, so
        /// objects are told apart by Name alone.
        /// </summary>
        internal class ObjectID : ISDKDDObjectID
        {
            public enumSDKAccessType AccessMode { get; set; }
            public int ID { get; set; }
            public string Name { get; set; }
        }

        internal class Observer : ISDKObserver
        {
            private readonly Dictionary<int, ISDKObserverCallback> _Callbacks = new Dictionary<int, ISDKObserverCallback>();
            private readonly HashSet<int> _Enabled = new HashSet<int>();
            /// <summary>
            /// Maps each handle to the observer id given at Attach; Update reports that id, not the
            /// handle.
            /// </summary>
            private readonly Dictionary<int, int> _Ids = new Dictionary<int, int>();
            /// <summary>
            /// Handles start at 100 and only increase, so a detached handle is never handed out
            /// again.
            /// </summary>
            private int _iNext = 100;

            public int Attach(int iObserverId, ISDKObserverCallback pCallback)
            {
                _Callbacks[_iNext] = pCallback;
                _Ids[_iNext] = iObserverId;
                return _iNext++;
            }
            public void Enable(int h) { _Enabled.Add(h); }
            public void Disable(int h) { _Enabled.Remove(h); }
            /// <summary>
            /// Drops the callback but leaves its enabled flag and id behind; a detached handle
            /// simply receives nothing further.
            /// </summary>
            public void Detach(int h) { _Callbacks.Remove(h); }

            public void Push(object value)
            {
                // Delivers over a copy, so a callback may attach or detach during Push without
                // breaking the enumeration; a callback attached but never enabled gets nothing.
                foreach (KeyValuePair<int, ISDKObserverCallback> kv in new List<KeyValuePair<int, ISDKObserverCallback>>(_Callbacks))
                    if (_Enabled.Contains(kv.Key))
                        kv.Value.Update(_Ids[kv.Key], value);
            }
        }

        private class ObjectObserver : ISDKObjectObserver
        {
            internal FakeSdk Sdk;
            internal string Name;
            /// <summary>
            /// Resolves by name on each call, so two IDs with the same name share their observers.
            /// </summary>
            public ISDKObserver GetStdAttributeObserver(enumSDKStdAttributeObserver en) { return Sdk.ObserverOf(Name, en); }
        }

        private readonly Dictionary<string, Observer> _Observers = new Dictionary<string, Observer>();
        internal readonly List<string> Calls = new List<string>();
        internal string FailingStep;

        internal Observer ObserverOf(string strName, enumSDKStdAttributeObserver en)
        {
            // The key joins the name and the enum's integer value, so each attribute of an object
            // has its own observer.
            string key = strName + "/" + (int)en;
            if (!_Observers.ContainsKey(key))
                _Observers[key] = new Observer();
            return _Observers[key];
        }

        /// <summary>
        /// Pushing before any module attaches creates the observer with no callbacks, so the value
        /// is lost rather than kept for later.
        /// </summary>
        internal void Push(string strName, enumSDKStdAttributeObserver en, object value) { ObserverOf(strName, en).Push(value); }

        private void Step(string strCall, ISDKAsyncStatus status)
        {
            Calls.Add(strCall);
            // Prefix match with ordinal comparison: FailingStep "StartMenu" fails "StartMenu(M)",
            // and "ExitMenu" would fail both ExitMenu and ExitMenuObject calls.
            status.Status = (FailingStep != null && strCall.StartsWith(FailingStep, StringComparison.Ordinal)) ? enumSDKAsyncStatus.enError : enumSDKAsyncStatus.eSDKSAS_COMPLETED;
        }

        // ISDKManager
        public ISDKDDObjectID GetObjectID(enumSDKAccessType en, string name) { return new ObjectID { AccessMode = en, Name = name }; }
        /// <summary>
        /// Each call builds a fresh wrapper; the observers it returns are shared through
        /// ObserverOf.
        /// </summary>
        public ISDKObjectObserver GetObjectObserver(ISDKDDObjectID id) { return new ObjectObserver { Sdk = this, Name = id.Name }; }
        public ISDKDDProcessing DDProcessing { get { return this; } }
        public ISDKCommServer CreateCommunicationObject() { throw new NotSupportedException(); }
        /// <summary>
        /// Any module reading DD information gets null.
        /// </summary>
        public ISDKDDInformation DDInformation { get { return null; } }
        public enumSDKQueryDisconnectResult DestroyModule(string id) { throw new NotSupportedException(); }
        public void FdtPrint(string x, ISDKAsyncStatus s) { }
        public string GetInstanceRelatedPath() { return null; }
        public string GetProjectRelatedPath() { return null; }
        public void LockGUI() { }
        public void UnlockGUI() { }
        public void Print(object d, int t, ISDKAsyncStatus s) { }
        public void RequestModule(string id, ISDKAsyncStatus s) { }

        // ISDKDDProcessing: the menu calls record "Call(menu,element[,value])".
        public void StartMenu(ISDKDDObjectID m, ISDKAsyncStatus s) { Step("StartMenu(" + m.Name + ")", s); }
        public void EnterMenuObject(ISDKDDObjectID m, ISDKDDObjectID e, ISDKAsyncStatus s) { Step("EnterMenuObject(" + m.Name + "," + e.Name + ")", s); }
        /// <summary>
        /// The value is appended by string concatenation, so 1 becomes "1" and null leaves that
        /// part empty.
        /// </summary>
        public void ExecuteMenuObject(ISDKDDObjectID m, ISDKDDObjectID e, object v, ISDKAsyncStatus s) { Step("ExecuteMenuObject(" + m.Name + "," + e.Name + "," + v + ")", s); }
        public void ExitMenuObject(ISDKDDObjectID m, ISDKDDObjectID e, ISDKAsyncStatus s) { Step("ExitMenuObject(" + m.Name + "," + e.Name + ")", s); }
        public void ExitMenu(ISDKDDObjectID m, ISDKAsyncStatus s) { Step("ExitMenu(" + m.Name + ")", s); }
        /// <summary>
        /// These processing kinds are not offered; any call throws and fails the test that reaches
        /// it.
        /// </summary>
        public void StartWriteAsOne(ISDKDDObjectID a, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void EnterWriteAsOneObject(ISDKDDObjectID a, ISDKDDObjectID b, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExecuteWriteAsOneObject(ISDKDDObjectID a, ISDKDDObjectID b, object v, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExitWriteAsOneObject(ISDKDDObjectID a, ISDKDDObjectID b, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExitWriteAsOne(ISDKDDObjectID a, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void StartRecord(ISDKDDObjectID a, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void EnterRecordObject(ISDKDDObjectID a, ISDKDDObjectID b, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExecuteRecordObject(ISDKDDObjectID a, ISDKDDObjectID b, object v, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExitRecordObject(ISDKDDObjectID a, ISDKDDObjectID b, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExitRecord(ISDKDDObjectID a, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void StartEditDisplay(ISDKDDObjectID a, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void EnterEditDisplayObject(ISDKDDObjectID a, ISDKDDObjectID b, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExecuteEditDisplayObject(ISDKDDObjectID a, ISDKDDObjectID b, object v, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExitEditDisplayObject(ISDKDDObjectID a, ISDKDDObjectID b, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        public void ExitEditDisplay(ISDKDDObjectID a, ISDKAsyncStatus s) { throw new NotSupportedException(); }
        /// <summary>
        /// Name lookup reuses GetObjectID, so it never fails and also leaves ID at 0.
        /// </summary>
        public ISDKDDObjectID GetDDObjectIDFromName(enumSDKAccessType a, string n) { return GetObjectID(a, n); }
        public ISDKDDObjectID GetDDObjectIDFromID(enumSDKAccessType a, int id) { throw new NotSupportedException(); }
    }
}
