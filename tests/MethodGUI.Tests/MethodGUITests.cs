using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GuiTests;
using MethodGUI;
using SDKTYPELIBLib;
using UserInterfaceBase;
using Xunit;

namespace MethodGUI.Tests
{
    public class MethodGUITests
    {
        private const string Addon = "__DDC_ADDONS.0.__DDC__METHODGUI_";
        private const enumSDKStdAttributeObserver Value = enumSDKStdAttributeObserver.SDK_STD_ATTRIBUTE_OBSERVER_VALUE;

        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        private static void WaitUntil(Func<bool> condition, string what)
        {
            DateTime tEnd = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < tEnd, "timed out waiting for " + what);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void RunningMethodShowsDialog_NextAndCancelWrite_FinishedHidesIt()
        {
            // The test thread plays the GUI thread: its jobs run there, as under Application.Run.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            FakeSdk oSdk = new FakeSdk();
            MethodGUIBO oBO = new MethodGUIBO();
            IXPSDKModule oModule = (IXPSDKModule)oBO.GetSDKModuleInterface();
            oModule.InitializeModule(oSdk, "", null);
            global::MethodGUI.MethodGUI oDialog = Field<global::MethodGUI.MethodGUI>(oBO, "_MethodGUI");
            WaitUntil(() => oSdk.WritesSoFar().Contains(Addon + "GUISTATUS_ENUM=1"), "status NoMethodRunning");

            oSdk.Push(Addon + "METHODNAME", Value, "Zero Trim");
            oSdk.Push(Addon + "PROMPTMESSAGE", Value, "Apply  zero    trim?  ");
            oSdk.Push(Addon + "CHOICES", Value, "Yes;No");
            oSdk.Push(Addon + "DIALOGBUTTON1_ENUM", Value, 1);
            oSdk.Push(Addon + "METHODSTATUS_ENUM", Value, (int)METHOD_STATUS.RUNNING);
            oSdk.Push(Addon + "VISIBLEDIALOGELEMENTS", Value, 17);   // choice list and Next

            ListBox oChoices = Field<ListBox>(oDialog, "listBoxChoices");
            WaitUntil(() => oDialog.Visible && oChoices.Items.Count == 2, "the dialog with its choices");
            WaitUntil(() => oSdk.WritesSoFar().Contains(Addon + "GUISTATUS_ENUM=3"), "status MethodRunningOpen");
            Assert.Equal("Zero Trim", oDialog.Text);
            Assert.Equal("Apply zero trim?", Field<Label>(oDialog, "labelPromptMessage").Text);
            Assert.Equal(new object[] { "Yes", "No" }, oChoices.Items.Cast<object>().ToArray());

            Assert.True(Field<Button>(oDialog, "buttonMethod").Visible);
            Assert.True(oChoices.Visible);

            oChoices.SelectedIndex = 1;
            Field<Button>(oDialog, "buttonMethod").PerformClick();
            WaitUntil(() => oSdk.WritesSoFar().Contains(Addon + "DIALOGBUTTON1_ENUM=2"), "Next");
            Assert.Contains(Addon + "CHOICESRESULT=2", oSdk.WritesSoFar());

            Field<Button>(oDialog, "buttonCancel").PerformClick();
            WaitUntil(() => oSdk.WritesSoFar().Contains(Addon + "BUTTONBARABORT_ENUM=2"), "Cancel");

            oSdk.Push(Addon + "METHODSTATUS_ENUM", Value, (int)METHOD_STATUS.FINISHED);
            WaitUntil(() => !oDialog.Visible, "the dialog to hide");
                        WaitUntil(() => oSdk.WritesSoFar().Last() == Addon + "GUISTATUS_ENUM=1", "status NoMethodRunning again");
            oModule.ReleaseModule();
        }
    }
}
