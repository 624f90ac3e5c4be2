// Part of the stand-in for CWGenericBase (outside code: the CodeWrights DTM framework, which cannot
// be had): the catalogue entries a DTM reports to the frame (IDtmInformation) and its parameters.
using System;
using System.Collections.Generic;
using CodeWrights.BaseDefinitions;
using DeviceDriverAccess;

// The tests start an instance behind the licence check with a device type's catalogue entry
// (DeviceTypeInfo.Derive, tests/DDFDTFrameWork.Tests/VLXTT100Instance.cs).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DDFDTFrameWork.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("EltaVel.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MethodGUI.Tests")]

namespace CWGenericBase
{
    /// <summary>A DTM's or device type's identity in the catalogue.</summary>
    public class CatalogueEntry
    {
        private readonly List<LANGUAGE_ID> _lstLanguages = new List<LANGUAGE_ID>();
        private readonly List<KeyValuePair<BUSCATEGORIES, COMMTYPE>> _lstBusCategories = new List<KeyValuePair<BUSCATEGORIES, COMMTYPE>>();

        public string Name { get; protected set; }
        public string Vendor { get; protected set; }
        public DTMACCESS Access { get; protected set; }
        public string Version { get; protected set; }
        public DateTime Date { get; protected set; }

        public IList<LANGUAGE_ID> Languages
        {
            get { return _lstLanguages; }
        }

        public IList<KeyValuePair<BUSCATEGORIES, COMMTYPE>> BusCategories
        {
            get { return _lstBusCategories; }
        }

        public void Initialize(string strName, string strVendor, DTMACCESS enAccess, string strVersion, DateTime dtDate)
        {
            Name = strName;
            Vendor = strVendor;
            Access = enAccess;
            Version = strVersion;
            Date = dtDate;
        }

        public void AddLanguage(LANGUAGE_ID enLanguage)
        {
            _lstLanguages.Add(enLanguage);
        }

        public void AddBusCategory(BUSCATEGORIES enCategory, COMMTYPE enCommType)
        {
            _lstBusCategories.Add(new KeyValuePair<BUSCATEGORIES, COMMTYPE>(enCategory, enCommType));
        }
    }

    /// <summary>The DTM's catalogue information: itself and the device types it supports.</summary>
    public class InformationInfo : CatalogueEntry
    {
        private readonly List<DeviceTypeInfo> _lstDeviceTypes = new List<DeviceTypeInfo>();

        public IList<DeviceTypeInfo> DeviceTypes
        {
            get { return _lstDeviceTypes; }
        }
    }

    /// <summary>One device type of the catalogue.</summary>
    public class DeviceTypeInfo : CatalogueEntry
    {
        public DeviceTypeInfo(string strName, string strVendor, string strDeviceTypeInformation, string strManufacturerId, string strDeviceTypeId,
            DTMACCESS enAccess, string strVersion, DateTime dtDate)
        {
            Initialize(strName, strVendor, enAccess, strVersion, dtDate);
            Information = strDeviceTypeInformation;
            ManufacturerId = strManufacturerId;
            DeviceTypeId = strDeviceTypeId;
        }

        public string Information { get; private set; }
        public string ManufacturerId { get; private set; }
        public string DeviceTypeId { get; private set; }
        public string IconPath { get; private set; }

        /// <summary>The vendor of the device type.</summary>
        public string DeviceTypeVendor
        {
            get { return Vendor; }
        }

        /// <summary>The device type found in a device-type assembly (null for the DTM's own entry).</summary>
        public IDeviceType DeviceType { get; internal set; }

        public void SetIcon(string strPath)
        {
            IconPath = strPath;
        }

        /// <summary>A copy of this entry under another name, vendor and information.</summary>
        internal DeviceTypeInfo Derive(string strName, string strVendor, string strInformation, IDeviceType pDeviceType)
        {
            DeviceTypeInfo uInfo = new DeviceTypeInfo(strName, strVendor, strInformation, ManufacturerId, DeviceTypeId, Access, Version, Date);
            foreach (LANGUAGE_ID enLanguage in Languages) uInfo.AddLanguage(enLanguage);
            foreach (KeyValuePair<BUSCATEGORIES, COMMTYPE> kv in BusCategories) uInfo.AddBusCategory(kv.Key, kv.Value);
            uInfo.IconPath = IconPath;
            uInfo.DeviceType = pDeviceType;
            return uInfo;
        }
    }
}
