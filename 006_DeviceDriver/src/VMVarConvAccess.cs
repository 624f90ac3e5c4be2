namespace DeviceDriver
{
    /// <summary>
    /// Conversion helpers of DD variables.
    /// </summary>
    public static class VMVarConvAccess
    {
        /// <summary>The DDS type code of a variable; 0 if it is unknown.</summary>
        public unsafe static int OFCGetVarType(VMVar* variable)
        {
            return (variable == null) ? 0 : Module.VarGetType(variable);
        }
    }
}
