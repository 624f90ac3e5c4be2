/*
 * Draws a live strip chart of one or more numeric sources with ChartDirector inside a WinForms
 * control, and lets the user zoom and pan it. OnValueReceived, the async result callback, caches
 * line colours, legend labels, each source's first value and the starting Y ranges, and on the
 * first value sizes and places the control. stripChartTimer_Tick then reads the latest value and
 * calls UpdateChart, which builds a new XYChart from the shared fields on every call and shows it
 * in the WinChartViewer. The toolbar and drag handlers only rewrite those fields (iViewInterval,
 * iLabelStep, iLayerStart, TimeArray and the Y ranges), so their effect shows on the next
 * UpdateChart. Three Y-axis modes run through most methods: one source on dMin/dMax, several
 * sources sharing one scale (bflagYAxis) on dMinMulti/dMaxMulti, and several sources each on its
 * own left axis using the MultiY arrays.
 */
namespace IxmeMex.Controls
{
    using ChartDirector;

    using VelledexCollectionLayer;

    using Logger;

    using RenderingEngine;

    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    using UserInterfaceBase;

    using SDKTYPELIBLib;

    /// <summary>
    /// Summary description for ChartCtrl.
    /// </summary>
    /// <seealso cref="T:UserInterfaceBase.CBaseControl" />
    /// <seealso cref="T:UserInterfaceBase.IRelease" />
    public partial class CEStripChartCtrl : CBaseControl, IRelease
    {
        /// <summary>
        /// Chart size constants in pixels. CHARTWIDTH less 39, that is 741, is the width
        /// OnValueReceived gives for the medium size name and for any size name it does not
        /// recognise.
        /// </summary>
        public const int CHARTWIDTH = 780;
        public const int CHARTPLOTWIDTH = 645;
        public const int CHARTHEIGHT = 400;

        /// <summary>
        /// Integer colours handed to ChartDirector: LIGHT_SILVER is the chart and legend
        /// background, GRID_LINE_COLOUR the horizontal grid, WHITE the plot background and title
        /// text, VELLEDEX_BLUE the title bar and EDGE_COLOUR the chart border.
        /// </summary>
        public const int LIGHT_SILVER = 0xeeeeee;
        public const int GRID_LINE_COLOUR = 0xdadada;
        public const int METALLIC_BLUE = 0x9999ff;
        public const int VELLEDEX_BLUE = 0x1b3c79;
        public const int WHITE = 0xffffff;
        public const int EDGE_COLOUR = 0x505050;
        public const int PEN_COLOUR = 0x000066;
        public const int LAYER_COLOUR = 0xff0001;

        /// <summary>
        /// Tooltip managers; Release sets both to null along with the viewer.
        /// </summary>
        private ToolTipManager VToolTip;
        private ToolTipManager VToolTipStatic;
        /// <summary>
        /// The first value of each source, shared by the controls of all sources of a chart and
        /// kept per chart.
        /// </summary>
        private static ConditionalWeakTable<CEData, CKeyedList> chartZeroCountValues = new ConditionalWeakTable<CEData, CKeyedList>();
        /// <summary>
        /// Per-identifier store of each source's first reading, keyed by sIdentifier.
        /// OnValueReceived adds a CEStripData to it only while Count is -1 and the key is absent,
        /// and UpdateChart copies every entry into AllSources on the draw where Count is 0, so
        /// multi-source lines start from these cached values.
        /// </summary>
        private CKeyedList zeroCountValues = null;

        /// <summary>
        /// Class Level Async Object.
        /// </summary>
        /// <remarks>Store and release multiple async objects.</remarks>
        public CBaseAsync oBaseAsync;
        /// <summary>
        /// Chart data node this control is built for; its oParent chain supplies the render parent
        /// and placement in OnValueReceived. Release calls its Release and sets it to null.
        /// </summary>
        public CEData oData;
        protected bool bRearranged;
        private System.ComponentModel.Container components;
        
        /// <summary>
        /// Returns The Current ImageFile.
        /// </summary>
        /// <param name="ImageData">The Image Data.</param>
        /// <returns>The Image Data.</returns>
        public System.Drawing.Image GetCurrentImage(string ImageData)
        {
            System.Drawing.Image RetImage = null;
            // Decodes the base64 text into raw image bytes; a null or malformed string throws here
            // instead of giving null, and the click handlers that call this catch that inside
            // their try blocks, except panButtonOnClick, which has none.
            byte[] RetData = System.Convert.FromBase64String(ImageData);
            if (RetData != null)
            {
                // The stream stays open on purpose: a GDI+ image created with Image.FromStream
                // needs its stream for as long as the image lives.
                System.IO.MemoryStream ms = new System.IO.MemoryStream(RetData);
                RetImage = System.Drawing.Image.FromStream(ms);
            }
            return RetImage;
        }
        
        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        ///
        /// <param name="disposing">
        ///     true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// Hosts the rendered chart image and the five toolbar buttons; UpdateChart draws only
        /// while it is non-null, and Release sets it to null.
        /// </summary>
        private WinChartViewer chartViewer;
        String sParent;
        public string sParentIdentifier
        {
            get { return this.sParent; }
            set { this.sParent = value; }
        }
        /// <summary>
        /// X-axis labels as HH:mm:ss strings, one per second of the visible window. The zoom, reset
        /// and area-zoom handlers build it with iViewInterval + 1 entries, XValue with 601, and
        /// NewXValue reuses it in place, so its length must cover iViewInterval + 1.
        /// </summary>
        String[] TimeArray;
        String[] NewTimeArray;
        /// <summary>
        /// Sample history for the single-source mode: UpdateChart writes the newest reading at
        /// index Count and plots entries 0..Count, and the scroll step moves later entries down to
        /// the front.
        /// </summary>
        Object[] data;
        /// <summary>
        /// Latest reading, parsed from oCEData.sValue on each timer tick before UpdateChart runs.
        /// </summary>
        public double currentChartValue;     
        /// <summary>
        /// One CEStripData per source for the multi-source modes, filled from zeroCountValues on
        /// the Count 0 draw; line layers, LeftYAxis entries and legend entries are paired with it
        /// by position.
        /// </summary>
        public ArrayList AllSources;
        /// <summary>
        /// Count is the index of the newest sample and so the point count less one; UpdateChart
        /// increments it before drawing, and the zoom and area-zoom handlers return early while it
        /// is 0 because they divide by it. TotalCount is only incremented.
        /// </summary>
        int Count, TotalCount;
        /// <summary>
        /// Start time string for XValue; the tick handler sets it to the current time.
        /// </summary>
        String TempMin;
        /// <summary>
        /// True when several sources share one Y scale. OnValueReceived sets it when a later
        /// source's first axis has the same identifier as the first source's axis, or when a later
        /// source's first child is not a CEAxis; nothing shown here clears it again.
        /// </summary>
        bool bflagYAxis = false;
        /// <summary>
        /// Per-source line colours and legend texts, filled by OnValueReceived and read by the
        /// legend loops in UpdateChart; a colour string too large for Int32 leaves that slot
        /// unchanged.
        /// </summary>
        int[] colourArray;
        string[] legendLabel;
        /// <summary>
        /// WinForms timer whose Tick is handled by stripChartTimer_Tick.
        /// </summary>
        public System.Windows.Forms.Timer stripChartTimer;
        /// <summary>
        /// moveXvalue is raised by UpdateChart when the line end reaches the right of the window
        /// and consumed within the same call to scroll labels and samples left.
        /// </summary>
        public bool moveXvalue, isUpdateTrend;
        /// <summary>
        /// TwentySectimerCount is set back to 0 as soon as it reaches 1, so it never gates more
        /// than a single tick.
        /// </summary>
        public int timerCount, TwentySectimerCount;
        public String[] xValueForCurrentData;
        public CEData oCEData;
        /// <summary>
        /// TimeInterval is set to 600 during setup and to 60 by the tick handler; nSourceCount is
        /// the number of sources the loops below run over.
        /// </summary>
        public int TimeInterval, nSourceCount, TimeArrayIndex;
        /// <summary>
        /// Left edge and width of the plot area in pixels; the area-zoom release uses both to turn
        /// mouse x positions into sample indexes.
        /// </summary>
        int plot_START_X, plot_Width;
        /// <summary>
        /// Y axes for the separate-axes mode, index i belonging to source i; UpdateChart binds line
        /// layer i to entry i with setUseYAxis.
        /// </summary>
        Axis[] LeftYAxis;
        /// <summary>
        /// Current per-source Y ranges in the separate-axes mode; zoom and pan change them in
        /// place.
        /// </summary>
        double[] MultiYMinValues;
        double[] MultiYMaxValues;
        /// <summary>
        /// Backups of the per-source ranges taken on the Count 0 draw; the reset button copies them
        /// back.
        /// </summary>
        double[] MultiYMinValBkUp;
        double[] MultiYMaxValBkUp;
        /// <summary>
        /// Per-source axis titles: the axis label, or its sConstUnit when the label is empty.
        /// </summary>
        string[] MultiYUnits;
        /// <summary>
        /// starting value for time is sum of 60 sec.
        /// </summary>
        public int ONE_MIN_TIME = 60;
        /// <summary>
        /// Ending value for time is sum of 600 sec.
        /// </summary>
        public int TEN_MIN_TIME = 600;
        /// <summary>
        /// vertical plot area starting position.
        /// </summary>
        public int PLOT_START_Y = 70;

        /// <summary>
        /// Helps to recize the chart.
        /// </summary>
        /// <param name="oCEData">CEData.</param>
        /// <returns>Width.</returns>
        public int Width4Small(CEData oCEData)
        {
            int iWidth = 0;
            // Any other grandparent type gives a width of 0.
            if (oCEData.oParent.oParent is CEChartStrip)
            {
                int iColumnbreakCount = 0;
                bool browbreak = false;
                // Walks the siblings one level above the chart strip in order, counting
                // COLUMNBREAK markers; a ROWBREAK seen once two or more markers have been counted
                // ends the walk.
                for (int i = 0; i < oCEData.oParent.oParent.oParent.oMenuChildCollection.Count; i++)
                {
                    CEData oSibling = (CEData)oCEData.oParent.oParent.oParent.oMenuChildCollection[i];
                    if (oSibling.sValue == "COLUMNBREAK")
                    {
                        iColumnbreakCount++;
                    }

                    if (oSibling.sValue == "ROWBREAK" && iColumnbreakCount >= 2)
                    {
                        browbreak = true;
                        break;
                    }
                }
                // A ROWBREAK hit and two or more column breaks both give 260; otherwise 390.
                // Example: siblings A, COLUMNBREAK, B count one break and return 390; adding
                // another COLUMNBREAK returns 260.
                if (browbreak)
                {
                    iWidth = 260;
                }
                else if (iColumnbreakCount >= 2)
                {
                    iWidth = 260;
                }
                else
                {
                    iWidth = 390;
                }
            }
            return iWidth;
        }
        /// <summary>
        /// Shifts the time labels.
        /// </summary>
        /// <returns>returns.</returns>
        public string[] NewXValue()
        {
            // Builds a new window of iViewInterval + 1 one-second labels starting from the label
            // iLabelStep slots in, so the axis slides left by iLabelStep seconds. Example:
            // iViewInterval 600, iLabelStep 60 and TimeArray[60] of 10:01:00 give 10:01:00 through
            // 10:11:00.
            string[] sTimeArray = new String[iViewInterval + 1];
            System.Array.Copy(TimeArray, iLabelStep, sTimeArray, 0, 1);
            System.TimeSpan oneSecond = new System.TimeSpan(0, 0, 1);
            // Only the time part matters: Convert.ToDateTime applies today's date and every label
            // is printed back as HH:mm:ss.
            System.DateTime st = System.Convert.ToDateTime(sTimeArray[0].ToString());

            for (int i = 1; i < iViewInterval + 1; i++)
            {
                st = st.Add(oneSecond);
                sTimeArray[i] = st.ToString("HH:mm:ss");
            }
            // TimeArray is cleared and refilled in place, so it needs at least iViewInterval + 1
            // slots or Array.Copy throws; the method returns that same array.
            System.Array.Clear(TimeArray, 0, TimeArray.Length);
            System.Array.Copy(sTimeArray, 0, TimeArray, 0, iViewInterval + 1);
            return TimeArray;
        }

