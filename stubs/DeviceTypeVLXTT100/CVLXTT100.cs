// Stand-in for a device-type assembly (outside code: the DD library tool generates one per device
// type and the DTM framework loads it from the DTM's data folder). It names the one device whose
// DD, CFF and symbol file the DTM ships in DDLibrary/001234/0001/.
using System;
using DeviceDriverAccess;

namespace Velledex.DeviceTypes
{
    /// <summary>The VLX-TT100 temperature transmitter, device revision 1, DD revision 1.</summary>
    public class CVLXTT100 : IDeviceType
    {
        public string DeviceTypeVersion { get { return "1/1"; } }
        public string DeviceName { get { return "VLX-TT100"; } }
        public string Information { get { return "VLX-TT100 temperature transmitter"; } }
        public string SubDeviceType { get { return string.Empty; } }
        public string VendorName { get { return "Velledex"; } }
        public string ClassificationName { get { return "Temperature"; } }
        public uint ManufacturerId { get { return 0x001234; } }
        public uint DeviceTypeId { get { return 0x0001; } }
        public uint DeviceRevisionId { get { return 1; } }
        public uint DDRevisionId { get { return 1; } }
        public int ClassificationId { get { return 0; } }
        public DateTime CompileDate { get { return new DateTime(2024, 1, 15); } }
    }
}
