// Shared by the test projects that start the DTM behind its licence check (link this file): the
// catalogue entry of the VLX-TT100 that the catalogue lists only for a licensed user, built from
// the device-type assembly in the DTM's data folder as the catalogue builds it, and the
// instance connected to a simulated VLX-TT100.
using System;
using System.IO;
using System.Reflection;
using CodeWrights.Communication.FFH1;
using CWGenericBase;
using DeviceDriverAccess;
using Xunit;
using Types = DeviceDriverAccess.Types;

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

        /// <summary>The shipped description of the VLX-TT100 (its .cff beside it).</summary>
        public static string DescriptionFile(CWBaseDTM oDtm)
        {
            return Path.Combine(oDtm.DtmDataPath, "DDLibrary", "001234", "0001", "0101.ddt");
        }

        /// <summary>
        /// The step behind the licence check, then the instance connected to a device with the
        /// object dictionary on a bus of its own.
        /// </summary>
        public static DeviceDriver.CDeviceDriver Connect(CWDDBaseDTM oDtm, CWFFH1ObjectDictionary oObjectDictionary)
        {
            Assert.True(oDtm.CreateInstance(DeviceTypeInfo(oDtm)));
            DeviceDriver.CDeviceDriver oDriver = Assert.IsType<DeviceDriver.CDeviceDriver>(oDtm.DeviceDriver);
            Assert.True(oDriver.WaitForOfflineInitialisation(30000));
            oDriver.SetTLOValue("__DDC_ADDONS.0.NODE_ADDRESS", (ushort)0x14, Types.eOnOfflineIdx.NONE);
            oDriver.SetTLOValue("__DDC_ADDONS.0.VFD_TAG", "VFD-1", Types.eOnOfflineIdx.NONE);
            oDriver.SetTLOValue("__DDC_ADDONS.0.PD_TAG", "TT-100", Types.eOnOfflineIdx.NONE);
            CWFFH1Bus oBus = new CWFFH1Bus();
            oBus.AddDevice(new CWFFH1Device(0x14, "TT-100", "0012340001-VLX-0001", "VFD-1") { ObjectDictionary = oObjectDictionary });
            Assert.True(oDtm.SetCommunication(oBus));
            Assert.True(oDtm.Connect());
            return oDriver;
        }
    }
}
