using System;
using System.Collections.Generic;
using SDKTYPELIBLib;

namespace GuiTests
{
    /// <summary>
    /// The test's SDK manager: DD objects by name, one observer per object and attribute whose
    /// Push hands a value to every enabled callback, the DD information of the device, and menu
    /// processing that completes every step and records each executed value as "element=value".
    /// </summary>
    internal class FakeSdk : ISDKManager, ISDKDDProcessing, ISDKUserInteraction, ISDKDDInformation3
    {
        internal class ObjectID : ISDKDDObjectID
        {
            public enumSDKAccessType AccessMode { get; set; }
            public int ID { get; set; }
            public string Name { get; set; }
        }

        internal class Observer : ISDKObserver
        {
            private readonly Dictionary<int, ISDKObserverCallback> _Callbacks = new Dictionary<int, ISDKObserverCallback>();
            private readonly Dictionary<int, int> _Ids = new Dictionary<int, int>();
            private readonly HashSet<int> _Enabled = new HashSet<int>();
            private int _iNext = 1;

            public int Attach(int iObserverId, ISDKObserverCallback pCallback)
            {
                lock (this) { _Callbacks[_iNext] = pCallback; _Ids[_iNext] = iObserverId; return _iNext++; }
            }
            public void Enable(int h) { lock (this) _Enabled.Add(h); }
            public void Disable(int h) { lock (this) _Enabled.Remove(h); }
            public void Detach(int h) { lock (this) _Callbacks.Remove(h); }
            public int Count { get { lock (this) return _Callbacks.Count; } }

            public void Push(object value)
            {
                List<KeyValuePair<int, ISDKObserverCallback>> aTargets;
                lock (this)
                    aTargets = new List<KeyValuePair<int, ISDKObserverCallback>>(_Callbacks);
                foreach (KeyValuePair<int, ISDKObserverCallback> kv in aTargets)
                    if (_Enabled.Contains(kv.Key))
                        kv.Value.Update(_Ids[kv.Key], value);
            }
        }

        private class ObjectObserver : ISDKObjectObserver
        {
            internal FakeSdk Sdk;
            internal string Name;
            public ISDKObserver GetStdAttributeObserver(enumSDKStdAttributeObserver en) { return Sdk.ObserverOf(Name, en); }
        }

        private readonly Dictionary<string, Observer> _Observers = new Dictionary<string, Observer>();
        internal readonly List<string> Writes = new List<string>();
        internal string Vendor = "Vendor", Device = "Device", Folder = System.IO.Path.GetTempPath();

        internal Observer ObserverOf(string strName, enumSDKStdAttributeObserver en)
        {
            lock (_Observers)
            {
                string key = strName + "/" + (int)en;
                if (!_Observers.ContainsKey(key))
                    _Observers[key] = new Observer();
                return _Observers[key];
            }
        }

        internal void Push(string strName, enumSDKStdAttributeObserver en, object value) { ObserverOf(strName, en).Push(value); }

        internal string[] WritesSoFar() { lock (Writes) return Writes.ToArray(); }

        private static void Done(ISDKAsyncStatus s) { s.Status = enumSDKAsyncStatus.eSDKSAS_COMPLETED; }

        // ISDKManager
        public ISDKDDObjectID GetObjectID(enumSDKAccessType en, string name) { return new ObjectID { AccessMode = en, Name = name }; }
        public ISDKObjectObserver GetObjectObserver(ISDKDDObjectID id) { return new ObjectObserver { Sdk = this, Name = id.Name }; }
        public ISDKDDProcessing DDProcessing { get { return this; } }
        public ISDKDDInformation DDInformation { get { return this; } }
        public ISDKCommServer CreateCommunicationObject() { throw new NotSupportedException(); }
        public enumSDKQueryDisconnectResult DestroyModule(string id) { throw new NotSupportedException(); }
        public void FdtPrint(string x, ISDKAsyncStatus s) { }
        public string GetInstanceRelatedPath() { return Folder; }
        public string GetProjectRelatedPath() { return Folder; }
        public void LockGUI() { }
        public void UnlockGUI() { }
        public void Print(object d, int t, ISDKAsyncStatus s) { }
        public void RequestModule(string id, ISDKAsyncStatus s) { }

