namespace DeviceDriver
{
    /// <summary>Provides informaton about a zip-file entry.</summary>
    internal class CZipFileEntryInfo
    {
        /// <summary>The name and relative path of the entry.</summary>
        public string FileName;

        /// <summary>True if the entry is a directory; False if the entry is a file</summary>
        public bool IsDirectory;

        /// <summary>The size of the entry.</summary>
        public int FileSize;

        /// <summary>Initializes a new instance of the <c>CZipFileEntryInfo</c> class.</summary>
        public CZipFileEntryInfo(string fileName, bool isDirectory, int fileSize)
        {
            // FileName is the raw zip entry name, with '/' separators and a trailing '/' on
            // directories.
            this.FileName = fileName;
            this.IsDirectory = isDirectory;
            this.FileSize = fileSize;
        }
    }
}
