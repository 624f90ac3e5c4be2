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
    /// <summary>A GUI module the manager creates.</summary>
    [ProgId("DDSDK1Manager.Tests.ObserverModule")]
    public class ObserverModule : CBaseControl
    {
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
            return (ObserverModule)oStatus.Result;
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
