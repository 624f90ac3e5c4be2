using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GuiTests;
using MethodGUI;
using SDKTYPELIBLib;
using UserInterfaceBase;
using CodeWrights.Communication.FFH1;
using DDFDTFrameWork;
using DeviceDriver;
using SydaTec.DDSDK1Manager;
using TestSupport;
using Xunit;
using Types = DeviceDriverAccess.Types;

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
        public void PromptMessage_RunsOfBlanksAreCollapsed_TrailingBlanksDropped()
        {
            GuiSdk oSdk = new GuiSdk();
            global::MethodGUI.MethodGUI oDialog;
            IXPSDKModule oModule = StartModule(oSdk, out oDialog);

            oSdk.Push(Addon + "PROMPTMESSAGE", Value, "Apply  zero    trim?  ");
            oSdk.Push(Addon + "METHODSTATUS_ENUM", Value, (int)METHOD_STATUS.RUNNING);
            oSdk.Push(Addon + "VISIBLEDIALOGELEMENTS", Value, 16);
            WaitUntil(() => oDialog.Visible, "the dialog");
            Assert.Equal("Apply zero trim?", Field<Label>(oDialog, "labelPromptMessage").Text);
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

        /// <summary>The method dialog once it is shown with that prompt.</summary>
        private static global::MethodGUI.MethodGUI ShownDialog(string strPrompt)
        {
            global::MethodGUI.MethodGUI oDialog = null;
            WaitUntil(() => (oDialog = Application.OpenForms.OfType<global::MethodGUI.MethodGUI>().LastOrDefault(f => f.Visible)) != null
                && Field<Label>(oDialog, "labelPromptMessage").Text == strPrompt, "the dialog with \"" + strPrompt + "\"");
            return oDialog;
        }

        /// <summary>
        /// The SDK manager runs the DD method configure_method of the connected instance;
        /// the driver runs its steps in the DD services with the method dialog the SDK manager
        /// opens, stores the entered descriptor and the chosen mode in the device and reports the
        /// end; the dialog reports its status to the driver; a run cancelled in the dialog is
        /// reported as failed.
        /// </summary>
        [Fact]
        public void SdkManagerRunsADDMethod_TheDialogShowsEachStep_ItsEndAndStatusAreReported()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            DDFDTFrameWorkMain oDtm = new DDFDTFrameWorkMain();
            CWFFH1ObjectDictionary oDevice = new CWFFH1ObjectDictionary(VLXTT100Instance.DescriptionFile(oDtm));
            CDeviceDriver oDriver = VLXTT100Instance.Connect(oDtm, oDevice);
            // an online observer starts the online initialisation, as the GUI module does
            Types.tAttributeFlags enAttrFlags = 0;
            Types.tParamFlags enParamFlags = 0;
            oDriver.StartObserve(oDriver.GetTLOAttributeId(oDriver.GetTLOId("DESCRIPTOR"), (short)Types.eAttributeIndex.kValue), Types.eOnOfflineIdx.ONLINE,
                delegate { }, ref enAttrFlags, ref enParamFlags);
            Assert.True(oDriver.WaitForOnlineInitialisation(30000));
            DDSDKManager oManager = (DDSDKManager)oDtm.Components.GetComponent("SDKManager");
            Func<SDKAsyncStatus> Run = () =>
            {
                SDKAsyncStatus oRun = new SDKAsyncStatus();
                oManager.ExecuteMenuObject(oManager.GetObjectID(enumSDKAccessType.SDKACCESS_DEVICE, "setup"),
                    oManager.GetObjectID(enumSDKAccessType.SDKACCESS_DEVICE, "configure_method"), null, oRun);
                return oRun;
            };

            // the dialog's status as the driver keeps it: 3 open while the method runs, 1 none after
            Func<string> GuiStatus = () =>
            {
                Types.IAttributeValueBase oValue = oDriver.TriggerObserve(oDriver.GetTLOAttributeId(oDriver.GetTLOId(Addon + "GUISTATUS_ENUM"), (short)Types.eAttributeIndex.kValue),
                    Types.eOnOfflineIdx.NONE, out enAttrFlags, out enParamFlags);
                return oValue == null ? null : ((Types.IAttrValueSingleValueBase)oValue).GetValueString();
            };

            SDKAsyncStatus oStatus = Run();
            global::MethodGUI.MethodGUI oDialog = ShownDialog("This method sets the descriptor and the mode.");
            WaitUntil(() => GuiStatus() == "3", "the status MethodRunningOpen");
            Field<Button>(oDialog, "buttonMethod").PerformClick();
            ShownDialog("Enter the descriptor");
            string strEditVariable = Field<string>(oDialog, "m_strCurrentEditVariable");
            Assert.Equal(oDriver.GetTLOId("DESCRIPTOR"), oDriver.GetTLOId(strEditVariable));
            // the value as the edit field of that variable writes it
            Field<MethodGUIBO>(oDialog, "_BO").ExecuteValue(enumSDKAccessType.SDKACCESS_DEVICE, Addon + "MENU", strEditVariable, "Tank 2");
            Field<Button>(oDialog, "buttonMethod").PerformClick();
            ShownDialog("Select the mode");
            ListBox oChoices = Field<ListBox>(oDialog, "listBoxChoices");
            // shown with the step's elements: only then does Next send the choice
            WaitUntil(() => oChoices.Visible, "the choices");
            Assert.Equal(new object[] { "Auto", "Manual" }, oChoices.Items.Cast<object>().ToArray());
            oChoices.SelectedIndex = 1;
            Field<Button>(oDialog, "buttonMethod").PerformClick();
            WaitUntil(() => oStatus.Status != 0, "the method's end");
            Assert.Equal(enumSDKAsyncStatus.eSDKSAS_COMPLETED, oStatus.Status);
            WaitUntil(() => !oDialog.Visible, "the dialog to close");
            WaitUntil(() => GuiStatus() == "1", "the status NoMethodRunning");
            byte[] abValue;
            oDevice.Read(513, 0, out abValue);
            Assert.Equal("Tank 2          ", Encoding.ASCII.GetString(abValue));
            oDevice.Read(511, 0, out abValue);
            Assert.Equal(new byte[] { 2 }, abValue);

            oStatus = Run();
            ShownDialog("This method sets the descriptor and the mode.");
            Field<Button>(oDialog, "buttonCancel").PerformClick();
            WaitUntil(() => oStatus.Status != 0, "the cancelled method's end");
            Assert.Equal(enumSDKAsyncStatus.SDK_ASYNC_ERROR, oStatus.Status);
            Assert.Equal("Method configure_method failed", oStatus.ErrorInformation);
            WaitUntil(() => !oDialog.Visible, "the dialog to close");
        }
    }
}
