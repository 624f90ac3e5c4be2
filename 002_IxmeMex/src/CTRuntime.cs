namespace IxmeMex
{
    #region CTRuntime
    /// <summary>
    /// Runtime state of the GUI shared by the controls.
    /// </summary>
    public class CTRuntime
    {
        /// <summary>The one runtime state of the process.</summary>
        public static CTRuntime provider = new CTRuntime();
        /// <summary>Name of the category shown now; the key of its colour in CTheme.dictActiveTheme.</summary>
        public string currentCategory = string.Empty;
    }
    #endregion
}
