/*
 * Tests CBaseControl's contract with the SDK through FakeSdk: hand-over through
 * IXPSDKModule.InitializeModule, observer callbacks for values and labels, the StartMenu,
 * EnterMenuObject and ExitMenu sequence behind WriteValue, a release that runs only once, and
 * CBaseAsync handing results to the owning control's thread. TestModule records what reaches its
 * overrides so each test can assert on those lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using SDKTYPELIBLib;
using Xunit;

namespace UserInterfaceBase.Tests
{
    public class CBaseControlTests
    {
        /// <summary>
        /// A module as EltaVel's and MethodGUI's are built: like MethodGUIBO, it watches a value
        /// through a CSingleObserver in its component manager.
        /// </summary>
        private class TestModule : CBaseControl, IXPObserverCallback
        {
            internal int iReleaseCount;
            internal readonly List<string> lstUpdates = new List<string>();
            internal readonly List<enUserLevel> lstUserLevels = new List<enUserLevel>();

            /// <summary>
            /// Registers one value observer on initialisation; the release test uses it to show
            /// that release stops value updates.
            /// </summary>
            protected override void OnInitialized()
            {
                ComponentManager.AddComponent("Status", new CSingleObserver(enumSDKAccessType.SDK_READ_ACCESS,
                    "__DDC_ADDONS.0.STATUS", this, 7, enumSDKStdAttributeObserver.SDK_STD_ATTRIBUTE_OBSERVER_VALUE));
            }

            protected override void OnRelease() { iReleaseCount++; }

            protected override void Handle_UserLevelUpdate(enUserLevel enLevel)
            {
                lstUserLevels.Add(enLevel);
                // Passes on to the base after recording, so the base handling still runs.
                base.Handle_UserLevelUpdate(enLevel);
            }

            public void OnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
            {
                lstUpdates.Add(iVariable + ":" + enObserver + ":" + newValue);
            }
        }

        private static TestModule HandOver(FakeSdk oSdk, string strInit)
        {
            TestModule oModule = new TestModule();
            ((IXPSDKModule)oModule.GetSDKModuleInterface()).InitializeModule(oSdk, strInit, null);
            return oModule;
        }

        [Fact]
        public void BaseAsyncDeliversValueOnOwnersThreadOrDirectly()
        {
            Control oOwner = new Control();
            // Reading Handle creates the window handle; with it, CBaseAsync hands the result to
            // this thread instead of the caller's.
            IntPtr hWnd = oOwner.Handle;
            CBaseAsync oAsync = new CBaseAsync(oOwner);
            object oReceived = null;
            int iThread = 0;
            oAsync._EventOnAsyncResult += delegate (object o, bool b) { oReceived = o; iThread = Thread.CurrentThread.ManagedThreadId; };

            Thread oSdkThread = new Thread(() => oAsync.OnAsyncResult(0, "value", true));
            oSdkThread.Start();
            oSdkThread.Join();
            Stopwatch oWatch = Stopwatch.StartNew();
            // The result arrives only when this thread pumps messages; the loop gives up after 5 s
            // and the asserts below then fail.
            while (oReceived == null && oWatch.ElapsedMilliseconds < 5000)
                Application.DoEvents();

            Assert.Equal("value", oReceived);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, iThread);

            // Without a handle the value is handed over at once, in the SDK's thread.
            CBaseAsync oNoHandle = new CBaseAsync(new Control());
            oNoHandle._EventOnAsyncResult += delegate (object o, bool b) { oReceived = o; iThread = Thread.CurrentThread.ManagedThreadId; };
            int iSdkThread = 0;
            oSdkThread = new Thread(() => { iSdkThread = Thread.CurrentThread.ManagedThreadId; oNoHandle.OnAsyncResult(0, "direct", true); });
            oSdkThread.Start();
            oSdkThread.Join();
            Assert.Equal("direct", oReceived);
            Assert.Equal(iSdkThread, iThread);
            oOwner.Dispose();
        }

        [Fact]
        public void WriteValueStopsOnFailedStartAndExitsMenuOnFailedEnter()
        {
            // StartMenu fails, so WriteValue goes no further: no enter, execute or exit is
            // recorded.
            FakeSdk oSdk = new FakeSdk { FailingStep = "StartMenu" };
            CBaseControl oAux = new CBaseControl();
            oAux.Initialize("VelledexControls", 0, string.Empty, oSdk);
            oAux.WriteValue(enumSDKAccessType.Write, "M", "P", 1);
            Assert.Equal(new[] { "StartMenu(M)" }, oSdk.Calls);

            oSdk = new FakeSdk { FailingStep = "EnterMenuObject" };
            // Reinitialising swaps in the new SDK; a failed enter still closes the menu with
            // ExitMenu and skips the execute step.
            oAux.Initialize("VelledexControls", 0, string.Empty, oSdk);
            oAux.WriteValue(enumSDKAccessType.Write, "M", "P", 1);
            Assert.Equal(new[] { "StartMenu(M)", "EnterMenuObject(M,P)", "ExitMenu(M)" }, oSdk.Calls);
        }

        [Fact]
        public void LabelUpdatesReachUserLevelAndDataSetLockHandlers()
        {
            FakeSdk oSdk = new FakeSdk();
            TestModule oModule = HandOver(oSdk, "menu = root_menu");

            // A label value of 4 arrives as the Administrator user level.
            oSdk.Push("__DDC__FDTUserLevel", enumSDKStdAttributeObserver.Observer_Labels, 4);
            oSdk.Push("__DDC__DATASETLOCKSTATE", enumSDKStdAttributeObserver.Observer_Labels, 1);

            Assert.Equal(CBaseControl.enUserLevel.Administrator, Assert.Single(oModule.lstUserLevels));
            Assert.Equal(CBaseControl.enUserLevel.Administrator, oModule.UserLevel);
            Assert.Equal(1, oModule.DataSetLockState);
        }

        [Fact]
        public void ReleaseModuleRunsOnReleaseOnceAndStopsAllObservers()
        {
            FakeSdk oSdk = new FakeSdk();
            TestModule oModule = HandOver(oSdk, "menu = root_menu");
            IXPSDKModule oHandOver = (IXPSDKModule)oModule.GetSDKModuleInterface();

            oHandOver.ReleaseModule();
            // The second release must not run OnRelease again.
            oHandOver.ReleaseModule();
            // Pushes after release must reach no callback; FakeSdk delivers only to callbacks that
            // are both attached and enabled.
            oSdk.Push("__DDC_ADDONS.0.STATUS", enumSDKStdAttributeObserver.eSDKObserverValue, 3);
            oSdk.Push("__DDC__FDTUserLevel", enumSDKStdAttributeObserver.Observer_Labels, 2);

            Assert.Equal(1, oModule.iReleaseCount);
            Assert.Empty(oModule.lstUpdates);
            Assert.Empty(oModule.lstUserLevels);
        }
    }
}
