/*
 * Turns device-driver attribute values into plain .NET values and small SDK objects that the
 * modules can read. ToSDKValue is the general converter: it tests the value's interface type in a
 * fixed order and calls itself again, through ToList, for the items of lists and grid vectors.
 * ToObservedValue builds on it for observers. It picks a result shape from the observer kind and,
 * where the value alone is not enough, reads other attributes of the same TLO through the
 * Attribute helpers, which call TriggerObserve on the driver. The remaining helpers map driver
 * enums to SDK enums and fold date and time byte encodings into integers.
 */
using System;
using SDKTYPELIBLib;
using DeviceDriverAccess;
using Types = DeviceDriverAccess.Types;

namespace SydaTec.DDSDK1Manager
{
    /// <summary>
    /// Converts the device driver's attribute values into the values the modules read: numbers
    /// as their .NET types, strings as text, octet strings as bytes, dates and times as their
    /// big-endian encodings (UInt32 for a date, UInt64 for date-time, time and duration, Int64
    /// for a time value), handling as enumSDKHandlingFlags, references and lists as
    /// SDKDDObjectReference and SDKSingleValueList, grid vectors and image data as the SDK's
    /// interfaces, a menu's items as object[n,3] rows (name, qualifier bits, enumSDKDDMenuItemType),
    /// member lists and grid vectors as arrays.
    /// </summary>
    internal static class SDKValueConverter
    {
        #region Nested types
        /// <summary>
        /// Grid vector handed to the modules. Count and GetItem read from an already converted
        /// SDKSingleValueList, so no driver call happens when the modules walk it; Description is
        /// the vector's reference, or null.
        /// </summary>
        private class SDKDDGridVector : ISDKDDGridVector
        {
            /// <summary>
            /// Filled in ToSDKValue from ToList. ToList returns an empty list for a null source
            /// rather than null, so Count and GetItem have a list to read.
            /// </summary>
            internal SDKSingleValueList _Items;
            public int Count { get { return _Items.Count; } }
            public object GetItem(int index) { return _Items.GetItem(index); }
            public ISDKDDObjectReference Description { get; internal set; }
        }

        /// <summary>
        /// Image content for the modules, carried as the Base64 text of the raw bytes.
        /// </summary>
        private class SDKDDImageData : ISDKDDImageData
        {
            public string RawImageData { get; internal set; }
        }
        #endregion

        /// <summary>The SDK's names of the named sizes XX_SMALL .. XX_LARGE (Types.eNamedSize).</summary>
        private static readonly string[] _astrNamedSizes = { "sdkNSXXSmall", "sdkNSXSmall", "sdkNSSmall", "sdkNSMedium", "sdkNSLarge", "sdkNSXLarge", "sdkNSXXLarge" };

