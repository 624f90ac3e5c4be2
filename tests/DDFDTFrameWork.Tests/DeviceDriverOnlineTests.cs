using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CodeWrights.Communication.FFH1;
using DDFDTFrameWork;
using DeviceDriver;
using TestSupport;
using Xunit;
using Types = DeviceDriverAccess.Types;

namespace DDFDTFrameWork.Tests
{
    /// <summary>
    /// The instance's real device driver online: the DTM connected to a simulated VLX-TT100 whose
    /// object dictionary is built from the shipped DD (jobs 6, 7 and 17).
    /// </summary>
    public class DeviceDriverOnlineTests
    {
        /// <summary>A device that, while held, lets each read wait until the test lets it go on.</summary>
        private class CHeldObjectDictionary : CWFFH1ObjectDictionary
        {
            public readonly ManualResetEvent Go = new ManualResetEvent(true);
            public readonly AutoResetEvent ReadWaiting = new AutoResetEvent(false);
            public int Reads;

            public CHeldObjectDictionary(string strDdtFile)
                : base(strDdtFile)
            {
            }

            public override FF_ERROR_CODE Read(uint nIndex, uint nSubIndex, out byte[] abData)
            {
                Interlocked.Increment(ref Reads);
                ReadWaiting.Set();
                Go.WaitOne();
                return base.Read(nIndex, nSubIndex, out abData);
            }
        }

        private readonly DDFDTFrameWorkMain _Dtm = new DDFDTFrameWorkMain();

        /// <summary>The shipped description of the VLX-TT100 (its .cff beside it).</summary>
        private string DescriptionFile
        {
            get { return VLXTT100Instance.DescriptionFile(_Dtm); }
        }

        private static int ValueId(CDeviceDriver oDriver, string strName, Types.eAttributeIndex enIndex = Types.eAttributeIndex.kValue)
        {
            return oDriver.GetTLOAttributeId(oDriver.GetTLOId(strName), (short)enIndex);
        }

        /// <summary>An attribute as a number or text.</summary>
        private static object Value(CDeviceDriver oDriver, string strName, Types.eOnOfflineIdx enSide, Types.eAttributeIndex enIndex = Types.eAttributeIndex.kValue)
        {
            Types.tAttributeFlags enAttrFlags;
            Types.tParamFlags enParamFlags;
            object oValue = oDriver.TriggerObserve(ValueId(oDriver, strName, enIndex), enSide, out enAttrFlags, out enParamFlags);
            return (oValue is Types.IAttrValueReal4) ? ((Types.IAttrValueReal4)oValue).GetValue()
                : (oValue is Types.IAttrValueSingleValueBase) ? (object)((Types.IAttrValueSingleValueBase)oValue).GetValueString() : oValue;
        }

        /// <summary>The device's encoding of a float.</summary>
        private static byte[] DeviceBytes(float fValue)
        {
            byte[] abValue = BitConverter.GetBytes(fValue);
            Array.Reverse(abValue);
            return abValue;
        }

        /// <summary>Observes the online value of a variable, as the GUI module does; the values are collected.</summary>
        private static List<object> ObserveOnline(CDeviceDriver oDriver, string strName)
        {
            List<object> lstValues = new List<object>();
            Types.tAttributeFlags enAttrFlags = 0;
            Types.tParamFlags enParamFlags = 0;
            oDriver.StartObserve(ValueId(oDriver, strName), Types.eOnOfflineIdx.ONLINE, (oValue, enFlags, enParams, iId, enSide) =>
            {
                lock (lstValues) lstValues.Add(oValue is Types.IAttrValueReal4 ? ((Types.IAttrValueReal4)oValue).GetValue() : oValue);
            }, ref enAttrFlags, ref enParamFlags);
            return lstValues;
        }

        [Fact]
        public void Connect_TheDriverAcceptsTheDevicesIdentity_AndReportsADeviceOfAnotherRevision()
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "vlx-rev2-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strFolder);
            File.Copy(Path.ChangeExtension(DescriptionFile, ".cff"), Path.Combine(strFolder, "0101.cff"));
            File.WriteAllText(Path.Combine(strFolder, "0101.ddt"), File.ReadAllText(DescriptionFile).Replace("label=\"Device revision\" value=1", "label=\"Device revision\" value=2"));
            CWFFH1ObjectDictionary oRevision2 = new CWFFH1ObjectDictionary(Path.Combine(strFolder, "0101.ddt"));
            Directory.Delete(strFolder, true);
            CDeviceDriver oDriver = VLXTT100Instance.Connect(_Dtm, new CWFFH1ObjectDictionary(DescriptionFile));
            CDeviceDriver oOtherDriver = VLXTT100Instance.Connect(new DDFDTFrameWorkMain(), oRevision2);

            // The first online observer starts the online initialisation.
            ObserveOnline(oDriver, "DAMPING");

