// The device driver the tests play (the real 006 driver needs the native DD services): a few TLOs
// whose attribute values it keeps, observes, writes and reports like a driver does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DeviceDriverAccess;
using Types = DeviceDriverAccess.Types;

namespace TestSupport
{
    public class StringValue : Types.IParamValueString
    {
        private readonly string _strValue;
        public StringValue(string strValue) { _strValue = strValue; }
        public byte[] GetValue() { return Encoding.ASCII.GetBytes(_strValue); }
        public int GetLength() { return _strValue.Length; }
        public ValueType GetValueAnyType() { return null; }
        public string GetValueString() { return _strValue; }
    }

    public class UInt2Value : Types.IAttrValueUnsignedInteger2
    {
        private readonly ushort _nValue;
        public UInt2Value(ushort nValue) { _nValue = nValue; }
        public ushort GetValue() { return _nValue; }
        public ValueType GetValueAnyType() { return _nValue; }
        public string GetValueString() { return _nValue.ToString(); }
    }

    public class RealValue : Types.IAttrValueReal4
    {
        private readonly float _fValue;
        public RealValue(float fValue) { _fValue = fValue; }
        public float GetValue() { return _fValue; }
        public ValueType GetValueAnyType() { return _fValue; }
        public string GetValueString() { return _fValue.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }

    public class TestDeviceDriver : IDeviceDriver
    {
        private readonly List<string> _lstNames = new List<string>();
        private readonly Dictionary<short, Types.eTLOKind> _dictKinds = new Dictionary<short, Types.eTLOKind>();
        private readonly Dictionary<int, Types.IAttributeValueBase> _dictValues = new Dictionary<int, Types.IAttributeValueBase>();
        private readonly Dictionary<int, List<Types.tObserverCallBack>> _dictObservers = new Dictionary<int, List<Types.tObserverCallBack>>();

        /// <summary>Writes received: attribute id, side, value.</summary>
        public readonly List<Tuple<int, Types.eOnOfflineIdx, object>> Writes = new List<Tuple<int, Types.eOnOfflineIdx, object>>();
        public bool RefuseWrites;

        /// <summary>Adds a TLO; its value attribute holds oValue. Returns its id.</summary>
        public short AddTLO(string strName, Types.eTLOKind enKind, Types.IAttributeValueBase oValue)
        {
            _lstNames.Add(strName);
            short iTLO = (short)_lstNames.Count;
            _dictKinds[iTLO] = enKind;
            _dictValues[GetTLOAttributeId(iTLO, (short)Types.eAttributeIndex.kValue)] = oValue;
            return iTLO;
        }

        public Types.IAttributeValueBase ValueOf(string strName)
        {
            Types.IAttributeValueBase oValue;
            _dictValues.TryGetValue(GetTLOAttributeId(GetTLOId(strName), (short)Types.eAttributeIndex.kValue), out oValue);
            return oValue;
        }

        /// <summary>The driver gets a new value for the attribute and reports it to its observers.</summary>
        public void SetValue(int iAttributeId, Types.IAttributeValueBase oValue, Types.eOnOfflineIdx enSide)
        {
            _dictValues[iAttributeId] = oValue;
            List<Types.tObserverCallBack> lstObservers;
            if (_dictObservers.TryGetValue(iAttributeId, out lstObservers))
            {
                foreach (Types.tObserverCallBack delObserver in lstObservers.ToArray())
                {
                    delObserver(oValue, Types.tAttributeFlags.kValid, 0, iAttributeId, enSide);
                }
            }
        }

        public short GetTLOId(string strTLOName) { return (short)(_lstNames.IndexOf(strTLOName) + 1); }
        public int GetTLOAttributeId(short tloId, short attributeIndex) { return tloId <= 0 ? 0 : tloId * 100 + attributeIndex; }
        public IEnumerator GetTLOEnumerator() { return _lstNames.GetEnumerator(); }
        public Types.eTLOKind GetTLOKind(short tloId) { return _dictKinds[tloId]; }
        public string GetTLOName(short tloId) { return _lstNames[tloId - 1]; }

        public Types.IAttributeValueBase StartObserve(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tObserverCallBack pObserver, ref Types.tAttributeFlags attrflags, ref Types.tParamFlags paramflags)
        {
            List<Types.tObserverCallBack> lstObservers;
            if (!_dictObservers.TryGetValue(attributeId, out lstObservers)) _dictObservers[attributeId] = lstObservers = new List<Types.tObserverCallBack>();
            lstObservers.Add(pObserver);
            return TriggerObserve(attributeId, enOnOffline, out attrflags, out paramflags);
        }

        public void StopObserve(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tObserverCallBack pObserver)
        {
            List<Types.tObserverCallBack> lstObservers;
            if (_dictObservers.TryGetValue(attributeId, out lstObservers)) lstObservers.Remove(pObserver);
        }

        public Types.IAttributeValueBase TriggerObserve(int attributeId, Types.eOnOfflineIdx enOnOffline, out Types.tAttributeFlags attrflags, out Types.tParamFlags paramflags)
        {
            attrflags = Types.tAttributeFlags.kValid;
            paramflags = 0;
            Types.IAttributeValueBase oValue;
            _dictValues.TryGetValue(attributeId, out oValue);
            return oValue;
        }

        public void ValueMenuItemSetValue(int attributeId, Types.eOnOfflineIdx enOnOffline, object value, Types.tSetValueCallBack pCallback)
        {
            Writes.Add(Tuple.Create(attributeId, enOnOffline, value));
            if (RefuseWrites)
            {
                if (pCallback != null) pCallback(null, Types.tParamFlags.kInvalidValue, attributeId, enOnOffline);
                return;
            }
            Types.IAttributeValueBase oNew = (value is string) ? (Types.IAttributeValueBase)new StringValue((string)value)
                : (value is ushort) ? new UInt2Value((ushort)value) : (Types.IAttributeValueBase)new RealValue(Convert.ToSingle(value));
            SetValue(attributeId, oNew, enOnOffline);
            if (pCallback != null) pCallback(oNew, Types.tParamFlags.RECONCILE, attributeId, enOnOffline);
        }

        public void AnyMenuItemEnterScope(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tChangeScopeCallback pCallback) { pCallback(attributeId, enOnOffline, true); }
        public void AnyMenuItemExitScope(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tChangeScopeCallback pCallback) { pCallback(attributeId, enOnOffline, true); }
        public void MethodMenuItemExecute(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tMethodExecCallBack pCallback) { pCallback(attributeId, enOnOffline, true); }

        public void CancelUpDownload() { }
        public bool PerformDownloadToDevice() { return true; }
        public bool PerformUploadFromDevice() { return true; }
        public bool PerformUploadFromDevice(bool bCopyToOffline) { return true; }
        public object CreatePersistency() { return null; }
        public void StopDeviceDriver() { }

        public string DeviceTypeVersion { get { return "1"; } }
        public string DeviceName { get { return "TestDevice"; } }
        public string Information { get { return "Test device"; } }
        public string SubDeviceType { get { return "FF"; } }
        public string VendorName { get { return "TestVendor"; } }
        public string ClassificationName { get { return "Unknown"; } }
        public uint ManufacturerId { get { return 0x1234; } }
        public uint DeviceTypeId { get { return 1; } }
        public uint DeviceRevisionId { get { return 2; } }
        public uint DDRevisionId { get { return 1; } }
        public int ClassificationId { get { return 0; } }
        public DateTime CompileDate { get { return new DateTime(2024, 1, 1); } }
    }
}