        /// <summary>
        /// The interface tests run top to bottom and the first match wins. A value that implements
        /// several of these interfaces therefore gets the shape of the earliest one. The generic
        /// IAttrValueSingleValueBase test comes after all the specific kinds, so those are handled
        /// before it.
        /// </summary>
        public static object ToSDKValue(Types.IAttributeValueBase oValue, IDeviceDriver pDriver, Types.eOnOfflineIdx enSide)
        {
            // A null value gives null. ToList then adds a null item, and the observers pass the
            // null on.
            if (oValue == null) return null;
            if (oValue is Types.IAttrValueReal8) return ((Types.IAttrValueReal8)oValue).GetValue();
            if (oValue is Types.IAttrValueReal4) return ((Types.IAttrValueReal4)oValue).GetValue();
            if (oValue is Types.IAttrValueIndex4) return ((Types.IAttrValueIndex4)oValue).GetValue();
            if (oValue is Types.IAttrValueUnsignedInteger2) return ((Types.IAttrValueUnsignedInteger2)oValue).GetValue();
            if (oValue is Types.IAttrValueHandling) return ToHandling(((Types.IAttrValueHandling)oValue).GetValue());
            if (oValue is Types.IParamValueStringOctet) return ((Types.IParamValueStringOctet)oValue).GetValue();
            // Pack reads the date bytes big-endian; for example the bytes {0x01, 0x02, 0x03} give
            // 0x010203, which is 66051. The result is returned as UInt32.
            if (oValue is Types.IParamValueDate) return (UInt32)Pack(((Types.IParamValueDate)oValue).GetValueBytes());
            // Date-time, time and duration keep the full UInt64. With more than 8 bytes, the left
            // shifts in Pack push the first bytes out, so only the last 8 remain.
            if (oValue is Types.IParamValueDateTime) return Pack(((Types.IParamValueDateTime)oValue).GetValueBytes());
            if (oValue is Types.IParamValueTime) return Pack(((Types.IParamValueTime)oValue).GetValueBytes());
            if (oValue is Types.IParamValueDuration) return Pack(((Types.IParamValueDuration)oValue).GetValueBytes());
            // A time value is read through a ref parameter into a long and returned boxed as
            // Int64.
            if (oValue is Types.IParamValueTimeValue)
            {
                long lValue = 0;
                ((Types.IParamValueTimeValue)oValue).GetValueParts(ref lValue);
                return lValue;
            }
            // Both image kinds end up as the same SDKDDImageData. A null byte array is replaced by
            // an empty one because Convert.ToBase64String throws on null.
            if (oValue is Types.IAttrValueImageData || oValue is Types.IAttrValueImagePath)
            {
                byte[] abyImage = (oValue is Types.IAttrValueImageData) ? ((Types.IAttrValueImageData)oValue).GetValue() : ((Types.IAttrValueImagePath)oValue).GetValue();
                return new SDKDDImageData { RawImageData = Convert.ToBase64String(abyImage ?? new byte[0]) };
            }
            // Error information is reduced to its error number. ToObservedValue wraps that number
            // in a one-element array for the error-information observers.
            if (oValue is Types.IAttrValueErrorInfo) return ((Types.IAttrValueErrorInfo)oValue).GetErrorNumber();
            if (oValue is Types.IAttrValueReference) return ToReference((Types.IAttrValueReference)oValue);
            // Menu items are recognised by the driver's concrete class and turned into rows by
            // ToMenuItems. This test must stay ahead of the list tests below.
            if (oValue is global::DeviceDriver.CAttrValueMenuItems) return ToMenuItems((global::DeviceDriver.CAttrValueMenuItems)oValue);
            // A reference list becomes an object[] of SDKDDObjectReference. Each entry takes the
            // item's name and its kind, mapped through ToObjectType.
            if (oValue is Types.IAttrValueReferenceList)
            {
                Types.IAttrValueReferenceList oList = (Types.IAttrValueReferenceList)oValue;
                object[] aoResult = new object[oList.GetItemCount()];
                for (ushort i = 0; i < oList.GetItemCount(); i++)
                {
                    aoResult[i] = new SDKDDObjectReference(oList.GetItemAttribute_Name(i), ToObjectType(oList.GetItemAttribute_Kind(i)));
                }
                return aoResult;
            }
            // Each item of the list is converted by ToSDKValue again, so a list nested inside a
            // list becomes a nested SDKSingleValueList.
            if (oValue is Types.IAttrValueSingleValueList) return ToList((Types.IAttrValueSingleValueList)oValue, pDriver, enSide);
            // A grid with n vectors gives object[n]. Each vector's items are converted through
            // ToList, and its description through ToReference.
            if (oValue is Types.IAttrValueGridVectors)
            {
                Types.IAttrValueGridVectors oGrid = (Types.IAttrValueGridVectors)oValue;
                object[] aoResult = new object[oGrid.GetItemCount()];
                for (ushort i = 0; i < oGrid.GetItemCount(); i++)
                {
                    aoResult[i] = new SDKDDGridVector
                    {
                        _Items = ToList(oGrid.GetVector(i), pDriver, enSide),
                        Description = ToReference(oGrid.GetVectorDescription(i))
                    };
                }
                return aoResult;
            }
            // The string kinds are always read as text. Other single values are read with
            // GetValueAnyType, and their text form is used only when that returns null.
            if (oValue is Types.IAttrValueSingleValueBase)
            {
                Types.IAttrValueSingleValueBase oSingle = (Types.IAttrValueSingleValueBase)oValue;
                if (oValue is Types.IParamValueString || oValue is Types.IParamValueStringVisible ||
                    oValue is Types.IParamValueStringPackedAscii || oValue is Types.IParamValueStringPassword ||
                    oValue is Types.IParamValueStringBit)
                {
                    return oSingle.GetValueString();
                }
                object oAny = oSingle.GetValueAnyType();
                return oAny ?? oSingle.GetValueString();
            }
            // A value of none of the kinds above gives null, the same as a null input.
            return null;
        }

