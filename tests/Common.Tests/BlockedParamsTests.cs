/*
 * Checks that BlockedParams reads its blocked labels and three numeric settings from the
 * configuration XML in a given folder. The test writes the file into a new temporary folder and
 * builds the instance from that folder. The finally block removes the folder even when an
 * assertion fails.
 */
using System;
using System.IO;
using Common;
using Xunit;

namespace Common.Tests
{
    public class BlockedParamsTests
    {
        [Fact]
        public void SettingsAreReadFromConfigurationFileInFolder()
        {
            // A new GUID for each run gives a unique folder, so repeated or parallel runs never
            // read each other's file.
            string sDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            // One element a line, as the file is written by hand.
            File.WriteAllLines(Path.Combine(sDir, "DTM-GUI-Configuration.xml"), new[] {
                "<Configuration>",
                "  <BlockedParameters>",
                "    <Parameter>TAG_DESC</Parameter>",
                "    <Parameter>STRATEGY</Parameter>",
                "  </BlockedParameters>",
                "  <LogSetting>1</LogSetting>",
                "  <WriteSetting>0</WriteSetting>",
                "  <DDMenuOverride>0</DDMenuOverride>",
                "</Configuration>" });
            try
            {
                BlockedParams oParams = BlockedParams.CreateInstance(sDir);

                // Callers look a label up as ":" + label + ":".
                string sBlocked = oParams.BlockParameters();
                Assert.Contains(":TAG_DESC:", sBlocked);
                Assert.Contains(":STRATEGY:", sBlocked);
                // MODE_BLK is not in the file, so it must not appear, although the string holds
                // other labels.
                Assert.DoesNotContain(":MODE_BLK:", sBlocked);
                // Each differs from the value used when the file is missing (0, 1, 1).
                Assert.Equal(1, oParams.LogEnable());
                Assert.Equal(0, oParams.WriteInvalid());
                Assert.Equal(0, oParams.DDMenuOverride());
            }
            finally
            {
                Directory.Delete(sDir, true);
            }
        }
    }
}
