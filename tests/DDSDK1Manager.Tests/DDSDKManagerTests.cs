using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using SDKTYPELIBLib;
using SydaTec.DDSDK1Manager;
using TestSupport;
using UserInterfaceBase;
using Xunit;
using Types = DeviceDriverAccess.Types;

namespace DDSDK1Manager.Tests
{
    /// <summary>A GUI module that watches the value of the variable "PV" and the items of "MENU" once initialised.</summary>
    [ProgId("DDSDK1Manager.Tests.ObserverModule")]
    public class ObserverModule : CBaseControl, IXPObserverCallback
    {
        public readonly List<object> Values = new List<object>();

        protected override void OnInitialized()
        {
            ComponentManager.AddComponent("PV", new CSingleObserver(enumSDKAccessType.SDKAccessServer, "PV", this, 7, enumSDKStdAttributeObserver.eSDKObserverValue));
            ComponentManager.AddComponent("MENU", new CSingleObserver(enumSDKAccessType.SDKACCESS_USER, "MENU", this, 8, enumSDKStdAttributeObserver.eSDKSALV_ITEMS));
        }

        public void OnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object oNewValue)
        {
            Values.Add(oNewValue);
        }
    }

    public class DDSDKManagerTests
    {
        private readonly TestDeviceDriver _Driver = new TestDeviceDriver();
        private readonly DDSDKManager _Manager = new DDSDKManager();

        public DDSDKManagerTests()
        {
            _Driver.AddTLO("MENU", Types.eTLOKind.TLO_MENU, null);
            _Driver.AddTLO("PV", Types.eTLOKind.TLO_GENERIC_VARIABLE, new RealValue(1.5f));
            _Driver.AddTLO("RESET", Types.eTLOKind.TLO_METHOD, null);
            _Manager.DeviceDriver = _Driver;
        }

        private ObserverModule RequestModule()
        {
            SDKAsyncStatus oStatus = new SDKAsyncStatus();
            _Manager.RequestModule("DDSDK1Manager.Tests.ObserverModule", oStatus);
            Assert.Equal(enumSDKAsyncStatus.SDK_ASYNC_OK_OFF, oStatus.Status);
            System.Windows.Forms.Application.DoEvents();
            return (ObserverModule)oStatus.Result;
        }

        [Fact]
        public void RequestModule_GivesTheModuleAProxyThroughWhichItsObserverReceivesTheDriversValues()
        {
            ObserverModule oModule = RequestModule();

            Assert.IsType<SDKManagerProxy4Modules>(oModule.SDKManager);
            Assert.Equal(new object[] { 1.5f }, oModule.Values);
            _Driver.SetValue(_Driver.GetTLOAttributeId(_Driver.GetTLOId("PV"), 7), new RealValue(2.5f), Types.eOnOfflineIdx.OFFLINE);
            System.Windows.Forms.Application.DoEvents();
            Assert.Equal(2.5f, oModule.Values.Last());
        }

        [Fact]
        public void MenuItemsOfTheDriver_ReachAnItemsObserverAsRowsOfNameQualifierAndKind()
        {
            DeviceDriver.CAttrValueMenuItems oItems = new DeviceDriver.CAttrValueMenuItems();
            oItems.AddItem(new DeviceDriver.CAttrValueReference("PV", 2, Types.eTLOKind.TLO_GENERIC_VARIABLE), (Types.eMenuItemQualifier)enumSDKDDItemQualifierFlags.READ_ONLY);
            oItems.AddItem(new DeviceDriver.CAttrValueReference("RESET", 3, Types.eTLOKind.TLO_METHOD), Types.eMenuItemQualifier.NONE);
            oItems.AddItem(new DeviceDriver.CAttrValueReference("SUB", 4, Types.eTLOKind.TLO_MENU), Types.eMenuItemQualifier.NONE);
            _Driver.SetValue(_Driver.GetTLOAttributeId(_Driver.GetTLOId("MENU"), 7), oItems, Types.eOnOfflineIdx.OFFLINE);

            ObserverModule oModule = RequestModule();

            Assert.Equal(new object[,] { { "PV", 1, (int)enumSDKDDMenuItemType.eSDKDDMI_VARIABLE }, { "RESET", 0, (int)enumSDKDDMenuItemType.eSDKDDMI_METHOD },
                { "SUB", 0, (int)enumSDKDDMenuItemType.eSDKDDMI_MENU } }, Assert.IsType<object[,]>(oModule.Values.Last()));
        }

        [Fact]
        public void WriteThroughExecuteMenuObject_ReachesValueMenuItemSetValueAndAddsAnAuditTrailEntry()
        {
            ObserverModule oModule = RequestModule();

            oModule.WriteValue(enumSDKAccessType.SDKACCESS_USER, "MENU", "PV", 42.5);
            System.Windows.Forms.Application.DoEvents();

            var oWrite = Assert.Single(_Driver.Writes);
            Assert.Equal(_Driver.GetTLOAttributeId(_Driver.GetTLOId("PV"), 7), oWrite.Item1);
            Assert.Equal(Types.eOnOfflineIdx.OFFLINE, oWrite.Item2);
            Assert.Equal(42.5, oWrite.Item3);
            SDKAuditTrailData oEntry = Assert.Single(_Manager.AuditTrailHelper.Entries);
            Assert.Equal("MENU\\PV", oEntry.Display);
            Assert.Equal("1.5", oEntry.OldValue);
            Assert.Equal("42.5", oEntry.NewValue);
            Assert.Equal(42.5f, oModule.Values.Last());
        }

        [Fact]
        public void RefusedWrite_ReportsInvalidInputAndAddsNoAuditTrailEntry()
        {
            ObserverModule oModule = RequestModule();
            _Driver.RefuseWrites = true;
            ISDKDDProcessing oProcessing = oModule.SDKManager.DDProcessing;
            SDKAsyncStatus oStatus = new SDKAsyncStatus();

            oProcessing.ExecuteMenuObject(oModule.SDKManager.GetObjectID(enumSDKAccessType.SDKACCESS_USER, "MENU"),
                oModule.SDKManager.GetObjectID(enumSDKAccessType.SDKACCESS_USER, "PV"), 7.0, oStatus);

            Assert.Equal(enumSDKAsyncStatus.eSDKSAS_INVALID_INPUT, oStatus.Status);
            Assert.Empty(_Manager.AuditTrailHelper.Entries);
        }

        [Fact]
        public void MethodExecution_IsAuditedAsOneSequenceFromStartToEnd()
        {
            ObserverModule oModule = RequestModule();
            SDKAsyncStatus oStatus = new SDKAsyncStatus();

            oModule.SDKManager.DDProcessing.ExecuteMenuObject(oModule.SDKManager.GetObjectID(enumSDKAccessType.SDKACCESS_USER, "MENU"),
                oModule.SDKManager.GetObjectID(enumSDKAccessType.SDKACCESS_USER, "RESET"), null, oStatus);

            Assert.Equal(enumSDKAsyncStatus.SDK_ASYNC_OK_OFF, oStatus.Status);
            IList<SDKAuditTrailData> lstEntries = _Manager.AuditTrailHelper.Entries;
            Assert.Equal(new[] { "MENU\\RESET Start", "MENU\\RESET End (success)" }, lstEntries.Select(e => e.Display));
            Assert.True(lstEntries[0].SequenceId > 0);
            Assert.Equal(lstEntries[0].SequenceId, lstEntries[1].SequenceId);
        }
    }
}
