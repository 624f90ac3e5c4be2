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
    /// Settings of the device driver: name/value pairs read from the configuration file
    /// (elements with a "name" or "key" attribute and a "value" attribute or text).
    /// </summary>
    public class CConfiguration
    {
        private Hashtable _htSettings = new Hashtable(StringComparer.OrdinalIgnoreCase);

        public CConfiguration()
        {
        }

        /// <summary>Reads the settings of the file; a missing or broken file leaves them empty.</summary>
        public CConfiguration(string strConfigurationFile)
        {
            if (strConfigurationFile == null || !File.Exists(strConfigurationFile))
            {
                return;
            }
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(strConfigurationFile);
                foreach (XmlElement element in document.GetElementsByTagName("*"))
                {
                    string name = element.GetAttribute("name");
                    if (name.Length == 0)
                    {
                        name = element.GetAttribute("key");
                    }
                    if (name.Length > 0)
                    {
                        string value = element.HasAttribute("value") ? element.GetAttribute("value") : element.InnerText;
                        _htSettings[name] = value;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(this, "Cannot read configuration file " + strConfigurationFile, ex);
            }
        }

        /// <summary>The value of a setting, or null if it is not configured.</summary>
        public string GetString(string strKey)
        {
            return _htSettings[strKey] as string;
        }

        public void SetString(string strKey, string strValue)
        {
            _htSettings[strKey] = strValue;
        }
    }
}
