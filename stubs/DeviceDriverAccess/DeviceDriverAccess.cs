// Stand-in for the outside assembly DeviceDriverAccess (the device-driver access interfaces and
// their Types namespace). Declarations only: the members the repo's files use or implement.
using System;
using System.Collections;

namespace DeviceDriverAccess
{
    /// <summary>Identity and description of a device type.</summary>
    public interface IDeviceType
    {
        string DeviceTypeVersion { get; }
        string DeviceName { get; }
        string Information { get; }
        string SubDeviceType { get; }
        string VendorName { get; }
        string ClassificationName { get; }
        uint ManufacturerId { get; }
        uint DeviceTypeId { get; }
        uint DeviceRevisionId { get; }
        uint DDRevisionId { get; }
        int ClassificationId { get; }
        DateTime CompileDate { get; }
    }

    /// <summary>Reading attribute values without registering an observer.</summary>
    public interface ISimpleObserve
    {
        Types.IAttributeValueBase TriggerObserve(int attributeId, Types.eOnOfflineIdx enOnOffline, out Types.tAttributeFlags attrflags, out Types.tParamFlags paramflags);
    }

    /// <summary>Actions on menu items.</summary>
    public interface IControlManagement
    {
        void AnyMenuItemEnterScope(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tChangeScopeCallback pCallback);
        void AnyMenuItemExitScope(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tChangeScopeCallback pCallback);
        void MethodMenuItemExecute(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tMethodExecCallBack pCallback);
        void ValueMenuItemSetValue(int attributeId, Types.eOnOfflineIdx enOnOffline, object value, Types.tSetValueCallBack pCallback);
    }

    /// <summary>Driver life cycle and upload/download.</summary>
    public interface IDriverManagement
    {
        void CancelUpDownload();
        bool PerformDownloadToDevice();
        bool PerformUploadFromDevice();
        bool PerformUploadFromDevice(bool bCopyToOffline);
        object CreatePersistency();
        void StopDeviceDriver();
    }

    /// <summary>The device driver as seen by the DTM and the SDK manager.</summary>
    public interface IDeviceDriver : IDeviceType, ISimpleObserve, IControlManagement, IDriverManagement
    {
        short GetTLOId(string strTLOName);
        int GetTLOAttributeId(short tloId, short attributeIndex);
        IEnumerator GetTLOEnumerator();
        Types.eTLOKind GetTLOKind(short tloId);
        string GetTLOName(short tloId);
        Types.IAttributeValueBase StartObserve(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tObserverCallBack pObserver, ref Types.tAttributeFlags attrflags, ref Types.tParamFlags paramflags);
        void StopObserve(int attributeId, Types.eOnOfflineIdx enOnOffline, Types.tObserverCallBack pObserver);
    }

    /// <summary>Attribute offsets of a parameter TLO (the SDK manager's name for them).</summary>
    public enum caParamAttributeOffsets : short
    {
        caValueOffset = Types.eAttributeIndex.kValue
    }
}

namespace DeviceDriverAccess.Types
{
    /// <summary>Online or offline data set. Several spellings name the same side.</summary>
    public enum eOnOfflineIdx
    {
        ONLINE = 0,
        kOnline = ONLINE,
        eOnline = ONLINE,
        ON_LINE_IDX = ONLINE,
        OFFLINE = 1,
        kOffline = OFFLINE,
        eOffline = OFFLINE,
        /// <summary>No side chosen: host values that are stored once for both sides.</summary>
        NONE = 2
    }

    [Flags]
    public enum tAttributeFlags
    {
        kValid = 0x01,
        eAttrFlag_NoCheck = 0x02
    }

    [Flags]
    public enum tParamFlags
    {
        eParam_Uninitialized = 0x00000001,
        kSelect = 0x00000002,
        kDisplay = 0x00000004,
        kQuery = 0x00000008,
        kReadOnly = 0x00000010,
        kRefreshPending = 0x00000400,
        kInvalidValue = 0x00008000,
        kLocal = 0x00080000,
        RECONCILE = 0x00100000
    }