        /// <summary>
        /// 10 minutes time range.
        /// </summary>
        /// <returns>string.</returns>
        public string[] XValue()
        {
            System.TimeSpan oneSecond = new System.TimeSpan(0, 0, 1);
            System.DateTime st = System.Convert.ToDateTime(TempMin);

            // Always 601 labels, ten minutes of seconds plus one, whatever iViewInterval holds.
            string[] sTimeArray = new String[601];
            sTimeArray[0] = TempMin;
            // The loop adds a second before storing each label, starting at index 0, so the
            // TempMin set just above is replaced: TempMin 12:00:00 yields 12:00:01 through
            // 12:10:01.
            for (int i = 0; i < 601; i++)
            {
                st = st.Add(oneSecond);
                sTimeArray[i] = st.ToString("HH:mm:ss");
            }
            return sTimeArray;
        }

        /// <summary>
        /// This method is called when the timer gets expired.
        /// </summary>
        /// <param name="sender">timer object.</param>
        /// <param name="e">event.</param>
        public void stripChartTimer_Tick(object sender, System.EventArgs e)
        {
            // When the global status string equals the connected-state name, the window restarts
            // from the current time with a fresh ten-minute label set and zeroed counters, and
            // nothing is drawn on this tick.
            if (Common.Global.currentStatus == SDKTYPELIBLib.enumSDKConnectionState.SDK_CONNECTED.ToString())
            {
                TempMin = System.DateTime.Now.ToString("HH:mm:ss");
                System.Array.Clear(TimeArray, 0, TimeArray.Length);
                TimeArray = XValue();
                TwentySectimerCount = 0;
                timerCount = 0;
                TimeInterval = 60;
                Count = 0;
            }
            else
            {
                timerCount++;
                currentChartValue = System.Convert.ToDouble(oCEData.sValue);
                TwentySectimerCount++;
                // The counter is cleared the moment it reaches 1, so each tick in this branch sets
                // isUpdateTrend and redraws the chart.
                if (TwentySectimerCount == 1)
                {
                    isUpdateTrend = true;
                    TwentySectimerCount = 0;
                    this.UpdateChart();
                }
            }
        }
        /// <summary>
        /// Picks the Y label decimals from the tick step: the count of digits after the point up to
        /// and including the first non-zero one, then rounds the plotted range to that many places.
        /// Example: step 0.025 gives '025', the first non-zero prefix is '02' at i = 2, so the
        /// format is {value|2} and the rounding pattern #0.00.
        /// </summary>
        public void yAxisLabelFormat(double dMaxMinGap)
        {
            // With no point in the text IndexOf gives -1 and Substring(0) keeps the whole string,
            // so a step of 2 gives {value|1} and #0.0.
            int indexOfDotAfter = dMaxMinGap.ToString().IndexOf(".", 0);
            String decimalPointSubString = dMaxMinGap.ToString().Substring(indexOfDotAfter + 1);
            string sRoundFormat = "#0.";
            // The label format stays empty when no prefix of the digits is non-zero, for example a
            // step of 0.
            String sLabelFormat = "";
            for (int i = 1; i <= decimalPointSubString.Length; i++)
            {
                String sDigits = decimalPointSubString.Substring(0, i);
                sRoundFormat += "0";
                if (System.Convert.ToDouble(sDigits) != 0.0)
                {
                    sLabelFormat = "{value|" + i + "}";
                    break;
                }
            }
            // Rounding hits only the range the current mode plots; in the separate-axes mode the
            // per-source ranges are left as they are.
            if (nSourceCount == 1)
            {
                dMax = double.Parse(dMax.ToString(sRoundFormat));
                dMin = double.Parse(dMin.ToString(sRoundFormat));
            }
            else
            {
                if ((nSourceCount != 1) && (bflagYAxis))
                {
                    dMaxMulti = double.Parse(dMaxMulti.ToString(sRoundFormat));
                    dMinMulti = double.Parse(dMinMulti.ToString(sRoundFormat));
                }
            }
            // cXYChart must already hold the chart built by UpdateChart, which calls this after
            // creating it.
            this.cXYChart.yAxis().setLabelFormat(sLabelFormat);
        }
        /// <summary>
        /// Updates the Chart
        /// </summary>
        public void UpdateChart()
        {
            try
            {
                // A fresh XYChart sized to the control is made on each call, so every axis, layer,
                // legend and label setting below is reapplied from the fields every time.
                this.cXYChart = new ChartDirector.XYChart(this.Size.Width, this.Size.Height, LIGHT_SILVER, EDGE_COLOUR, -1);
                string sTitle = string.Empty;
                if (oCEData.oParent.oParent != null)
                {
                    sTitle = (oCEData.oParent.oParent).sLabel;
                }

                ChartDirector.TextBox oTitle = this.cXYChart.addTitle(sTitle, "Arial Bold", 12.0, WHITE, VELLEDEX_BLUE);
                oTitle.setHeight(25);

                ///If max and min are equal as there is only one point 
                this.Count++;
                TotalCount++;
                if (this.nSourceCount == 1)
                {

                    // A flat range would give a zero tick step. Near zero it widens to -1..1;
                    // otherwise each end moves by 5 percent of itself, so 20..20 becomes 19..21.
                    if (dMax == dMin)
                    {
                        // Values whose magnitude is below 1.7e-38 are treated as zero here.
                        if (System.Math.Abs(dMax - 0.0) < 1.7e-38)
                        {
                            dMin -= 1.0;
                            dMax += 1.0;
                        }
                        else
                        {
                            dMin -= dMin * 0.05;
                            dMax += dMax * 0.05;
                        }
                    }
                    yAxisLabelFormat((dMax - dMin) / 10);
                    // The left margin grows with the length of dMax as text: 1234.5 is 6
                    // characters, giving 81 px; eight or more characters use a base of 100, so
                    // 12345.678 gives 109 px.
                    int numberOfDigitsBeforeMaxdotValue = dMax.ToString().Length;
                    if (numberOfDigitsBeforeMaxdotValue >= 8)
                    {
                        this.plot_START_X = 100 + numberOfDigitsBeforeMaxdotValue;
                    }
                    else
                    {
                        this.plot_START_X = 75 + numberOfDigitsBeforeMaxdotValue;
                    }
                    // Plot width is what remains after the left margin and 10 px on the right.
                    this.plot_Width = this.Size.Width - (this.plot_START_X + 10);
                    // The plot starts PLOT_START_Y px down and is the control height less 100 px
                    // tall, leaving room for the title and the angled time labels.
                    this.cXYChart.setPlotArea(this.plot_START_X, PLOT_START_Y, this.plot_Width, this.Size.Height - 100, WHITE, -1, -1, GRID_LINE_COLOUR);

                    // Ten grid intervals across the range.
                    this.cXYChart.yAxis().setLinearScale(this.dMin, this.dMax, (dMax - dMin) / 10);

                    ///Set the title of the left vertical y axis 
                    string sUnit = ((CEVariableStripChart)oCEData).sUnit;
                    this.cXYChart.yAxis().setTitle(sUnit);

                    // The new reading goes in at index Count; data must be longer than Count,
                    // which holds while the scroll step below pulls Count back by iLabelStep once
                    // the window fills.
                    this.data.SetValue(this.currentChartValue, this.Count);
                    ChartDirector.LineLayer layer = this.cXYChart.addLineLayer();
                    layer.setLineWidth(1);
                    // Only samples 0..Count are handed to the layer, so unused slots of data are
                    // not plotted.
                    this.tempdata = new double[Count + 1];
                    System.Array.Copy(this.data, this.tempdata, Count + 1);
                    // The line colour comes from the first source's sLineColor, read as a decimal
                    // integer.
                    string sColour = ((CESource)this.oCEData.oParent.oParent.oMenuChildCollection[0]).sLineColor;
                    int iColour = System.Convert.ToInt32(sColour);

                    // The line covers x positions iLayerStart..iLayerStart + Count on the
                    // label-index scale. When its end reaches iViewInterval - 1 it is pinned to
                    // end at iViewInterval - iLabelStep and a scroll is requested. Example:
                    // iViewInterval 600, iLabelStep 60, Count 599 gives end 540 and start -59,
                    // which is clamped to 0.
                    this.iLayerEnd = this.iLayerStart + this.Count;
                    if (this.iLayerEnd >= this.iViewInterval - 1)
                    {
                        this.moveXvalue = true;
                        this.iLayerEnd = iViewInterval - iLabelStep;
                        this.iLayerStart = iLayerEnd - Count;
                        if (this.iLayerStart < 0)
                        {
                            this.iLayerStart = 0;
                        }
                    }
                    // setXData spreads the Count + 1 points evenly between these two x positions.
                    layer.setXData(iLayerStart, iLayerEnd);
                    layer.addDataSet(this.tempdata, iColour);
                }
                else ///For multi Line Chart
                {
                    int iAxisOffset = 0;
                    int nTwip = 0;
                    if (this.bflagYAxis)
                    {
                        // Legend positions start from plot_START_X as left by the previous call,
                        // since it is read here before being recomputed below.
                        nTwip = this.plot_START_X;
                        if (dMaxMulti == dMinMulti)
                        {
                            if (System.Math.Abs(dMaxMulti - 0.0) < 1.7e-38)
                            {
                                dMinMulti -= 1.0;
                                dMaxMulti += 1.0;
                            }
                            else
                            {
                                dMinMulti -= dMinMulti * 0.05;
                                dMaxMulti += dMaxMulti * 0.05;
                            }
                        }
                        yAxisLabelFormat((dMaxMulti - dMinMulti) / 10);
                        this.cXYChart.yAxis().setLinearScale(this.dMinMulti, this.dMaxMulti, (dMaxMulti - dMinMulti) / 10);
                        string sMultiUnit = ((CEVariableStripChart)oCEData).sUnit;
                        this.cXYChart.yAxis().setTitle(sMultiUnit);
                        int numberOfDigitsBeforeMaxdotValue = dMaxMulti.ToString().Length;
                        if (numberOfDigitsBeforeMaxdotValue >= 8)
                        {
                            this.plot_START_X = 100 + numberOfDigitsBeforeMaxdotValue;
                        }
                        else
                        {
                            this.plot_START_X = 75 + numberOfDigitsBeforeMaxdotValue;
                        }

                        this.plot_Width = this.Size.Width - (plot_START_X + 10);
                        //Multi Line Chart Parameter
                        this.cXYChart.setPlotArea(this.plot_START_X, PLOT_START_Y, this.plot_Width, this.Size.Height - 100, WHITE, -1, -1, GRID_LINE_COLOUR);
                        // One legend box per source at y 20; each key starts at nTwip, which then
                        // grows by the character count of the label just placed, not by its width
                        // in pixels.
                        for (int i = 0; i < this.nSourceCount; i++)
                        {
                            LegendBox oLegend = this.cXYChart.addLegend(nTwip, 20, false, "ARIAL_BOLD_FONT", 7.5);
                            oLegend.addKey(nTwip, this.legendLabel[i], this.colourArray[i]);
                            oLegend.setBackground(LIGHT_SILVER, LIGHT_SILVER);
                            int ilabellength = this.legendLabel[i].Length;
                            nTwip += ilabellength;

                        }
                    }
                    else
                    {
                        Axis oAxis = null;
                        // Each source gets a 60 px axis column, so three sources put the plot's
                        // left edge at 180 px.
                        this.plot_START_X = this.nSourceCount * 60;
                        this.plot_Width = this.Width - (this.plot_START_X + 10);
                        nTwip = this.plot_START_X;
                        this.PLOT_START_Y = 70;
                        // Only on the first draw are the per-source ranges read from each source's
                        // first child axis and rounded to one decimal, then backed up for reset;
                        // later draws keep whatever zoom and pan have set.
                        if (Count == 0)
                        {
                            for (int i = 0; i < nSourceCount; i++)
                            {
                                string strMin = ((CEAxis)((CESource)oCEData.oParent.oParent.oMenuChildCollection[i]).oMenuChildCollection[0]).sMinValue;
                                dMinMulti = System.Convert.ToDouble(strMin);
                                dMinMulti = double.Parse((dMinMulti).ToString("#0.0"));
                                string strMax = ((CEAxis)((CESource)oCEData.oParent.oParent.oMenuChildCollection[i]).oMenuChildCollection[0]).sMaxValue;
                                dMaxMulti = System.Convert.ToDouble(strMax);

                                dMaxMulti = double.Parse((dMaxMulti).ToString("#0.0"));
                                MultiYMinValues.SetValue(dMinMulti, i);
                                MultiYMaxValues.SetValue(dMaxMulti, i);
                                string anUnit;
                                // The axis title is the axis label, or its sConstUnit when the
                                // label is empty.
                                if (((CEAxis)(((CESource)(oCEData.oParent.oParent.oMenuChildCollection[i])).oMenuChildCollection[0])).sLabel != "")
                                {
                                    anUnit = ((CEAxis)(((CESource)(oCEData.oParent.oParent.oMenuChildCollection[i])).oMenuChildCollection[0])).sLabel;
                                }
                                else
                                {
                                    anUnit = ((CEAxis)(((CESource)(oCEData.oParent.oParent.oMenuChildCollection[i])).oMenuChildCollection[0])).sConstUnit;
                                }
                                this.MultiYUnits[i] = anUnit;
                            }
                            this.MultiYMinValues.CopyTo(this.MultiYMinValBkUp, 0);
                            this.MultiYMaxValues.CopyTo(this.MultiYMaxValBkUp, 0);
                        }
                        //Left Y axis
                        oAxis = this.cXYChart.yAxis();
                        // Source 0 uses the chart's own left Y axis with a tick step of a tenth of
                        // its range.
                        oAxis.setLinearScale(this.MultiYMinValues[0], this.MultiYMaxValues[0], (this.MultiYMaxValues[0] - this.MultiYMinValues[0]) / 10);
                        ChartDirector.TextBox textLabel = oAxis.setTitle(this.MultiYUnits[0], "Arial");
                        textLabel.setAlignment(Chart.TopLeft2);
                        this.LeftYAxis.SetValue(oAxis, 0);

                        //Rest of the Y axes 
                        for (int i = 1; i < nSourceCount; i++)
                        {
                            // Each further axis is added on the left 60 px further out than the
                            // one before, so the second sits at 60 and the third at 120, inside
                            // the columns reserved by plot_START_X.
                            iAxisOffset = iAxisOffset + 60;//Y Axis width 
                            oAxis = cXYChart.addAxis(Chart.Left, iAxisOffset);
                            oAxis.setLinearScale(this.MultiYMinValues[i], this.MultiYMaxValues[i], (this.MultiYMaxValues[i] - this.MultiYMinValues[i]) / 10);
                            textLabel = oAxis.setTitle(this.MultiYUnits[i], "Arial");
                            textLabel.setAlignment(Chart.TopLeft2);
                            this.LeftYAxis.SetValue(oAxis, i);
                        }
                        // In this mode the plot is 15 px shorter than in the other modes.
                        this.cXYChart.setPlotArea(this.plot_START_X, PLOT_START_Y, this.plot_Width, this.Size.Height - 115, WHITE, -1, -1, GRID_LINE_COLOUR);
                        for (int i = 0; i < this.nSourceCount; i++)
                        {
                            LegendBox oLegend = this.cXYChart.addLegend(nTwip, 20, false, "ARIAL_BOLD_FONT", 7.5);

                            oLegend.addKey(nTwip, this.legendLabel[i], this.colourArray[i]);

                            oLegend.setBackground(LIGHT_SILVER, LIGHT_SILVER);
                            int ilabellength = this.legendLabel[i].Length;
                            nTwip += ilabellength;
                        }
                    }
                    // On the first draw each cached first reading becomes sample 0 of its source
                    // and the entries are appended to AllSources; this call adds no line layers.
                    if (Count == 0)
                    {
                        for (int i = 0; i < zeroCountValues.Count; i++)
                        {
                            ((CEStripData)zeroCountValues[i]).data[0] = ((CEStripData)zeroCountValues[i]).dLayerVal;
                            this.AllSources.Add((CEStripData)zeroCountValues[i]);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < AllSources.Count; i++)
                        {
                            ((CEStripData)AllSources[i]).tempdata = new double[Count + 1];
                            // Only the source whose identifier matches the oCEData just updated
                            // gets the new reading; the others repeat their previous sample so
                            // every line has Count + 1 points. Example: at Count 3 a non-matching
                            // source copies data[2] into data[3].
                            if (((CEStripData)(AllSources[i])).scurrentIdentifier == oCEData.sIdentifier)
                            {
                                ((CEStripData)(AllSources[i])).data.SetValue(this.currentChartValue, Count);
                                System.Array.Copy(((CEStripData)(AllSources[i])).data, ((CEStripData)(AllSources[i])).tempdata, Count + 1);
                            }
                            else
                            {
                                ((CEStripData)(AllSources[i])).data[Count] = ((CEStripData)(AllSources[i])).data[Count - 1];

                                System.Array.Copy(((CEStripData)(AllSources[i])).data, ((CEStripData)(AllSources[i])).tempdata, Count + 1);
                            }
                            ChartDirector.LineLayer layer = this.cXYChart.addLineLayer();
                            // In the separate-axes mode layer i is tied to LeftYAxis[i], so source
                            // order in AllSources has to match the order the axes were built in.
                            if (this.bflagYAxis == false)
                            {
                                layer.setUseYAxis(this.LeftYAxis[i]);
                            }
                            // The same end pinning as the single-source case; iLayerStart and
                            // iLayerEnd are shared fields, so once the first layer clamps them the
                            // later layers reuse the clamped values.
                            this.iLayerEnd = this.iLayerStart + this.Count;
                            if (this.iLayerEnd >= this.iViewInterval - 1)
                            {
                                this.moveXvalue = true;
                                this.iLayerEnd = iViewInterval - iLabelStep;
                                this.iLayerStart = iLayerEnd - Count;
                                if (this.iLayerStart < 0)
                                {
                                    this.iLayerStart = 0;
                                }
                            }
                            layer.setXData(iLayerStart, iLayerEnd);
                            layer.addDataSet(((CEStripData)(AllSources[i])).tempdata, ((CEStripData)(AllSources[i])).iLayerColour);
                        }
                    }
                }
                // Lets ChartDirector extend both ends of the Y scale to round tick values.
                cXYChart.yAxis().setRounding(true, true);
                // Clips lines to the plot area, so values outside a zoomed range are cut off at
                // its edges.
                this.cXYChart.setClipping(1);
                // Scroll step: NewXValue shifts the labels by iLabelStep, and once Count has
                // reached iViewInterval - 1 the history drops its first iLabelStep samples and
                // Count falls by the same amount. Example: Count 599 and step 60 give Count 539,
                // with data[60..599] moved to data[0..539].
                if (this.moveXvalue)
                {
                    this.moveXvalue = false;
                    TimeArray = NewXValue();
                    this.cXYChart.xAxis().setLabels(TimeArray).setFontAngle(20);
                    int tempCount = this.Count;
                    if (this.Count >= (iViewInterval - 1))
                    {
                        this.Count = this.Count - iLabelStep;
                    }
                    if (this.nSourceCount == 1)
                    {
                        // Copy range errors are caught and dropped so the drawing still completes.
                        try
                        {
                            double[] Newtempdata = new double[this.Count + 1];
                            if (this.Count == tempCount)
                            {
                                System.Array.Copy(data, 0, Newtempdata, 0, this.Count + 1);
                            }
                            else
                            {
                                System.Array.Copy(data, iLabelStep, Newtempdata, 0, this.Count + 1);
                            }
                            System.Array.Clear(this.data, 0, this.data.Length);
                            System.Array.Copy(Newtempdata, 0, this.data, 0, this.Count + 1);
                        }
                        catch (System.Exception)
                        { }
                    }
                    else
                    {
                        try
                        {
                            // In the multi-source modes only the source matching oCEData is
                            // shifted; the loop stops after it.
                            for (int i = 0; i < AllSources.Count; i++)
                            {
                                if (this.oCEData.sIdentifier == ((CEStripData)(AllSources[i])).scurrentIdentifier)
                                {
                                    ((CEStripData)(AllSources[i])).Newtempdata = new double[this.Count + 1];
                                    if (this.Count == tempCount)
                                    {
                                        System.Array.Copy(((CEStripData)(AllSources[i])).data, 0, ((CEStripData)(AllSources[i])).Newtempdata, 0, this.Count + 1);
                                    }
                                    else
                                    {
                                        System.Array.Copy(((CEStripData)(AllSources[i])).data, iLabelStep, ((CEStripData)(AllSources[i])).Newtempdata, 0, this.Count + 1);
                                    }

                                    System.Array.Clear(((CEStripData)(AllSources[i])).data, 0, ((CEStripData)(AllSources[i])).data.Length);
                                    System.Array.Copy(((CEStripData)(AllSources[i])).Newtempdata, 0, ((CEStripData)(AllSources[i])).data, 0, this.Count + 1);
                                    break;
                                }
                            }
                        }
                        catch (System.Exception)
                        { }

                    }
                }
                else
                {
                    this.cXYChart.xAxis().setLabels(TimeArray).setFontAngle(20);
                }
                // Labels are applied once more here on every path; each setLabels call replaces
                // the previous set.
                this.cXYChart.xAxis().setLabels(TimeArray).setFontAngle(20);
                this.cXYChart.xAxis().setLabelGap(ilabelGap);
                //Small,Medium,Large 
                if (((CEChartStrip)oCEData.oParent.oParent).sWidth == SCHEMA._StripChartSize.sdkNSXXSmall.ToString())
                {
                    // The three smallest width names label every second step, halving the label
                    // count on narrow charts; every other width name, and any unknown one, uses
                    // iLabelStep.
                    this.cXYChart.xAxis().setLabelStep(2 * iLabelStep);
                }
                else if (((CEChartStrip)oCEData.oParent.oParent).sWidth == SCHEMA._StripChartSize.sdkNSXSmall.ToString())
                {
                    this.cXYChart.xAxis().setLabelStep(2 * iLabelStep);
                }
                else if (((CEChartStrip)oCEData.oParent.oParent).sWidth == SCHEMA._StripChartSize.sdkNSSmall.ToString())
                {
                    this.cXYChart.xAxis().setLabelStep(2 * iLabelStep);
                }
                else if (((CEChartStrip)oCEData.oParent.oParent).sWidth == SCHEMA._StripChartSize.sdkNSMedium.ToString())
                {
                    this.cXYChart.xAxis().setLabelStep(iLabelStep);
                }
                else if (((CEChartStrip)oCEData.oParent.oParent).sWidth == SCHEMA._StripChartSize.sdkNSLarge.ToString())
                {
                    this.cXYChart.xAxis().setLabelStep(iLabelStep);
                }
                else if (((CEChartStrip)oCEData.oParent.oParent).sWidth == SCHEMA._StripChartSize.sdkNSXLarge.ToString())
                {
                    this.cXYChart.xAxis().setLabelStep(iLabelStep);
                }
                else if (((CEChartStrip)oCEData.oParent.oParent).sWidth == SCHEMA._StripChartSize.sdkNSXXLarge.ToString())
                {
                    this.cXYChart.xAxis().setLabelStep(iLabelStep);
                }
                else
                {
                    this.cXYChart.xAxis().setLabelStep(iLabelStep);
                }

                // Rendering needs the viewer; the image map adds a hover title showing each
                // point's value, and the toolbar buttons are made visible once a chart has been
                // drawn.
                if (this.chartViewer != null)
                {
                    ///Display the chart image 
                    this.chartViewer.Image = this.cXYChart.makeImage();
                    string[] label = new String[1];
                    label[0] = sTitle;
                    cXYChart.addExtraField(label);
                    this.chartViewer.ImageMap = this.cXYChart.getHTMLImageMap("clickable", "", "title='   {value} '");
                    panButton.Visible = true;
                    this.areaZoomButton.Visible = true;
                    this.zoomInButton.Visible = true;
                    this.zoomOutButton.Visible = true;
                    this.resetButton.Visible = true;
                }
            }
            catch (System.Exception)
            {
            }
        }

