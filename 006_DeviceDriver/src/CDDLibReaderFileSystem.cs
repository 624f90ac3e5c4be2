namespace DeviceDriver
{
    using System;
    using System.Collections;
    using System.IO;
    using CoDIA.Infrastructure.Logging;
    using DeviceDriverAccess;

    /// <summary>
    /// Reads information about ff devices from a filesystem located DD repository.
    /// </summary>
    public partial class CDDLibReaderFileSystem
    {
        /// <summary>The path to the 'DDLibrary' folder</summary>
        private string _PathToDDs;

        /// <summary>Configuration settings values (cache).</summary>
        private Hashtable _ConfigurationSettingValues;

        /// <summary>The xml schema of the file containing the version number of the Dtm.</summary>
        private static string DTM_VERSION_CONFIG_SCHEMA;

        /// <summary>The name of the file containing the version number of the Dtm.</summary>
        private static string DTM_VERSION_CONFIG_FILE;

        /// <summary>XML Tag of configuration element.</summary>
        private static string XML_TAG_CONFIGURATION;

        /// <summary>XML Tag of setting element.</summary>
        private static string XML_TAG_SETTING;

        /// <summary>XML Tag manufacturer id</summary>
        private static string XML_TAG_MANUFACTURER;

        /// <summary>XML Tag of the Dtm Version.</summary>
        private static string XML_TAG_DTM_VERSION;

        /// <summary>XML Tag of the Dtm Date.</summary>
        private static string XML_TAG_DTM_DATE;

        /// <summary>XML Tag device id</summary>
        private static string XML_TAG_DEVICE_TYPE;

        /// <summary>XML Tag device revision</summary>
        private static string XML_TAG_DEVICE_REVISION;

        /// <summary>XML Tag dd revision</summary>
        private static string XML_TAG_DD_REVISION;

        /// <summary>XML Tag device version</summary>
        private static string XML_TAG_DEVICE_VERSION;

        /// <summary>XML Tag of the device revision date.</summary>
        private static string XML_TAG_DEVICE_DATE;

        /// <summary>XML Tag of the First SOD Index.</summary>
        private static string XML_TAG_FIRST_INX_SOD;

        /// <summary>XML Attribute name</summary>
        private static string XML_ATTRIBUTE_NAME;

        /// <summary>XML Attribute value</summary>
        private static string XML_ATTRIBUTE_VALUE;

        /// <summary>XML Attribute id</summary>
        private static string XML_ATTRIBUTE_ID;

        /// <summary>
        /// Configuration values are loaded eagerly, so construction touches the file system.
        /// </summary>
        public CDDLibReaderFileSystem(string pathToDDs)
        {
            this._PathToDDs = pathToDDs;
            this._ConfigurationSettingValues = new Hashtable();

            this.LoadConfigurationValues();
        }

        /// <summary>
        /// Returns null when dtInfo is null, when no CFF path is found, or when the file cannot be
        /// opened.
        /// </summary>
        public string GetVFDTag(IDeviceType dtInfo)
        {
            if (dtInfo == null)
            {
                return null;
            }
            string VfdTag = null;
            Stream infoFile = null;
            try
            {
                String cffFilePath = this.GetCFFFilePath(dtInfo);
                if (cffFilePath == null)
                {
                    return null;
                }
                infoFile = this.OpenFileStream(cffFilePath);
                if (infoFile == null)
                {
                    return null;
                }
                VfdTag = ReadVfdTagFromCff(infoFile);
            }
            finally
            {
                if (infoFile != null)
                {
                    infoFile.Close();
                }
            }

            return VfdTag;
        }

        /// <summary>
        /// Gathers all available device types from the ddRepository.
        /// </summary>
        /// <returns>A list of device types.</returns>
        public IEnumerable GetDeviceTypes()
        {
            // Build a list of all device/manufacturer/... combis
            ArrayList deviceTypes = new ArrayList();

            // Enumerates manufacturer, then device id, then revision pairs found in the
            // repository.
            uint[] manIDs = GetManufacturerIDs();

            for (int mix = 0; mix < manIDs.Length; mix++)
            {
                uint[] devIDs = GetDeviceIDs(manIDs[mix]);

                for (int dix = 0; dix < devIDs.Length; dix++)
                {
                    uint[] devRevs = GetDeviceRevisions(manIDs[mix], devIDs[dix]);

                    // After filtering, the array holds flat pairs in the order device revision, dd
                    // revision, so the loop steps by 2. An odd length would throw on rix + 1, and
                    // that exception is caught and logged per item.
                    devRevs = this.RemoveAllButNewestDdRevision(devRevs);
                    // devRevs is now a list of pairs ddRev, devRev

                    for (int rix = 0; rix < devRevs.Length; rix += 2)
                    {
                        try
                        {
                            IDeviceType dt = this.GetDeviceType(manIDs[mix], devIDs[dix], devRevs[rix], devRevs[rix + 1]);
                            if (dt != null)
                            {
                                deviceTypes.Add(dt);
                            }
                            else
                            {
                                object[] arguments = new object[] { manIDs[mix], devIDs[dix], devRevs[rix], devRevs[rix + 1] };
                                Log.Error(this, String.Format("CDDLibReaderFileSystem::GetDeviceTypes():Error fetching information about [manId:{0}, devId:{1}, devRev:{2}, ddRev:{3}]", arguments));
                            }
                        }
                        catch (Exception ex)
                        {
                            // One failing device type is logged and skipped, so it does not abort
                            // the whole list.
                            Log.Error(this, ex.Message);
                        }
                    }
                }
            }

            return deviceTypes;
        }

        /// <summary>
        /// Returns null on null input, when no CFF file exists, when the file cannot be opened, or
        /// when it holds no block definitions.
        /// </summary>
        public ArrayList GetBlockInfos(IDeviceType dtInfo)
        {
            ArrayList blockInfos = null;
            Stream infoFile = null;
            if (dtInfo == null)
            {
                return null;
            }
            try
            {
                String cffFilePath = this.GetCFFFilePath(dtInfo);
                if (cffFilePath == null)
                {
                    return null;
                }
                infoFile = this.OpenFileStream(cffFilePath);
                if (infoFile == null)
                {
                    return null;
                }
                blockInfos = this.ReadBlockInfosFromCff(infoFile);
                if (null == blockInfos)
                {
                    Log.Error(this, string.Format("GetBlockInfos(): The file '{0}' contains no CFF block definitions", cffFilePath));
                }
            }
            finally
            {
                if (infoFile != null)
                {
                    infoFile.Close();
                }
            }

            return blockInfos;
        }

        /// <summary>
        /// Fetches a device type-object from the repository (implicit device type).
        /// </summary>
        /// <returns>A device type-object.</returns>
        private IDeviceType GetDeviceType(uint manufacturerID, uint deviceID, uint deviceRevision, uint ddRevision)
        {
            // Only the four identifying ids are set here; the rest is filled from the CFF file.
            CDeviceTypeInformation deviceTypeInfo = new CDeviceTypeInformation();
            Stream infoFile = null;

            deviceTypeInfo.ManufacturerId = manufacturerID;
            deviceTypeInfo.DeviceTypeId = deviceID;
            deviceTypeInfo.DeviceRevisionId = deviceRevision;
            deviceTypeInfo.DDRevisionId = ddRevision;
            CDeviceTypeInformation info = null;

            String cffFilePath = this.GetCFFFilePath(deviceTypeInfo);
            if (cffFilePath == null)
            {
                return null;
            }

            try
            {
                infoFile = this.OpenFileStream(cffFilePath);
                // Returns null unless the CFF parse succeeds, so a partially filled object is
                // never returned.
                if (this.FillDeviceTypeInformationFromCff(deviceTypeInfo, infoFile))
                {
                    info = deviceTypeInfo;
                }
            }
            finally
            {
                if (infoFile != null)
                {
                    infoFile.Close();
                }
            }

            return info;
        }

        /// <summary>
        /// Get the value of key in the cff file
        /// </summary>
        private string GetValueFromCff(StreamReader cffReader, string key)
        {
            // Uses the empty string as the default when the key is missing.
            return this.GetValueFromCff(cffReader, key, String.Empty);
        }
    }
}
