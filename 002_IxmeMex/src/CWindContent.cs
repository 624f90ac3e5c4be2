namespace IxmeMex
{
    #region CWindContent
    /// <summary>
    /// Content of a window object: the menu type it shows.
    /// </summary>
    public class CWindContent
    {
        /// <summary>Menu type of the content (WINDOW, PAGE, ...).</summary>
        public enumMenuType eMenuType = enumMenuType.UNKNOWN;
    }
    #endregion
}