            Assert.True(oDriver.WaitForOnlineInitialisation(30000));
            Assert.Equal("1", Value(oDriver, "FFIdentCheckResult", Types.eOnOfflineIdx.ONLINE));
            ObserveOnline(oOtherDriver, "DAMPING");
            // The other device's revision is reported, and shown in an error message on the thread
            // that created the DTM (closed here as by its user).
            Assert.False(oOtherDriver.WaitForOnlineInitialisation(30000));
            Form frmMessage = null;
            System.Windows.Forms.Timer tmrUser = new System.Windows.Forms.Timer { Interval = 100 };
            tmrUser.Tick += delegate
            {
                frmMessage = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "DeviceDriver" && !f.InvokeRequired);
                if (frmMessage != null) frmMessage.Close();
            };
            tmrUser.Start();
            Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return frmMessage != null; }, 30000));
            tmrUser.Stop();
            Assert.Equal("4", Value(oOtherDriver, "FFIdentCheckResult", Types.eOnOfflineIdx.ONLINE));
        }

        [Fact]
        public void OnlineValues_AnObserverGetsTheDevicesValue_AWriteReachesTheDevice_ARefusedWriteCarriesItsResponseCode()
        {
            CWFFH1ObjectDictionary oObjectDictionary = new CWFFH1ObjectDictionary(DescriptionFile);
            // The device's damping (TB_VLX start index 500 + offset 8) is not the DD's default 2.
            oObjectDictionary.Write(508, 0, DeviceBytes(7.5f));
            CDeviceDriver oDriver = VLXTT100Instance.Connect(_Dtm, oObjectDictionary);

            List<object> lstDamping = ObserveOnline(oDriver, "DAMPING");

            Assert.True(oDriver.WaitForOnlineInitialisation(30000));
            Assert.True(SpinWait.SpinUntil(() => { lock (lstDamping) return lstDamping.Contains(7.5f); }, 10000));
            Assert.Equal(2f, Value(oDriver, "DAMPING", Types.eOnOfflineIdx.OFFLINE));

            // A write reaches the device's object dictionary; the next refresh reads it back.
            Func<string, string, bool> WriteOnline = (strName, strValue) =>
            {
                bool bReconciled = false;
                oDriver.ValueMenuItemSetValue(ValueId(oDriver, strName), Types.eOnOfflineIdx.ONLINE, strValue, (v, enParams, id, enSide) => bReconciled = (enParams & Types.tParamFlags.RECONCILE) != 0);
                return bReconciled;
            };
            Assert.True(WriteOnline("DAMPING", "4.5"));
            byte[] abDeviceValue;
            oObjectDictionary.Read(508, 0, out abDeviceValue);
            Assert.Equal(DeviceBytes(4.5f), abDeviceValue);
            oDriver.GetDataItemOFC("DAMPING").RefreshFromDevice();
            Assert.Equal(4.5f, Value(oDriver, "DAMPING", Types.eOnOfflineIdx.ONLINE));

            // The device refuses a write of a read-only parameter: the variable's error information
            // is the FMS error (access class 5, object access denied 3).
            Assert.False(WriteOnline("dynamic_variables[0].DIGITAL_VALUE", "X"));
            Assert.Equal(5 << 16 | 3 << 4, ((Types.IAttrValueErrorInfo)oDriver.TriggerObserve(ValueId(oDriver, "dynamic_variables[0].DIGITAL_VALUE", Types.eAttributeIndex.kErrorInfo),
                Types.eOnOfflineIdx.ONLINE, out Types.tAttributeFlags enAttrFlags, out Types.tParamFlags enParamFlags)).GetErrorNumber());
        }

        [Fact]
        public void Upload_ReadsTheStaticVariablesIntoTheInstance_DownloadWritesTheOfflineValues_CancelStopsWithoutAnEnd()
        {
            CHeldObjectDictionary oObjectDictionary = new CHeldObjectDictionary(DescriptionFile);
            oObjectDictionary.Write(508, 0, DeviceBytes(7.5f));
            oObjectDictionary.Write(513, 0, System.Text.Encoding.ASCII.GetBytes("Tank 9".PadRight(16)));
            CDeviceDriver oDriver = VLXTT100Instance.Connect(_Dtm, oObjectDictionary);
            // What the first online observer of the GUI asks of the driver (an observer itself
            // would have its variable refreshed, reads the cancel below counts).
            oDriver.RequestOnlineConnection(true);
            Assert.True(oDriver.WaitForOnlineInitialisation(30000));
            List<string> lstEnds = new List<string>();
            ManualResetEvent evtEnd = new ManualResetEvent(false);
            _Dtm.Events.UploadFinished += (s, b) => { lock (lstEnds) lstEnds.Add(s + ":" + b); evtEnd.Set(); };
            _Dtm.Events.DownloadFinished += (s, b) => { lock (lstEnds) lstEnds.Add(s + ":" + b); evtEnd.Set(); };

            Assert.True(_Dtm.Upload("upload-1"));
            Assert.True(evtEnd.WaitOne(30000));
            Assert.Equal(7.5f, Value(oDriver, "DAMPING", Types.eOnOfflineIdx.OFFLINE));
            Assert.Equal("Tank 9", Value(oDriver, "DESCRIPTOR", Types.eOnOfflineIdx.OFFLINE));

            evtEnd.Reset();
            oDriver.ValueMenuItemSetValue(ValueId(oDriver, "DAMPING"), Types.eOnOfflineIdx.OFFLINE, "3.5", null);
            Assert.True(_Dtm.Download("download-1"));
            Assert.True(evtEnd.WaitOne(30000));
            byte[] abDeviceValue;
            oObjectDictionary.Read(508, 0, out abDeviceValue);
            Assert.Equal(DeviceBytes(3.5f), abDeviceValue);

            // A cancel while the upload waits for its first read: no further read, no end report.
            oObjectDictionary.Go.Reset();
            oObjectDictionary.ReadWaiting.Reset();
            oObjectDictionary.Reads = 0;
            Assert.True(_Dtm.Upload("upload-2"));
            Assert.True(oObjectDictionary.ReadWaiting.WaitOne(30000));
            Assert.True(_Dtm.CancelAction("upload-2"));
            oObjectDictionary.Go.Set();
            Assert.True(SpinWait.SpinUntil(() => !_Dtm.CancelAction("upload-2"), 30000));
            Assert.Equal(1, oObjectDictionary.Reads);
            lock (lstEnds) Assert.Equal(new[] { "upload-1:True", "download-1:True" }, lstEnds);
        }
    }
}
