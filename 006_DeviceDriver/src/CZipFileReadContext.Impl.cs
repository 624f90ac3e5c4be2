namespace DeviceDriver
{
    using System.IO;

    internal partial class CZipFileReadContext
    {
        /// <summary>Initializes a new instance of the <c>CZipFileReadContext</c> class.</summary>
        public CZipFileReadContext(int fileHandle, MemoryStream stream)
        {
            this._FileHandle = fileHandle;
            this._Stream = stream;
        }
    }
}
