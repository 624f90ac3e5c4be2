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

        /// <summary>
        /// Starts the method module as the SDK manager does; the test thread plays the GUI thread,
        /// where the module's jobs run as under Application.Run.
        /// </summary>
        private static IXPSDKModule StartModule(GuiSdk oSdk, out global::MethodGUI.MethodGUI oDialog)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            MethodGUIBO oBO = new MethodGUIBO();
            IXPSDKModule oModule = (IXPSDKModule)oBO.GetSDKModuleInterface();
            oModule.InitializeModule(oSdk, "", null);
            oDialog = Field<global::MethodGUI.MethodGUI>(oBO, "_MethodGUI");
            WaitUntil(() => oSdk.Writes().Contains(Addon + "GUISTATUS_ENUM=1"), "status NoMethodRunning");
            return oModule;
        }

        [Fact]
        public void RunningMethodShowsDialog_NextAndCancelWrite_FinishedHidesIt()
        {
            GuiSdk oSdk = new GuiSdk();
            global::MethodGUI.MethodGUI oDialog;
            IXPSDKModule oModule = StartModule(oSdk, out oDialog);

            oSdk.Push(Addon + "METHODNAME", Value, "Zero Trim");
            oSdk.Push(Addon + "PROMPTMESSAGE", Value, "Apply  zero    trim?  ");
            oSdk.Push(Addon + "CHOICES", Value, "Yes;No");
            oSdk.Push(Addon + "DIALOGBUTTON1_ENUM", Value, 1);
            oSdk.Push(Addon + "METHODSTATUS_ENUM", Value, (int)METHOD_STATUS.RUNNING);
            oSdk.Push(Addon + "VISIBLEDIALOGELEMENTS", Value, 17);   // choice list and Next

            ListBox oChoices = Field<ListBox>(oDialog, "listBoxChoices");
            WaitUntil(() => oDialog.Visible && oChoices.Items.Count == 2, "the dialog with its choices");
            WaitUntil(() => oSdk.Writes().Contains(Addon + "GUISTATUS_ENUM=3"), "status MethodRunningOpen");
            Assert.Equal("Zero Trim", oDialog.Text);
            Assert.Equal("Apply zero trim?", Field<Label>(oDialog, "labelPromptMessage").Text);
            Assert.Equal(new object[] { "Yes", "No" }, oChoices.Items.Cast<object>().ToArray());
            Assert.True(oChoices.Visible && Field<Button>(oDialog, "buttonMethod").Visible);

            oChoices.SelectedIndex = 1;
            Field<Button>(oDialog, "buttonMethod").PerformClick();
            WaitUntil(() => oSdk.Writes().Contains(Addon + "DIALOGBUTTON1_ENUM=2"), "Next");
            Assert.Contains(Addon + "CHOICESRESULT=2", oSdk.Writes());

            Field<Button>(oDialog, "buttonCancel").PerformClick();
            WaitUntil(() => oSdk.Writes().Contains(Addon + "BUTTONBARABORT_ENUM=2"), "Cancel");

            oSdk.Push(Addon + "METHODSTATUS_ENUM", Value, (int)METHOD_STATUS.FINISHED);
            WaitUntil(() => !oDialog.Visible, "the dialog to hide");
            WaitUntil(() => oSdk.Writes().Last() == Addon + "GUISTATUS_ENUM=1", "status NoMethodRunning again");
            oModule.ReleaseModule();
        }

        [Fact]
        public void FinishedInsideNestedSequenceKeepsDialogOpen()
        {
            GuiSdk oSdk = new GuiSdk();
            global::MethodGUI.MethodGUI oDialog;
            IXPSDKModule oModule = StartModule(oSdk, out oDialog);

            oSdk.Push(Addon + "METHODSTATUS_ENUM", Value, (int)METHOD_STATUS.BEGIN_METHOD_SEQUENCE);
            oSdk.Push(Addon + "VISIBLEDIALOGELEMENTS", Value, 16);
            WaitUntil(() => oDialog.Visible, "the dialog");
            oSdk.Push(Addon + "METHODSTATUS_ENUM", Value, (int)METHOD_STATUS.FINISHED);
            oSdk.Push(Addon + "METHODSTATUS_ENUM", Value, (int)METHOD_STATUS.END_METHOD_SEQUENCE);
            // A later job in the same (ordered) queue as the status jobs: once it has run, they have.
            oSdk.Push(Addon + "GUITIMERINTERVAL", Value, 3000);
            WaitUntil(() => Field<System.Timers.Timer>(oModule, "m_TimerShowGUI").Interval == 3000, "the updates");
            Assert.True(oDialog.Visible);

            oSdk.Push(Addon + "METHODSTATUS_ENUM", Value, (int)METHOD_STATUS.FINISHED);
            WaitUntil(() => !oDialog.Visible, "the dialog to hide");
            oModule.ReleaseModule();
        }
    }
}
