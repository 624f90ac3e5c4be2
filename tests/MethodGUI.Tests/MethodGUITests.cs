using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using GuiTests;
using MethodGUI;
using SDKTYPELIBLib;
using UserInterfaceBase;
using DDFDTFrameWork;
using DeviceDriver;
using SydaTec.DDSDK1Manager;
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

        /// <summary>A text in native memory, as the DD services pass prompts and choices.</summary>
        private static unsafe sbyte* Native(string strText)
        {
            return (sbyte*)Marshal.StringToHGlobalAnsi(strText);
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

        /// <summary>
        /// The real device driver (created behind the licence check as the framework does) and
        /// the method dialog its SDK manager opens agree on their host values. The DD services
        /// are not loaded, so no block is registered for the callback dispatcher: a worker thread
        /// calls the driver's method UI directly, as the dispatcher does for a native callback.
        /// </summary>
        [Fact]
        public unsafe void DriverMethodUI_ShowsEachStep_TakesValueAndChoice_NextGoesOn_CancelAborts()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            DDFDTFrameWorkMain oDtm = new DDFDTFrameWorkMain();
            Assert.True(oDtm.CreateInstance(oDtm.GetInformation().DeviceTypes[0]));
            DDSDKManager oManager = (DDSDKManager)oDtm.Components.GetComponent("SDKManager");
            SDKAsyncStatus oStatus = new SDKAsyncStatus();
            oManager.RequestModule("MethodGUI.MethodGUIBO", oStatus);
            MethodGUIBO oBO = Assert.IsType<MethodGUIBO>(oStatus.Result);
            global::MethodGUI.MethodGUI oDialog = Field<global::MethodGUI.MethodGUI>(oBO, "_MethodGUI");
            CMethodUIProvider oProvider = ((CDeviceDriver)oDtm.DeviceDriver).GetMethodUIProvider();
            Label oPrompt = Field<Label>(oDialog, "labelPromptMessage");
            ListBox oChoices = Field<ListBox>(oDialog, "listBoxChoices");
            int iResult = 0;
            Func<Func<int>, Thread> Step = oCall =>
            {
                Thread oThread = new Thread(() => iResult = oCall()) { IsBackground = true };
                oThread.Start();
                return oThread;
            };

            Thread oWorker = Step(() => { ENV_INFO env; return oProvider.displayMsgAndAcknowledge(null, &env, Native("Loop  to manual")); });
            WaitUntil(() => oDialog.Visible && oPrompt.Text == "Loop to manual" && Field<Button>(oDialog, "buttonMethod").Visible, "the message");
            Assert.True(oWorker.IsAlive);
            Field<Button>(oDialog, "buttonMethod").PerformClick();
            WaitUntil(() => !oWorker.IsAlive, "Next to end the wait");
            Assert.Equal(0, iResult);

            float fEntered = 0;
            oWorker = Step(() =>
            {
                ENV_INFO env;
                P_REF pref = new P_REF();
                EVAL_VAR_VALUE value = new EVAL_VAR_VALUE { type = 4, size = 4 };
                int iAnswer = oProvider.UserInputVariableValue(null, &env, Native("Trim value"), &pref, &value);
                fEntered = value.val.f;
                return iAnswer;
            });
            WaitUntil(() => oPrompt.Text == "Trim value", "the input prompt");
            string strEditVariable = Field<string>(oDialog, "m_strCurrentEditVariable");
            Assert.Equal("MethodExec_ValueString", strEditVariable);
            // the value as the edit field of that variable writes it
            oBO.ExecuteValue(enumSDKAccessType.SDKACCESS_USER, Addon + "MENU", strEditVariable, "42.5");
            Field<Button>(oDialog, "buttonMethod").PerformClick();
            WaitUntil(() => !oWorker.IsAlive, "Next after the input");
            Assert.Equal(0, iResult);
            Assert.Equal(42.5f, fEntered);

            int iSelection = 0;
            oWorker = Step(() =>
            {
                ENV_INFO env;
                sbyte** items = stackalloc sbyte*[2];
                items[0] = Native("Yes");
                items[1] = Native("No");
                SELECT_LIST list = new SELECT_LIST { count = 2, items = items };
                int iChosen;
                int iAnswer = oProvider.userInputSelectionList(null, &env, Native("Apply?"), &list, &iChosen);
                iSelection = iChosen;
                return iAnswer;
            });
            WaitUntil(() => oPrompt.Text == "Apply?" && oChoices.Visible && oChoices.Items.Count == 2, "the choices");
            Assert.Equal(new object[] { "Yes", "No" }, oChoices.Items.Cast<object>().ToArray());
            oChoices.SelectedIndex = 1;
            Field<Button>(oDialog, "buttonMethod").PerformClick();
            WaitUntil(() => !oWorker.IsAlive, "Next after the choice");
            Assert.Equal(0, iResult);
            Assert.Equal(2, iSelection);

            oWorker = Step(() => { ENV_INFO env; return oProvider.displayMsgAndAcknowledge(null, &env, Native("Trim now")); });
            WaitUntil(() => oPrompt.Text == "Trim now", "the last message");
            Field<Button>(oDialog, "buttonCancel").PerformClick();
            WaitUntil(() => !oWorker.IsAlive, "Cancel to end the wait");
            Assert.Equal(-1, iResult);

            oProvider.processMethodComplete(null, null, 0x4000, -1);
            WaitUntil(() => !oDialog.Visible, "the dialog to close");
            oManager.DestroyModule((string)oStatus.OwnerData);
        }
    }
}
