/*
 * Reads the DD library on disk in four ways. It lists manufacturer and device type folders, and it
 * finds a device type's revision files by their hex name prefix. It parses CFF files into sections
 * of keys and values, which become block descriptions, device type information and symbol tables.
 * Every CFF reader goes through ReadCffSections, which rewinds the stream first, so one stream can
 * be parsed several times. Configuration values come from an XML file next to or above the library
 * folder and go into _ConfigurationSettingValues, which GetConfigurationValue reads back. Folder
 * and file names hold hex numbers, while CFF values are hex with a 0x prefix or decimal.
 */
namespace DeviceDriver
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.IO;
    using System.Xml;
    using CoDIA.Infrastructure.Logging;
    using DeviceDriverAccess;

    /// <summary>
    /// The DD library is laid out as &lt;library&gt;/&lt;manufacturer, 6 hex digits&gt;/&lt;device type,
    /// 4 hex digits&gt;/ with the files of each revision named by device revision and DD revision
    /// (2 hex digits each), e.g. 000123/0001/0101.cff. CFF files are INI-like text: [sections]
    /// with "key = value" lines.
    /// </summary>
    public partial class CDDLibReaderFileSystem
    {
        /// <summary>
        /// Search patterns for the two kinds of revision file; GetRevisionFile takes either one.
        /// </summary>
        private const string _CffSearchPattern = "*.cff";
        private const string _SymSearchPattern = "*.sym";

        /// <summary>
        /// Sets the file names and XML tag and attribute names that the configuration reader uses.
        /// </summary>
        static CDDLibReaderFileSystem()
        {
            DTM_VERSION_CONFIG_SCHEMA = "DTM-Configuration.xsd";
            DTM_VERSION_CONFIG_FILE = "DTM-Configuration.xml";
            XML_TAG_CONFIGURATION = "Configuration";
            XML_TAG_SETTING = "Setting";
            XML_TAG_MANUFACTURER = "ManufacturerID";
            XML_TAG_DTM_VERSION = "DtmVersion";
            XML_TAG_DTM_DATE = "DtmDate";
            XML_TAG_DEVICE_TYPE = "DeviceType";
            XML_TAG_DEVICE_REVISION = "DeviceRevision";
            XML_TAG_DD_REVISION = "DDRevision";
            XML_TAG_DEVICE_VERSION = "DeviceVersion";
            XML_TAG_DEVICE_DATE = "DeviceDate";
            XML_TAG_FIRST_INX_SOD = "FirstIndexSOD";
            XML_ATTRIBUTE_NAME = "name";
            XML_ATTRIBUTE_VALUE = "value";
            XML_ATTRIBUTE_ID = "id";
        }

        #region configuration

        /// <summary>
        /// Reads the settings of the configuration file in the library folder or its parent
        /// (Setting elements with name and value attributes); none if there is no file.
        /// </summary>
        private void LoadConfigurationValues()
        {
            // Without a library path there is nothing to search, and the settings stay as they
            // are.
            if (_PathToDDs == null)
            {
                return;
            }
            // The two candidates are tried in order: the library folder itself, then its parent.
            // The trailing separator is trimmed so that the parent really is one level up; where
            // there is no parent, the library folder is used again.
            string[] candidates = { Path.Combine(_PathToDDs, DTM_VERSION_CONFIG_FILE), Path.Combine(Path.GetDirectoryName(Path.GetFullPath(_PathToDDs).TrimEnd(Path.DirectorySeparatorChar)) ?? _PathToDDs, DTM_VERSION_CONFIG_FILE) };
            foreach (string file in candidates)
            {
                if (!File.Exists(file))
                {
                    continue;
                }
                try
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(file);
                    // Each Setting element maps its name attribute to its value attribute; a
                    // repeated name keeps the last value.
                    foreach (XmlElement setting in document.GetElementsByTagName(XML_TAG_SETTING))
                    {
                        _ConfigurationSettingValues[setting.GetAttribute(XML_ATTRIBUTE_NAME)] = setting.GetAttribute(XML_ATTRIBUTE_VALUE);
                    }
                    // These three tags are read after the Setting elements, so the text of their
                    // first element overrides a Setting of the same name.
                    foreach (string tag in new string[] { XML_TAG_DTM_VERSION, XML_TAG_DTM_DATE, XML_TAG_FIRST_INX_SOD })
                    {
                        XmlNodeList nodes = document.GetElementsByTagName(tag);
                        if (nodes.Count > 0)
                        {
                            _ConfigurationSettingValues[tag] = nodes[0].InnerText;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(this, "Cannot read " + file, ex);
                }
                // Only the first existing file is used, even if reading it failed.
                return;
            }
        }

        /// <summary>A configuration value (e.g. "FirstIndexSOD"), or null.</summary>
        public string GetConfigurationValue(string name)
        {
            // A missing name, or a value that is not a string, gives null.
            return _ConfigurationSettingValues[name] as string;
        }

        #endregion

        #region library layout

        /// <summary>
        /// Keeps folder names of exactly the given number of hex digits and returns their values
        /// sorted ascending. With 6 digits, "000123" gives 0x123 (291), while "123" or "00012G" is
        /// skipped.
        /// </summary>
        private static uint[] HexNames(string[] paths, int digits)
        {
            ArrayList values = new ArrayList();
            foreach (string path in paths)
            {
                string name = Path.GetFileName(path);
                uint value;
                if (name.Length == digits && uint.TryParse(name, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    values.Add(value);
                }
            }
            values.Sort();
            return (uint[])values.ToArray(typeof(uint));
        }

        private string GetDeviceFolder(uint manufacturerId, uint deviceTypeId)
        {
            // Ids are formatted as upper-case hex with leading zeros: manufacturer 0x123 and type
            // 1 give <library>/000123/0001. An id too large for the width just gets more digits.
            return Path.Combine(Path.Combine(_PathToDDs, manufacturerId.ToString("X6")), deviceTypeId.ToString("X4"));
        }

        private uint[] GetManufacturerIDs()
        {
            // A missing library folder gives an empty list instead of an exception.
            return Directory.Exists(_PathToDDs) ? HexNames(Directory.GetDirectories(_PathToDDs), 6) : new uint[0];
        }

        private uint[] GetDeviceIDs(uint manufacturerId)
        {
            string folder = Path.Combine(_PathToDDs, manufacturerId.ToString("X6"));
            return Directory.Exists(folder) ? HexNames(Directory.GetDirectories(folder), 4) : new uint[0];
        }

        /// <summary>Pairs (device revision, DD revision) of the CFF files of a device type.</summary>
        private uint[] GetDeviceRevisions(uint manufacturerId, uint deviceTypeId)
        {
            // The result is flat: even positions hold device revisions and each odd position holds
            // the DD revision that follows it, in file-name order.
            ArrayList pairs = new ArrayList();
            string folder = GetDeviceFolder(manufacturerId, deviceTypeId);
            if (Directory.Exists(folder))
            {
                string[] files = Directory.GetFiles(folder, _CffSearchPattern);
                Array.Sort(files, StringComparer.OrdinalIgnoreCase);
                foreach (string file in files)
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    uint devRev, ddRev;
                    // Only the first four characters count, so "0A02.cff" and "0A02_x.cff" both
                    // give device revision 10 and DD revision 2; shorter or non-hex names are
                    // skipped.
                    if (name.Length >= 4
                        && uint.TryParse(name.Substring(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out devRev)
                        && uint.TryParse(name.Substring(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ddRev))
                    {
                        pairs.Add(devRev);
                        pairs.Add(ddRev);
                    }
                }
            }
            return (uint[])pairs.ToArray(typeof(uint));
        }

        /// <summary>Keeps, for each device revision, only the pair with the newest DD revision.</summary>
        private uint[] RemoveAllButNewestDdRevision(uint[] revisionPairs)
        {
            // Keyed by device revision, so the result comes out sorted by it; each value is the
            // largest DD revision seen for that key.
            SortedList newest = new SortedList();
            // The i + 1 < Length test drops a trailing unpaired value; for example, [1,1, 1,3,
            // 2,1] gives [1,3, 2,1].
            for (int i = 0; i + 1 < revisionPairs.Length; i += 2)
            {
                object known = newest[revisionPairs[i]];
                // The SortedList gives null for a device revision not seen yet; otherwise the
                // stored boxed uint is compared.
                if (known == null || (uint)known < revisionPairs[i + 1])
                {
                    newest[revisionPairs[i]] = revisionPairs[i + 1];
                }
            }
            ArrayList result = new ArrayList();
            foreach (DictionaryEntry entry in newest)
            {
                result.Add(entry.Key);
                result.Add(entry.Value);
            }
            return (uint[])result.ToArray(typeof(uint));
        }

        /// <summary>
        /// The CFF file of the device type: the newest file named by its device and DD revision,
        /// or null.
        /// </summary>
        private string GetCFFFilePath(IDeviceType dtInfo)
        {
            return GetRevisionFile(dtInfo, _CffSearchPattern);
        }

        private string GetRevisionFile(IDeviceType dtInfo, string searchPattern)
        {
            if (_PathToDDs == null)
            {
                return null;
            }
            string folder = GetDeviceFolder(dtInfo.ManufacturerId, dtInfo.DeviceTypeId);
            if (!Directory.Exists(folder))
            {
                return null;
            }
            // Both revisions become two hex digits each: device revision 1 and DD revision 2 give
            // "0102".
            string prefix = string.Format("{0:X2}{1:X2}", dtInfo.DeviceRevisionId, dtInfo.DDRevisionId);
            string found = null;
            foreach (string file in Directory.GetFiles(folder, searchPattern))
            {
                // Any file starting with the prefix matches. Of several, the one with the greatest
                // full path (ordinal, ignoring case) wins, so 0102a.cff beats 0102.cff.
                if (Path.GetFileName(file).StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                    && (found == null || string.Compare(file, found, StringComparison.OrdinalIgnoreCase) > 0))
                {
                    found = file;
                }
            }
            return found;
        }

        /// <summary>
        /// Opens the file for reading while letting others read it too; a failure is logged and
        /// returns null, so callers must check.
        /// </summary>
        private Stream OpenFileStream(string path)
        {
            try
            {
                return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception ex)
            {
                Log.Error(this, "Cannot open " + path, ex);
                return null;
            }
        }

        #endregion

        #region CFF parsing

        /// <summary>All sections of a CFF: section name to (key to value), case-insensitive.</summary>
        private static ArrayList ReadCffSections(Stream cffStream)
        {
            ArrayList sections = new ArrayList();
            // Rewinds first, so every parse sees the whole file whatever earlier reads consumed;
            // the stream must therefore be seekable.
            cffStream.Seek(0, SeekOrigin.Begin);
            StreamReader reader = new StreamReader(cffStream);
            Hashtable current = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                // Everything from the first ';' on is dropped, inside quotes as well.
                int comment = line.IndexOf(';');
                if (comment >= 0)
                {
                    line = line.Substring(0, comment).Trim();
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = new Hashtable(StringComparer.OrdinalIgnoreCase);
                    // The section's name is kept under the key "[" in its own table; lines before
                    // the first section are ignored.
                    current["["] = line.Substring(1, line.Length - 2).Trim();
                    sections.Add(current);
                }
                else if (current != null && line.IndexOf('=') > 0)
                {
                    // Only a '=' with at least one character before it makes a pair. The key is
                    // trimmed; the value is trimmed and stripped of surrounding quotes. A repeated
                    // key keeps its last value.
                    int eq = line.IndexOf('=');
                    current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Trim('"');
                }
            }
            return sections;
        }

        /// <summary>
        /// A "0x" prefix means hex, otherwise decimal. Null, non-string or unparsable text and
        /// negative numbers all give 0. For example, "0x1A" gives 26 and " 12 " gives 12.
        /// </summary>
        private static uint ParseNumber(object text)
        {
            string value = (text as string ?? string.Empty).Trim();
            uint result;
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return uint.TryParse(value.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result) ? result : 0;
            }
            return uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        /// <summary>The value of the first "key = value" line of the key (in any section), or the default.</summary>
        private string GetValueFromCff(StreamReader cffReader, string key, string defaultValue)
        {
            // Parses the reader's underlying stream afresh from its start, searching sections in
            // file order; the reader's own buffer is not used.
            foreach (Hashtable section in ReadCffSections(cffReader.BaseStream))
            {
                if (section.ContainsKey(key))
                {
                    return (string)section[key];
                }
            }
            return defaultValue;
        }

        /// <summary>The VFD tag of the function block VFD (key VFD_Tag), or null.</summary>
        private string ReadVfdTagFromCff(Stream cffStream)
        {
            string tag = GetValueFromCff(new StreamReader(cffStream), "VFD_Tag", null);
            // An empty value is treated like a missing one.
            return (tag == null || tag.Length == 0) ? null : tag;
        }

        /// <summary>
        /// The blocks of the CFF's [VFD n Resource/Transducer/Function Block m] sections, sorted by
        /// start index; null if there are none.
        /// </summary>
        private ArrayList ReadBlockInfosFromCff(Stream cffStream)
        {
            ArrayList blockInfos = new ArrayList();
            // One running counter per block type, so each block gets its number within its type in
            // file order.
            ushort[] typeCounts = new ushort[3];
            foreach (Hashtable section in ReadCffSections(cffStream))
            {
                // Matching ignores case in the section name and checks resource, then transducer,
                // then function block; "VFD 2 Function Block 3" is a function block.
                string name = ((string)section["["]).ToLowerInvariant();
                short type = name.Contains("resource block") ? CFFDeviceBlockInfo.BlockTypeResource
                    : name.Contains("transducer block") ? CFFDeviceBlockInfo.BlockTypeTransducer
                    : name.Contains("function block") ? CFFDeviceBlockInfo.BlockTypeFunction : (short)-1;
                // Sections of other kinds, or without Block_Index, are skipped. Other missing keys
                // parse as 0, and a missing Block_Tag stays null.
                if (type < 0 || !section.ContainsKey("Block_Index"))
                {
                    continue;
                }
                blockInfos.Add(new CFFDeviceBlockInfo(section["Block_Tag"] as string, (ushort)type, typeCounts[type]++,
                    (ushort)ParseNumber(section["Block_Index"]), ParseNumber(section["DD_Member"]), ParseNumber(section["DD_Item"]),
                    (ushort)ParseNumber(section["DD_Revision"]), (ushort)ParseNumber(section["Profile"]), (ushort)ParseNumber(section["Profile_Revision"]),
                    (ushort)ParseNumber(section["Num_Of_Parms"]), (ushort)ParseNumber(section["Views_Index"]),
                    (byte)ParseNumber(section["Number_View_3"]), (byte)ParseNumber(section["Number_View_4"])));
            }
            if (blockInfos.Count == 0)
            {
                return null;
            }
            // Sorted by CFFDeviceBlockInfo's own comparison.
            blockInfos.Sort();
            return blockInfos;
        }

        /// <summary>
        /// Fills the description of a device type from its CFF ([Device Header] and the VFD
        /// sections); false if the CFF's identity differs from the device type's.
        /// </summary>
        private bool FillDeviceTypeInformationFromCff(CDeviceTypeInformation deviceTypeInfo, Stream cffStream)
        {
            // All sections are flattened into one table in which the first occurrence of a key in
            // file order wins.
            Hashtable values = new Hashtable(StringComparer.OrdinalIgnoreCase);
            foreach (Hashtable section in ReadCffSections(cffStream))
            {
                foreach (DictionaryEntry entry in section)
                {
                    if (!values.ContainsKey(entry.Key))
                    {
                        values[entry.Key] = entry.Value;
                    }
                }
            }
            // Manufacturer, device type and device revision must match, and missing keys parse as
            // 0; the DD revision is not compared.
            if (ParseNumber(values["ManufacturerID"]) != deviceTypeInfo.ManufacturerId
                || ParseNumber(values["DeviceType"]) != deviceTypeInfo.DeviceTypeId
                || ParseNumber(values["DeviceRevision"]) != deviceTypeInfo.DeviceRevisionId)
            {
                return false;
            }
            deviceTypeInfo.VendorName = values["VendorName"] as string;
            deviceTypeInfo.DeviceName = values["ModelName"] as string;
            deviceTypeInfo.Information = values["Description"] as string;
            // Revisions are written in decimal: device revision 1 and DD revision 2 give "1/2".
            deviceTypeInfo.DeviceTypeVersion = string.Format("{0}/{1}", deviceTypeInfo.DeviceRevisionId, deviceTypeInfo.DDRevisionId);
            DateTime fileDate;
            string date = values["FileDate"] as string;
            // Spaces are removed before parsing, so a date with spaces after the commas still
            // matches; a missing or unparsable date leaves CompileDate unchanged.
            if (date != null && DateTime.TryParseExact(date.Replace(" ", string.Empty), new string[] { "yyyy,MM,dd", "yyyy,M,d", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out fileDate))
            {
                deviceTypeInfo.CompileDate = fileDate;
            }
            return true;
        }

        #endregion

        #region symbols

        /// <summary>
        /// Reads the DD's symbol file (lines "kind name id"); null if it is missing.
        /// </summary>
        public CSymbolicNames LoadSymbolicNames(CDeviceDriver deviceDriver)
        {
            // The driver serves as the device type here, so the .sym file is picked by the same
            // revision prefix as the CFF.
            string path = GetRevisionFile(deviceDriver, _SymSearchPattern);
            if (path == null)
            {
                Log.Error(this, "No symbol file for the device type.");
                return null;
            }
            CSymbolicNames symbolicNames = new CSymbolicNames();
            foreach (string line in File.ReadAllLines(path))
            {
                // Lines with fewer than three space- or tab-separated tokens are skipped; tokens
                // after the third are ignored.
                string[] tokens = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length < 3)
                {
                    continue;
                }
                enDDSymbolKind kind;
                try
                {
                    // Hyphens and underscores are removed and case is ignored before the kind is
                    // matched; an unknown kind becomes Other instead of dropping the line.
                    kind = (enDDSymbolKind)Enum.Parse(typeof(enDDSymbolKind), tokens[0].Replace("-", string.Empty).Replace("_", string.Empty), true);
                }
                catch (ArgumentException)
                {
                    kind = enDDSymbolKind.Other;
                }
                // The id goes through ParseNumber, so it may be decimal or 0x hex; an unparsable
                // id becomes 0.
                symbolicNames.AddSymbol(new SDDSymbol(ParseNumber(tokens[2]), kind, tokens[1]));
            }
            return symbolicNames;
        }

        #endregion
    }
}
