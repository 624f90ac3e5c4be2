/*
 * Declares CAllowedBlocks with a public parameterless constructor that does nothing.
 */
namespace DeviceDriver
{
    public partial class CAllowedBlocks
    {
        public CAllowedBlocks()
        { }
    }
}
