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
    /// interfaces, a menu's items as object[n,3] rows (name, qualifier bits, enumSDKDDMenuItemType).
    /// </summary>
    internal static class SDKValueConverter
    {
        #region Nested types
        private class SDKDDGridVector : ISDKDDGridVector
        {
            internal SDKSingleValueList _Items;
            public int Count { get { return _Items.Count; } }
            public object GetItem(int index) { return _Items.GetItem(index); }
            public ISDKDDObjectReference Description { get; internal set; }
        }

        private class SDKDDImageData : ISDKDDImageData
        {
            public string RawImageData { get; internal set; }
        }
        #endregion

        public static object ToSDKValue(Types.IAttributeValueBase oValue, IDeviceDriver pDriver, Types.eOnOfflineIdx enSide)
        {
            if (oValue == null) return null;
            if (oValue is Types.IAttrValueReal8) return ((Types.IAttrValueReal8)oValue).GetValue();
            if (oValue is Types.IAttrValueReal4) return ((Types.IAttrValueReal4)oValue).GetValue();
            if (oValue is Types.IAttrValueIndex4) return ((Types.IAttrValueIndex4)oValue).GetValue();
            if (oValue is Types.IAttrValueUnsignedInteger2) return ((Types.IAttrValueUnsignedInteger2)oValue).GetValue();
            if (oValue is Types.IAttrValueHandling) return ToHandling(((Types.IAttrValueHandling)oValue).GetValue());
            if (oValue is Types.IParamValueStringOctet) return ((Types.IParamValueStringOctet)oValue).GetValue();
            if (oValue is Types.IParamValueDate) return (UInt32)Pack(((Types.IParamValueDate)oValue).GetValueBytes());
            if (oValue is Types.IParamValueDateTime) return Pack(((Types.IParamValueDateTime)oValue).GetValueBytes());
            if (oValue is Types.IParamValueTime) return Pack(((Types.IParamValueTime)oValue).GetValueBytes());
            if (oValue is Types.IParamValueDuration) return Pack(((Types.IParamValueDuration)oValue).GetValueBytes());
            if (oValue is Types.IParamValueTimeValue)
            {
                long lValue = 0;
                ((Types.IParamValueTimeValue)oValue).GetValueParts(ref lValue);
                return lValue;
            }
            if (oValue is Types.IAttrValueImageData || oValue is Types.IAttrValueImagePath)
            {
                byte[] abyImage = (oValue is Types.IAttrValueImageData) ? ((Types.IAttrValueImageData)oValue).GetValue() : ((Types.IAttrValueImagePath)oValue).GetValue();
                return new SDKDDImageData { RawImageData = Convert.ToBase64String(abyImage ?? new byte[0]) };
            }
            if (oValue is Types.IAttrValueErrorInfo) return ((Types.IAttrValueErrorInfo)oValue).GetErrorNumber();
            if (oValue is Types.IAttrValueReference) return ToReference((Types.IAttrValueReference)oValue);
            if (oValue is global::DeviceDriver.CAttrValueMenuItems) return ToMenuItems((global::DeviceDriver.CAttrValueMenuItems)oValue);
            if (oValue is Types.IAttrValueReferenceList)
            {
                Types.IAttrValueReferenceList oList = (Types.IAttrValueReferenceList)oValue;
                SDKSingleValueList oResult = new SDKSingleValueList();
                for (ushort i = 0; i < oList.GetItemCount(); i++)
                {
                    oResult.Add(new SDKDDObjectReference(oList.GetItemAttribute_Name(i), ToObjectType(oList.GetItemAttribute_Kind(i))));
                }
                return oResult;
            }
            if (oValue is Types.IAttrValueSingleValueList) return ToList((Types.IAttrValueSingleValueList)oValue, pDriver, enSide);
            if (oValue is Types.IAttrValueGridVectors)
            {
                Types.IAttrValueGridVectors oGrid = (Types.IAttrValueGridVectors)oValue;
                SDKSingleValueList oResult = new SDKSingleValueList();
                for (ushort i = 0; i < oGrid.GetItemCount(); i++)
                {
                    oResult.Add(new SDKDDGridVector
                    {
                        _Items = ToList(oGrid.GetVector(i), pDriver, enSide),
                        Description = ToReference(oGrid.GetVectorDescription(i))
                    });
                }
                return oResult;
            }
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
                return oAny ?? (object)oSingle.GetValueString();
            }
            return null;
        }

        /// <summary>The SDK's kind of a TLO kind.</summary>
        public static enumSDKObjectType ToObjectType(Types.eTLOKind enKind)
        {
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
                default:
                    return enumSDKObjectType.sdkOTUnknown;
            }
        }

        /// <summary>A menu's items as the modules read them: per row the item's name, its qualifier
        /// bits and its kind (enumSDKDDMenuItemType) as int.</summary>
        private static object[,] ToMenuItems(global::DeviceDriver.CAttrValueMenuItems oItems)
        {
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
            return (oReference == null) ? null : new SDKDDObjectReference(oReference.GetName(), ToObjectType(oReference.GetKind()));
        }

        private static SDKSingleValueList ToList(Types.IAttrValueSingleValueList oList, IDeviceDriver pDriver, Types.eOnOfflineIdx enSide)
        {
            SDKSingleValueList oResult = new SDKSingleValueList();
            if (oList != null)
            {
                for (ushort i = 0; i < oList.GetItemCount(); i++)
                {
                    oResult.Add(ToSDKValue(oList.GetItem(i), pDriver, enSide));
                }
            }
            return oResult;
        }

        private static enumSDKHandlingFlags ToHandling(Types.eHandling enHandling)
        {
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