    public enum eTLOKind
    {
        TLO_UNKNOWN = 0,
        kStaticAttribute = 1,
        TLO_GENERIC_VARIABLE = 2,
        TLO_ENUMERATED_VARIABLE = 3,
        TLO_VARIABLE_LIST = 4,
        TLO_MENU = 5,
        TLO_METHOD = 6,
        TLO_REFRESH = 7,
        TLO_MODE_HANDLING = 8,
        TLO_BLOCK = 9,
        TLO_COLLECTION = 10,
        TLO_ITEM_ARRAY = 11,
        TLO_LIST = 12,
        TLO_FILE = 13,
        TLO_AXIS = 14,
        TLO_SOURCE = 15,
        TLO_WAVEFORM = 16,
        TLO_CHART = 17,
        TLO_GRAPH = 18,
        TLO_GRID = 19,
        TLO_IMAGE = 20
    }

    /// <summary>Attribute indices of a TLO; 7 is the value.</summary>
    public enum eAttributeIndex : short
    {
        kLabel = 0,
        kHelp = 1,
        kHandling = 2,
        kUnit = 3,
        kDisplayFormat = 4,
        kRange = 5,
        kEditFormat = 6,
        kValue = 7,
        kType = 9,
        kSize = 10,
        kEnumItems = 11,
        kValidity = 12,
        kStyle = 13,
        kErrorInfo = 14
    }

    public enum eNamedSize { XX_SMALL, X_SMALL, SMALL, MEDIUM, LARGE, X_LARGE, XX_LARGE }

    public enum eMenuItemQualifier { NONE = 0 }

    public enum eHandling { READ_AND_WRITE, READ_ONLY, WRITE_ONLY, EDD_ACCESS_RESTRICTED }

    [Flags]
    public enum tListItemFlags { None = 0, HasNext = 1 }

    public enum ATTR : short { ATTR_VALUE = 7, ATTR_VALUE_STATE = 8 }

    public delegate void tObserverCallBack(IAttributeValueBase value, tAttributeFlags attrFlags, tParamFlags paramFlags, int attributeId, eOnOfflineIdx enOnOffline);
    public delegate void tSetValueCallBack(IAttributeValueBase value, tParamFlags flags, int attributeId, eOnOfflineIdx enOnOffline);
    public delegate void tMethodExecCallBack(int attributeId, eOnOfflineIdx enOnOffline, bool bSuccess);
    public delegate void tChangeScopeCallback(int attributeId, eOnOfflineIdx enOnOffline, bool bSuccess);

    /// <summary>Any attribute value.</summary>
    public interface IAttributeValueBase { }

    /// <summary>An attribute value holding one value.</summary>
    public interface IAttrValueSingleValueBase : IAttributeValueBase
    {
        ValueType GetValueAnyType();
        string GetValueString();
    }

    public interface IAttrValueReal8 : IAttrValueSingleValueBase { double GetValue(); }
    public interface IAttrValueReal4 : IAttrValueSingleValueBase { float GetValue(); }
    public interface IAttrValueIndex4 : IAttrValueSingleValueBase { uint GetValue(); }
    public interface IAttrValueUnsignedInteger2 : IAttrValueSingleValueBase { ushort GetValue(); }
    public interface IAttrValueHandling : IAttrValueSingleValueBase { eHandling GetValue(); }
    public interface IAttrValueImageData : IAttrValueSingleValueBase { byte[] GetValue(); int GetLength(); }
    public interface IAttrValueImagePath : IAttrValueSingleValueBase { byte[] GetValue(); int GetLength(); }