        /// <summary>
        /// The value an observer of the kind enObserver reads from the driver attribute it watches
        /// (DDSDKManager.AttributeIndexOf): validity as bool (BASIC_OBS_VALIDITY as object[]
        /// { validity }), a variable's type as enumSDKVariableType (from its DDS type code and
        /// size), error information as object[] { error number }, enumeration items as object[n,3]
        /// rows (value as UInt64, label, help), the current enumeration entry as { value, label },
        /// a range as its bounds { min1, max1, min2, max2, ... } (none without one) and a string's
        /// size as the bounds of its length { 0, size }, a chart's or waveform's type as the SDK's
        /// chart or waveform type, a named height or width as the SDK's name of the size, a
        /// waveform's points as SDKDDWaveFormXYData; any other as ToSDKValue gives it.
        /// </summary>
        public static object ToObservedValue(Types.IAttributeValueBase oValue, enumSDKStdAttributeObserver enObserver, int iAttributeId, IDeviceDriver pDriver, Types.eOnOfflineIdx enSide)
        {
            if (oValue == null) return null;
            // The TLO number is taken from the upper 16 bits of the attribute id; for example, id
            // 0x00050003 gives TLO 5. It is used to read other attributes of the same TLO.
            short iTLO = (short)(iAttributeId >> 16);
            switch (enObserver)
            {
                // Any nonzero value means valid. Convert.ToUInt32 turns null into 0, so a value
                // that converts to null reads as invalid.
                case enumSDKStdAttributeObserver.eSDKSALV_INVALID_MENU:
                case enumSDKStdAttributeObserver.eSDKObserverValidity:
                    return Convert.ToUInt32(ToSDKValue(oValue, pDriver, enSide)) != 0;
                // The same validity test, wrapped in a one-element array.
                case enumSDKStdAttributeObserver.BASIC_OBS_VALIDITY:
                    return new object[] { Convert.ToUInt32(ToSDKValue(oValue, pDriver, enSide)) != 0 };
                // Only variables, charts and waveforms return here. For any other TLO kind the
                // break falls through to the range and list handling below the switch.
                case enumSDKStdAttributeObserver.OBSERVER_TYPE:
                    Types.eTLOKind enKind = pDriver.GetTLOKind(iTLO);
                    if (enKind == Types.eTLOKind.TLO_GENERIC_VARIABLE || enKind == Types.eTLOKind.TLO_ENUMERATED_VARIABLE)
                    {
                        // The variable's size is read from the kSize attribute of the same TLO;
                        // for example, DDS_INTEGER with size 2 gives SDKVTYPE_INTEGER16. If there
                        // is no size attribute, the null converts to 0 and the smallest type is
                        // chosen.
                        return ToVariableType(Convert.ToInt32(ToSDKValue(oValue, pDriver, enSide)), Convert.ToInt32(ToSDKValue(Attribute(pDriver, iTLO, Types.eAttributeIndex.kSize, enSide), pDriver, enSide)));
                    }
                    if (enKind == Types.eTLOKind.TLO_CHART || enKind == Types.eTLOKind.TLO_WAVEFORM)
                    {
                        // The DDS chart and waveform type codes count from 1 in the order of
                        // enumSDKDDChartType and enumSDKDDWaveFormType.
                        return Convert.ToInt32(ToSDKValue(oValue, pDriver, enSide)) - 1;
                    }
                    break;
                // The value is used as an index into _astrNamedSizes, so 0 gives "sdkNSXXSmall"
                // and 6 gives "sdkNSXXLarge". A value outside 0..6 throws
                // IndexOutOfRangeException.
                case enumSDKStdAttributeObserver.sdkObsrvHeight:
                case enumSDKStdAttributeObserver.sdkObsrvWidth:
                    return _astrNamedSizes[Convert.ToInt32(ToSDKValue(oValue, pDriver, enSide))];
                // The points are expected as a list of exactly two lists: X values first, then Y
                // values. If either cast fails, ToList yields an empty list. Any other shape
                // breaks out of the switch to the general handling.
                case enumSDKStdAttributeObserver.eSDKObserverWaveFormData:
                    Types.IAttrValueSingleValueList oPoints = oValue as Types.IAttrValueSingleValueList;
                    if (oPoints != null && oPoints.GetItemCount() == 2)
                    {
                        return new SDKDDWaveFormXYData
                        {
                            XValues = ToList(oPoints.GetItem(0) as Types.IAttrValueSingleValueList, pDriver, enSide),
                            YValues = ToList(oPoints.GetItem(1) as Types.IAttrValueSingleValueList, pDriver, enSide)
                        };
                    }
                    break;
                case enumSDKStdAttributeObserver.eSDKObserverErrorInformation:
                case enumSDKStdAttributeObserver.enumSDKStdAttributeObserverRESPONSE_CODES:
                    // The converted value is wrapped in a one-element array.
                    return new object[] { ToSDKValue(oValue, pDriver, enSide) };
                // The current value is looked up among the items read from the kEnumItems
                // attribute, comparing as UInt64. For example, current value 2 with rows (1,"Off")
                // and (2,"On") gives {2, "On"}. With no match or no items, the raw value is
                // returned with an empty label.
                case enumSDKStdAttributeObserver.ENUM_VALID_OBS_INDEX:
                    object oCurrent = ToSDKValue(oValue, pDriver, enSide);
                    object[,] aoItems = ToEnumItems(Attribute(pDriver, iTLO, Types.eAttributeIndex.kEnumItems, enSide) as Types.IAttrValueSingleValueList, pDriver, enSide);
                    for (int i = 0; aoItems != null && i < aoItems.GetLength(0); i++)
                    {
                        // Convert.ToUInt64 turns null into 0, so a null current value matches an
                        // item whose value is 0.
                        if (Convert.ToUInt64(aoItems[i, 0]) == Convert.ToUInt64(oCurrent)) return new object[] { aoItems[i, 0], aoItems[i, 1] };
                    }
                    return new object[] { oCurrent, string.Empty };
            }
            // A range is reached by any observer kind that did not return above. Each range entry
            // holds the attribute ids of its minimum and maximum, and both are read from the
            // driver. Two entries give {min1, max1, min2, max2}.
            if (oValue is Types.IAttrValueRange)
            {
                Types.IAttrValueRange oRange = (Types.IAttrValueRange)oValue;
                // A range with no entries gives null rather than an empty array.
                if (oRange.GetItemCount() == 0) return null;
                object[] aoBounds = new object[2 * oRange.GetItemCount()];
                for (ushort i = 0; i < oRange.GetItemCount(); i++)
                {
                    aoBounds[2 * i] = ToSDKValue(Attribute(pDriver, oRange.GetMinimumAttributeId(i), enSide), pDriver, enSide);
                    aoBounds[2 * i + 1] = ToSDKValue(Attribute(pDriver, oRange.GetMaximumAttributeId(i), enSide), pDriver, enSide);
                }
                return aoBounds;
            }
            // These two kinds are handled here only when the value was not a range.
            if (enObserver == enumSDKStdAttributeObserver.ENUM_OBS_ITEMS || enObserver == enumSDKStdAttributeObserver.OBSERVER_ERRORLEVEL)
            {
                // A UInt16 becomes the bounds {0, n}; for example, size 32 gives {0, 32}.
                if (oValue is Types.IAttrValueUnsignedInteger2) return new object[] { 0, (int)((Types.IAttrValueUnsignedInteger2)oValue).GetValue() };
                if (oValue is Types.IAttrValueSingleValueList) return ToEnumItems((Types.IAttrValueSingleValueList)oValue, pDriver, enSide);
            }
            // Every observer kind not handled above gets the plain ToSDKValue conversion.
            return ToSDKValue(oValue, pDriver, enSide);
        }

