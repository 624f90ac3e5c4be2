using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DravaDex;
using Xunit;

namespace DravaDex.Tests
{
    /// <summary>
    /// The launcher under Mono: the registry in a temporary MONO_REGISTRY_PATH, the msiexec
    /// stand-in first on PATH logging to MSIEXEC_LOG.
    /// </summary>
    public class DravaDexTests
    {
        #region Helpers

        private const string UNINSTALL = "LocalMachine/software/microsoft/windows/currentversion/uninstall";
        private const string PRODUCT = "{C5E4A490-47A4-4F6E-AEA3-623129C054E7}";

        /// <summary>A registry store whose Uninstall key holds the given subkeys, and an empty log.</summary>
        private static string NewStore(out string sLog, params string[] sSubKeys)
        {
            string sDir = Path.Combine(Path.GetTempPath(), "dravadex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(sDir, UNINSTALL));
            // Mono matches an upper-case directory made by hand (keys it creates are lower-case).
            foreach (string sKey in sSubKeys)
                Directory.CreateDirectory(Path.Combine(sDir, UNINSTALL, sKey));
            sLog = Path.Combine(sDir, "msiexec.log");
            return sDir;
        }

        /// <summary>The folder holding the msiexec stand-in (stubs/msiexec/bin/Debug).</summary>
        private static string StubFolder()
        {
            DirectoryInfo oDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(oDir.FullName, "FF.slnx")))
                oDir = oDir.Parent;
            return Path.Combine(oDir.FullName, "stubs", "msiexec", "bin", "Debug");
        }

        private static string[] ReadLog(string sLog)
        {
            return File.Exists(sLog) ? File.ReadAllLines(sLog) : new string[0];
        }

        /// <summary>Waits until the log has at least iLines lines (msiexec runs on its own).</summary>
        private static string[] WaitLog(string sLog, int iLines)
        {
            for (int i = 0; i < 100 && ReadLog(sLog).Length < iLines; i++)
                Thread.Sleep(100);
            return ReadLog(sLog);
        }

        #endregion

        [Fact]
        public void NoKnownPreviousVersion_StartsInstallAndExits()
        {
            string sLog;
            string sStore = NewStore(out sLog, "{00000000-0000-0000-0000-000000000000}");
            string sExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DravaDex.exe");
            ProcessStartInfo oInfo = new ProcessStartInfo("mono", "\"" + sExe + "\"") { UseShellExecute = false };
            oInfo.EnvironmentVariables["MONO_REGISTRY_PATH"] = sStore;
            oInfo.EnvironmentVariables["MSIEXEC_LOG"] = sLog;
            oInfo.EnvironmentVariables["PATH"] = StubFolder() + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");

            using (Process oLauncher = Process.Start(oInfo))
                Assert.True(oLauncher.WaitForExit(10000), "the launcher did not exit");

            // The quotes around the path are taken off by the argument split.
            Assert.Equal(new[] { "/i" + Path.GetDirectoryName(sExe) + "\\EltaVelSetup.msi" }, WaitLog(sLog, 1));
            Directory.Delete(sStore, true);
        }

        [Fact]
        public void KnownPreviousVersion_AsksThenUninstallsWaitsAndInstalls_OrExits()
        {
            string sLog;
            string sStore = NewStore(out sLog, PRODUCT);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", sStore);
            Environment.SetEnvironmentVariable("MSIEXEC_LOG", sLog);
            Environment.SetEnvironmentVariable("PATH", StubFolder() + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

            // No: exits without starting msiexec.
            string sQuestion = null;
            Run(DialogResult.No, (oForm, sText) => sQuestion = sText, null);
            Assert.Contains("Found Velledex Process Management FF Device DTM v1.1.32.", sQuestion);
            Thread.Sleep(500);
            Assert.Empty(ReadLog(sLog));

            // Yes: uninstalls by product code, shows the wait message for ten ticks, then installs.
            string sShown = null;
            string[] sDuringWait = null;
            Stopwatch oClock = new Stopwatch();
            Run(DialogResult.Yes, (oForm, sText) => oClock.Start(), oForm =>
            {
                sShown = oForm.Visible ? oForm.Controls["lblUserMessage"].Text : null;
                sDuringWait = WaitLog(sLog, 1);
            });
            oClock.Stop();
            Assert.StartsWith("Uninstallation is in progress", sShown);
            Assert.Equal(new[] { "/q /x " + PRODUCT }, sDuringWait);
            Assert.InRange(oClock.ElapsedMilliseconds, 9000, 14000);
            string sInstall = "/i" + Application.StartupPath + "\\EltaVelSetup.msi";
            Assert.Equal(new[] { "/q /x " + PRODUCT, sInstall }, WaitLog(sLog, 2));
            Directory.Delete(sStore, true);
        }

        /// <summary>
        /// Runs the launcher's form as Program.Main does, on its own UI thread. A timer on that
        /// thread answers the question box with oAnswer (clicking its button), reports the box's
        /// text, and calls onWaiting once, two seconds after the answer.
        /// </summary>
        private static void Run(DialogResult oAnswer, Action<Form, string> onAsked, Action<Form> onWaiting)
        {
            Exception oError = null;
            Thread oUi = new Thread(() =>
            {
                try
                {
                    frmMain oMain = new frmMain();
                    int iTicksAfter = -1;
                    System.Windows.Forms.Timer oTimer = new System.Windows.Forms.Timer { Interval = 100 };
                    oTimer.Tick += (s, e) =>
                    {
                        if (iTicksAfter >= 0)
                        {
                            if (++iTicksAfter == 20 && onWaiting != null)
                                onWaiting(oMain);
                            return;
                        }
                        Form oBox = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is frmMain));
                        Button oButton = oBox?.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == oAnswer.ToString());
                        if (oButton == null)
                            return;
                        string sText = GetBoxText(oBox);
                        iTicksAfter = 0;
                        onAsked(oMain, sText);
                        oButton.PerformClick();
                    };
                    oTimer.Start();
                    Application.Run(oMain);
                    oTimer.Dispose();
                }
                catch (Exception ex)
                {
                    oError = ex;
                }
            });
            oUi.SetApartmentState(ApartmentState.STA);
            oUi.Start();
            Assert.True(oUi.Join(20000), "the launcher did not exit");
            Assert.Null(oError);
        }

        private static string GetBoxText(Form oBox)
        {
            // Mono's message box paints its text itself and keeps it in a private field.
            System.Reflection.FieldInfo oField = oBox.GetType().GetField("msgbox_text",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return (string)oField.GetValue(oBox);
        }
    }
}
