/*
 * Sequential-layout struct grouping a driver, a block and an OnOffline value for callback
 * dispatch.
 */
using System.Runtime.InteropServices;

namespace DeviceDriver
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct SCallbackDispatcherEntry
    {
        public CDeviceDriver deviceDriver;
        public CFFDeviceBlock ffBlock;
        public Types.eOnOfflineIdx OnOffline;
    }

}
