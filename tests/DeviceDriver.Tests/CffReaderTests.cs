/*
 * Builds a throw-away DD library on disk and checks what the file-system reader reads from it.
 * Each test gets a fresh library: two CFF files for one device revision that differ only in DD
 * revision. The tests expect one device type, and its three blocks ordered by block index. A
 * device revision with no file, or a null device type, gives no block list.
 */
using System;
using System.Collections;
using System.IO;
using DeviceDriver;
using DeviceDriverAccess;
using Xunit;

namespace DeviceDriver.Tests
{
    /// <summary>The DD library reader on a small library with one CFF file.</summary>
    public class CffReaderTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes. xUnit makes a new instance for each
        /// test, so every test gets its own library folder.
        /// </summary>
        private readonly string _Library = Path.Combine(Path.GetTempPath(), "ddlib-" + Guid.NewGuid().ToString("N"));

        private const string Cff =
@"[File Header]
Description = ""Test pressure transmitter""
FileDate = 2024,03,05

[Device Header]
ManufacturerID = 0x000123
DeviceType = 0x0001
DeviceRevision = 0x01
DDRevision = 0x02

[VFD 2]
VendorName = ""Test Vendor""
ModelName = ""PT-1""

[VFD 2 Function Block 1]
Block_Index = 1200
DD_Item = 0x800201D0
Profile = 0x0101
Num_Of_Parms = 38

[VFD 2 Resource Block]
Block_Index = 1000
DD_Item = 0x80020AF0
Profile = 0x0133
Num_Of_Parms = 54
Views_Index = 1100
Number_View_3 = 1
Number_View_4 = 1

[VFD 2 Transducer Block 1]
Block_Index = 1100 ; comment
DD_Item = 0x80030000
";

        public CffReaderTests()
        {
            // The library is laid out as manufacturer folder, then device type folder, then the
            // CFF files, named as the header values of this CFF give them.
            string folder = Path.Combine(Path.Combine(_Library, "000123"), "0001");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "0102.cff"), Cff);
            // The second file copies the first with DD revision 1. The test expects only the
            // revision-2 file to be listed.
            File.WriteAllText(Path.Combine(folder, "0101.cff"), Cff.Replace("DDRevision = 0x02", "DDRevision = 0x01"));
        }

        public void Dispose()
        {
            // The delete is recursive because the folder still holds both CFF files and their
            // subfolders.
            Directory.Delete(_Library, true);
        }

        [Fact]
        public void DeviceTypeAndBlockListComeFromTheCff()
        {
            CDDLibReaderFileSystem reader = new CDDLibReaderFileSystem(_Library);

            ArrayList deviceTypes = new ArrayList();
            foreach (IDeviceType type in reader.GetDeviceTypes())
            {
                deviceTypes.Add(type);
            }
            // GetDeviceTypes is enumerated into an ArrayList, and Assert.Single on its array both
            // checks there is exactly one entry and returns it.
            IDeviceType deviceType = Assert.Single(deviceTypes.ToArray()) as IDeviceType;
            Assert.Equal(0x123u, deviceType.ManufacturerId);
            Assert.Equal(1u, deviceType.DeviceTypeId);
            Assert.Equal(1u, deviceType.DeviceRevisionId);
            Assert.Equal(2u, deviceType.DDRevisionId);
            Assert.Equal("Test Vendor", deviceType.VendorName);
            Assert.Equal("PT-1", deviceType.DeviceName);
            Assert.Equal(new DateTime(2024, 3, 5), deviceType.CompileDate);

            ArrayList blocks = reader.GetBlockInfos(deviceType);
            Assert.Equal(3, blocks.Count);
            // The CFF lists the function block first, yet index 0 is the resource block. The list
            // is expected in Block_Index order: 1000 (RB), 1100 (TB), 1200 (FB).
            CFFDeviceBlockInfo resource = (CFFDeviceBlockInfo)blocks[0];
            Assert.Equal("RB", resource.Name);
            Assert.Equal(1000, resource.StartIndex);
            Assert.Equal(0x80020AF0u, resource.DDItemId);
            Assert.Equal(54, resource.ParameterCount);
            Assert.Equal("TB", ((CFFDeviceBlockInfo)blocks[1]).Name);
            // Block_Index 1100 is expected here although its CFF line ends in "; comment". The
            // text after the semicolon must not reach the number.
            Assert.Equal(1100, ((CFFDeviceBlockInfo)blocks[1]).StartIndex);
            Assert.Equal("FB", ((CFFDeviceBlockInfo)blocks[2]).Name);
        }

        [Fact]
        public void UnknownDeviceTypeHasNoBlockList()
        {
            CDDLibReaderFileSystem reader = new CDDLibReaderFileSystem(_Library);
            CDeviceTypeInformation unknown = new CDeviceTypeInformation();
            unknown.ManufacturerId = 0x123;
            unknown.DeviceTypeId = 1;
            unknown.DeviceRevisionId = 3;
            // Manufacturer and device type match the library, but device revision 3 has no file,
            // so null is expected rather than an empty list.
            Assert.Null(reader.GetBlockInfos(unknown));
            Assert.Null(reader.GetBlockInfos(null));
        }
    }
}
