using System;
using DeviceDriverAccess;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using CodeWrights.Tracer;
#if XPD
using SydaTec.DDSDK1Manager;
#endif


namespace DDFDTFrameWork
{
    /// <summary>
    ///     This class contains constants and methods that individualize the DTM for each Device Type.
    /// </summary>
    [ComVisible(false)]
    public class CustomDefinitions : CustomDefinitionsBase
    {
        #region DTM Definitions

        // The Assembly Key File used
        public const string ASSEMBLY_KEY_FILE = @"..\..\iDTMFF_DDFDTFramework_WELVAZA.snk";
        public const string DTM_CLASSID = "1CBC32AB-52FB-46c9-A506-DB7CC586C8D2";
        public const string DTM_PROGID = "DDFDTFrameWork.DTMFF_WELVAZA";

        // The DTM Name shown in the hosts
        public const string DTM_NAME = "DTM-FOUNDATION fieldbus";
        // The Vendor Name shown in the hosts
        public const string DTM_VENDOR_NAME = "Velledex";
        // The prefix for the default DTM-instance name = Device Name
        public const string DTM_DEVICENAME_PREFIX = "";
        // The suffix for the default DTM-instance name = Device Name
        public const string DTM_DEVICENAME_SUFFIX = " Rev ";
        // The additionnal string for the default DTM-instance name = Device Name
        public const string DTM_DEVICENAME_ADDITION = "";
        // The suffix for the Vendor-instance name
        public const string DTM_VENDORNAME_SUFFIX = "";
        // The Unlicenced DTM Name shown in the hosts
        public const string DTM_UNLICENSED_NAME = "FOUNDATION fieldbus not licensed";
        // The Unliced VendorName
        public const string DTM_UNLICENSED_VENDOR_NAME = "Velledex";

        #endregion

        #region License Settings
        /// DeveloperKey to get a license - The name is used in the license manager as the product.
        public const string DTM_LICENSE_DEVELOPERKEY = "iDTM-FF_WELVAZA";
        #endregion

        #region GUI DTM setup

        // The ProgID of the DTMContainer handling the GUI
        public const string DTM_GUICONTAINER_PROGID = "CWGUICONTAINER.iDTMGUIContainer";
        // The ClassID of the DTMContainer handling the GUI
        public const string DTM_GUICONTAINER_CLASSID = "2C64BCAE-AC10-4f0f-B5BA-719A7AC93ABF";
        // The ProgID of the GUI
        public const string DTM_GUI_PROGID = "iDTM.FF.SDKMODULE.EDDUI.WELVAZA";

        #endregion

        #region AboutBoxSetup

        // The ProgID of the AboutBox
        public const string DTM_ABOUTBOX_PROGID = "CodeWrights.AboutBox.CiDTMFF_WELVAZA_AboutBox";

        #endregion

        #region Device Type Information Setup
        public const string DTM_DEVICETYPEINFORMATION_SUFFIX = "";
        #endregion

        #region Configuration

        public const string DTM_CONFIG_FILE = @"DT_DTMFF_WELVAZA\DT_DTMFF_WELVAZA\DTM-Configuration.xml";
        public const string DTM_CONFIG_SCHEMA = @"DT_DTMFF_WELVAZA\DT_DTMFF_WELVAZA\DTM-Configuration.xsd";

        #endregion


        /// <summary>
        /// For each device type the device name and the device type information can be customized by imlementing this function
        /// </summary>
        /// <param name="pDeviceType">DeviceType object for usage to generate the device name.</param>
        /// <param name="strDeviceName">Name of the device given back by the DTM. It is used as bitmap tag by some hosts.</param>
        /// <param name="strDeviceTypeInformation">Device type information given back by the DTM.</param>
        /// <returns>true if device name and information is customized, otherwise false</returns>
        public static bool GenerateCustomDeviceName(IDeviceType pDeviceType, ref string strDeviceName, ref string strDeviceTypeInformation)
        {
            string NAME_VERSION_SEPERATOR = ".";
            string VERSION_CLASS_SEPERATOR = " ";

           string sClassificationName = pDeviceType.ClassificationName;
            string prefix = " v";
            if ((sClassificationName == "Unknown")) sClassificationName = "";
            strDeviceName = pDeviceType.DeviceName + prefix + pDeviceType.DeviceRevisionId + NAME_VERSION_SEPERATOR + pDeviceType.DDRevisionId + VERSION_CLASS_SEPERATOR + sClassificationName;
            


            strDeviceTypeInformation = pDeviceType.Information;
            return true;
        }
    }
}
