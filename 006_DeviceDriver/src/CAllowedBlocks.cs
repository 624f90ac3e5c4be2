namespace DeviceDriver
{
    /// <summary>
    /// Holds no state or members; constructing it has no effect.
    /// </summary>
    public class CAllowedBlocks
    {
        public CAllowedBlocks()
        { }
    }
}