        /// <summary>The DDS type code of a variable (0 for a TLO without one).</summary>
        public static int DDSTypeOf(IDeviceDriver pDriver, short iTLO)
        {
            // Always reads the OFFLINE side, whatever side the caller works on. A missing type
            // attribute gives null, which becomes 0.
            object oType = ToSDKValue(Attribute(pDriver, iTLO, Types.eAttributeIndex.kType, Types.eOnOfflineIdx.OFFLINE), pDriver, Types.eOnOfflineIdx.OFFLINE);
            return (oType == null) ? 0 : Convert.ToInt32(oType);
        }

        /// <summary>The current value of another attribute of a TLO.</summary>
        private static Types.IAttributeValueBase Attribute(IDeviceDriver pDriver, short iTLO, Types.eAttributeIndex enIndex, Types.eOnOfflineIdx enSide)
        {
            // Looks up the attribute id from the TLO and the attribute index, then reads the
            // current value through the overload below.
            return Attribute(pDriver, pDriver.GetTLOAttributeId(iTLO, (short)enIndex), enSide);
        }

        private static Types.IAttributeValueBase Attribute(IDeviceDriver pDriver, int iAttributeId, Types.eOnOfflineIdx enSide)
        {
            Types.tAttributeFlags enAttrFlags;
            Types.tParamFlags enParamFlags;
            // Id 0 stands for no attribute, and gives null without calling the driver. Callers
            // treat that null as a missing value.
            return (iAttributeId == 0) ? null : pDriver.TriggerObserve(iAttributeId, enSide, out enAttrFlags, out enParamFlags);
        }

