using System;
using System.Linq;
using IxmeMex.Tests;
using SDKTYPELIBLib;

namespace GuiTests
{
    /// <summary>
    /// 002's test SDK (FakeSdk) with what the GUI modules also ask their manager for: the DD
    /// information of the device (data path, vendor, device name) and the user interaction (the
    /// method dialog may be shown).
    /// </summary>
    internal class GuiSdk : FakeSdk, ISDKManager, ISDKDDInformation3, ISDKUserInteraction
    {
        internal string Vendor = "Vendor", Device = "Device";

        ISDKDDInformation ISDKManager.DDInformation { get { return this; } }
        public string DataPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }
        public string Manufacturer { get { return Vendor; } }
        public string DtmDescription { get { return Device; } }

        public bool PrivateDialogEnabled() { return true; }
        public enumSDKMessageBoxButton MessageBox(string m, string t, enumSDKMessageBoxTypes ty, enumSDKMessageBoxButtonGroup b, enumSDKMessageBoxButton d) { throw new NotSupportedException(); }
        public void ProgressBar(string m, string t, short v, bool b) { throw new NotSupportedException(); }
        public void ErrorMessage(string m, string t) { throw new NotSupportedException(); }
        public enumSDKMessageBoxButton InputBox(string m, string t, enumSDKMessageBoxTypes ty, enumSDKMessageBoxButtonGroup b, enumSDKMessageBoxButton d, object v, out object r) { throw new NotSupportedException(); }

        /// <summary>The values written so far, as "element=value".</summary>
        internal string[] Writes()
        {
            return Calls.Where(c => c.StartsWith("ExecuteMenuObject ", StringComparison.Ordinal))
                        .Select(c => c.Split(' ')).Select(a => a[2] + "=" + a[3]).ToArray();
        }
    }
}
