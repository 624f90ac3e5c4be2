using System.ComponentModel;

namespace IxmeMex
{
    /// <summary>
    /// Text, caption and icon of one tool-tip, as ToolTipManager keeps them per control.
    /// </summary>
    [TypeConverter(typeof(ToolTipInfoConverter))]
    public struct ToolTipInfo
    {
        #region Member Variables
        private string sText;
        private string sCaption;
        private ToolTipIconKind eIconKind;

        /// <summary>
        /// The tool-tip without text, which ToolTipManager treats as "none".
        /// </summary>
        public static readonly ToolTipInfo Empty = new ToolTipInfo(string.Empty);
        #endregion

        #region Constructors
        public ToolTipInfo(string sTextValue) : this(sTextValue, string.Empty, ToolTipIconKind.None)
        {
        }

        public ToolTipInfo(string sTextValue, string sCaptionValue) : this(sTextValue, sCaptionValue, ToolTipIconKind.None)
        {
        }

        public ToolTipInfo(string sTextValue, string sCaptionValue, ToolTipIconKind eIconKindValue)
        {
            sText = sTextValue;
            sCaption = sCaptionValue;
            eIconKind = eIconKindValue;
        }
        #endregion

        #region Properties
        public string Text
        {
            get { return sText ?? string.Empty; }
            set { sText = value; }
        }

        public string Caption
        {
            get { return sCaption ?? string.Empty; }
            set { sCaption = value; }
        }

        public ToolTipIconKind IconKind
        {
            get { return eIconKind; }
            set { eIconKind = value; }
        }

        /// <summary>
        /// True when there is no text to show.
        /// </summary>
        [Browsable(false)]
        public bool IsEmpty
        {
            get { return Text.Length == 0; }
        }
        #endregion
    }
}
