/*
 * Reads settings from one XML configuration file in a given folder through a single shared
 * instance. Each public method opens the file again and walks it with a forward-only reader that
 * has external resolution turned off. It then takes the text of elements with one name, matched
 * case-insensitively. If the file is missing or reading throws, a method returns what it had
 * gathered so far, or its default.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace Common
{
    public class BlockedParams
    {
        /// <summary>
        /// Shared instance, created on the first CreateInstance call and kept for the life of the
        /// process.
        /// </summary>
        private static BlockedParams instance;
        private FileStream fs = null;
        private XmlDocument xmlDoc = null;
        /// <summary>
        /// Full path of the configuration file; fixed when the instance is built.
        /// </summary>
        private string strFilename = string.Empty;

        private BlockedParams(string path)
        {
            strFilename = Path.Combine(path, "DTM-GUI-Configuration.xml");
            xmlDoc = new System.Xml.XmlDocument();
        }
        /// <summary>
        /// Only the first call's path is used; later calls return the existing instance whatever
        /// path they pass.
        /// </summary>
        public static BlockedParams CreateInstance(string path)
        {
            if (instance == null)
                instance = new BlockedParams(path);

            return instance;
        }

        /// <summary>
        /// Builds a colon-joined string from every "parameter" element, and every end tag the loop
        /// sees adds a colon. For an indented file whose root holds parameters A and B, the trace
        /// gives ":A:B:".
        /// </summary>
        public string BlockParameters()
        {
            string strData = string.Empty;

            try
            {

                // Without the file the result is an empty string.
                if (File.Exists(strFilename))
                {
                    fs = new FileStream(strFilename, FileMode.Open, FileAccess.Read);
                    XmlTextReader r = new XmlTextReader(fs);
                    // A null resolver keeps the reader from loading external DTDs or entities.
                    r.XmlResolver = null;

                    while (r.Read())
                    {
                        switch (r.NodeType)
                        {
                            case XmlNodeType.Element:
                                if (r.MoveToContent() == XmlNodeType.Element && r.Name.ToLower() == "parameter")
                                {
                                    // ReadElementString consumes this element's end tag, so no
                                    // colon is added for it here. It also leaves the reader on the
                                    // following node, which the next Read then passes over.
                                    strData += ":" + r.ReadElementString();
                                }

                                break;
                            case XmlNodeType.EndElement:
                                strData += ":";
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return strData;
        }

        /// <summary>
        /// Returns the integer in the last "writesetting" element, or 1 if the file or element is
        /// absent.
        /// </summary>
        public int WriteInvalid()
        {
            int retValue = 1;

            try
            {

                if (File.Exists(strFilename))
                {
                    fs = new FileStream(strFilename, FileMode.Open, FileAccess.Read);
                    XmlTextReader r = new XmlTextReader(fs);
                    r.XmlResolver = null;

                    while (r.Read())
                    {
                        switch (r.NodeType)
                        {
                            case XmlNodeType.Element:
                                if (r.MoveToContent() == XmlNodeType.Element && r.Name.ToLower() == "writesetting")
                                {
                                    // Text that is not a number throws here; the catch then keeps
                                    // the earlier value. For example, "x" leaves 1 and "0" gives
                                    // 0. Each later match overwrites the earlier one.
                                    retValue = Convert.ToInt16(r.ReadElementString());
                                }

                                break;
                            case XmlNodeType.EndElement:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return retValue;
        }
        /// <summary>
        /// Works like WriteInvalid but reads "ddmenuoverride", with the same default of 1.
        /// </summary>
        public int DDMenuOverride()
        {
            int retValue = 1;

            try
            {

                if (File.Exists(strFilename))
                {
                    fs = new FileStream(strFilename, FileMode.Open, FileAccess.Read);
                    XmlTextReader r = new XmlTextReader(fs);
                    r.XmlResolver = null;

                    while (r.Read())
                    {
                        switch (r.NodeType)
                        {
                            case XmlNodeType.Element:
                                if (r.MoveToContent() == XmlNodeType.Element && r.Name.ToLower() == "ddmenuoverride")
                                {
                                    retValue = Convert.ToInt16(r.ReadElementString());
                                }

                                break;
                            case XmlNodeType.EndElement:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return retValue;
        }

        /// <summary>
        /// Works like WriteInvalid but reads "logsetting", and its default is 0 rather than 1.
        /// </summary>
        public int LogEnable()
        {
            int retValue = 0;

            try
            {

                if (File.Exists(strFilename))
                {
                    fs = new FileStream(strFilename, FileMode.Open, FileAccess.Read);
                    XmlTextReader r = new XmlTextReader(fs);
                    r.XmlResolver = null;

                    while (r.Read())
                    {
                        switch (r.NodeType)
                        {
                            case XmlNodeType.Element:
                                if (r.MoveToContent() == XmlNodeType.Element && r.Name.ToLower() == "logsetting")
                                {
                                    retValue = Convert.ToInt16(r.ReadElementString());
                                }

                                break;
                            case XmlNodeType.EndElement:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return retValue;
        }
    }

}
