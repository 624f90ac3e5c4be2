using System.Collections.Generic;
using System.Drawing;

namespace IxmeMex
{
    #region CTheme
    /// <summary>
    /// The active colour theme: one colour per category name, e.g. the back colour of a
    /// category's panel.
    /// </summary>
    public static class CTheme
    {
        /// <summary>Colour of each category of the active theme, by category name.</summary>
        public static Dictionary<string, Color> dictActiveTheme = new Dictionary<string, Color>();
    }
    #endregion
}