        /// <summary>An enumeration's items as rows of value (UInt64), label and help.</summary>
        private static object[,] ToEnumItems(Types.IAttrValueSingleValueList oItems, IDeviceDriver pDriver, Types.eOnOfflineIdx enSide)
        {
            // A null list gives null. The search loop in ToObservedValue then runs zero times.
            if (oItems == null) return null;
            object[,] aoRows = new object[oItems.GetItemCount(), 3];
            for (ushort i = 0; i < oItems.GetItemCount(); i++)
            {
                // Each item must itself be a list, since a direct cast is used. Its parts are
                // value, label and, optionally, help.
                Types.IAttrValueSingleValueList oItem = (Types.IAttrValueSingleValueList)oItems.GetItem(i);
                aoRows[i, 0] = Convert.ToUInt64(ToSDKValue(oItem.GetItem(0), pDriver, enSide));
                aoRows[i, 1] = Convert.ToString(ToSDKValue(oItem.GetItem(1), pDriver, enSide));
                // An item with only two parts gets an empty help text.
                aoRows[i, 2] = (oItem.GetItemCount() > 2) ? Convert.ToString(ToSDKValue(oItem.GetItem(2), pDriver, enSide)) : string.Empty;
            }
            return aoRows;
        }

        /// <summary>The SDK's type of a variable of a DDS type code and size in bytes.</summary>
        private static enumSDKVariableType ToVariableType(int iDDSType, int iSize)
        {
            // Size is in bytes: up to 1 gives 8-bit, exactly 2 gives 16-bit, up to 4 gives 32-bit
            // and anything larger 64-bit. So size 3 maps to 32-bit, and a size of 0 to 8-bit.
            switch (iDDSType)
            {
                case global::DeviceDriver.CAttrValueConversion.DDS_INTEGER:
                    return (iSize <= 1) ? enumSDKVariableType.SDKVTYPE_INTEGER8 : (iSize == 2) ? enumSDKVariableType.SDKVTYPE_INTEGER16 : (iSize <= 4) ? enumSDKVariableType.SDKVTYPE_INTEGER32 : enumSDKVariableType.SDKVTYPE_INTEGER64;
                case global::DeviceDriver.CAttrValueConversion.DDS_UNSIGNED:
                    return (iSize <= 1) ? enumSDKVariableType.SDKVTYPE_UINTEGER8 : (iSize == 2) ? enumSDKVariableType.SDKVTYPE_UINTEGER16 : (iSize <= 4) ? enumSDKVariableType.SDKVTYPE_UINTEGER32 : enumSDKVariableType.SDKVTYPE_UINTEGER64;
                case global::DeviceDriver.CAttrValueConversion.DDS_FLOAT:
                    return enumSDKVariableType.SDKVTYPE_FLOAT;
                case global::DeviceDriver.CAttrValueConversion.DDS_DOUBLE:
                    return enumSDKVariableType.SDKVTYPE_DOUBLE;
                case global::DeviceDriver.CAttrValueConversion.DDS_ENUMERATED:
                    // Enumerations have no 64-bit form, so any size above 2 (for example 8) gives
                    // ENUM_U32.
                    return (iSize <= 1) ? enumSDKVariableType.SDKVTYPE_ENUM_U8 : (iSize == 2) ? enumSDKVariableType.SDKVTYPE_ENUM_U16 : enumSDKVariableType.SDKVTYPE_ENUM_U32;
                case global::DeviceDriver.CAttrValueConversion.DDS_BIT_ENUMERATED:
                    return (iSize <= 1) ? enumSDKVariableType.SDKVTYPE_BITENUM8 : (iSize == 2) ? enumSDKVariableType.SDKVTYPE_BITENUM16 : (iSize <= 4) ? enumSDKVariableType.SDKVTYPE_BITENUM32 : enumSDKVariableType.SDKVTYPE_BITENUM64;
                case global::DeviceDriver.CAttrValueConversion.DDS_INDEX:
                    return enumSDKVariableType.SDKVTYPE_INDEX;
                case global::DeviceDriver.CAttrValueConversion.DDS_ASCII:
                case global::DeviceDriver.CAttrValueConversion.DDS_VISIBLESTRING:
                    return enumSDKVariableType.SDKVTYPE_ASCII;
                case global::DeviceDriver.CAttrValueConversion.DDS_PACKED_ASCII:
                    return enumSDKVariableType.SDKVTYPE_PACKED_ASCII;
                case global::DeviceDriver.CAttrValueConversion.DDS_PASSWORD:
                    return enumSDKVariableType.SDKVTYPE_PASSWORD;
                case global::DeviceDriver.CAttrValueConversion.DDS_EUC:
                    return enumSDKVariableType.SDKVTYPE_EUC;
                case global::DeviceDriver.CAttrValueConversion.DDS_DATE:
                    return enumSDKVariableType.SDKVTYPE_DATE;
                case global::DeviceDriver.CAttrValueConversion.DDS_TIME:
                    return enumSDKVariableType.SDKVTYPE_TIME;
                case global::DeviceDriver.CAttrValueConversion.DDS_DATE_AND_TIME:
                    return enumSDKVariableType.SDKVTYPE_DDTIME;
                case global::DeviceDriver.CAttrValueConversion.DDS_DURATION:
                    return enumSDKVariableType.enumSDKVariableTypeDURATION;
                case global::DeviceDriver.CAttrValueConversion.DDS_TIME_VALUE:
                    return enumSDKVariableType.SDKVTYPE_TIME_VALUE;
                // An unlisted DDS type code gives SDKVTYPE_NONE.
                default:
                    return enumSDKVariableType.SDKVTYPE_NONE;
            }
        }