    public interface IParamValueString : IAttrValueSingleValueBase { byte[] GetValue(); int GetLength(); }
    public interface IParamValueStringPassword : IAttrValueSingleValueBase { byte[] GetValue(); int GetLength(); }
    public interface IParamValueStringPackedAscii : IAttrValueSingleValueBase { byte[] GetValue(); int GetLength(); }
    public interface IParamValueStringVisible : IAttrValueSingleValueBase { byte[] GetValue(); int GetLength(); }
    public interface IParamValueStringOctet : IAttrValueSingleValueBase { byte[] GetValue(); int GetLength(); }
    public interface IParamValueStringBit : IAttrValueSingleValueBase { BitArray GetValue(); int GetLength(); }

    public interface IParamValueDate : IAttrValueSingleValueBase
    {
        DateTime GetDateValue();
        byte[] GetValueBytes();
        void GetValueParts(ref byte byDayOfMonth, ref byte byMonth, ref byte byYearSince1900);
        void SetValueParts(byte byDayOfMonth, byte byMonth, byte byYearSince1900);
    }

    public interface IParamValueDateTime : IAttrValueSingleValueBase
    {
        DateTime GetDateAndTimeValue();
        byte[] GetValueBytes();
        void GetValueParts(ref ushort millisec, ref byte minute, ref byte hour, ref byte dayOfWeek, ref byte dayOfMonth, ref byte month, ref byte yearSince1900, ref bool dst);
        void SetValueParts(ushort millisec, byte minute, byte hour, byte dayOfWeek, byte dayOfMonth, byte month, byte yearSince1900, bool dst);
    }

    public interface IParamValueDuration : IAttrValueSingleValueBase
    {
        byte[] GetValueBytes();
        void GetValueParts(ref uint numberOfMilliseconds, ref ushort numberOfDays);
        void SetValueParts(uint numberOfMilliseconds, ushort numberOfDays);
    }

    public interface IParamValueTime : IAttrValueSingleValueBase
    {
        DateTime GetTimeValue();
        byte[] GetValueBytes();
        void GetValueParts(ref uint msSinceMidnight, ref ushort numOfDaysSince1stJan84);
        void SetValueParts(uint msSinceMidnight, ushort numOfDaysSince1stJan84);
    }

    public interface IParamValueTimeValue : IAttrValueSingleValueBase
    {
        TimeSpan GetTimeSpanValue();
        byte[] GetValueBytes();
        void GetValueParts(ref long numberOfMillisecondsDiv32);
        void SetValueParts(long numberOfMillisecondsDiv32);
    }

    public interface IAttrValueErrorInfo : IAttributeValueBase { int GetErrorNumber(); }

    /// <summary>A reference to a TLO.</summary>
    public interface IAttrValueReference : IAttributeValueBase
    {
        string GetName();
        short GetTLOId();
        eTLOKind GetKind();
    }

    /// <summary>Common members of list-valued attributes.</summary>
    public interface IAttrValueListBase : IAttributeValueBase
    {
        ushort GetItemCount();
        tListItemFlags GetItem_Flags(ushort ItemNo, IDeviceDriver me, eOnOfflineIdx Status);
    }

    public interface IAttrValueSingleValueList : IAttrValueListBase { IAttributeValueBase GetItem(ushort ItemNo); }

    public interface IAttrValueGridVectors : IAttrValueListBase
    {
        IAttrValueReference GetVectorDescription(ushort ItemNo);
        IAttrValueSingleValueList GetVector(ushort ItemNo);
    }

    public interface IAttrValueRange : IAttrValueListBase
    {
        int GetMaximumAttributeId(ushort ItemNo);
        int GetMinimumAttributeId(ushort ItemNo);
    }

    public interface IAttrValueReferenceList : IAttrValueListBase
    {
        string GetItemAttribute_Name(ushort ItemNo);
        short GetItemAttribute_TLOId(ushort ItemNo);
        eTLOKind GetItemAttribute_Kind(ushort ItemNo);
    }

    public interface IAttrValueNamedMembers : IAttrValueReferenceList
    {
        string GetItemAttribute_Identifier(ushort ItemNo);
        string GetItemAttribute_Qualifier(ushort ItemNo);
        int GetItemAttribute_Label(ushort ItemNo);
        int GetItemAttribute_Help(ushort ItemNo);
    }
}
