// Stand-in for CodeWrights.ACF's CLicense2 (outside code: the client of the licence server
// "CWLicenseServer2", which cannot be had). There is no licence server here, so every request is
// refused: AttachClient answers false and IsLicensed stays false. Nothing makes it pass.
using System;

namespace CodeWrights.ACF
{
    /// <summary>
    /// Licence client of one DTM. Attaching asks the licence server for the product named by the
    /// developer key; the server is absent, so the answer is always a refusal.
    /// </summary>
    public class CLicense2 : IDisposable
    {
        private readonly string _strServerName;
        private string _strLastRefusal = string.Empty;

        public CLicense2(object oDtm, string strServerName)
        {
            _strServerName = strServerName;
        }

        /// <summary>Always false: the licence server refused (it is not present).</summary>
        public bool IsLicensed
        {
            get { return false; }
        }

        /// <summary>Why the last request was refused.</summary>
        public string LastRefusal
        {
            get { return _strLastRefusal; }
        }

        /// <summary>
        /// Asks the licence server for a licence of the product; refused, returns false.
        /// </summary>
        public bool AttachClient(string strDeviceName, string strDeveloperKey, string strOption, string strVersion)
        {
            _strLastRefusal = "Licence server '" + _strServerName + "' refused '" + strDeveloperKey + "' for '" +
                strDeviceName + "' " + strVersion + ": no licence server is available.";
            System.Diagnostics.Trace.WriteLine(_strLastRefusal);
            return false;
        }

        /// <summary>Releases the (never granted) licence.</summary>
        public void DetachClient()
        {
        }

        public void Dispose()
        {
        }
    }
}
