namespace DeviceDriver
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using ICSharpCode.SharpZipLib.Zip;
    using CoDIA.Infrastructure.Logging;

    public partial class CZipFileAccessRedirectionProvider
    {
        /// <summary>
        /// The library folder name (cut off the library path) and the dictionary folder name; the
        /// read buffer is 64 KiB. The zip-file passwords of the product are not part of these
        /// sources and stay unset, so encrypted entries cannot be extracted.
        /// </summary>
        static CZipFileAccessRedirectionProvider()
        {
            _ZipDDFolder = "library";
            _ZipDictFolder = "dictionary";
            _ReadBufferLength = 0x10000;
            _ZipLibPassword = null;
            _CustomZipLibPassword = null;
        }

        /// <summary>Turns a file search pattern ("*.ff6", "0?01*") into an anchored regular expression.</summary>
        private static Regex CreateSearchPattern(string searchPattern)
        {
            string pattern = Regex.Escape(string.IsNullOrEmpty(searchPattern) ? "*" : searchPattern).Replace(@"\*", ".*").Replace(@"\?", ".");
            return new Regex("^" + pattern + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// The files (or directories) of the zip-file that lie directly in the folder of the
        /// requested path and match the pattern, as DOS paths; empty if the zip-file is missing.
        /// </summary>
        private ArrayList GetDirectoryItems(string path, string searchPattern, bool searchDirectories, string zipFilePath, string zipFilePassword)
        {
            ArrayList items = new ArrayList();
            if (zipFilePath == null || !File.Exists(zipFilePath))
            {
                return items;
            }
            string folder = this.NormalizePathForZip(path ?? string.Empty).TrimEnd('/');
            folder = (folder.Length > 0) ? folder + "/" : folder;
            Regex pattern = CreateSearchPattern(searchPattern);
            ZipFile zipFile = null;
            try
            {
                zipFile = new ZipFile(zipFilePath);
                zipFile.Password = zipFilePassword;
                foreach (ZipEntry entry in zipFile)
                {
                    if ((searchDirectories ? !entry.IsDirectory : !entry.IsFile)
                        || !entry.Name.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    string name = entry.Name.Substring(folder.Length).TrimEnd('/');
                    if (name.Length > 0 && name.IndexOf('/') < 0 && pattern.IsMatch(name))
                    {
                        items.Add(this.NormalizePathForDos(folder + name));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(this, string.Format(@"GetDirectoryItems: zip-file access failed: {0}", zipFilePath), ex);
            }
            finally
            {
                if (zipFile != null)
                {
                    zipFile.Close();
                }
            }
            return items;
        }

        /// <summary>True if the path exists on disk or in one of the zip-files.</summary>
        public bool Exists(string path)
        {
            return File.Exists(path) || Directory.Exists(path)
                || this.PathExists(path, this.CustomZipLibPath, _CustomZipLibPassword)
                || this.PathExists(path, this.ZipLibPath, _ZipLibPassword)
                || this.PathExists(path, _zipFileAccessMapping.GetLibraryFileName(path), _ZipLibPassword);
        }

        /// <summary>
        /// Called for the C-Runtime fopen(): a file that does not exist on disk is opened from the
        /// customer zip-file, the library zip-file or the mapped library zip-file (in that order).
        /// Returns a FILE whose _file field is the read context id, or null when the file is not
        /// provided here (the caller then uses the real fopen).
        /// </summary>
        public unsafe _iobuf* fopenRedirection(sbyte* path, sbyte* mode)
        {
            string filePath = new string(path);
            if (File.Exists(filePath))
            {
                return null;
            }
            string[] zipFiles = { this.CustomZipLibPath, this.ZipLibPath, _zipFileAccessMapping.GetLibraryFileName(filePath) };
            string[] passwords = { _CustomZipLibPassword, _ZipLibPassword, _ZipLibPassword };
            for (int i = 0; i < zipFiles.Length; i++)
            {
                if (string.IsNullOrEmpty(zipFiles[i]))
                {
                    continue;
                }
                bool ignoreFail = false;
                CZipFileReadContext readContext = this.OpenZipFileReadContext(filePath, zipFiles[i], passwords[i], &ignoreFail);
                if (readContext != null)
                {
                    lock (this._ReadContexts)
                    {
                        this._ReadContexts[readContext.FileHandle] = readContext;
                    }
                    _iobuf* stream = (_iobuf*)Marshal.AllocHGlobal(sizeof(_iobuf)).ToPointer();
                    *stream = new _iobuf();
                    stream->_file = readContext.FileHandle;
                    return stream;
                }
                if (!ignoreFail)
                {
                    break;
                }
            }
            return null;
        }

        /// <summary>Called for fclose() of a FILE opened by <see cref="fopenRedirection"/>.</summary>
        public unsafe int fcloseRedirection(_iobuf* stream)
        {
            if (stream == null)
            {
                return -1;
            }
            CZipFileReadContext readContext;
            lock (this._ReadContexts)
            {
                readContext = this._ReadContexts[stream->_file] as CZipFileReadContext;
                this._ReadContexts.Remove(stream->_file);
            }
            if (readContext != null)
            {
                readContext.Close();
            }
            Marshal.FreeHGlobal((IntPtr)stream);
            return 0;
        }
    }
}
