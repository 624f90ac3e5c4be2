/*
 * Drives a CDeviceDriver that has no DD loaded through its IDeviceDriver interface. Host data
 * items are looked up by name, then by value attribute, to get an attribute id. Values set through
 * ValueMenuItemSetValue must reach observers registered with StartObserve and be readable back
 * through TriggerObserve. Unknown names and ids must map to 0.
 */
using System.Threading;
using DeviceDriver;
using DeviceDriverAccess;
using Xunit;
using Types = DeviceDriverAccess.Types;

namespace DeviceDriver.Tests
{
    /// <summary>Observing an attribute of a generic (host) data item through CDeviceDriver.</summary>
    public class DataSetObserverTests
    {
        /// <summary>
        /// The device type is filled in by hand, with null for the other two constructor arguments.
        /// The second test's comment notes that this driver ends up with no DD loaded.
        /// </summary>
        internal static CDeviceDriver CreateDriver()
        {
            CDeviceTypeInformation deviceType = new CDeviceTypeInformation();
            deviceType.ManufacturerId = 0x123;
            deviceType.DeviceTypeId = 1;
            deviceType.DeviceRevisionId = 1;
            deviceType.DDRevisionId = 1;
            return new CDeviceDriver(deviceType, null, null);
        }

        [Fact]
        public void SetValueOfObservedHostItemReachesObserverCallback()
        {
            CDeviceDriver driver = CreateDriver();
            IDeviceDriver access = driver;
            // Ids are resolved in two steps: item name to TLO id, then that id plus the value
            // attribute index to an attribute id. A 0 at either step means "not found".
            int attributeId = access.GetTLOAttributeId(access.GetTLOId("__DDC_ADDONS.0.PD_TAG"), (short)Types.eAttributeIndex.kValue);
            Assert.NotEqual(0, attributeId);

            string observed = null;
            int observedId = 0;
            // The callback may run on another thread, so the test blocks on this event for up to
            // five seconds instead of checking the fields at once.
            ManualResetEvent called = new ManualResetEvent(false);
            Types.tAttributeFlags attrFlags = 0;
            Types.tParamFlags paramFlags = 0;
            access.StartObserve(attributeId, Types.eOnOfflineIdx.ONLINE,
                (value, aFlags, pFlags, id, side) => { observed = ((Types.IAttrValueSingleValueBase)value).GetValueString(); observedId = id; called.Set(); },
                ref attrFlags, ref paramFlags);

            // It starts at 0, so the RECONCILE check below fails if the set-value callback never
            // runs.
            Types.tParamFlags reconcile = 0;
            access.ValueMenuItemSetValue(attributeId, Types.eOnOfflineIdx.NONE, "PT_101", (value, flags, id, side) => reconcile = flags);

            Assert.True(called.WaitOne(5000));
            Assert.Equal("PT_101", observed);
            Assert.Equal(attributeId, observedId);
            Assert.NotEqual((Types.tParamFlags)0, reconcile & Types.tParamFlags.RECONCILE);

            Types.tAttributeFlags readFlags;
            Types.tParamFlags readParamFlags;
            // TriggerObserve returns the current value directly, so this confirms the set value
            // was stored, not only passed to the observer.
            Types.IAttributeValueBase read = access.TriggerObserve(attributeId, Types.eOnOfflineIdx.NONE, out readFlags, out readParamFlags);
            Assert.Equal("PT_101", ((Types.IParamValueString)read).GetValueString());
        }

        [Fact]
        public void StoppedObserverIsNotCalledAndUnknownNamesGiveNoIds()
        {
            CDeviceDriver driver = CreateDriver();
            IDeviceDriver access = driver;
            Assert.Equal(0, access.GetTLOId("no such item"));
            // Attribute lookup on TLO id 0, the "not found" id, must itself give 0.
            Assert.Equal(0, access.GetTLOAttributeId(0, 7));

            int attributeId = access.GetTLOAttributeId(access.GetTLOId("DevId"), (short)Types.eAttributeIndex.kValue);
            int calls = 0;
            Types.tObserverCallBack observer = (value, aFlags, pFlags, id, side) => calls++;
            Types.tAttributeFlags attrFlags = 0;
            Types.tParamFlags paramFlags = 0;
            access.StartObserve(attributeId, Types.eOnOfflineIdx.ONLINE, observer, ref attrFlags, ref paramFlags);
            access.ValueMenuItemSetValue(attributeId, Types.eOnOfflineIdx.ONLINE, "A", null);
            // The count is checked right after the set, with no wait, so here the observer is
            // expected to run before ValueMenuItemSetValue returns.
            Assert.Equal(1, calls);

            // The driver has no DD loaded (initialisation errors): its StopObserve leaves the
            // observer registered, so the data set is asked directly.
            driver.GetTLODataset().StopObserve(attributeId, Types.eOnOfflineIdx.ONLINE, observer);
            access.ValueMenuItemSetValue(attributeId, Types.eOnOfflineIdx.ONLINE, "B", null);
            Assert.Equal(1, calls);
        }
    }
}
