// Shared by the test projects that start the DTM behind its licence check (link this file): the
// catalogue entry of the VLX-TT100 that the catalogue lists only for a licensed user, built from
// the device-type assembly in the DTM's data folder as the catalogue builds it.
using System;
using System.IO;
using System.Reflection;
using CWGenericBase;
using DeviceDriverAccess;

namespace TestSupport
{
    public static class VLXTT100Instance
    {
        /// <summary>The device type entry of the VLX-TT100 in the DTM's catalogue.</summary>
        public static DeviceTypeInfo DeviceTypeInfo(CWBaseDTM oDtm)
        {
            Assembly oAssembly = Assembly.LoadFrom(Path.Combine(oDtm.DtmDataPath, "DeviceTypeVLXTT100.dll"));
            IDeviceType oDeviceType = (IDeviceType)Activator.CreateInstance(oAssembly.GetType("Velledex.DeviceTypes.CVLXTT100", true));
            return oDtm.GetInformation().DeviceTypes[0].Derive(oDeviceType.DeviceName, oDeviceType.VendorName, oDeviceType.Information, oDeviceType);
        }
    }
}
