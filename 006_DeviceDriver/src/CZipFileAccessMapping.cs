/*
 * Resolves library and mapping file locations. The mapping XML, library, dictionary and DD paths
 * are static and built from the current directory when the class is first used. Library files are
 * looked up by index in _alAvailableLibraries and joined to the lib folder.
 */
#region File details
#endregion
using System;
using System.Collections;

using Microsoft.Win32;
using CoDIA.Infrastructure.Logging;
using CoDIA.Infrastructure.DesignByContract;

namespace DeviceDriver
{
    public partial class CZipFileAccessMapping
    {
        private  static Hashtable _htEDDToZipFileMapping    = null;
        /// <summary>
        /// Built with Path.Combine and a forward-slash relative part, while the folder paths below
        /// are concatenated with backslashes.
        /// </summary>
        private  static string    _strMappingFilename       = System.IO.Path.Combine(Environment.CurrentDirectory, @"config/UDMapping.xml");
        private  static string _strXMLElementName            = @"EDD";
        private  static string _strXMLAttrFolderName         = @"Folder";
        private  static string _LibPath                      = Environment.CurrentDirectory + @"\lib";
        private  static ArrayList _alAvailableLibraries      = null;
        private  static string _strDictionaryFolder          = Environment.CurrentDirectory + @"\Dictionary";
        private  static string _strDDFolder                  = Environment.CurrentDirectory + @"\DD";


        /// <summary>
        /// Reads the pointer as a null-terminated 8-bit string before using the string overload.
        /// </summary>
        public unsafe string GetLibraryFileName(sbyte *path)
        {
            return GetLibraryFileName(new string(path));
        }
        public string GetLibraryFile(int number)
        {
            // number is a zero-based index into _alAvailableLibraries, which must already be
            // filled; the entry is joined onto the lib folder.
            return System.IO.Path.Combine(_LibPath, _alAvailableLibraries[number] as string);
        }

        public int GetLibraryFilesCount()
        {
            // Requires _alAvailableLibraries to be filled, because it starts as null.
            return _alAvailableLibraries.Count;
        }
    } // CZipFileAccessMapping

} // namespace DeviceDriver
