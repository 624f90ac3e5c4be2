/*
 * Checks that CLog.AddToErrorLog writes to the log file only while Global.logEnableSts is 1. The
 * test saves and restores the shared flag. The Global collection keeps it from running in parallel
 * with other tests in that collection.
 */
using System;
using System.IO;
using Common;
using Logger;
using Xunit;

namespace Common.Tests
{
    [Collection("Global")]
    public class LoggerTests
    {
        [Fact]
        public void ErrorReachesLogFileOnlyWhenLoggingIsEnabled()
        {
            string sFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            // The instance is dropped; the static AddToErrorLog calls below are expected to write
            // to this file.
            new CLog(sFile);
            int iOld = Global.logEnableSts;
            try
            {
                Global.logEnableSts = 0;
                CLog.AddToErrorLog("hidden message", "CTest");
                Assert.False(File.Exists(sFile) && File.ReadAllText(sFile).Contains("hidden message"));

                Global.logEnableSts = 1;
                CLog.AddToErrorLog("visible message", "CTest");
                string sText = File.ReadAllText(sFile);
                Assert.Contains("CTest visible message", sText);
                Assert.DoesNotContain("hidden message", sText);
            }
            finally
            {
                Global.logEnableSts = iOld;
                File.Delete(sFile);
            }
        }
    }
}
