namespace DeviceDriver
{
    /// <summary>
    /// Loads and unloads the DD of a device type in the native DD interpreter.
    /// </summary>
    public static class COFCInterpreterNative
    {
        public unsafe static void LoadDeviceType(OFC_DDSWrapper* wrapper, uint manufacturerId, uint deviceTypeId, uint deviceRevision, uint ddRevision)
        {
            if (!Module.DDSWrapperLoadDevice(wrapper, manufacturerId, (ushort)deviceTypeId, (ushort)deviceRevision))
            {
                throw new System.InvalidOperationException(string.Format("The DD of device type {0:X6}/{1:X4}/{2:X2}/{3:X2} cannot be loaded.", manufacturerId, deviceTypeId, deviceRevision, ddRevision));
            }
        }

        /// <summary>
        /// The DD services offer no unload: a loaded device type stays loaded until the native
        /// library shuts down, so there is nothing to do here.
        /// </summary>
        public unsafe static void UnloadDeviceType(OFC_DDSWrapper* wrapper, uint manufacturerId, uint deviceTypeId, uint deviceRevision, uint ddRevision)
        {
        }
    }
}
