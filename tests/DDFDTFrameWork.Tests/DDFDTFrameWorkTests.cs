/*
 * Exercises DDFDTFrameWorkMain as a frame uses it: its catalogue information, the refused InitNew,
 * instance creation with the real device driver, the progress window shown on the creating thread,
 * and connecting over a simulated H1 bus. xUnit makes a new test class instance for each test, so
 * each test gets a fresh DTM and a fresh bus holding two devices. The CreateInstance helper runs
 * before SetCommunication and Connect because it sets the node address and PD tag. The Connect
 * tests then show that the node address chooses the device and that an empty PD tag is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CodeWrights.BaseDefinitions;
using CodeWrights.Communication.FFH1;
using CWGenericBase;
using DDFDTFrameWork;
using SDKTYPELIBLib;
using TestSupport;
using Xunit;
using Types = DeviceDriverAccess.Types;

namespace DDFDTFrameWork.Tests
{
    public class DDFDTFrameWorkTests
    {
        /// <summary>Collects the values an SDK attribute observer reports.</summary>
        private class CValueCallback : ISDKObserverCallback
        {
            /// <summary>
            /// Values are kept in arrival order; the Connect test expects the empty PD tag first,
            /// then the one adopted from the device.
            /// </summary>
            public readonly List<object> Values = new List<object>();

            public void Update(int hObserver, object varNewValue)
            {
                Values.Add(varNewValue);
            }
        }

        private readonly DDFDTFrameWorkMain _Dtm = new DDFDTFrameWorkMain();
        private readonly CWFFH1Bus _Bus = new CWFFH1Bus();
        /// <summary>
        /// Only the device at 0x14 matches the node address that the successful Connect test
        /// passes, so this one must stay unconnected.
        /// </summary>
        private readonly CWFFH1Device _OtherDevice = new CWFFH1Device(0x15, "PT-7", "0012340001-PT-07", "VFD-1");
        private readonly CWFFH1Device _Device = new CWFFH1Device(0x14, "FT-101", "0012340001-TT-42", "VFD-1");

        public DDFDTFrameWorkTests()
        {
            _Bus.AddDevice(_OtherDevice);
            _Bus.AddDevice(_Device);
        }

        /// <summary>
        /// The step behind the licence check: an instance with its real driver, given the host
        /// values the frame (bus address) and the DD library (VFD tag, PD tag) give.
        /// </summary>
        private DeviceDriver.CDeviceDriver CreateInstance(ushort nNodeAddress, string strPdTag)
        {
            // This device type passes creation, unlike the DTM's own catalogue entry, whose driver
            // fails to initialise in the test below.
            Assert.True(_Dtm.CreateInstance(VLXTT100Instance.DeviceTypeInfo(_Dtm)));
            DeviceDriver.CDeviceDriver oDriver = Assert.IsType<DeviceDriver.CDeviceDriver>(_Dtm.DeviceDriver);
            // The TLO values are set only after the offline initialisation has finished, waiting
            // up to 30 s.
            Assert.True(oDriver.WaitForOfflineInitialisation(30000));
            // The three add-on items are written with eOnOfflineIdx.NONE, before any communication
            // is set.
            oDriver.SetTLOValue("__DDC_ADDONS.0.NODE_ADDRESS", nNodeAddress, Types.eOnOfflineIdx.NONE);
            oDriver.SetTLOValue("__DDC_ADDONS.0.VFD_TAG", "VFD-1", Types.eOnOfflineIdx.NONE);
            oDriver.SetTLOValue("__DDC_ADDONS.0.PD_TAG", strPdTag, Types.eOnOfflineIdx.NONE);
            return oDriver;
        }

        [Fact]
        public void Catalogue_ListsTheDtmAndItsDeviceTypeWithVersionAndDateFromTheConfiguration()
        {
            InformationInfo oInfo = _Dtm.GetInformation();

            Assert.Equal("DTM-FOUNDATION fieldbus", oInfo.Name);
            Assert.Equal("Velledex", oInfo.Vendor);
            Assert.Equal("1.00.00.00", oInfo.Version);
            Assert.Equal(new DateTime(2024, 1, 15), oInfo.Date);
            // Exactly one device type is expected, and its bus categories must include FF with
            // direct communication.
            DeviceTypeInfo oType = Assert.Single(oInfo.DeviceTypes);
            Assert.Equal("DTM-FOUNDATION fieldbus", oType.Name);
            Assert.Equal("1.00.00.00", oType.Version);
            Assert.Equal(new DateTime(2024, 1, 15), oType.Date);
            Assert.Contains(new System.Collections.Generic.KeyValuePair<BUSCATEGORIES, COMMTYPE>(BUSCATEGORIES.PROTOCOL_CAT_FF, COMMTYPE.COMMTYPE_DIRECT), oType.BusCategories);
        }

        [Fact]
        public void InstanceRequest_IsRefusedByTheLicenceCheck()
        {
            string strError = null;
            // The handler keeps only the last message raised.
            _Dtm.Events.ErrorMessage += s => strError = s;

            // InitNew with the DTM's own type is refused; the state stays STATE_CREATED and the
            // error names the missing licence.
            Assert.False(_Dtm.InitNew(_Dtm.GetInformation().DeviceTypes[0]));

            Assert.Equal(FDT_STATE.STATE_CREATED, _Dtm.CurrentState);
            Assert.Contains("No licence", strError);
        }

        /// <summary>
        /// The SDK manager shows the progress window the driver's initialisation thread asks for
        /// on the thread that created the DTM (the frame's GUI thread), in the order asked.
        /// </summary>
        [Fact]
        public void ProgressWindowAskedFromAnotherThread_IsShownAndClosedOnTheThreadThatCreatedTheDtm()
        {
            // The SDK manager is fetched by component name and used through its user-interaction
            // interface, as the driver would use it.
            ISDKUserInteraction oManager = (ISDKUserInteraction)_Dtm.Components.GetComponent("SDKManager");
            // Each request runs on a new thread that is joined, so the request is fully made
            // before the test goes on, and never on the test's own thread.
            Action<ThreadStart> AskFromAnotherThread = delAsk => { Thread oThread = new Thread(delAsk); oThread.Start(); oThread.Join(); };
            Form frmProgress = null;

            AskFromAnotherThread(() => oManager.ProgressBar("DeviceDriver", "Reading the block list", 10, true));

            // DoEvents pumps this thread's messages while polling, so work marshalled to it can
            // run; the window is found by its title within 10 s.
            Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return (frmProgress = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Reading the block list")) != null; }, 10000));
            // A false InvokeRequired proves the window belongs to the test thread, which created
            // the DTM.
            Assert.False(frmProgress.InvokeRequired);
            AskFromAnotherThread(() => oManager.ProgressBar("DeviceDriver", "Reading block TB_VLX", 60, true));
            // A request with false and an empty text is expected to close the window after the 60
            // step.
            AskFromAnotherThread(() => oManager.ProgressBar("DeviceDriver", string.Empty, 0, false));
            Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return frmProgress.IsDisposed; }, 10000));
            // One more pump lets the disposed form leave OpenForms before the last check.
            Application.DoEvents();
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Text.StartsWith("Reading"));
        }

        [Fact]
        public void InstanceOfTheDtmsOwnEntry_WhoseDriverFailsToInitialise_IsNotCreatedAndTheFrameIsTold()
        {
            string strError = null;
            _Dtm.Events.ErrorMessage += s => strError = s;

            // The DTM's own catalogue type makes creation fail: no driver is kept, the state stays
            // STATE_CREATED and the frame gets an error.
            Assert.False(_Dtm.CreateInstance(_Dtm.GetInformation().DeviceTypes[0]));

            Assert.Equal(FDT_STATE.STATE_CREATED, _Dtm.CurrentState);
            Assert.Null(_Dtm.DeviceDriver);
            Assert.Contains("could not be initialised", strError);
        }

        [Fact]
        public void Connect_FailsWithAnErrorMessageWhenNoDeviceAnswersAtTheNodeAddress()
        {
            string strError = null;
            _Dtm.Events.ErrorMessage += s => strError = s;
            // No device on the bus has node address 0x20; the bus holds only 0x14 and 0x15.
            CreateInstance(0x20, "FT-101");
            Assert.True(_Dtm.SetCommunication(_Bus));

            Assert.False(_Dtm.Connect());

            // A failed Connect leaves the DTM in STATE_CONNECTED, not STATE_ONLINE.
            Assert.Equal(FDT_STATE.STATE_CONNECTED, _Dtm.CurrentState);
            Assert.Equal("Connection to device couldn't be established", strError);
        }

        [Fact]
        public void Connect_FindsTheDeviceAtTheNodeAddress_AdoptsItsPdTagAndDeviceId_TheRealDriverServesThePdTagToAnObserverOfTheGuiModule()
        {
            // No PD tag yet.
            DeviceDriver.CDeviceDriver oDriver = CreateInstance(0x14, string.Empty);
            CWGUIContainer oContainer = new CWGUIContainer();
            // The GUI container hosts the module so that the module's own SDK manager can be
            // reached.
            Assert.True(oContainer.Init(_Dtm, 2, "EltaVel.CApplicationGUI", "menu = root"));
            ISDKManager oModuleManager = ((UserInterfaceBase.CBaseControl)((CWBASEINTERFACESLib.ISDKModuleProvider)oContainer.Module).GetSDKModuleInterface()).SDKManager;
            // The PD_TAG value is observed through the module's manager, not the driver. The
            // observer is attached before Connect so it sees the tag change.
            ISDKObserver oObserver = oModuleManager.GetObjectObserver(oModuleManager.GetObjectID(enumSDKAccessType.SDK_READ, "__DDC_ADDONS.0.PD_TAG"))
                .GetStdAttributeObserver(enumSDKStdAttributeObserver.eSDKObserverValue);
            CValueCallback oCallback = new CValueCallback();
            // The handle that Attach returns is what Enable switches on.
            oObserver.Enable(oObserver.Attach(1, oCallback));

            Assert.True(_Dtm.SetCommunication(_Bus));
            Assert.True(_Dtm.Connect());

            Assert.Equal(FDT_STATE.STATE_ONLINE, _Dtm.CurrentState);
            Assert.True(_Device.IsConnected);
            Assert.False(_OtherDevice.IsConnected);
            Types.tAttributeFlags enAttrFlags;
            Types.tParamFlags enParamFlags;
            // DEV_ID is read online at attribute index 7; the expected string is the device id
            // given to _Device.
            Assert.Equal("0012340001-TT-42", ((Types.IAttrValueSingleValueBase)oDriver.TriggerObserve(oDriver.GetTLOAttributeId(oDriver.GetTLOId("__DDC_ADDONS.0.DEV_ID"), 7),
                Types.eOnOfflineIdx.ONLINE, out enAttrFlags, out enParamFlags)).GetValueString());
            Assert.Equal("FOUNDATION fieldbus H1", ((FFH1BusInformation)_Dtm.GetParameters().BusInformation).ProtocolName);
            // Two updates are expected: the empty PD tag set before Connect, then FT-101 adopted
            // from the device. Pumping messages lets them be delivered.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => { System.Windows.Forms.Application.DoEvents(); return oCallback.Values.Count == 2; }, 10000));
            Assert.Equal(new object[] { string.Empty, "FT-101" }, oCallback.Values);
            // Closing the container ends the module that the observer was taken from.
            oContainer.Close();
        }
    }
}
