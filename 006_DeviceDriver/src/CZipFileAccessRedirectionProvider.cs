namespace DeviceDriver
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Collections;
    using System.IO;
    using ICSharpCode.SharpZipLib.Zip;
    using CoDIA.Infrastructure.Logging;
    using CoDIA.Infrastructure.DesignByContract;

    /// <summary>
    /// Provides CoDIA with a redirection to its C-Runtime library and library files that
    /// are stored in zip files.
    /// </summary>
    /// <remarks>
    /// Every time a file is requested and the file does not exist in under the specified library
    /// path (usually <device install path>\FFLib\DDinfoFiles\DDLibrary) this class tries to find a
    /// zip-file under the specified library zip-file path (<device install path>\FFLib\DDinfoFiles\DDLibraryZip)
    /// that matches the patch name (<device manufacturer id>_<device type id>_<device revision id>_<revision N>.zip)
    /// contains the requested file (path). In this case the requested file will be provided by this class.
    /// </remarks>
    public partial class CZipFileAccessRedirectionProvider
    {
        /// <summary>The zip-filename of the FF-DD library files.</summary>
        private static string _ZipDDFolder;

        /// <summary>The zip-filename of the FF-DD dictionary files.</summary>
        private static string _ZipDictFolder;

        /// <summary>The used zip-file password for FF-DD library files.</summary>
        private static string _ZipLibPassword;

        /// <summary>The used zip-file password for customer FF-DD library files.</summary>
        private static string _CustomZipLibPassword;

        /// <summary>The length of the buffer used to read files from a zip-file.</summary>
        private static int _ReadBufferLength;

        /// <summary>The single instance of this class.</summary>
        private static CZipFileAccessRedirectionProvider _Instance = null;

        /// <summary>The mapping of zip-files.</summary>
        private static CZipFileAccessMapping _zipFileAccessMapping;

        /// <summary>Gets the location of the 'DDLibrary' folder of the current device.</summary>
        /// <remarks>
        /// This is the directory the 'cfcheader.bin' file is located in, together with 'open' and 'control'
        /// crement language files.
        /// </remarks>
        private string _LibPath = null;

        /// <summary>Gets the location prefix for mapping requested paths to this library.</summary>
        /// <remarks>
        /// E.g.: The LibPath is '<device install path>\FFLib\DDLibraryFF'
        /// The zip-files are using the path 'LibraryFF\Cmds\data\xayxxxxx.ddl'. Therefor the path of the
        /// file requested from CoDIA is not matching the zip-file path. To avoid a change in the CoDIA
        /// linkage that uses the fopen redirection the LibPathPrefix is used to correct the faulty path.
        /// The path prefix for this example would be '<device install path>\FFLib'.
        /// </remarks>
        private string _LibPathPrefix = null;

        /// <summary>Compared path to find the mapping prefix.</summary>
        private Regex _LibPathPrefixPattern;

        /// <summary>Gets the location of the zip-file of the library files.</summary>
        private string _ZipLibPath = null;

        /// <summary>Gets the location of the zip-file of the customer library files.</summary>
        private string _CustomZipLibPath = null;

        /// <summary>The id of the last created read context.</summary>
        private int _LastReadContextId = 0;

        /// <summary>The id of the last created search context.</summary>
        private int _LastSearchContextId = 0;

        /// <summary>The currently active read contexts.</summary>
        private Hashtable _ReadContexts = null;

        /// <summary>The currently active search contexts.</summary>
        private Hashtable _FindContexts = null;

        /// <summary>The zip-file entry buffer used while reading the content of a zip-file.</summary>
        private ArrayList _ZipFileEntries = null;

        /// <summary>Initializes a new instance of the <c>CZipFileAccessRedirectionProvider</c> class.</summary>
        private CZipFileAccessRedirectionProvider(string libPath, string libZipPath, string customLibZipPath)
        {
            // DbC
            {
                // Both library paths must be non-empty; the customer zip path may be null or empty
                // and is then stored as null.
                DbC.Require(this, libPath != null && libPath.Length > 0, "The 'libPath' argument is an empty string.");
                DbC.Require(this, libZipPath != null && libZipPath.Length > 0, "The 'libZipPath' argument is an empty string.");
            }

            this._LibPath = libPath;
            this._ZipLibPath = libZipPath;
            this._CustomZipLibPath = ((customLibZipPath != null) && (customLibZipPath.Length > 0)) ? customLibZipPath : null;

            {
                // Cut off the library folder at the end of libPath

                string pattern = string.Format(@"{0}[\\\\/]?$", Regex.Escape(CZipFileAccessRedirectionProvider._ZipDDFolder));
                // Strips the library folder name, with an optional trailing slash, from the end of
                // libPath, case-insensitively. The remainder is the prefix that incoming paths
                // share with the zip entry names.
                this._LibPathPrefix = Regex.Replace(libPath, pattern, string.Empty, RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);

                // Anchored at the start, so only a leading prefix is removed from requested paths.
                // A prefix in the middle of a path is left alone.
                this._LibPathPrefixPattern = new Regex(string.Format(@"^{0}", Regex.Escape(this._LibPathPrefix)), RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
            }

            // Ids start at zero and are pre-incremented, so the first id handed out is 1.
            this._LastReadContextId = 0;
            this._LastSearchContextId = 0;

            this._ReadContexts = new Hashtable();
            this._FindContexts = new Hashtable();
        }

        /// <summary>Gets an id for a new file read context.</summary>
        private int GetNewFileReadContextId()
        {
            // Not synchronized. Concurrent opens could receive the same id, because the read
            // context table is keyed by it.
            this._LastReadContextId += 1;
            return this._LastReadContextId;
        }

        /// <summary>Gets an id for a new file search context.</summary>
        private int GetNewFileSearchContextId()
        {
            this._LastSearchContextId += 1;
            return this._LastSearchContextId;
        }

        /// <summary>Converts the specified path to a zip path.</summary>
        private string NormalizePathForZip(string path)
        {
            if (path != null)
            {
                // Drops the library prefix and switches to forward slashes, the separator used by
                // zip entry names. For example, with prefix C:\Dev\FFLib, the path
                // C:\Dev\FFLib\LibraryFF\a.ddl becomes LibraryFF/a.ddl.
                path = this._LibPathPrefixPattern.Replace(path, string.Empty);
                path = path.Replace("\\", "/");
            }

            return path;
        }

        /// <summary>Converts the specified path to a Dos path.</summary>
        private string NormalizePathForDos(string path)
        {
            if (path != null)
            {
                // Reverses NormalizePathForZip by re-attaching the library prefix and restoring
                // backslashes.
                path = Path.Combine(this._LibPathPrefix, path);
                path = path.Replace("/", "\\");
            }

            return path;
        }

        /// <summary>Opens a file read context for an entry of the specified zip-file.</summary>
        private unsafe CZipFileReadContext OpenZipFileReadContext(string path, string zipFilePath, string zipFilePassword, bool* ignoreFail)
        {
            *ignoreFail = false;
            CZipFileReadContext readContext = null;

            // A missing zip file sets ignoreFail, so the caller can treat the file as not provided
            // here rather than as an error.
            if (File.Exists(zipFilePath))
            {
                ZipFile zipFile = null;

                try
                {
                    zipFile = new ZipFile(zipFilePath);

                    string zipPath = this.NormalizePathForZip(path);

                    Stream stream = null;

                    try
                    {
                        // The entry lookup ignores case. An entry that is not found also sets
                        // ignoreFail.
                        int index = zipFile.FindEntry(zipPath, true);
                        if (index >= 0)
                        {
                            bool extractFile = true;

                            try
                            {
                                // This first read runs before any password is set. If it succeeds,
                                // the entry was readable without the configured password, which is
                                // logged as a wrong password and the file is skipped. A
                                // ZipException here is the expected path for an encrypted entry.
                                stream = zipFile.GetInputStream(index);

                                Log.Error(this, string.Format(@"fopenRedirection: Failed to extract the file: {0}. The zip-file '{1}' password is wrong.", path, zipFilePath));
                                extractFile = false;
                            }
                            catch (ZipException)
                            {
                                // Ignore ZipException, we will fail differently if it's about a wrong password
                            }

                            if (extractFile)
                            {
                                // The password must be set before the second GetInputStream call,
                                // or decryption of the entry fails.
                                zipFile.Password = zipFilePassword;

                                // Get the file
                                stream = zipFile.GetInputStream(index);

                                if (stream != null && stream.CanRead)
                                {
                                    // Create a memory stream and copy everything into is so that we have random access to all data
                                    MemoryStream memoryStream = new MemoryStream();

                                    int read = 0;
                                    byte[] buffer = new byte[CZipFileAccessRedirectionProvider._ReadBufferLength];
                                    buffer.Initialize();

                                    // The whole entry is buffered into memory so later freads can
                                    // use random access. The final zero-length read writes
                                    // nothing.
                                    do
                                    {
                                        read = stream.Read(buffer, 0, buffer.Length);
                                        memoryStream.Write(buffer, 0, read);
                                    }
                                    while (read > 0);

                                    // Rewind the memory stream
                                    memoryStream.Seek(0, SeekOrigin.Begin);

                                    // The new context owns the memory stream. The zip input stream
                                    // is closed in the finally block below.
                                    readContext = new CZipFileReadContext(this.GetNewFileReadContextId(), memoryStream);
                                }
                                else
                                {
                                    Log.Error(this, string.Format(@"fopenRedirection: failed to read the file: {0}", path));
                                }
                            }
                        }
                        else
                        {
                            *ignoreFail = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure after the entry is found returns a null context with
                        // ignoreFail left false, so it is reported as a real failure.
                        Log.Error(this, string.Format(@"fopenRedirection: failed to extract the file: {0}. Possible the zip-file '{1}' password is wrong.", path, zipFilePath), ex);
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            stream.Close();
                            stream.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(this, string.Format(@"fopenRedirection: opening zip-file failed: {0}", zipFilePath), ex);
                }
                finally
                {
                    if (zipFile != null)
                    {
                        zipFile.Close();
                    }
                }
            }
            else
            {
                *ignoreFail = true;
            }

            return readContext;
        }

        /// <summary>Gets all items of the specified path.</summary>
        private string[] GetDirectoryItems(string path, string searchPattern, bool searchDirectories)
        {
            // Customer zip items are collected first, so they come first in the result.
            ArrayList customItems = this.GetDirectoryItems(path, searchPattern, searchDirectories, this.CustomZipLibPath, _CustomZipLibPassword);
            // The standard zip items are followed by items from every mapped library zip. All of
            // these use the standard password.
            ArrayList items = this.GetDirectoryItems(path, searchPattern, searchDirectories, this.ZipLibPath, _ZipLibPassword);

            // add the entries of all mapped library zip-files
            for (int libraryIndex = 0; libraryIndex < _zipFileAccessMapping.GetLibraryFilesCount(); libraryIndex++)
            {
                ArrayList zipItems = this.GetDirectoryItems(path, searchPattern, searchDirectories, _zipFileAccessMapping.GetLibraryFile(libraryIndex), _ZipLibPassword);
                items.AddRange(zipItems);
            }

            // remove double entries from customer zip file
            for (int i = 0; i < customItems.Count; i++)
            {
                string customItem = customItems[i] as string;
                if (customItem == null)
                {
                    continue;
                }

                for (int j = 0; j < items.Count; j++)
                {
                    string item = items[j] as string;
                    if (item == null)
                    {
                        continue;
                    }

                    if (string.Compare(customItem, item, true) == 0)
                    {
                        if (j != -1)
                        {
                            items.RemoveAt(j);
                        }

                        break;
                    }
                }
            }
            // Result order: customer items first, then the remaining items.
            customItems.AddRange(items);

            return customItems.ToArray(typeof(string)) as string[];
        }

        /// <summary>Checks whether the specified file or directory exists in the specified zip-file.</summary>
        private bool PathExists(string path, string zipFilePath, string zipFilePassword)
        {
            bool exists = false;

            // Null or empty paths and missing zip files report false without opening anything.
            if (path != null && path.Length > 0 && File.Exists(zipFilePath))
            {
                ZipFile zipFile = null;

                try
                {
                    zipFile = new ZipFile(zipFilePath);
                    zipFile.Password = zipFilePassword;

                    string zipPath = this.NormalizePathForZip(path);

                    // Add trailing slash the simplify the path comparision
                    string zipPathSlash = zipPath;
                    if (!zipPath.EndsWith(@"/"))
                    {
                        zipPathSlash += @"/";
                    }

                    foreach (ZipEntry entry in zipFile)
                    {
                        if (entry != null)
                        {
                            if (entry.IsFile)
                            {
                                if (string.Compare(zipPath, entry.Name, true) == 0)
                                {
                                    exists = true;
                                    break;
                                }
                            }
                            else if (entry.IsDirectory)
                            {
                                if (string.Compare(zipPathSlash, entry.Name, true) == 0)
                                {
                                    exists = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(this, string.Format(@"PathExists: zip-file access failed: {0}", zipFilePath), ex);
                }
                finally
                {
                    if (zipFile != null)
                    {
                        zipFile.Close();
                    }
                }
            }

            return exists;
        }

        /// <summary>Gets information about all zip-files entries in the specified zip-file.</summary>
        private bool FillZipFileEntryInfos(Hashtable entries, string zipFilePath, string zipFilePassword)
        {
            bool retVal = false;

            if (File.Exists(zipFilePath))
            {
                ZipFile zipFile = null;

                try
                {
                    zipFile = new ZipFile(zipFilePath);
                    zipFile.Password = zipFilePassword;

                    // Later entries with the same name overwrite earlier ones in the table. Size
                    // is cast to int, so entries of 2 GB or more would not fit.
                    foreach (object entryObject in zipFile)
                    {
                        ZipEntry entry = entryObject as ZipEntry;
                        DbC.Assert(this, entry != null, @"FillZipFileEntryInfos(): entry is no SharpZipLib::Zip::ZipEntry");

                        CZipFileEntryInfo entryInfo = new CZipFileEntryInfo(entry.Name, entry.IsDirectory, (int)entry.Size);
                        entries[entry.Name] = entryInfo;
                    }

                    retVal = true;
                }
                catch (Exception ex)
                {
                    // Failure is logged only at info level; callers see it through the false
                    // return.
                    Log.Info(this, string.Format(@"FillZipFileEntryInfos: opening zip-file failed: {0}", zipFilePath), ex);
                }
                finally
                {
                    if (zipFile != null)
                    {
                        zipFile.Close();
                    }
                }
            }

            return retVal;
        }

        /// <summary>Initializes this class.</summary>
        public static void Initialize(string libPath, string libZipPath, string customLibZipPath)
        {
            // Initialization happens only once. A later call with the same paths, compared
            // case-insensitively, is a no-op. Different paths are asserted, logged and ignored,
            // and the first location stays in effect.
            if (_Instance == null)
            {
                _Instance = new CZipFileAccessRedirectionProvider(libPath, libZipPath, customLibZipPath);
                // The mapping is built only on the first initialization, together with the
                // instance.
                _zipFileAccessMapping = new CZipFileAccessMapping(libPath);
            }
            else if (((string.Compare(libPath, _Instance.LibPath, true) != 0) || (string.Compare(libZipPath, _Instance.ZipLibPath, true) != 0))
                     || (string.Compare(customLibZipPath, _Instance.CustomZipLibPath, true) != 0))
            {
                string msg = string.Format(@"Failed to initialize the CZipFileAccessRedirectionProvider to new FFLib location, it is already initialized to an other location.{0}Current Location [Lib]: {1}{0}Current Location [ZipLib]: {2}{0}Current Location [CustomerZipLib]: {3}{0}New Location [Lib]: {4}{0}New Location [ZipLib]: {5}{0}New Location [CustomerZipLib]: {6}{0}The new location is ignored.", Environment.NewLine, _Instance.LibPath, _Instance.ZipLibPath, _Instance.CustomZipLibPath, libPath, libZipPath, customLibZipPath);
                CAssertion.Fail(msg);
                Log.Critical(typeof(CZipFileAccessRedirectionProvider), msg);
                return;
            }
        }

        /// <summary>Gets the single instance of this class.</summary>
        public static CZipFileAccessRedirectionProvider Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>Gets the location of the 'DDLibrary' folder of the current device.</summary>
        /// <remarks>
        /// This is the directory the 'cfcheader.bin' file is located in, together with 'open' and 'control'
        /// crement language files.
        /// </remarks>
        public string LibPath
        {
            get
            {
                return this._LibPath;
            }
        }

        /// <summary>Gets the location of the zip-file of the library files.</summary>
        public string ZipLibPath
        {
            get
            {
                return this._ZipLibPath;
            }
        }

        /// <summary>Gets the location of the zip-file of the customer library files.</summary>
        public string CustomZipLibPath
        {
            get
            {
                return this._CustomZipLibPath;
            }
        }

        /// <summary>
        /// Reads an array of count elements, each one with a size of size bytes, from the specified stream.
        /// </summary>
        /// <remarks>
        /// This will be called, when the C-Runtime function fread() is called.
        /// This function works like the standard C function fread() but reads the file from a zip-file.
        /// </remarks>
        public unsafe uint freadRedirection(void* buffer, uint size, uint count, _iobuf* stream)
        {
            uint itemCount = 0;

            if (stream != null)
            {
                // The native stream's _file field carries the read context id assigned at open.
                CZipFileReadContext readContext = this._ReadContexts[stream->_file] as CZipFileReadContext;

                if (readContext != null && readContext.Stream != null)
                {
                    try
                    {
                        // A size*count product above uint range wraps around, giving a shorter
                        // buffer.
                        byte[] bytes = new byte[size * count];
                        bytes.Initialize();

                        int read = readContext.Stream.Read(bytes, 0, bytes.Length);

                        byte* destinationPtr = (byte*)buffer;
                        uint itemSize = 0;

                        // Only whole items are counted, as with C fread. For example, with size 4
                        // and 10 bytes read, the return is 2, but all 10 bytes are still copied to
                        // the buffer.
                        for (int i = 0; i < read; i++)
                        {
                            *destinationPtr = bytes[i];
                            destinationPtr++;

                            itemSize++;
                            if (itemSize == size)
                            {
                                itemCount++;
                                itemSize = 0;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(this, "freadRedirection: exception", ex);
                    }
                }
            }

            return itemCount;
        }

        /// <summary>
        /// Always reports no error, so read failures show only through a short fread count.
        /// </summary>
        public unsafe int ferrorRedirection(_iobuf* stream)
        {
            // Simply return no error
            return 0;
        }

        /// <summary>
        /// Searches for a directory in this instance that matches the specified path with the specified search pattern.
        /// </summary>
        public string[] GetDirectoryFiles(string path, string searchPattern)
        {
            return this.GetDirectoryItems(path, searchPattern, false);
        }

        /// <summary>
        /// Searches for a subdirectory in this instance that matches the specified path with the specified search pattern.
        /// </summary>
        public string[] GetDirectoryDirectories(string path, string searchPattern)
        {
            return this.GetDirectoryItems(path, searchPattern, true);
        }
    }
}
