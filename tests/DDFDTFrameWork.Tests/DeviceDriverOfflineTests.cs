/*
 * Runs the real CDeviceDriver offline, without connecting to a device. One test loads the
 * description shipped with the instance and checks item names, texts, types, enumerations and
 * menus, then writes DAMPING through an observer. Another test shows that two instances keep
 * separate offline values. The last test builds a small DD library in a temporary folder: a value
 * that does not fit fails initialisation, and a CFF with no blocks ends the offline initialisation
 * with a logged failure. Items are read only after WaitForOfflineInitialisation returns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DDFDTFrameWork;
using DeviceDriver;
using TestSupport;
using Xunit;
using Types = DeviceDriverAccess.Types;

namespace DDFDTFrameWork.Tests
{
    /// <summary>The instance's real device driver with the shipped DD, offline.</summary>
    public class DeviceDriverOfflineTests
    {
        /// <summary>
        /// Looks up the item by name, takes its kValue attribute id and reads it offline through
        /// TriggerObserve; the returned flags are discarded.
        /// </summary>
        private static object OfflineValue(CDeviceDriver oDriver, string strName)
        {
            Types.tAttributeFlags enAttrFlags;
            Types.tParamFlags enParamFlags;
            return oDriver.TriggerObserve(oDriver.GetTLOAttributeId(oDriver.GetTLOId(strName), (short)Types.eAttributeIndex.kValue), Types.eOnOfflineIdx.OFFLINE, out enAttrFlags, out enParamFlags);
        }

        [Fact]
        public void RealDriver_LoadsTheShippedDD_ItsItemsCarryTheDDsTexts_AndOfflineValuesAreWrittenAndRefusedAsTheDDSays()
        {
            DDFDTFrameWorkMain oDtm = new DDFDTFrameWorkMain();
            Assert.True(oDtm.CreateInstance(VLXTT100Instance.DeviceTypeInfo(oDtm)));
            CDeviceDriver oDriver = Assert.IsType<CDeviceDriver>(oDtm.DeviceDriver);
            Assert.True(oDriver.WaitForOfflineInitialisation(30000));
            // The same lookup as OfflineValue, but with any attribute index, so labels, help,
            // units, types, styles and menu items can be read.
            Func<string, short, object> Attribute = (strName, iIndex) =>
            {
                Types.tAttributeFlags enAttrFlags;
                Types.tParamFlags enParamFlags;
                return oDriver.TriggerObserve(oDriver.GetTLOAttributeId(oDriver.GetTLOId(strName), iIndex), Types.eOnOfflineIdx.OFFLINE, out enAttrFlags, out enParamFlags);
            };
            // Texts come back as single-value attributes; GetValueString gives their string form.
            Func<object, string> Text = oValue => ((Types.IAttrValueSingleValueBase)oValue).GetValueString();

            // The items (found by their DDS names, named after their block) carry the DD's texts,
            // types and enumerations.
            Assert.Equal("TB_VLX.0x20002", oDriver.GetTLOName(oDriver.GetTLOId("DAMPING")));
            Assert.Equal("Damping", Text(Attribute("DAMPING", (short)Types.eAttributeIndex.kLabel)));
            Assert.Equal("Time constant of the output filter", Text(Attribute("DAMPING", (short)Types.eAttributeIndex.kHelp)));
            Assert.Equal("s", Text(Attribute("DAMPING", (short)Types.eAttributeIndex.kUnit)));
            // The kType attribute is read as an unsigned two-byte value and must equal DDS_FLOAT.
            Assert.Equal((ushort)CAttrValueConversion.DDS_FLOAT, ((Types.IAttrValueUnsignedInteger2)Attribute("DAMPING", (short)Types.eAttributeIndex.kType)).GetValue());
            Assert.Equal(Types.eTLOKind.TLO_ENUMERATED_VARIABLE, oDriver.GetTLOKind(oDriver.GetTLOId("MODE")));
            // Each enumeration entry is itself a list: its item 1 holds the label and item 2 the
            // help text, which is empty for the third entry.
            Types.IAttrValueSingleValueList oEnumeration = (Types.IAttrValueSingleValueList)Attribute("MODE", (short)Types.eAttributeIndex.kEnumItems);
            Assert.Equal(new[] { "Auto", "Manual", "Out of service" }, Enumerable.Range(0, oEnumeration.GetItemCount())
                .Select(i => Text(((Types.IAttrValueSingleValueList)oEnumeration.GetItem((ushort)i)).GetItem(1))));
            Assert.Equal(new[] { "Set by the process", "Set by the operator", string.Empty }, Enumerable.Range(0, oEnumeration.GetItemCount())
                .Select(i => Text(((Types.IAttrValueSingleValueList)oEnumeration.GetItem((ushort)i)).GetItem(2))));
            // basic_setup is a menu whose style is PAGE.
            Assert.Equal("PAGE", Text(Attribute("basic_setup", (short)Types.eAttributeIndex.kStyle)));
            // The value of root lists its menu items, compared by their TLO names in DD order.
            CAttrValueMenuItems oRootItems = (CAttrValueMenuItems)Attribute("root", (short)Types.eAttributeIndex.kValue);
            Assert.Equal(new[] { "TB_VLX.0x30005", "TB_VLX.0x30006" }, Enumerable.Range(0, oRootItems.GetItemCount()).Select(i => oRootItems.GetItemAttribute_Name((ushort)i)));

            // The offline value reads back; a new value changes it and reaches an observer.
            int iValueId = oDriver.GetTLOAttributeId(oDriver.GetTLOId("DAMPING"), (short)Types.eAttributeIndex.kValue);
            // The observer may run on another thread, so the list is locked on both sides.
            List<float> lstObserved = new List<float>();
            Types.tObserverCallBack fnObserver = (oValue, enAttrFlags, enParamFlags, iAttributeId, enSide) =>
            {
                lock (lstObserved) lstObserved.Add(((Types.IAttrValueReal4)oValue).GetValue());
            };
            Types.tAttributeFlags enFlags = 0;
            Types.tParamFlags enParams = 0;
            // StartObserve registers the observer and returns the current offline value, the DD
            // default of 2.
            Assert.Equal(2f, ((Types.IAttrValueReal4)oDriver.StartObserve(iValueId, Types.eOnOfflineIdx.OFFLINE, fnObserver, ref enFlags, ref enParams)).GetValue());
            // Write passes the value as text, as a user would type it. It returns whether the
            // driver's callback set RECONCILE; a refused value leaves that flag clear.
            Func<object, bool> Write = oValue =>
            {
                bool bReconciled = false;
                oDriver.ValueMenuItemSetValue(iValueId, Types.eOnOfflineIdx.OFFLINE, oValue, (v, enParamFlags, id, enSide) => bReconciled = (enParamFlags & Types.tParamFlags.RECONCILE) != 0);
                return bReconciled;
            };
            Assert.True(Write("5.5"));
            // The observer is notified asynchronously, so the test polls for 5.5 for up to 10 s.
            Assert.True(SpinWait.SpinUntil(() => { lock (lstObserved) return lstObserved.Contains(5.5f); }, 10000));

            // Out of the DD's range (0..32) or not a number: refused, the value stays.
            Assert.False(Write("40"));
            Assert.False(Write("fast"));
            // After both refusals the stored value is still 5.5.
            Assert.Equal(5.5f, ((Types.IAttrValueReal4)Attribute("DAMPING", (short)Types.eAttributeIndex.kValue)).GetValue());
            // Stopping with the same delegate detaches the observer registered above.
            oDriver.StopObserve(iValueId, Types.eOnOfflineIdx.OFFLINE, fnObserver);
        }

        [Fact]
        public void EachInstance_KeepsItsOwnOfflineValues()
        {
            DDFDTFrameWorkMain oDtm1 = new DDFDTFrameWorkMain(), oDtm2 = new DDFDTFrameWorkMain();
            Assert.True(oDtm1.CreateInstance(VLXTT100Instance.DeviceTypeInfo(oDtm1)));
            Assert.True(oDtm2.CreateInstance(VLXTT100Instance.DeviceTypeInfo(oDtm2)));
            CDeviceDriver oDriver1 = (CDeviceDriver)oDtm1.DeviceDriver, oDriver2 = (CDeviceDriver)oDtm2.DeviceDriver;
            // Both instances must finish their offline initialisation before either is written.
            Assert.True(oDriver1.WaitForOfflineInitialisation(30000) && oDriver2.WaitForOfflineInitialisation(30000));

            // The callback is null because this write's result is not checked.
            oDriver1.ValueMenuItemSetValue(oDriver1.GetTLOAttributeId(oDriver1.GetTLOId("DESCRIPTOR"), (short)Types.eAttributeIndex.kValue), Types.eOnOfflineIdx.OFFLINE, "Tank 2", null);

            Assert.Equal("Tank 2", ((Types.IAttrValueSingleValueBase)OfflineValue(oDriver1, "DESCRIPTOR")).GetValueString());
            // The second instance still holds its initial Tank 1, so the write stayed in the first
            // instance.
            Assert.Equal("Tank 1", ((Types.IAttrValueSingleValueBase)OfflineValue(oDriver2, "DESCRIPTOR")).GetValueString());
        }

        [Fact]
        public void DescriptionWithAValueThatDoesNotFitItsVariable_FailsTheDriversInitialisation_ACffWithoutBlocksEndsTheOfflineOne()
        {
            // The DD library lives under a random temporary folder, which the outer finally block
            // removes.
            string strLibrary = Path.Combine(Path.GetTempPath(), "ddlib-" + Guid.NewGuid().ToString("N"));
            // The folder names match the ManufacturerID and DeviceType in the CFF header written
            // below.
            string strFolder = Path.Combine(strLibrary, "00ABCD", "0001");
            Directory.CreateDirectory(strFolder);
            try
            {
                File.WriteAllText(Path.Combine(strFolder, "0101.cff"), "[Device Header]\nManufacturerID = 0x00ABCD\nDeviceType = 0x0001\nDeviceRevision = 0x01\nDDRevision = 0x01\n"
                    + "[VFD 2]\nVendorName = \"Test\"\nModelName = \"T-1\"\n[VFD 2 Resource Block]\nBlock_Index = 400\nBlock_Tag = \"RB_T\"\nDD_Item = 0x80020AF0\n");
                File.WriteAllText(Path.Combine(strFolder, "0101.sym"), "variable LEVEL 0x20001\n");
                // string.Format fills {0} with the variable's value, so one description serves
                // both the failing case and the loading case.
                string strDescription = "DEVICE manufacturer=0x00ABCD devtype=0x0001 devrev=1 ddrev=1\nBLOCK tag=RB_T root=0xF0000000\n"
                    + "MENU id=0xF0000000 name=root_menu label=Root items=0x20001\nVAR id=0x20001 name=LEVEL type=3 size=1 rw=RW label=Level value={0}\n";
                // Each call builds a new reader and driver from the files on disk at that moment,
                // so rewriting a file between calls changes what the next driver loads.
                Func<CDeviceDriver> CreateDriver = () =>
                {
                    IEnumerator oTypes = new CDDLibReaderFileSystem(strLibrary).GetDeviceTypes().GetEnumerator();
                    // The library is expected to hold one device type; MoveNext must find it.
                    Assert.True(oTypes.MoveNext());
                    // The library folder is passed for both path arguments.
                    CDeviceDriver oNewDriver = new CDeviceDriver((DeviceDriverAccess.IDeviceType)oTypes.Current, strLibrary, strLibrary);
                    oNewDriver.Initialize();
                    return oNewDriver;
                };

                File.WriteAllText(Path.Combine(strFolder, "0101.ddt"), string.Format(strDescription, 300));
                // With 300, which the test name describes as a value that does not fit its
                // variable, the driver reports initialisation errors right after Initialize.
                Assert.True(CreateDriver().HasInitialisationErrors);

                File.WriteAllText(Path.Combine(strFolder, "0101.ddt"), string.Format(strDescription, 200));
                CDeviceDriver oDriver = CreateDriver();
                Assert.False(oDriver.HasInitialisationErrors);
                Assert.True(oDriver.WaitForOfflineInitialisation(30000));
                // With 200 the driver loads without errors, and the value reads back offline
                // through IAttrValueIndex4.
                Assert.Equal(200u, ((Types.IAttrValueIndex4)OfflineValue(oDriver, "LEVEL")).GetValue());

                // A CFF without block definitions ends the offline initialisation with no blocks; the
                // failure is logged in its thread, where it would otherwise end the frame's process.
                File.WriteAllText(Path.Combine(strFolder, "0101.cff"), "[Device Header]\nManufacturerID = 0x00ABCD\nDeviceType = 0x0001\nDeviceRevision = 0x01\nDDRevision = 0x01\n");
                // The trace listener captures the failure that is logged inside the initialisation
                // thread.
                StringWriter oTrace = new StringWriter();
                System.Diagnostics.TextWriterTraceListener oListener = new System.Diagnostics.TextWriterTraceListener(oTrace);
                System.Diagnostics.Trace.Listeners.Add(oListener);
                try
                {
                    // The wait still returns true, so the offline initialisation ends instead of
                    // hanging.
                    Assert.True(CreateDriver().WaitForOfflineInitialisation(30000));
                    Assert.Contains("Failed to initialize offline device", oTrace.ToString());
                }
                finally
                {
                    // The listener is removed so later tests do not write into this StringWriter.
                    System.Diagnostics.Trace.Listeners.Remove(oListener);
                }
            }
            finally
            {
                // The whole temporary library is deleted, including the rewritten CFF and DDT
                // files.
                Directory.Delete(strLibrary, true);
            }
        }
    }
}