        // ISDKDDInformation3
        public string DataPath { get { return Folder; } }
        public string Manufacturer { get { return Vendor; } }
        public string DtmDescription { get { return Device; } }

        // ISDKUserInteraction: the method dialog may be shown.
        public bool PrivateDialogEnabled() { return true; }
        public enumSDKMessageBoxButton MessageBox(string m, string t, enumSDKMessageBoxTypes ty, enumSDKMessageBoxButtonGroup b, enumSDKMessageBoxButton d) { return d; }
        public void ProgressBar(string m, string t, short v, bool b) { }
        public void ErrorMessage(string m, string t) { }
        public enumSDKMessageBoxButton InputBox(string m, string t, enumSDKMessageBoxTypes ty, enumSDKMessageBoxButtonGroup b, enumSDKMessageBoxButton d, object v, out object r) { r = v; return d; }

        // ISDKDDProcessing: every step completes; an executed value is recorded.
        public void StartMenu(ISDKDDObjectID m, ISDKAsyncStatus s) { Done(s); }
        public void EnterMenuObject(ISDKDDObjectID m, ISDKDDObjectID e, ISDKAsyncStatus s) { Done(s); }
        public void ExecuteMenuObject(ISDKDDObjectID m, ISDKDDObjectID e, object v, ISDKAsyncStatus s)
        {
            lock (Writes) Writes.Add(e.Name + "=" + v);
            Done(s);
        }
        public void ExitMenuObject(ISDKDDObjectID m, ISDKDDObjectID e, ISDKAsyncStatus s) { Done(s); }
        public void ExitMenu(ISDKDDObjectID m, ISDKAsyncStatus s) { Done(s); }
        public void StartWriteAsOne(ISDKDDObjectID a, ISDKAsyncStatus s) { Done(s); }
        public void EnterWriteAsOneObject(ISDKDDObjectID a, ISDKDDObjectID b, ISDKAsyncStatus s) { Done(s); }
        public void ExecuteWriteAsOneObject(ISDKDDObjectID a, ISDKDDObjectID b, object v, ISDKAsyncStatus s) { ExecuteMenuObject(a, b, v, s); }
        public void ExitWriteAsOneObject(ISDKDDObjectID a, ISDKDDObjectID b, ISDKAsyncStatus s) { Done(s); }
        public void ExitWriteAsOne(ISDKDDObjectID a, ISDKAsyncStatus s) { Done(s); }
        public void StartRecord(ISDKDDObjectID a, ISDKAsyncStatus s) { Done(s); }
        public void EnterRecordObject(ISDKDDObjectID a, ISDKDDObjectID b, ISDKAsyncStatus s) { Done(s); }
        public void ExecuteRecordObject(ISDKDDObjectID a, ISDKDDObjectID b, object v, ISDKAsyncStatus s) { ExecuteMenuObject(a, b, v, s); }
        public void ExitRecordObject(ISDKDDObjectID a, ISDKDDObjectID b, ISDKAsyncStatus s) { Done(s); }
        public void ExitRecord(ISDKDDObjectID a, ISDKAsyncStatus s) { Done(s); }
        public void StartEditDisplay(ISDKDDObjectID a, ISDKAsyncStatus s) { Done(s); }
        public void EnterEditDisplayObject(ISDKDDObjectID a, ISDKDDObjectID b, ISDKAsyncStatus s) { Done(s); }
        public void ExecuteEditDisplayObject(ISDKDDObjectID a, ISDKDDObjectID b, object v, ISDKAsyncStatus s) { ExecuteMenuObject(a, b, v, s); }
        public void ExitEditDisplayObject(ISDKDDObjectID a, ISDKDDObjectID b, ISDKAsyncStatus s) { Done(s); }
        public void ExitEditDisplay(ISDKDDObjectID a, ISDKAsyncStatus s) { Done(s); }
        public ISDKDDObjectID GetDDObjectIDFromName(enumSDKAccessType a, string n) { return GetObjectID(a, n); }
        public ISDKDDObjectID GetDDObjectIDFromID(enumSDKAccessType a, int id) { throw new NotSupportedException(); }
    }
}