        private System.Windows.Forms.Button panButton;
        private System.Windows.Forms.Button areaZoomButton;
        private System.Windows.Forms.Button zoomInButton;
        private System.Windows.Forms.Button zoomOutButton;
        private System.Windows.Forms.Button resetButton;
        /// <summary>
        /// Rebuilt by each UpdateChart; the zoom handlers read the current first and last x labels
        /// from it.
        /// </summary>
        private XYChart cXYChart;
        /// <summary>
        /// Single-source range (dMax, dMin), shared-scale range (Multi), values saved before a
        /// change so a crossed range can be undone (Old), and the starting values the reset button
        /// restores (First).
        /// </summary>
        private double dMax, dMaxMulti, dMaxOld, dMaxFirst, dMaxMultiOld, dMaxMultiFirst;
        private double dMin, dMinMulti, dMinOld, dMinFirst, dMinMultiOld, dMinMultiFirst;
        double[] tempdata;
        private System.Windows.Forms.ToolTip buttonToolTip;
        /// <summary>
        /// Number of one-second slots in view; TimeArray holds iViewInterval + 1 labels.
        /// iFirstViewInterval is the value reset returns to.
        /// </summary>
        int iViewInterval;
        int iFirstViewInterval;
        int ilabelGap;
        /// <summary>
        /// Both the scroll step in slots and the x label step; after a zoom it becomes a tenth of
        /// iViewInterval.
        /// </summary>
        int iLabelStep;
        /// <summary>
        /// X range, in label slots, that the current line layers span.
        /// </summary>
        int iLayerStart;
        int iLayerEnd;
        /// <summary>
        /// Drag rectangle drawn dashed by chartViewer_Paint; its width sets the area-zoom span and
        /// it is shrunk to zero after the area-zoom release.
        /// </summary>
        private Rectangle _rec;
        private int startY;
        private int endY;
        private int startX;
        private int endX;
        /// <summary>
        /// Set while the left button moves in pan mode; the pan release acts only when it is set,
        /// then clears it.
        /// </summary>
        private bool bIsMouseLeft = false;
        ///// <summary>
        ///// Express zoom in and zoom out percent.
        ///// </summary>
        private double ZOOM_IN_OUT_PERCENT = double.Parse(0.3.ToString("#0.0"));
        /////// <summary>
        /////// Event method to handle zoom in button mouse hover on cliecked.
        /////// </summary>
        /////// <param name="sender">mouse hover.</param>
        /////// <param name="e">Event parameter.</param>
        private void zoomInButtonMouseHover(object sender, System.EventArgs e)
        {
            // Each hover creates a new ToolTip and stores it in the same field, so only the latest
            // one stays referenced here.
            this.buttonToolTip = new System.Windows.Forms.ToolTip();
            this.buttonToolTip.SetToolTip(zoomInButton, "Zoom In");
        }

