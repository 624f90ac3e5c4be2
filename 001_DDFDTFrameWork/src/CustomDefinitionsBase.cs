using System;
using DeviceDriverAccess;
using System.Configuration.Install;
using System.Reflection;
using CodeWrights.Tracer;
#if XPD
using SydaTec.DDSDK1Manager;
#endif

namespace DDFDTFrameWork
{
    /// <summary>
    ///     This class contains constants and methods that individualize the DTM for each Device Type.
    /// </summary>
    public class CustomDefinitionsBase
    {
        #region Configuration

        public const string DTM_CONFIG_FILE = "";
        public const string DTM_CONFIG_SCHEMA = "";
        public const string XML_NAME_ATTRIB_NAME = "name";
        public const string XML_VALUE_ATTRIB_NAME = "value";
        public const string XML_TAG_SETTING = "Setting";
        public const string XML_TAG_DTM_VERSION = "DtmVersion";
        public const string XML_TAG_DTM_DATE = "DtmDate";
        public const string XML_TAG_DEVICE_VERSION = "DeviceTypeVersion";
        public const string XML_TAG_CUSTOMDEVICENAME = "UseCustomDeviceName";

        #endregion

        #region Audit Trail Settings
        public const bool ENABLE_AUDIT_TRAIL_LOG = false;

        #endregion

        #region DDSystemTime Parametrization
        public const bool USE_UTC_TIME_FOR_DEVICE = false;
        public const bool USE_CURRENT_CENTURY_FOR_DEVICE = false;

        #endregion

        /// <summary>
        /// This method allows for overriding/changing the assembly path according to the Device Type Catalog entry. 
        /// Modify the contents of the method if an alternate directory is required for the particular device type
        /// </summary>
        /// <param name="assemblyPath">Assembly path of the related device type</param>
        /// <returns>modified assembly path specific to the device type</returns>
        public static string OverrideDeviceTypeAssemblyPath(string assemblyPath)
        {
            return assemblyPath;
        }

       

        /// <summary>
        /// For each device type the device name and the device type information can be customized by imlementing this function
        /// </summary>
        /// <param name="pDeviceType">DeviceType object for usage to generate the device name.</param>
        /// <param name="strDeviceName">Name of the device given back by the DTM. It is used as bitmap tag by some hosts.</param>
        /// <param name="strDeviceTypeInformation">Device type information given back by the DTM.</param>
        /// <returns>true if device name and information is customized, otherwise false</returns>
        public static bool GenerateCustomDeviceName(IDeviceType pDeviceType, ref string strDeviceName, ref string strDeviceTypeInformation)
        {
            return false;
        }
    }
}
