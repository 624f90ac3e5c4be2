// Stand-in for msiexec.exe, the Windows Installer host program that Linux lacks. It installs and
// removes nothing: it appends its arguments, one line per call, to the log file named by the
// environment variable MSIEXEC_LOG (else msiexec.log beside itself) and exits 0.
using System;
using System.IO;

namespace MsiExec
{
    static class Program
    {
        /// <summary>
        /// Logs the arguments of this call and reports success.
        /// </summary>
        static int Main(string[] sArgs)
        {
            string sLog = Environment.GetEnvironmentVariable("MSIEXEC_LOG");
            if (string.IsNullOrEmpty(sLog))
                sLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "msiexec.log");
            File.AppendAllText(sLog, string.Join(" ", sArgs) + Environment.NewLine);
            return 0;
        }
    }
}
