namespace DeviceDriver
{
    using System.IO;

    /// <summary>Represents the context of a zip-file read.</summary>
    internal partial class CZipFileReadContext
    {
        /// <summary>The file handle.</summary>
        private int _FileHandle;

        /// <summary>The input stream for the zip-file.</summary>
        private MemoryStream _Stream;

        /// <summary>Closes the context (e.g. closes the stream) but preserves the object to be accessible.</summary>
        public void Close()
        {
            // Close can be called more than once; after the first call Stream is null, and
            // freadRedirection treats that context as unreadable.
            if (this._Stream != null)
            {
                this._Stream.Close();
                this._Stream.Dispose();
                this._Stream = null;
            }
        }

        /// <summary>Gets the file handle.</summary>
        public int FileHandle
        {
            get
            {
                return this._FileHandle;
            }
        }

        /// <summary>Gets the input stream for the zip-file.</summary>
        public MemoryStream Stream
        {
            get
            {
                return this._Stream;
            }
        }
    }
}
