namespace IxmeMex
{
    #region CWindObject
    /// <summary>
    /// Layout of a window's content area: split or single view, relative width and content
    /// height. CETextBoxCtrl sizes a field's panel by it.
    /// </summary>
    public class CWindObject
    {
        /// <summary>What the window shows; its menu type goes to the renderer.</summary>
        public CWindContent oContent = null;
        /// <summary>The content is split into two panes.</summary>
        public bool bSplitView = false;
        /// <summary>The panes are divided by a movable splitter.</summary>
        public bool bUseSplitter = false;
        /// <summary>Width of the content area in pixels.</summary>
        public float dWinRelativeWidth = 0;
        /// <summary>Height of the content area in pixels.</summary>
        public float dContentHeight = 0;
    }
    #endregion
}
