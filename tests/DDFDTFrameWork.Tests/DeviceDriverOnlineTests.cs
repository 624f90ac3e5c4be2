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
    /// object dictionary is built from the shipped DD.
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

        /// <summary>A device whose process sets its temperature (PRIMARY_VALUE, index 507; read-only to FMS Write).</summary>
        private class CProcessObjectDictionary : CWFFH1ObjectDictionary
        {
            public volatile byte[] Temperature;

            public CProcessObjectDictionary(string strDdtFile)
                : base(strDdtFile)
            {
            }

            public override FF_ERROR_CODE Read(uint nIndex, uint nSubIndex, out byte[] abData)
            {
                FF_ERROR_CODE enResult = base.Read(nIndex, nSubIndex, out abData);
                if (nIndex == 507 && Temperature != null) abData = Temperature;
                return enResult;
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

        /// <summary>A device whose object dictionary is built from a copy of the shipped description with one text replaced.</summary>
        private CWFFH1ObjectDictionary ChangedDevice(string strOld, string strNew)
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "vlx-changed-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strFolder);
            File.Copy(Path.ChangeExtension(DescriptionFile, ".cff"), Path.Combine(strFolder, "0101.cff"));
            File.WriteAllText(Path.Combine(strFolder, "0101.ddt"), File.ReadAllText(DescriptionFile).Replace(strOld, strNew));
            CWFFH1ObjectDictionary oObjectDictionary = new CWFFH1ObjectDictionary(Path.Combine(strFolder, "0101.ddt"));
            Directory.Delete(strFolder, true);
            return oObjectDictionary;
        }

        /// <summary>An online write as the SDK manager asks for it; true if the driver took the value.</summary>
        private static bool WriteOnline(CDeviceDriver oDriver, string strName, string strValue)
        {
            bool bReconciled = false;
            oDriver.ValueMenuItemSetValue(ValueId(oDriver, strName), Types.eOnOfflineIdx.ONLINE, strValue, (v, enParams, id, enSide) => bReconciled = (enParams & Types.tParamFlags.RECONCILE) != 0);
            return bReconciled;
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
            CWFFH1ObjectDictionary oRevision2 = ChangedDevice("label=\"Device revision\" value=1", "label=\"Device revision\" value=2");
            CDeviceDriver oDriver = VLXTT100Instance.Connect(_Dtm, new CWFFH1ObjectDictionary(DescriptionFile));
            CDeviceDriver oOtherDriver = VLXTT100Instance.Connect(new DDFDTFrameWorkMain(), oRevision2);

            // The first online observer starts the online initialisation.
            ObserveOnline(oDriver, "DAMPING");

            Assert.True(oDriver.WaitForOnlineInitialisation(30000));
            Assert.Equal("1", Value(oDriver, "FFIdentCheckResult", Types.eOnOfflineIdx.ONLINE));
            ObserveOnline(oOtherDriver, "DAMPING");
            // The other device's revision is reported, and shown in an error message on the thread
            // that created the DTM, which it doesn't hold (closed here as by its user).
            Assert.False(oOtherDriver.WaitForOnlineInitialisation(30000));
            Form frmMessage = null;
            Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return (frmMessage = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "DeviceDriver")) != null; }, 30000));
            Assert.False(frmMessage.InvokeRequired);
            frmMessage.Close();
            Assert.Equal("4", Value(oOtherDriver, "FFIdentCheckResult", Types.eOnOfflineIdx.ONLINE));
            // The refused device gets no online write, and upload and download fail (the offline value stays).
            Assert.False(WriteOnline(oOtherDriver, "DAMPING", "6"));
            Assert.False(oOtherDriver.PerformUploadFromDevice());
            Assert.False(oOtherDriver.PerformDownloadToDevice());
            Assert.Equal(2f, Value(oOtherDriver, "DAMPING", Types.eOnOfflineIdx.OFFLINE));
        }

        [Fact]
        public void OnlineValues_AnObserverGetsTheDevicesValue_ADynamicOneIsReReadWhileMenusAreObserved_AWriteReachesTheDevice_ARefusedWriteCarriesItsResponseCode()
        {
            CProcessObjectDictionary oObjectDictionary = new CProcessObjectDictionary(DescriptionFile);
            // The device's damping (TB_VLX start index 500 + offset 8) is not the DD's default 2.
            oObjectDictionary.Write(508, 0, DeviceBytes(7.5f));
            oObjectDictionary.Write(513, 0, System.Text.Encoding.ASCII.GetBytes("Vessel 5".PadRight(16)));
            CDeviceDriver oDriver = VLXTT100Instance.Connect(_Dtm, oObjectDictionary);

            List<object> lstDamping = ObserveOnline(oDriver, "DAMPING");

            Assert.True(oDriver.WaitForOnlineInitialisation(30000));
            // The online initialisation's reads give the variables nobody observes their device values.
            Assert.Equal("Vessel 5", Value(oDriver, "DESCRIPTOR", Types.eOnOfflineIdx.ONLINE));
            Assert.True(SpinWait.SpinUntil(() => { lock (lstDamping) return lstDamping.Contains(7.5f); }, 10000));
            Assert.Equal(2f, Value(oDriver, "DAMPING", Types.eOnOfflineIdx.OFFLINE));

            // The dynamic temperature is re-read and its new value observed, a window's menu
            // observed online too (as the GUI observes its menus).
            ObserveOnline(oDriver, "process_values");
            List<object> lstTemperature = ObserveOnline(oDriver, "PRIMARY_VALUE");
            oObjectDictionary.Temperature = DeviceBytes(30.25f);
            Assert.True(SpinWait.SpinUntil(() => { lock (lstTemperature) return lstTemperature.Contains(30.25f); }, 10000));

            // A write reaches the device's object dictionary; the next refresh reads it back.
            Assert.True(WriteOnline(oDriver, "DAMPING", "4.5"));
            byte[] abDeviceValue;
            oObjectDictionary.Read(508, 0, out abDeviceValue);
            Assert.Equal(DeviceBytes(4.5f), abDeviceValue);
            oDriver.GetDataItemOFC("DAMPING").RefreshFromDevice();
            Assert.Equal(4.5f, Value(oDriver, "DAMPING", Types.eOnOfflineIdx.ONLINE));

            // The device refuses a write of a read-only parameter: the variable's error information
            // is the FMS error (access class 5, object access denied 3), the value stays the one held before.
            Assert.False(WriteOnline(oDriver, "dynamic_variables[0].DIGITAL_VALUE", "X"));
            Assert.Equal("0012340001-VLX-0001", ((string)Value(oDriver, "dynamic_variables[0].DIGITAL_VALUE", Types.eOnOfflineIdx.ONLINE)).TrimEnd());
            Assert.Equal(5 << 16 | 3 << 4, ((Types.IAttrValueErrorInfo)oDriver.TriggerObserve(ValueId(oDriver, "dynamic_variables[0].DIGITAL_VALUE", Types.eAttributeIndex.kErrorInfo),
                Types.eOnOfflineIdx.ONLINE, out Types.tAttributeFlags enAttrFlags, out Types.tParamFlags enParamFlags)).GetErrorNumber());
        }

        [Fact]
        public void Upload_ReadsTheUploadMenusVariablesIntoTheInstance_DownloadWritesTheDownloadMenusOfflineValues_CancelStopsWithoutAnEnd()
        {
            CHeldObjectDictionary oObjectDictionary = new CHeldObjectDictionary(DescriptionFile);
            oObjectDictionary.Write(508, 0, DeviceBytes(7.5f));
            oObjectDictionary.Write(511, 0, new byte[] { 3 });
            oObjectDictionary.Write(512, 0, new byte[] { 5 });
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
            Assert.Equal("3", Value(oDriver, "MODE", Types.eOnOfflineIdx.OFFLINE));
            Assert.Equal("5", Value(oDriver, "ALARM_MASK", Types.eOnOfflineIdx.OFFLINE));

            // The download menu's variables (LAST_CALIBRATION, a date and time, among them) are
            // written; CHAR_X_1, not in it, keeps the device's value.
            evtEnd.Reset();
            oObjectDictionary.Write(516, 0, DeviceBytes(999f));
            oDriver.ValueMenuItemSetValue(ValueId(oDriver, "DAMPING"), Types.eOnOfflineIdx.OFFLINE, "3.5", null);
            Assert.True(_Dtm.Download("download-1"));
            Assert.True(evtEnd.WaitOne(30000));
            byte[] abDeviceValue;
            oObjectDictionary.Read(508, 0, out abDeviceValue);
            Assert.Equal(DeviceBytes(3.5f), abDeviceValue);
            oObjectDictionary.Read(516, 0, out abDeviceValue);
            Assert.Equal(DeviceBytes(999f), abDeviceValue);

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

        [Fact]
        public void Download_AWriteTheDeviceRefuses_EndsWithFailure()
        {
            CDeviceDriver oDriver = VLXTT100Instance.Connect(_Dtm, ChangedDevice("rw=RW class=static label=\"Descriptor\"", "rw=RO class=static label=\"Descriptor\""));
            oDriver.RequestOnlineConnection(true);
            Assert.True(oDriver.WaitForOnlineInitialisation(30000));

            Assert.False(oDriver.PerformDownloadToDevice());
        }
    }
}
