namespace DeviceDriver
{
    using System.Text.RegularExpressions;
    using System.Collections;

    /// <summary>Represents the context of a zip-file search.</summary>
    internal class CZipFileFindContext
    {
        /// <summary>The filename search pattern to be matched while searching for files or directories.</summary>
        public Regex FileNameSearchPattern;

        /// <summary>The current search entry.</summary>
        public IEnumerator CurrentEntry;
    }
}
