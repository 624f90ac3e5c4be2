namespace RenderingEngine
{
	/// <summary>
	/// Element type names and default layout values.
	/// </summary>
	public class Default
	{
		/// <summary>
		/// Names the three column layouts. Type strings below are matched exactly against
		/// CRenderObject.sType and sSubType, and are case sensitive.
		/// </summary>
		public enum enumColumnType {COLUMN0,COLUMN1,COLUMN2};
		public const string WINDOW				= "WINDOW";
		public const string DIALOG				= "DIALOG";
		public const string PAGE				= "PAGE";
		public const string GROUP				= "GROUP";
		public const string MENU				= "MENU";
		public const string IMAGE				= "IMAGE";
		public const string GRAPH				= "GRAPH";
		public const string ROWBREAK			= "ROWBREAK";
		public const string COLUMNBREAK			= "COLUMNBREAK";
        public const string CHART               = "CHART";
        public const string CHARTGAUGE          = "CHARTGAUGE";
        public const string CHARTSTRIP          = "CHARTSTRIP";
        public const string CHART_V_BAR         = "CHART_V_BAR";
        public const string CHART_H_BAR         = "CHART_H_BAR";
        public const string GRID                = "GRID";
		public const string STATIC				= "STATIC";
		public const string METHOD				= "METHOD";
		public const string VARIABLE			= "VARIABLE";
		public const string VFLOATS				= "VFLOATS";
		public const string VINTEGERS			= "VINTEGERS";
		public const string VSTRINGS			= "VSTRINGS";
		public const string VENUMS				= "VENUMS";
		public const string INDEX				= "INDEX";
		public const string VBITENUM			= "VBITENUM";
		public const string VDATETIME			= "VDATETIME";

		/// <summary>
		/// Left and top offsets added to every computed position, and doubled to inset full-client
		/// sizes.
		/// </summary>
		public const int HPADDING				= 10;
		public const int VPADDING				= 18;
		/// <summary>
		/// Gap placed below a strip chart when a following chart is pushed down.
		/// </summary>
		public const int RPADDING				= 8;
		public const int VBITENUMX				= 336;
		public const int VBITENUMY				= 24;
		public const int VARABLEX				= 336;
		public const int VARABLEY				= 40;
		public const int VBITENUM3CX			= 207;
		public const int VBITENUM3CY			= 40;
		public const int VARABLE3CX				= 207;
		public const int VARABLE3CY				= 40;


		public const int COLUMNWIDTH0			= 781;
		public const int COLUMNWIDTH1			= 361;
		public const int COLUMNWIDTH2			= 247;
        public const int COLUMNWIDTH3           = 500;
        public const int COLUMNWIDTH4           = 455;
        public const int COLUMNWIDTH5           = 227;
        /// <summary>
        /// Pixel widths of content by column layout. DOUBLECOLUMN is the full width, three
        /// SINGLECOLUMNONE columns with four 10-pixel gaps (3 * 247 + 40 = 781; in a three-column
        /// row CRules widens a group of two or three inner columns to 781 + 247 = 1028 and
        /// 781 + 2 * 247 = 1275). SINGLECOLUMN is one
        /// of two columns (holds a VARABLEX field at 10), TWOCOLUMN a group of two inner columns,
        /// SINGLECOLUMNGROUP and DOUBLECOLUMNGROUP the field and static text widths in three
        /// columns or nested groups (VARABLE3CX, so labels line up with fields as 336 does in
        /// one or two columns, and fit at 10 in a nested group of 247 - 20 pixels).
        /// </summary>
        public enum enumContentWidth
        {
            SINGLECOLUMN        = COLUMNWIDTH1,
            SINGLECOLUMNONE     = COLUMNWIDTH2,
            TWOCOLUMN           = COLUMNWIDTH3,
            DOUBLECOLUMN        = COLUMNWIDTH0,
            DOUBLECOLUMNGROUP   = VARABLE3CX,
            SINGLECOLUMNGROUP   = VARABLE3CX
        };
        public const int CHARTGAUGEX            = 247;
        public const int CHARTGAUGEY            = 200;
        /// <summary>
        /// Strip width, also used for the overlap test in CalculateLayout.
        /// </summary>
        public const int CHARTSTRIPX            = 770;
        public const int CHARTSTRIPY            = 430;
        public const int CHART_VBARX            = 770;
        public const int CHART_VBARY            = 440;
        public const int CHART_HBARX            = 770;
        public const int CHART_HBARY            = 430;
		public const int GRAPHX					= 770;
		public const int GRAPHY					= 430;
        public const int GRIDX                  = 350;
        public const int GRIDY                  = 400;
        

		/// <summary>
		/// Height of one layout row.
		/// </summary>
		public const int ROWHEIGHT				= 53;

		public Default()
		{
		}
	}
}