        /// <summary>The SDK's kind of a TLO kind.</summary>
        public static enumSDKObjectType ToObjectType(Types.eTLOKind enKind)
        {
            // Generic and enumerated variables both map to sdkOTVariable. Any kind not listed
            // here, including TLO_GRID, gives sdkOTUnknown.
            switch (enKind)
            {
                case Types.eTLOKind.TLO_GENERIC_VARIABLE:
                case Types.eTLOKind.TLO_ENUMERATED_VARIABLE:
                    return enumSDKObjectType.sdkOTVariable;
                case Types.eTLOKind.TLO_MENU:
                    return enumSDKObjectType.sdkOTMenu;
                case Types.eTLOKind.TLO_METHOD:
                    return enumSDKObjectType.sdkOTMethod;
                case Types.eTLOKind.kStaticAttribute:
                    return enumSDKObjectType.sdkOTStaticText;
                case Types.eTLOKind.TLO_VARIABLE_LIST:
                    return enumSDKObjectType.sdkOTList;
                case Types.eTLOKind.TLO_SOURCE:
                    return enumSDKObjectType.sdkOTSource;
                case Types.eTLOKind.TLO_AXIS:
                    return enumSDKObjectType.sdkOTAxis;
                case Types.eTLOKind.TLO_WAVEFORM:
                    return enumSDKObjectType.sdkOTWaveForm;
                case Types.eTLOKind.TLO_CHART:
                    return enumSDKObjectType.sdkOTChart;
                case Types.eTLOKind.TLO_GRAPH:
                    return enumSDKObjectType.sdkOTGraph;
                case Types.eTLOKind.TLO_IMAGE:
                    return enumSDKObjectType.sdkOTImage;
                default:
                    return enumSDKObjectType.sdkOTUnknown;
            }
        }

