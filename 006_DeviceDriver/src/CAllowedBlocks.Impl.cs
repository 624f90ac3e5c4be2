using System;

namespace DeviceDriver
{
    public partial class CAllowedBlocks
    {
        /// <summary>
        /// True if the block is named in the allowed-blocks setting: a list separated by commas,
        /// semicolons or blanks of block short names ("RB", "TB1", "FB"), block tags or DD item ids
        /// (hex with 0x); "*" allows every block.
        /// </summary>
        public static bool IsFFDeviceBlockAllowed(string strAllowedBlocks, CFFDeviceBlockInfo blockInfo)
        {
            foreach (string entry in strAllowedBlocks.Split(new char[] { ',', ';', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (entry == "*"
                    || string.Equals(entry, blockInfo.Name, StringComparison.OrdinalIgnoreCase)
                    || (blockInfo.Tag != null && string.Equals(entry, blockInfo.Tag.Trim(), StringComparison.OrdinalIgnoreCase))
                    || string.Equals(entry, string.Format("0x{0:x}", blockInfo.DDItemId), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
