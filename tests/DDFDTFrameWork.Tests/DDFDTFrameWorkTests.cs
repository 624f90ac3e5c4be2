using System;
using System.Collections.Generic;
using System.Linq;
using CodeWrights.BaseDefinitions;
using CodeWrights.Communication.FFH1;
using CWGenericBase;
using DDFDTFrameWork;
using DeviceDriverAccess;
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
            public readonly List<object> Values = new List<object>();

            public void Update(int hObserver, object varNewValue)
            {
                Values.Add(varNewValue);
            }
        }

        private readonly DDFDTFrameWorkMain _Dtm = new DDFDTFrameWorkMain();
        private readonly TestDeviceDriver _Driver = new TestDeviceDriver();
        private readonly CWFFH1Bus _Bus = new CWFFH1Bus();
        private readonly CWFFH1Device _Device = new CWFFH1Device(0x14, "FT-101", "0012340001-TT-42", "VFD-1");

        public DDFDTFrameWorkTests()
        {
            _Driver.AddTLO("__DDC_ADDONS.0.NODE_ADDRESS", Types.eTLOKind.TLO_GENERIC_VARIABLE, new UInt2Value(0x14));
            _Driver.AddTLO("__DDC_ADDONS.0.PD_TAG", Types.eTLOKind.TLO_GENERIC_VARIABLE, new StringValue("FT-101"));
            _Driver.AddTLO("__DDC_ADDONS.0.VFD_TAG", Types.eTLOKind.TLO_GENERIC_VARIABLE, new StringValue("VFD-1   "));
            _Driver.AddTLO("__DDC_ADDONS.0.DEV_ID", Types.eTLOKind.TLO_GENERIC_VARIABLE, new StringValue(string.Empty));
            _Bus.AddDevice(new CWFFH1Device(0x15, "PT-7", "0012340001-PT-07", "VFD-1"));
            _Bus.AddDevice(_Device);
        }

        /// <summary>The step behind the licence check: an instance with the test's driver, attached to the bus.</summary>
        private void CreateInstanceOnBus()
        {
            DeviceTypeInfo oType = _Dtm.GetInformation().DeviceTypes[0];
            Assert.True(_Dtm.CreateInstance(oType, _Driver));
            Assert.True(_Dtm.SetCommunication(_Bus));
        }

        [Fact]
        public void Catalogue_ListsTheDtmAndItsDeviceTypeWithVersionAndDateFromTheConfiguration()
        {
            InformationInfo oInfo = _Dtm.GetInformation();

            Assert.Equal("DTM-FOUNDATION fieldbus", oInfo.Name);
            Assert.Equal("Velledex", oInfo.Vendor);
            Assert.Equal("1.00.00.00", oInfo.Version);
            Assert.Equal(new DateTime(2024, 1, 15), oInfo.Date);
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
            _Dtm.Events.ErrorMessage += s => strError = s;

            Assert.False(_Dtm.InitNew(_Dtm.GetInformation().DeviceTypes[0]));

            Assert.Equal(FDT_STATE.STATE_CREATED, _Dtm.CurrentState);
            Assert.Contains("No licence", strError);
        }

        [Fact]
        public void Connect_FindsTheSimulatedDeviceByNodeAddressAndPdTag()
        {
            CreateInstanceOnBus();

            Assert.True(_Dtm.Connect());

            Assert.Equal(FDT_STATE.STATE_ONLINE, _Dtm.CurrentState);
            Assert.True(_Device.IsConnected);
            Assert.Equal("0012340001-TT-42", ((StringValue)_Driver.ValueOf("__DDC_ADDONS.0.DEV_ID")).GetValueString());
            Assert.Equal("FOUNDATION fieldbus H1", ((FFH1BusInformation)_Dtm.GetParameters().BusInformation).ProtocolName);
        }

        [Fact]
        public void Connect_FailsWithAnErrorMessageWhenNoDeviceAnswersAtTheNodeAddress()
        {
            _Driver.SetValue(_Driver.GetTLOAttributeId(_Driver.GetTLOId("__DDC_ADDONS.0.NODE_ADDRESS"), 7), new UInt2Value(0x20), Types.eOnOfflineIdx.NONE);
            string strError = null;
            _Dtm.Events.ErrorMessage += s => strError = s;
            CreateInstanceOnBus();

            Assert.False(_Dtm.Connect());

            Assert.Equal(FDT_STATE.STATE_CONNECTED, _Dtm.CurrentState);
            Assert.Equal("Connection to device couldn't be established", strError);
        }

        [Fact]
        public void RealDeviceDriver_ServesThePdTagAdoptedOnConnectToAnObserverOfTheGuiModule()
        {
            Assert.True(_Dtm.CreateInstance(_Dtm.GetInformation().DeviceTypes[0]));
            IDeviceDriver oDriver = Assert.IsType<DeviceDriver.CDeviceDriver>(_Dtm.DeviceDriver);
            // The host values the frame (bus address) and the DD library (VFD tag, no PD tag yet) give.
            Action<string, object> SetHostValue = (strName, oValue) =>
                oDriver.ValueMenuItemSetValue(oDriver.GetTLOAttributeId(oDriver.GetTLOId(strName), 7), Types.eOnOfflineIdx.NONE, oValue, null);
            SetHostValue("__DDC_ADDONS.0.NODE_ADDRESS", (ushort)0x14);
            SetHostValue("__DDC_ADDONS.0.VFD_TAG", "VFD-1");
            SetHostValue("__DDC_ADDONS.0.PD_TAG", string.Empty);
            CWGUIContainer oContainer = new CWGUIContainer();
            Assert.True(oContainer.Init(_Dtm, 2, "EltaVel.CApplicationGUI", "menu = root"));
            ISDKManager oModuleManager = ((UserInterfaceBase.CBaseControl)((CWBASEINTERFACESLib.ISDKModuleProvider)oContainer.Module).GetSDKModuleInterface()).SDKManager;
            ISDKObserver oObserver = oModuleManager.GetObjectObserver(oModuleManager.GetObjectID(enumSDKAccessType.SDK_READ, "__DDC_ADDONS.0.PD_TAG"))
                .GetStdAttributeObserver(enumSDKStdAttributeObserver.eSDKObserverValue);
            CValueCallback oCallback = new CValueCallback();
            oObserver.Enable(oObserver.Attach(1, oCallback));

            Assert.True(_Dtm.SetCommunication(_Bus));
            Assert.True(_Dtm.Connect());

            Assert.True(System.Threading.SpinWait.SpinUntil(() => { System.Windows.Forms.Application.DoEvents(); return oCallback.Values.Count == 2; }, 10000));
            Assert.Equal(new object[] { string.Empty, "FT-101" }, oCallback.Values);
            oContainer.Close();
        }
    }
}
