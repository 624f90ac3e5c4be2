#region File details
#endregion

using System;
using System.Collections;
using System.IO;
using System.Xml;
using CoDIA.Infrastructure.Logging;

namespace DeviceDriver
{
    /// <summary>
    /// Maps EDD folders to library zip-files: config/UDMapping.xml lists
    /// &lt;EDD Folder="..."&gt;zip-file name&lt;/EDD&gt; entries; the zip-files lie in the lib folder.
    /// </summary>
    public partial class CZipFileAccessMapping
    {
        public CZipFileAccessMapping(string libPath)
        {
            _htEDDToZipFileMapping = new Hashtable(StringComparer.OrdinalIgnoreCase);
            _alAvailableLibraries = new ArrayList();
            if (File.Exists(_strMappingFilename))
            {
                try
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(_strMappingFilename);
                    foreach (XmlElement element in document.GetElementsByTagName(_strXMLElementName))
                    {
                        string folder = element.GetAttribute(_strXMLAttrFolderName);
                        string zipFile = element.InnerText.Trim();
                        _htEDDToZipFileMapping[folder] = zipFile;
                        if (!_alAvailableLibraries.Contains(zipFile))
                        {
                            _alAvailableLibraries.Add(zipFile);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(this, "Cannot read " + _strMappingFilename, ex);
                }
            }
        }

        /// <summary>
        /// The library zip-file that holds the file of a requested path (by the EDD folder the path
        /// contains), or "" if no mapping applies.
        /// </summary>
        public string GetLibraryFileName(string path)
        {
            if (path == null)
            {
                return "";
            }
            string normalized = path.Replace('\\', '/');
            foreach (DictionaryEntry entry in _htEDDToZipFileMapping)
            {
                string folder = ((string)entry.Key).Replace('\\', '/').Trim('/');
                if (folder.Length > 0 && normalized.IndexOf("/" + folder + "/", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return Path.Combine(_LibPath, (string)entry.Value);
                }
            }
            return "";
        }
    }
}