        /////// <summary>
        /////// Event method to handle zoom out button mouse hover on cliecked.
        /////// </summary>
        /////// <param name="sender">mouse hover.</param>
        /////// <param name="e">Event parameter.</param>
        private void zoomOutButtonMouseHover(object sender, System.EventArgs e)
        {
            this.buttonToolTip = new System.Windows.Forms.ToolTip();
            this.buttonToolTip.SetToolTip(zoomOutButton, "Zoom Out");
        }

        /////// <summary>
        /////// Event method to handle Reset button mouse hover on cliecked.
        /////// </summary>
        /////// <param name="sender">mouse hover.</param>
        /////// <param name="e">Event parameter.</param>
        private void resetButtonMouseHover(object sender, System.EventArgs e)
        {
            this.buttonToolTip = new System.Windows.Forms.ToolTip();
            this.buttonToolTip.SetToolTip(resetButton, "Reset");
        }

        /////// <summary>
        /////// Event method to handle area Reset button mouse hover on cliecked.
        /////// </summary>
        /////// <param name="sender">mouse hover.</param>
        /////// <param name="e">Event parameter.</param>
        private void areaZoomButtonMouseHover(object sender, System.EventArgs e)
        {
            this.buttonToolTip = new System.Windows.Forms.ToolTip();
            this.buttonToolTip.SetToolTip(areaZoomButton, "Area Zoom");
        }

        /////// <summary>
        /////// Event method to handle pan button mouse hover on cliecked.
        /////// </summary>
        /////// <param name="sender">mouse hover.</param>
        /////// <param name="e">Event parameter.</param>
        private void panButtonMouseHover(object sender, System.EventArgs e)
        {
            this.buttonToolTip = new System.Windows.Forms.ToolTip();
            this.buttonToolTip.SetToolTip(panButton, "Pan");
        }

        /// <summary>
        /// Event method to handle zoom in button onclick.
        /// </summary>
        /// <param name="sender">onclick.</param>
        /// <param name="e">Event parameter.</param>
        private void zoomInButtonOnClick(object sender, System.EventArgs e)
        {
            try
            {
                // Button images switch to show zoom-in as the active tool.
                panButton.Image = this.GetCurrentImage(Common.Global.panningInit);
                areaZoomButton.Image = this.GetCurrentImage(Common.Global.partialPanInit);
                zoomInButton.Image = this.GetCurrentImage(Common.Global.zoonInClick);
                zoomOutButton.Image = this.GetCurrentImage(Common.Global.zoomOutInit);

                // Both drag handlers are detached so the area-zoom and pan modes end; removing a
                // handler that is not attached leaves the event unchanged.
                this.chartViewer.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.chartViewer_MouseDown);
                this.chartViewer.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.chartViewer_MouseDown_Scroll);
                // Nothing happens before the first sample, since the steps below divide by Count.
                if (Count == 0)
                    return;
                this.zoomInButton.SuspendLayout();
                this.panButton.SuspendLayout();
                this.areaZoomButton.SuspendLayout();
                this.zoomInButton.SuspendLayout();
                this.zoomOutButton.SuspendLayout();
                this.resetButton.SuspendLayout();
                int iPlotesInOnePoint = 0;
                double dPlotedPoint = 0;
                System.DateTime lblStartTime;
                System.TimeSpan In1Second = new System.TimeSpan(0, 0, 0, 1);
                // The first and last labels are parsed as times; a label that is not a time throws
                // and the catch below drops it. These times only feed local values.
                lblStartTime = System.Convert.ToDateTime(this.cXYChart.xAxis().getLabel(0));
                System.DateTime lblEndTime = System.Convert.ToDateTime(this.cXYChart.xAxis().getLabel(System.Convert.ToDouble(iViewInterval)));
                // Worked example: iViewInterval 600 and Count 100 give dChangesPoint 90 and
                // dPlotedPoint 5.1, so iPlotesInOnePoint is 5 and the window becomes 500 slots.
                // With more than 510 points the ratio falls below 1 and the window stays as it
                // was.
                double dChangesPoint = iViewInterval * ZOOM_IN_OUT_PERCENT / 2;
                dPlotedPoint = (iViewInterval - dChangesPoint) / (Count);
                if ((int)dPlotedPoint >= 1)
                {
                    iPlotesInOnePoint = System.Convert.ToInt32(dPlotedPoint);
                    System.TimeSpan durationIncreaseTime = new System.TimeSpan(0, 0, 0, (iPlotesInOnePoint * Count - iViewInterval) / 2);
                    System.TimeSpan timeIncrease = new System.TimeSpan(0, 0, 0, 1 * iPlotesInOnePoint * Count);
                    lblStartTime = lblStartTime + durationIncreaseTime;
                    lblEndTime = lblStartTime + timeIncrease;

                    iViewInterval = iPlotesInOnePoint * Count;

                }

                System.DateTime lblStartTimeAdd = lblStartTime;
                iPlotesInOnePoint = this.iViewInterval / Count;
                if (iPlotesInOnePoint == 0)
                {
                    iPlotesInOnePoint = 1;
                }
                // iViewInterval / 10 is integer division done before the conversion, so Round has
                // no fraction left: 505 gives 50.
                iLabelStep = System.Convert.ToInt32(System.Math.Round(System.Convert.ToDouble(iViewInterval / 10), 0));
                // The line start moves right by the new step.
                iLayerStart += iLabelStep;
                iLayerEnd = iLayerStart + Count;
                // Labels are rebuilt around the current time: now goes in slot iLayerEnd, or in
                // the last slot when the end lies past the window, with earlier slots counting
                // back one second each and later slots counting forward.
                string[] sTimeArray = new String[iViewInterval + 1];
                string sDateTime = System.DateTime.Now.ToString("HH:mm:ss");
                System.DateTime sDateTimeSub = System.Convert.ToDateTime(sDateTime);
                System.DateTime sDateTimeAdd = sDateTimeSub;
                if (iLayerEnd <= iViewInterval)
                {
                    sTimeArray[iLayerEnd] = sDateTime;
                }
                else
                {
                    sTimeArray[iViewInterval] = sDateTime;
                    iLayerEnd = iViewInterval;
                }
                for (int i = iLayerEnd - 1; i >= 0; i--)
                {
                    sDateTimeSub = sDateTimeSub.Subtract(In1Second);
                    sTimeArray[i] = sDateTimeSub.ToString("HH:mm:ss");
                }