        /// <summary>A menu's items as the modules read them: per row the item's name, its qualifier
        /// bits and its kind (enumSDKDDMenuItemType) as int.</summary>
        private static object[,] ToMenuItems(global::DeviceDriver.CAttrValueMenuItems oItems)
        {
            // One row per item, with three columns: name, qualifier bits as int, and menu item
            // kind as int.
            object[,] aoRows = new object[oItems.GetItemCount(), 3];
            for (ushort i = 0; i < oItems.GetItemCount(); i++)
            {
                aoRows[i, 0] = oItems.GetItemAttribute_Name(i);
                aoRows[i, 1] = (int)oItems.GetItemAttribute_Qualifier(i);
                aoRows[i, 2] = (int)ToMenuItemType(oItems.GetItemAttribute_Kind(i));
            }
            return aoRows;
        }

        /// <summary>The menu item kind of a TLO kind; a menu item that is none of the others is a
        /// variable (the driver resolves items to variables, menus and methods).</summary>
        private static enumSDKDDMenuItemType ToMenuItemType(Types.eTLOKind enKind)
        {
            // Unlike ToObjectType, TLO_GRID has its own item kind here.
            switch (enKind)
            {
                case Types.eTLOKind.TLO_MENU: return enumSDKDDMenuItemType.eSDKDDMI_MENU;
                case Types.eTLOKind.TLO_METHOD: return enumSDKDDMenuItemType.eSDKDDMI_METHOD;
                case Types.eTLOKind.TLO_IMAGE: return enumSDKDDMenuItemType.eSDKDDMI_IMAGE;
                case Types.eTLOKind.TLO_CHART: return enumSDKDDMenuItemType.eSDKDDMI_CHART;
                case Types.eTLOKind.TLO_GRAPH: return enumSDKDDMenuItemType.eSDKDDMI_GRAPH;
                case Types.eTLOKind.TLO_GRID: return enumSDKDDMenuItemType.eSDKDDMI_GRID;
                case Types.eTLOKind.kStaticAttribute: return enumSDKDDMenuItemType.eSDKDDMI_STATICTEXT;
                default: return enumSDKDDMenuItemType.eSDKDDMI_VARIABLE;
            }
        }

        private static SDKDDObjectReference ToReference(Types.IAttrValueReference oReference)
        {
            // A null reference gives null, so a grid vector's Description can be null.
            return (oReference == null) ? null : new SDKDDObjectReference(oReference.GetName(), ToObjectType(oReference.GetKind()));
        }

        private static SDKSingleValueList ToList(Types.IAttrValueSingleValueList oList, IDeviceDriver pDriver, Types.eOnOfflineIdx enSide)
        {
            SDKSingleValueList oResult = new SDKSingleValueList();
            if (oList != null)
            {
                // The loop index is a ushort, matching the driver's item accessors.
                for (ushort i = 0; i < oList.GetItemCount(); i++)
                {
                    oResult.Add(ToSDKValue(oList.GetItem(i), pDriver, enSide));
                }
            }
            return oResult;
        }

        private static enumSDKHandlingFlags ToHandling(Types.eHandling enHandling)
        {
            // A handling that is not one of the three listed gives 0, meaning no flags.
            switch (enHandling)
            {
                case Types.eHandling.READ_ONLY:
                    return enumSDKHandlingFlags.READ;
                case Types.eHandling.WRITE_ONLY:
                    return enumSDKHandlingFlags.WRITE;
                case Types.eHandling.READ_AND_WRITE:
                    return enumSDKHandlingFlags.READ_WRITE;
                default:
                    return 0;
            }
        }

        /// <summary>The bytes of an encoding as one big-endian number.</summary>
        private static UInt64 Pack(byte[] abyValue)
        {
            // Each byte is shifted in from the right; for example, {0x01, 0x02} gives 0x0102,
            // which is 258. A null or empty array gives 0.
            UInt64 u64Value = 0;
            if (abyValue != null)
            {
                foreach (byte byValue in abyValue)
                {
                    u64Value = (u64Value << 8) | byValue;
                }
            }
            return u64Value;
        }
    }
}