                for (int i = iLayerEnd + 1; i < iViewInterval + 1; i++)
                {
                    sDateTimeAdd = sDateTimeAdd.Add(In1Second);
                    sTimeArray[i] = sDateTimeAdd.ToString("HH:mm:ss");
                }
                this.TimeArray = sTimeArray;
                double dGap = 0;
                int j;
                // Nothing is redrawn here; the next UpdateChart reads the new window and ranges.
                if (this.nSourceCount == 1)
                {
                    dMaxOld = this.dMax;
                    dMinOld = this.dMin;

                    // The range loses 15 percent of its width at each end, so 0..100 becomes
                    // 15..85; if the ends would meet or cross, the old values are put back.
                    dGap = dMax - dMin;
                    dMin = this.dMin + (dGap * ZOOM_IN_OUT_PERCENT / 2);
                    dMax = this.dMax - (dGap * ZOOM_IN_OUT_PERCENT / 2);
                    // check overlap max and min
                    if (this.dMin >= this.dMax)
                    {
                        this.dMax = dMaxOld;
                        this.dMin = dMinOld;
                    }
                }
                else
                {
                    if (this.bflagYAxis)
                    {
                        dMaxMultiOld = this.dMaxMulti;
                        dMinMultiOld = this.dMinMulti;
                        dGap = dMaxMulti - dMinMulti;
                        dMinMulti = this.dMinMulti + (dGap * ZOOM_IN_OUT_PERCENT / 2);
                        dMaxMulti = this.dMaxMulti - (dGap * ZOOM_IN_OUT_PERCENT / 2);
                        if (this.dMinMulti >= this.dMaxMulti)
                        {
                            this.dMinMulti = dMinMultiOld;
                            this.dMaxMulti = dMaxMultiOld;
                        }
                    }
                    else
                    {
                        // Each source's range shrinks the same way, each end rounded to one
                        // decimal, and is kept only when max stays above min: 0..10 becomes
                        // 1.5..8.5.
                        double dGapPerSource = 0;
                        double dGapPerSource1 = 0;
                        for (j = 0; j < this.nSourceCount; j++)
                        {
                            dGapPerSource = MultiYMaxValues[j] - MultiYMinValues[j];
                            dGapPerSource1 = (MultiYMinValues[j] + dGapPerSource * (ZOOM_IN_OUT_PERCENT / 2));
                            dGapPerSource1 = double.Parse((dGapPerSource1).ToString("#0.0"));
                            dGapPerSource = (MultiYMaxValues[j] - dGapPerSource * (ZOOM_IN_OUT_PERCENT / 2));
                            dGapPerSource = double.Parse((dGapPerSource).ToString("#0.0"));
                            if (dGapPerSource > dGapPerSource1)
                            {
                                this.MultiYMinValues[j] = dGapPerSource1;
                                this.MultiYMaxValues[j] = dGapPerSource;
                            }
                        }
                    }
                }
                this.zoomInButton.ResumeLayout(false);
                this.panButton.ResumeLayout(false);
                this.areaZoomButton.ResumeLayout(false);
                this.zoomInButton.ResumeLayout(false);
                this.zoomOutButton.ResumeLayout(false);
                this.resetButton.ResumeLayout(false);
            }
            catch (System.Exception)
            {
            }
        }

        /////// <summary>
        /////// Event method to handle zoom out button onclick.
        /////// </summary>
        /////// <param name="sender">onclick.</param>
        /////// <param name="e">Event parameter.</param>
        private void zoomOutButtonOnClick(object sender, System.EventArgs e)
        {
            try
            {
                panButton.Image = this.GetCurrentImage(Common.Global.panningInit);
                areaZoomButton.Image = this.GetCurrentImage(Common.Global.partialPanInit);
                zoomInButton.Image = this.GetCurrentImage(Common.Global.zoomInInit);
                zoomOutButton.Image = this.GetCurrentImage(Common.Global.zoomOutClick);

                this.chartViewer.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.chartViewer_MouseDown);
                this.chartViewer.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.chartViewer_MouseDown_Scroll);
                // Nothing happens before the first sample, since the steps below divide by Count.
                if (Count == 0)
                    return;
                this.zoomOutButton.SuspendLayout();
                this.zoomInButton.SuspendLayout();
                this.panButton.SuspendLayout();
                this.areaZoomButton.SuspendLayout();
                this.zoomInButton.SuspendLayout();
                this.resetButton.SuspendLayout();
                int iPlotesInOnePoint = 0;
                double dPlotedPoint = 0;
                System.DateTime lblStartTime = System.Convert.ToDateTime(this.cXYChart.xAxis().getLabel(0));
                System.DateTime lblEndTime = System.Convert.ToDateTime(this.cXYChart.xAxis().getLabel(System.Convert.ToDouble(iViewInterval)));
                ////up to 30% xlabel changing 
                double dChangesPoint = iViewInterval * ZOOM_IN_OUT_PERCENT / 2;
                dPlotedPoint = (iViewInterval + dChangesPoint) / (Count);
                if (dPlotedPoint != (long)dPlotedPoint)
                {
                    dPlotedPoint += 1;
                }
                iPlotesInOnePoint = System.Convert.ToInt32(dPlotedPoint);
                System.TimeSpan In1Second = new System.TimeSpan(0, 0, 0, 1);
                System.TimeSpan durationIncreaseTime = new System.TimeSpan(0, 0, 0, (iPlotesInOnePoint * Count - iViewInterval) / 2);
                System.TimeSpan timeIncrease = new System.TimeSpan(0, 0, 0, iPlotesInOnePoint * Count);
                lblStartTime = lblStartTime - durationIncreaseTime;
                System.DateTime lblstartTimeAdd = lblStartTime + timeIncrease;
                iViewInterval = iPlotesInOnePoint * Count;
                iLabelStep = System.Convert.ToInt32(System.Math.Round(System.Convert.ToDouble(iViewInterval / 10), 0));
                iLayerStart += iLabelStep;
                iLayerEnd = iLayerStart + Count;
                string[] sTimeArray = new String[iViewInterval + 1];
                string sDateTime = System.DateTime.Now.ToString("HH:mm:ss");
                System.DateTime sDateTimeSub = System.Convert.ToDateTime(sDateTime);
                System.DateTime sDateTimeAdd = sDateTimeSub;
                if (iLayerEnd <= iViewInterval)
                {
                    sTimeArray[iLayerEnd] = sDateTime;
                }
                else
                {
                    sTimeArray[iViewInterval] = sDateTime;
                    iLayerEnd = iViewInterval;
                }
                for (int i = iLayerEnd - 1; i >= 0; i--)
                {
                    sDateTimeSub = sDateTimeSub.Subtract(In1Second);
                    sTimeArray[i] = sDateTimeSub.ToString("HH:mm:ss");
                }

                for (int i = iLayerEnd + 1; i < iViewInterval + 1; i++)
                {
                    sDateTimeAdd = sDateTimeAdd.Add(In1Second);
                    sTimeArray[i] = sDateTimeAdd.ToString("HH:mm:ss");
                }
                this.TimeArray = sTimeArray;
                if (this.nSourceCount == 1)
                {
                    dMinOld = this.dMin;
                    dMaxOld = this.dMax;
                    // The range grows to its width divided by 0.7 around the same centre: 15..85,
                    // width 70, becomes width 100, giving 0..100.
                    this.dMin = (((dMaxOld + dMinOld) - ((dMaxOld - dMinOld) / (1 - (ZOOM_IN_OUT_PERCENT)))) / 2);
                    this.dMax = (((dMaxOld + dMinOld) + ((dMaxOld - dMinOld) / (1 - (ZOOM_IN_OUT_PERCENT)))) / 2);                    
                    // check overlap max and min
                    if (this.dMin >= this.dMax)
                    {
                        this.dMin = dMinOld;
                        this.dMax = dMaxOld;
                    }
                }
                else
                {
                    if (this.bflagYAxis)
                    {
                        dMinMultiOld = this.dMinMulti;
                        dMaxMultiOld = this.dMaxMulti;
                        this.dMinMulti = (((dMaxMultiOld + dMinMultiOld) - ((dMaxMultiOld - dMinMultiOld) / (1 - (ZOOM_IN_OUT_PERCENT)))) / 2);
                        this.dMaxMulti = (((dMaxMultiOld + dMinMultiOld) + ((dMaxMultiOld - dMinMultiOld) / (1 - (ZOOM_IN_OUT_PERCENT)))) / 2);                        
                        if (this.dMinMulti >= this.dMaxMulti)
                        {
                            this.dMinMulti = dMinMultiOld;
                            this.dMaxMulti = dMaxMultiOld;
                        }
                    }
                    else
                    {
                        // Per-source ranges widen the same way, with each end rounded to one
                        // decimal, and are kept only when max stays above min.
                        double dGapPerSource = 0;
                        double dGapPerSource1 = 0;
                        for (int j = 0; j < this.nSourceCount; j++)
                        {
                            dMinMultiOld = MultiYMinValues[j];
                            dMaxMultiOld = MultiYMaxValues[j];
                            dGapPerSource1 = ((dMaxMultiOld + dMinMultiOld) - ((dMaxMultiOld - dMinMultiOld) / (1 - (ZOOM_IN_OUT_PERCENT)))) / 2;
                            dGapPerSource1 = double.Parse((dGapPerSource1).ToString("#0.0"));
                            dGapPerSource = ((dMaxMultiOld + dMinMultiOld) + ((dMaxMultiOld - dMinMultiOld) / (1 - (ZOOM_IN_OUT_PERCENT)))) / 2;
                            dGapPerSource = double.Parse((dGapPerSource).ToString("#0.0"));
                            if (dGapPerSource > dGapPerSource1)
                            {
                                this.MultiYMinValues[j] = dGapPerSource1;
                                this.MultiYMaxValues[j] = dGapPerSource;
                            }
                        }
                    }
                }
                this.zoomOutButton.ResumeLayout(false);
                this.zoomInButton.ResumeLayout(false);
                this.panButton.ResumeLayout(false);
                this.areaZoomButton.ResumeLayout(false);
                this.zoomInButton.ResumeLayout(false);
                this.resetButton.ResumeLayout(false);
            }
            catch (System.Exception)
            {
            }
        }

        private void resetButtonOnClick(object sender, System.EventArgs e)
        {
            try
            {
                this.resetButton.SuspendLayout();
                this.zoomInButton.SuspendLayout();
                this.panButton.SuspendLayout();
                this.areaZoomButton.SuspendLayout();
                this.zoomInButton.SuspendLayout();
                this.zoomOutButton.SuspendLayout();
                // Plot margins go back to the single-axis defaults of 75 px on the left and 10 px
                // on the right.
                plot_START_X = 75;
                plot_Width = this.Size.Width - 85;
                panButton.Image = this.GetCurrentImage(Common.Global.panningInit);
                areaZoomButton.Image = this.GetCurrentImage(Common.Global.partialPanInit);
                zoomInButton.Image = this.GetCurrentImage(Common.Global.zoomInInit);
                zoomOutButton.Image = this.GetCurrentImage(Common.Global.zoomOutInit);              
                this.chartViewer.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.chartViewer_MouseDown);
                this.chartViewer.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.chartViewer_MouseDown_Scroll);
                // Window and steps return to their starting values, and the labels are rebuilt so
                // that now sits at slot Count, or at the last slot when Count exceeds the window.
                iViewInterval = this.iFirstViewInterval;
                iLayerStart = 0;
                iLabelStep = ONE_MIN_TIME;
                // Array.Clear needs TimeArray to exist; the old labels are cleared before the new
                // array replaces them.
                System.Array.Clear(this.TimeArray, 0, this.TimeArray.Length);
                iLayerEnd = iLayerStart + Count;
                System.TimeSpan In1Second = new System.TimeSpan(0, 0, 0, 1);
                string[] sTimeArray = new String[iViewInterval + 1];
                string sDateTime = System.DateTime.Now.ToString("HH:mm:ss");
                System.DateTime sDateTimeSub = System.Convert.ToDateTime(sDateTime);
                System.DateTime sDateTimeAdd = sDateTimeSub;
                if (iLayerEnd <= iViewInterval)
                {
                    sTimeArray[iLayerEnd] = sDateTime;
                }
                else
                {
                    sTimeArray[iViewInterval] = sDateTime;
                    iLayerEnd = iViewInterval;
                }
                for (int i = iLayerEnd - 1; i >= 0; i--)
                {
                    sDateTimeSub = sDateTimeSub.Subtract(In1Second);
                    sTimeArray[i] = sDateTimeSub.ToString("HH:mm:ss");
                }

                for (int i = iLayerEnd + 1; i < iViewInterval + 1; i++)
                {
                    sDateTimeAdd = sDateTimeAdd.Add(In1Second);
                    sTimeArray[i] = sDateTimeAdd.ToString("HH:mm:ss");
                }
                this.TimeArray = sTimeArray;
                // Y ranges return to the First values saved by OnValueReceived, or to the
                // per-source backups taken on the first draw.
                if (this.nSourceCount == 1)
                {
                    this.dMax = dMaxFirst;
                    this.dMin = dMinFirst;
                }
                else
                {

                    if (this.bflagYAxis)
                    {
                        this.dMaxMulti = dMaxMultiFirst;
                        this.dMinMulti = dMinMultiFirst;
                    }
                    else
                    {
                        System.Array.Clear(MultiYMinValues, 0, nSourceCount);
                        this.MultiYMinValBkUp.CopyTo(this.MultiYMinValues, 0);
                        System.Array.Clear(MultiYMaxValues, 0, nSourceCount);
                        this.MultiYMaxValBkUp.CopyTo(this.MultiYMaxValues, 0);
                    }
                }
                this.resetButton.ResumeLayout(false);
                this.zoomInButton.ResumeLayout(false);
                this.panButton.ResumeLayout(false);
                this.areaZoomButton.ResumeLayout(false);
                this.zoomInButton.ResumeLayout(false);
                this.zoomOutButton.ResumeLayout(false);
            }
            catch (System.Exception)
            {
            }
        }

        private void areaZoomButtonOnClick(object sender, System.EventArgs e)
        {
            try
            {
                areaZoomButton.SuspendLayout();
                zoomInButton.SuspendLayout();
                panButton.SuspendLayout();
                zoomInButton.SuspendLayout();
                zoomOutButton.SuspendLayout();
                resetButton.SuspendLayout();
                panButton.Image = this.GetCurrentImage(Common.Global.panningInit);
                areaZoomButton.Image = this.GetCurrentImage(Common.Global.partialPanClick);
                zoomInButton.Image = this.GetCurrentImage(Common.Global.zoomInInit);
                zoomOutButton.Image = this.GetCurrentImage(Common.Global.zoomOutInit);

                // Switches the chart's mouse-down to area zoom: the pan handler comes off and
                // chartViewer_MouseDown goes on.
                this.chartViewer.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.chartViewer_MouseDown_Scroll);
                this.chartViewer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.chartViewer_MouseDown);
                areaZoomButton.ResumeLayout(false);
                zoomInButton.ResumeLayout(false);
                panButton.ResumeLayout(false);
                zoomInButton.ResumeLayout(false);
                zoomOutButton.ResumeLayout(false);
                resetButton.ResumeLayout(false);
            }
            catch (System.Exception)
            {
            }
        }
        private void chartViewer_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.Invalidate();

            // The release ends the drag: this handler detaches itself along with the Paint and
            // MouseMove handlers used while dragging.
            chartViewer.MouseUp -= new MouseEventHandler(chartViewer_MouseUp);
            chartViewer.Paint -= new PaintEventHandler(chartViewer_Paint);
            chartViewer.MouseMove -= new MouseEventHandler(chartViewer_MouseMove);
            // Nothing is changed before the first sample, since the steps below divide by Count.
            if (Count == 0)
                return;

            endY = e.Y;
            int plotAreaHeight = 0;
            int pixelChange = 0;
            int pixelChangeAbsolute = 0;
            int pixeChangedPerScale = 0;
            int dummyScale = 10;
            double dPlotperScale = 0;
            int iTempCount = 0;
            double[] dPlotperScalePerSourec = new double[this.nSourceCount];

            plotAreaHeight = this.Size.Height - 100;
            dummyScale = 10;

            // pixelChange is how far below the plot top the drag began; pixelChangeAbsolute is how
            // far above the plot bottom it ended.
            pixelChange = (startY - PLOT_START_Y);
            pixelChangeAbsolute = (PLOT_START_Y + (this.Size.Height - 100) - endY);

            dMinOld = this.dMin;
            dMaxOld = this.dMax;

            dMinMultiOld = this.dMinMulti;
            dMaxMultiOld = this.dMaxMulti;

            // The plot height is split into ten bands. Each whole band between the plot top and
            // the drag start lowers max by a tenth of the range, and each band between the drag
            // end and the plot bottom raises min by a tenth. Example: control height 406 gives a
            // 306 px plot and 30 px bands; a start at y 130 is 2 bands down, so 0..100 gets max
            // 80, and an end at y 316 is 2 bands up, so min becomes 20.
            pixeChangedPerScale = plotAreaHeight / dummyScale;
            if (this.nSourceCount == 1)
            {
                dPlotperScale = (this.dMax - this.dMin) / dummyScale;
            }
            else if (this.bflagYAxis)
            {
                dPlotperScale = (this.dMaxMulti - this.dMinMulti) / dummyScale;
            }
            else
            {
                for (int j = 0; j < this.nSourceCount; j++)
                {
                    dPlotperScalePerSourec[j] = (this.MultiYMaxValues[j] - this.MultiYMinValues[j]) / dummyScale;
                }
            }
            // Integer division counts only whole bands; partial bands are ignored.
            iTempCount = (pixelChange) / (pixeChangedPerScale);
            if (this.nSourceCount == 1)
            {
                this.dMax = this.dMax - (dPlotperScale * iTempCount);
            }
            else
            {
                if (this.bflagYAxis)
                {
                    this.dMaxMulti = this.dMaxMulti - (dPlotperScale * iTempCount);
                }
                else
                {
                    double dGapPerSource;
                    for (int j = 0; j < this.nSourceCount; j++)
                    {
                        dGapPerSource = MultiYMaxValues[j] - dPlotperScalePerSourec[j] * iTempCount;
                        dGapPerSource = double.Parse((dGapPerSource).ToString("#0.0"));
                        this.MultiYMaxValues[j] = dGapPerSource;
                    }
                }
            }

            iTempCount = (pixelChangeAbsolute) / (pixeChangedPerScale);
            if (this.nSourceCount == 1)
            {
                this.dMin = this.dMin + dPlotperScale * iTempCount;
            }
            else
            {
                if (this.bflagYAxis)
                {
                    this.dMinMulti = this.dMinMulti + (dPlotperScale * iTempCount);
                }
                else
                {
                    double dGapPerSource;
                    for (int j = 0; j < this.nSourceCount; j++)
                    {
                        dGapPerSource = MultiYMinValues[j] + dPlotperScalePerSourec[j] * iTempCount;
                        dGapPerSource = double.Parse((dGapPerSource).ToString("#0.0"));
                        this.MultiYMinValues[j] = dGapPerSource;
                    }
                }
            }

            // If either the single or the shared range ends up crossed, both are put back; the
            // per-source arrays are not part of this check.
            if (dMin > dMax || dMinMulti > dMaxMulti)
            {
                this.dMin = dMinOld;
                this.dMax = dMaxOld;
                this.dMinMulti = this.dMinMultiOld;
                this.dMaxMulti = this.dMaxMultiOld;
            }

            int iPlotesInOnePoint = 0;
            double dPlotedPoint = 0;

            int iDragWidth;
            int pixelChangeX;
            int iPlotedPointInOnePointX;
            int iCurrDataIndex;

            System.DateTime lblStartTime;
            System.TimeSpan In1Second = new System.TimeSpan(0, 0, 0, 1);
            System.TimeSpan durationIncreaseTime;
            // Horizontal part: pixelChangeX is the drag start measured from the plot's left edge,
            // iPlotedPointInOnePointX the pixels per sample (at least 1), and iCurrDataIndex the
            // sample under the start point.
            iDragWidth = _rec.Width;
            pixelChangeX = (startX - plot_START_X);
            lblStartTime = System.Convert.ToDateTime(this.cXYChart.xAxis().getLabel(0));
            System.DateTime lblEndTime = System.Convert.ToDateTime(this.cXYChart.xAxis().getLabel(System.Convert.ToDouble(iViewInterval)));
            // Seconds per sample, using integer division before the value becomes a double.
            dPlotedPoint = iViewInterval / Count;
            iPlotedPointInOnePointX = plot_Width / Count;
            if (iPlotedPointInOnePointX == 0)
            {
                iPlotedPointInOnePointX = 1;
            }
            iCurrDataIndex = (pixelChangeX / iPlotedPointInOnePointX);
            // Example: iViewInterval 600, Count 100, plot_Width 600 give 6 seconds and 6 px per
            // sample; a start 60 px in is sample 10, and a 120 px wide box spans 20 samples, so
            // 120 >= 100 holds. The start moves 60 s later and the window becomes 6 × 21 = 126
            // slots. Narrower boxes keep the window size.
            if (dPlotedPoint * (int)(iDragWidth / iPlotedPointInOnePointX) >= Count)
            {
                durationIncreaseTime = new System.TimeSpan(0, 0, 0, (int)(dPlotedPoint * iCurrDataIndex));
                lblStartTime = lblStartTime + durationIncreaseTime;
                iViewInterval = (int)(dPlotedPoint * ((int)(iDragWidth / iPlotedPointInOnePointX) + 1));
                iPlotesInOnePoint = iViewInterval / Count;
                System.TimeSpan timeIncrease = new System.TimeSpan(0, 0, 0, 1 * iLabelStep * Count);
                System.DateTime lblEndTimeNew = lblStartTime + timeIncrease;
            }
            iPlotesInOnePoint = iViewInterval / Count;
            if (iPlotesInOnePoint == 0)
            {
                iPlotesInOnePoint = 1;
            }
            // Labels are regenerated one second apart from the computed start time.
            string[] sTimeArray = new String[iViewInterval + 1];
            sTimeArray[0] = lblStartTime.ToString("HH:mm:ss");
            for (int i = 1; i < iViewInterval + 1; i++)
            {
                lblStartTime = lblStartTime.Add(In1Second);
                sTimeArray[i] = lblStartTime.ToString("HH:mm:ss");
            }
            string sTempMin = this.TimeArray[0];
            bool bSameStart = sTempMin.Equals(sTimeArray[0]);
            // The new labels and step are applied only when the first label actually changed; the
            // step becomes a tenth of the new window (12 for 126) and the line start moves right
            // by it.
            if (!bSameStart)
            {
                TimeArray = sTimeArray;
                iLabelStep = System.Convert.ToInt32(System.Math.Round(System.Convert.ToDouble(iViewInterval / 10), 0));
                iLayerStart += iLabelStep;
            }
            // Shrinking the rectangle to zero means the next paint draws nothing.
            _rec.Size = new Size(0, 0);
        }

        private void chartViewer_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Draws the drag rectangle in a 1 px black line with a one-on, one-off dash; the pen
            // is disposed in the finally block even if drawing throws.
            float[] dashValues = { 1, 1 };
            Pen p = new Pen(Color.Black, 1);
            try
            {
                p.DashPattern = dashValues;
                e.Graphics.DrawRectangle(p, _rec);
            }
            finally
            {
                if (p != null)
                    p.Dispose();
            }
        }
        private void panButtonOnClick(object sender, System.EventArgs e)
        {
            this.panButton.SuspendLayout();
            this.zoomInButton.SuspendLayout();
            this.areaZoomButton.SuspendLayout();
            this.zoomInButton.SuspendLayout();
            this.zoomOutButton.SuspendLayout();
            this.resetButton.SuspendLayout();
            // Images show pan as the active tool, and the chart's mouse-down moves from area zoom
            // to the pan handler; this handler has no try block, so an image decode failure is not
            // caught here.
            panButton.Image = this.GetCurrentImage(Common.Global.panningClick);
            areaZoomButton.Image = this.GetCurrentImage(Common.Global.partialPanInit);
            zoomInButton.Image = this.GetCurrentImage(Common.Global.zoomInInit);
            zoomOutButton.Image = this.GetCurrentImage(Common.Global.zoomOutInit);

            this.chartViewer.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.chartViewer_MouseDown);
            this.chartViewer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.chartViewer_MouseDown_Scroll);
            this.panButton.ResumeLayout(false);
            this.zoomInButton.ResumeLayout(false);
            this.areaZoomButton.ResumeLayout(false);
            this.zoomInButton.ResumeLayout(false);
            this.zoomOutButton.ResumeLayout(false);
            this.resetButton.ResumeLayout(false);
        }

        private void chartViewer_MouseDown_Scroll(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The start point is recorded only for the left button, but the move and release
            // handlers are attached for any button.
            if (e.Button == MouseButtons.Left)
            {
                startY = e.Y;
                startX = e.X;
                this.Invalidate();
            }
            this.chartViewer.MouseMove += new System.Windows.Forms.MouseEventHandler(this.chartViewer_MouseMove_Scroll);
            this.chartViewer.MouseUp += new System.Windows.Forms.MouseEventHandler(this.chartViewer_MouseUp_Scroll);
        }

        private void chartViewer_MouseMove_Scroll(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Marks that a left-button drag took place, which the release handler requires before
            // it pans.
            if (e.Button == MouseButtons.Left)
            {
                bIsMouseLeft = true;
                this.Invalidate();
            }
        }

        private void chartViewer_MouseUp_Scroll(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.Invalidate();
            // The release ends the pan drag: the move and release handlers come off before any
            // range is changed.
            this.chartViewer.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.chartViewer_MouseUp_Scroll);
            this.chartViewer.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.chartViewer_MouseMove_Scroll);

            if (bIsMouseLeft)
            {
                bIsMouseLeft = false;
                bool bMoveUpwards = false;
                int plotAreaHeight = 0;
                int pixelChange = 0;
                int pixelChangeAbsolute = 0;
                int dummyScale = 10;
                double dPlotperScale = 0;

                endX = e.X;
                endY = e.Y;
                // Before the first sample only the end point is recorded; the drag flag is already
                // cleared.
                if (Count == 0)
                    return;
                // Dragging down (end at or below the start) shifts the range up and dragging up
                // shifts it down, in whole tenths of the range. Example: a 306 px plot has 30 px
                // bands, so a 95 px drag down is 3 bands and 0..100 becomes 30..130.
                if (endY >= startY)
                {
                    pixelChangeAbsolute = (endY - startY);
                    bMoveUpwards = true;
                }
                else
                    pixelChangeAbsolute = (startY - endY);

                plotAreaHeight = Size.Height - 100;
                dummyScale = 10;
                pixelChange = pixelChangeAbsolute;
                Double[] dPlotperScalePerSourec = new double[nSourceCount];

                dMinOld = dMin;
                dMaxOld = dMax;

                dMinMultiOld = this.dMinMulti;
                dMaxMultiOld = this.dMaxMulti;

                int pixeChangedPerScale = plotAreaHeight / dummyScale;

                int iTempCount = (pixelChange) / (pixeChangedPerScale);
                if (nSourceCount == 1)
                {
                    dPlotperScale = (dMax - dMin) / dummyScale;
                    if (bMoveUpwards)
                    {
                        dMin = dMin + dPlotperScale * iTempCount;
                        dMax = dMax + dPlotperScale * iTempCount;
                    }
                    else
                    {
                        dMin = dMin - dPlotperScale * iTempCount;
                        dMax = dMax - dPlotperScale * iTempCount;
                    }
                    if (this.dMin >= this.dMax)
                    {
                        this.dMin = this.dMinOld;
                        this.dMax = this.dMaxOld;
                    }
                }
                else
                {
                    if (bflagYAxis)
                    {
                        dPlotperScale = (dMaxMulti - dMinMulti) / dummyScale;
                        if (bMoveUpwards)
                        {
                            dMinMulti = dMinMulti + dPlotperScale * iTempCount;
                            dMaxMulti = dMaxMulti + dPlotperScale * iTempCount;
                        }
                        else
                        {
                            dMinMulti = dMinMulti - dPlotperScale * iTempCount;
                            dMaxMulti = dMaxMulti - dPlotperScale * iTempCount;
                        }
                        if (this.dMinMulti >= this.dMaxMulti)
                        {
                            this.dMinMulti = this.dMinMultiOld;
                            this.dMaxMulti = this.dMaxMultiOld;
                        }
                    }
                    else
                    {
                        // Each source moves by tenths of its own range, with both ends rounded to
                        // one decimal, and the move is kept only when max stays above min.
                        double dGapPerSource = 0;
                        double dGapPerSource1 = 0;
                        for (int i = 0; i < nSourceCount; i++)
                        {
                            dPlotperScalePerSourec[i] = (MultiYMaxValues[i] - MultiYMinValues[i]) / dummyScale;
                        }

                        if (bMoveUpwards)
                        {
                            for (int j = 0; j < nSourceCount; j++)
                            {
                                dGapPerSource1 = MultiYMinValues[j] + dPlotperScalePerSourec[j] * iTempCount;
                                dGapPerSource1 = double.Parse((dGapPerSource1).ToString("#0.0"));
                                dGapPerSource = MultiYMaxValues[j] + dPlotperScalePerSourec[j] * iTempCount;
                                dGapPerSource = double.Parse((dGapPerSource).ToString("#0.0"));
                                if (dGapPerSource > dGapPerSource1)
                                {
                                    this.MultiYMinValues[j] = dGapPerSource1;
                                    this.MultiYMaxValues[j] = dGapPerSource;
                                }
                            }
                        }
                        else
                        {
                            for (int j = 0; j < nSourceCount; j++)
                            {
                                dGapPerSource1 = MultiYMinValues[j] - dPlotperScalePerSourec[j] * iTempCount;
                                dGapPerSource1 = double.Parse((dGapPerSource1).ToString("#0.0"));
                                dGapPerSource = MultiYMaxValues[j] - dPlotperScalePerSourec[j] * iTempCount;
                                dGapPerSource = double.Parse((dGapPerSource).ToString("#0.0"));
                                if (dGapPerSource > dGapPerSource1)
                                {
                                    this.MultiYMinValues[j] = dGapPerSource1;
                                    this.MultiYMaxValues[j] = dGapPerSource;
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Event handler method OnValueReceived.
        /// </summary>
        /// <param name="oUpdatedObject">Updated Object.</param>
        /// <param name="bSuccess">success.</param>
        public void OnValueReceived(object oUpdatedObject, bool bSuccess)
        {
            try
            {
                // Failed async results are ignored.
                if (bSuccess)
                {
                    this.SuspendLayout();

                    // The updated object replaces oCEData; from here on oParent.oParent is treated
                    // as the chart and its menu children as the sources, in order.
                    oCEData = (CEData)oUpdatedObject;

                    // Colours and legend texts are refreshed for every source on each result. A
                    // colour above Int32.MaxValue is skipped, and a non-numeric colour string
                    // throws, which the catch at the end logs.
                    for (int i = 0; i < nSourceCount; i++)
                    {
                        string sColour = ((CESource)this.oCEData.oParent.oParent.oMenuChildCollection[i]).sLineColor;
                        if (System.Convert.ToInt64(sColour) <= System.Int32.MaxValue)
                        {
                            int iColour = System.Convert.ToInt32(sColour);
                            colourArray.SetValue(iColour, i);
                        }
                        string strPropertyValue = ((CESource)this.oCEData.oParent.oParent.oMenuChildCollection[i]).sLabel;
                        legendLabel.SetValue(strPropertyValue, i);
                    }

                    // A source's first reading is cached only once, while Count is -1. Its layer
                    // colour comes from the source whose identifier matches the data's parent; if
                    // none matches, or the colour exceeds Int32.MaxValue, iLayerColour keeps its
                    // default.
                    if (!zeroCountValues.Contains(this.oCEData.sIdentifier))
                    {
                        if (this.Count == -1)
                        {
                            double dValue = System.Convert.ToDouble(oCEData.sValue);
                            CEStripData oStripData = new CEStripData();
                            oStripData.dLayerVal = dValue;
                            oStripData.scurrentIdentifier = oCEData.sIdentifier;
                            for (int i = 0; i < this.nSourceCount; i++)
                            {
                                if (this.oCEData.oParent.sIdentifier == ((CESource)this.oCEData.oParent.oParent.oMenuChildCollection[i]).sIdentifier)
                                {
                                    string sLineColour = ((CESource)this.oCEData.oParent.oParent.oMenuChildCollection[i]).sLineColor;
                                    if (System.Convert.ToInt64(sLineColour) > System.Int32.MaxValue)
                                    {
                                        break;
                                    }
                                    oStripData.iLayerColour = System.Convert.ToInt32(sLineColour);
                                    break;
                                }
                            }
                            zeroCountValues.Add(this.oCEData.sIdentifier, oStripData);
                        }
                    }
                    // Shared-scale detection compares every later source's first axis identifier
                    // with the first source's; one match, or one source whose first child is not a
                    // CEAxis, is enough to switch the whole chart to the shared scale.
                    if (this.nSourceCount > 1)
                    {
                        string sFirstAxisId = ((CEAxis)((CESource)this.oCEData.oParent.oParent.oMenuChildCollection[0]).oMenuChildCollection[0]).sIdentifier;
                        for (int i = 1; i < this.nSourceCount; i++)
                        {
                            if (((CESource)(this.oCEData.oParent.oParent.oMenuChildCollection[i])).oMenuChildCollection[0] is CEAxis)
                            {
                                string sNextAxisId = ((CEAxis)((CESource)this.oCEData.oParent.oParent.oMenuChildCollection[i]).oMenuChildCollection[0]).sIdentifier;
                                if (sFirstAxisId == sNextAxisId)
                                {
                                    this.bflagYAxis = true;
                                }
                            }
                            else
                            {
                                this.bflagYAxis = true;
                            }
                        }
                    }

                    // Starting range for the single-source mode is read from the parent's first
                    // axis; 0..0 is replaced by -1..1, and the result is kept as the reset target.
                    if ((this.nSourceCount == 1) && (Count == -1))
                    {
                        dMax = System.Convert.ToDouble(((CEAxis)this.oCEData.oParent.oMenuChildCollection[0]).sMaxValue);
                        dMin = System.Convert.ToDouble(((CEAxis)this.oCEData.oParent.oMenuChildCollection[0]).sMinValue);
                        if (dMax == 0.0 && dMin == 0.0)
                        {
                            dMax = 1;
                            dMin = -1;
                        }
                        dMaxFirst = dMax;
                        dMinFirst = dMin;
                    }
                    // The shared-scale starting range comes from the first source's axis, with the
                    // same 0..0 substitution, and is kept as the reset target.
                    if ((this.nSourceCount > 1) && Count == -1 && bflagYAxis)
                    {
                        string YAxisMaxValue = ((CEAxis)((CESource)this.oCEData.oParent.oParent.oMenuChildCollection[0]).oMenuChildCollection[0]).sMaxValue;
                        dMaxMulti = System.Convert.ToDouble(YAxisMaxValue);
                        string YAxisMinValue = ((CEAxis)((CESource)this.oCEData.oParent.oParent.oMenuChildCollection[0]).oMenuChildCollection[0]).sMinValue;
                        dMinMulti = System.Convert.ToDouble(YAxisMinValue);
                        if (dMaxMulti == 0.0 && dMinMulti == 0.0)
                        {
                            dMaxMulti = 1;
                            dMinMulti = -1;
                        }
                        dMaxMultiFirst = dMaxMulti;
                        dMinMultiFirst = dMinMulti;
                    }
                    // Sizing and placement happen only on the first value: the chart strip is
                    // rendered to find this control's position, then width and height are chosen
                    // from the strip's size names.
                    if (this.oData.oParent.oParent.oParent != null && Count == -1)
                    {

                        Control oCon = oData.oParent.oParent.oParent.GetControl();
                        CRenderControls oRender = new CRenderControls(oCon.Size);
                        RenderingEngine.CRenderObject oRenderObj = oRender.InitCreateControls(oData.oParent.oParent);

                        if (oRenderObj != null)
                        {
                            // Widths: XXSmall and XSmall 247, Small 494, Medium and unknown names
                            // 741, Large 988, XLarge and XXLarge 1235 px.
                            switch (((CEChartStrip)oCEData.oParent.oParent).sWidth)
                            {
                                case "sdkNSXXSmall":

                                    this.Size = new System.Drawing.Size(247, this.Size.Height);
                                    break;

                                case "sdkNSXSmall":

                                    this.Size = new System.Drawing.Size(247, this.Size.Height);
                                    break;

                                case "sdkNSSmall":
                                    this.Size = new System.Drawing.Size(494, this.Size.Height);
                                    break;

                                case "sdkNSMedium":
                                    this.Size = new System.Drawing.Size(CHARTWIDTH - 39, this.Size.Height);
                                    break;

                                case "sdkNSLarge":

                                    this.Size = new System.Drawing.Size(988, this.Size.Height);
                                    break;

                                case "sdkNSXLarge":

                                    this.Size = new System.Drawing.Size(1235, this.Size.Height);
                                    break;

                                case "sdkNSXXLarge":

                                    this.Size = new System.Drawing.Size(1235, this.Size.Height);
                                    break;

                                default:

                                    this.Size = new Size(CHARTWIDTH - 39, this.Size.Height);
                                    break;
                            }

                            // Heights: XXSmall 141, XSmall 247, Small 353, every other name 406
                            // px.
                            switch (((CEChartStrip)oCEData.oParent.oParent).sHeight)
                            {
                                case "sdkNSXXSmall":

                                    this.Size = new System.Drawing.Size(this.Size.Width, 141);
                                    break;

                                case "sdkNSXSmall":

                                    this.Size = new System.Drawing.Size(this.Size.Width, 247);
                                    break;

                                case "sdkNSSmall":
                                    this.Size = new System.Drawing.Size(this.Size.Width, 247 + 106);//353
                                    break;

                                case "sdkNSMedium":
                                    this.Size = new System.Drawing.Size(this.Size.Width, 406);
                                    break;

                                case "sdkNSLarge":

                                    this.Size = new System.Drawing.Size(this.Size.Width, 406);
                                    break;

                                case "sdkNSXLarge":

                                    this.Size = new System.Drawing.Size(this.Size.Width, 406);

                                    break;

                                case "sdkNSXXLarge":

                                    this.Size = new System.Drawing.Size(this.Size.Width, 406);

                                    break;

                                default:

                                    this.Size = new System.Drawing.Size(this.Size.Width, 406);
                                    break;
                            }
                            // Single-source and shared-scale charts get a 75 px left margin plus
                            // 10 px on the right; the separate-axes mode sets its own width in
                            // UpdateChart.
                            if (this.nSourceCount == 1)
                            {
                                plot_Width = this.Size.Width - 85;
                            }
                            else
                            {
                                if (this.bflagYAxis)
                                {
                                    plot_Width = this.Size.Width - 85;
                                }
                            }
                            // The control is moved to the rendered position and the parent control
                            // is resized to the rendered parent's size.
                            this.Location = new System.Drawing.Point(oRenderObj.Position.X, oRenderObj.Position.Y);
                            oCon.Size = new System.Drawing.Size(oRenderObj.oParent.Size.Width, oRenderObj.oParent.Size.Height);
                        }
                    }

                    // When the data's parent is a variable node, this control is also added to
                    // that node's control.
                    if (this.oCEData.oParent != null && this.oCEData.oParent is CEVariable)
                    {
                        ((CEVariable)this.oCEData.oParent).oControl.Controls.Add(this);
                    }
                    this.Show();
                    this.ResumeLayout(false);
                }
            }
            catch (System.Exception ex)
            {
                // Errors are logged with the method name instead of being rethrown.
                CLog.AddToErrorLog(ex.Message, "[CEStripChartCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary> 
        private void InitializeComponent()
        {
            this.Hide();
            this.chartViewer = new ChartDirector.WinChartViewer();
            this.panButton = new System.Windows.Forms.Button();
            this.areaZoomButton = new System.Windows.Forms.Button();
            this.zoomInButton = new System.Windows.Forms.Button();
            this.zoomOutButton = new System.Windows.Forms.Button();
            this.resetButton = new System.Windows.Forms.Button();
            this.SuspendLayout();

            System.Windows.Forms.Control oParentControl = (this.oData.oParent != null && this.oData.oParent.oParent != null && this.oData.oParent.oParent.oParent != null) ? this.oData.oParent.oParent.oParent.GetControl() : null;

            this.chartViewer.Visible = false;
            this.panButton.Visible = false;
            this.areaZoomButton.Visible = false;
            this.zoomInButton.Visible = false;
            this.zoomOutButton.Visible = false;
            this.resetButton.Visible = false;

            try
            {
                this.panButton.Image = this.GetCurrentImage(Common.Global.panningInit);
                this.panButton.ImageAlign = ContentAlignment.MiddleCenter;
                this.panButton.Location = new System.Drawing.Point(0, 0);
                this.panButton.Name = "zoomIN";
                this.panButton.Size = new Size(25, 25);
                this.panButton.TabIndex = 1;
                this.panButton.Click += new System.EventHandler(panButtonOnClick);
                this.panButton.MouseHover += new System.EventHandler(panButtonMouseHover);

                this.areaZoomButton.Image = this.GetCurrentImage(Common.Global.partialPanInit);
                this.areaZoomButton.ImageAlign = ContentAlignment.MiddleCenter;
                this.areaZoomButton.Location = new System.Drawing.Point(25, 0);
                this.areaZoomButton.Name = "zoomIN";
                this.areaZoomButton.Size = new System.Drawing.Size(25, 25);
                this.areaZoomButton.TabIndex = 2;
                this.areaZoomButton.Click += new System.EventHandler(areaZoomButtonOnClick);
                this.areaZoomButton.MouseHover += new System.EventHandler(areaZoomButtonMouseHover);

                this.zoomInButton.Image = this.GetCurrentImage(Common.Global.zoomInInit);
                this.zoomInButton.ImageAlign = ContentAlignment.MiddleCenter;
                this.zoomInButton.Location = new System.Drawing.Point(50, 0);
                this.zoomInButton.Name = "zoomIN";
                this.zoomInButton.Size = new System.Drawing.Size(25, 25);
                this.zoomInButton.TabIndex = 1;
                this.zoomInButton.Click += new System.EventHandler(zoomInButtonOnClick);
                this.zoomInButton.MouseHover += new System.EventHandler(zoomInButtonMouseHover);

                this.zoomOutButton.Image = this.GetCurrentImage(Common.Global.zoomOutInit);
                this.zoomOutButton.ImageAlign = ContentAlignment.MiddleCenter;
                this.zoomOutButton.Location = new System.Drawing.Point(75, 0);
                this.zoomOutButton.Name = "zoomOUT";
                this.zoomOutButton.Size = new System.Drawing.Size(25, 25);
                this.zoomOutButton.TabIndex = 2;
                this.zoomOutButton.Click += new System.EventHandler(zoomOutButtonOnClick);
                this.zoomOutButton.MouseHover += new System.EventHandler(zoomOutButtonMouseHover);

                this.resetButton.Image = this.GetCurrentImage(Common.Global.resetU);
                this.resetButton.ImageAlign = ContentAlignment.MiddleCenter;
                this.resetButton.Location = new System.Drawing.Point(100, 0);
                this.resetButton.Name = "zoomIN";
                this.resetButton.Size = new System.Drawing.Size(25, 25);
                this.resetButton.TabIndex = 3;
                this.resetButton.Click += new System.EventHandler(resetButtonOnClick);
                this.resetButton.MouseHover += new System.EventHandler(resetButtonMouseHover);

                this.chartViewer.Controls.Add(panButton);
                this.chartViewer.Controls.Add(areaZoomButton);
                this.chartViewer.Controls.Add(zoomInButton);
                this.chartViewer.Controls.Add(zoomOutButton);
                this.chartViewer.Controls.Add(resetButton);
                this.Controls.Add(this.chartViewer);

                if (oParentControl != null)
                {
                    oParentControl.Controls.Add(this);
                }

                this.Name = oData.sIdentifier;
                this.chartViewer.Visible = true;
            }
            catch (System.Exception)
            {
            }

            this.ResumeLayout(false);
            this.TimeInterval = 600;
            this.TimeArrayIndex = 61;
        }

        /// <summary>
        /// Overried method Release.
        /// </summary>
        public void Release()//IRelease Members
        {
            try
            {
                // Child controls and designer components are disposed only when the control is not
                // already disposed; the copy into a separate list lets disposal change Controls
                // without disturbing the loop.
                if (!this.IsDisposed)
                {
                    ArrayList freeList = new ArrayList(this.Controls);
                    if (this.components != null)
                        freeList.AddRange(this.components.Components);

                    foreach (System.Windows.Forms.Control C in freeList)
                    {
                        C.Dispose();
                    }
                }
                // References are cleared whether or not disposal ran.
                this.chartViewer = null;
                this.VToolTip = null;
                this.VToolTipStatic = null;

                if (oData != null)
                {
                    oData.Release();
                    oData = null;
                }

                // Unhooking OnValueReceived stops further async results from resizing or re-adding
                // a released control.
                if (this.oBaseAsync != null)
                {
                    this.oBaseAsync._EventOnAsyncResult -= new UserInterfaceBase.CBaseAsync.delOnAsyncResult(OnValueReceived);
                    this.oBaseAsync = null;
                }
            }
            catch (System.Exception ex)
            {
                CLog.AddToErrorLog(ex.Message, "[CEStripChartCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
    }
}
