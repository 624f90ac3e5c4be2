/*
 * Draws a horizontal bar chart with one bar per source of a chart, and rebuilds it each time one
 * source's reading arrives. The constructor hooks OnValueReceived to the result event of a
 * CBaseAsync that it also hands to its data object. It binds the control, through a static weak
 * table, to one keyed list of readings shared by every control made for the same grandparent.
 * OnValueReceived stores the reading. Once the list holds one reading per source, it fills the
 * value, colour and label arrays, draws the bars and swaps the axes; it then shows the image and
 * lays the control out again in its host. Release disposes the children, releases the data object
 * and unhooks the handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ChartDirector;
using VelledexCollectionLayer;
using RenderingEngine;
using UserInterfaceBase;
using Logger;
using Common;

namespace IxmeMex.Controls
{
    public class CE_hBarChartCtrl : CBaseControl, IRelease
    {
        /// <summary>
        /// CHARTWIDTH and CHARTHEIGHT give the image size in pixels passed to XYChart, and
        /// CHARTPLOTHEIGHT the plot area height; the plot area's top-left corner is (plot_START_X,
        /// PLOT_START_Y).
        /// </summary>
        public const int CHARTWIDTH = 765;
        public const int CHARTPLOTWIDTH = 645;
        public const int CHARTHEIGHT = 400;
        public const int CHARTPLOTHEIGHT = 300;
        public const int LIGHT_SILVER = 0x00EEEEEE; // A light silver color
        /// <summary>
        /// Colours are ChartDirector 0xRRGGBB values whose top byte is zero, which ChartDirector
        /// draws as fully opaque.
        /// </summary>
        public const int GRID_LINE_COLOUR = 0x00DADADA;
        public const int METALLIC_BLUE = 0x009999ff;
        public const int VELLEDEX_BLUE = 0x001B3C79;
        public const int WHITE = 0x00FFFFFF;
        public const int BLACK = 0;
        public const int EDGE_COLOUR = 0x00505050;
        public const int PLOT_START_Y = 60;
        public const int plot_START_X = 70;
        public const int PEN_COLOUR = 0x00000066;
        public const int LAYER_COLOUR = 0x00FF0001;
        private ToolTipManager VToolTip;
        private ToolTipManager VToolTipStatic;
        /// <summary>
        /// Child viewer that displays the rendered image; once Release sets it to null,
        /// OnValueReceived still builds charts but shows none of them.
        /// </summary>
        ChartDirector.WinChartViewer chartViewer;
        private string sParent;
        /// <summary>
        /// data, colourArray and xLabels are parallel arrays of length nSourceCount holding each
        /// bar's value, colour and label; every complete redraw rewrites them in place.
        /// </summary>
        double[] data; 
        int[] colourArray;
        string[] xLabels;
       
       
        /// <summary>
        /// Stored on oData as well, so async results raised for that data object come back to
        /// OnValueReceived.
        /// </summary>
        public CBaseAsync oBaseAsync = null;
        public CEData oData = null;
        protected bool bRearranged = false;
        /// <summary>
        /// The readings of the chart's sources, shared by the controls of all its sources (each
        /// source's variable has its own control) and kept per chart.
        /// </summary>
        static ConditionalWeakTable<CEData, CKeyedList> chartDataValues = new ConditionalWeakTable<CEData, CKeyedList>();
        /// <summary>
        /// This control's handle on the chart's shared list, keyed by the identifier of the data's
        /// parent, with one latest reading per source in the order the sources first reported.
        /// </summary>
        CKeyedList dataValues = null;
        /// <summary>
        /// Number of bars. It stays 0 without a grandparent, and then no bars are drawn, because
        /// after a reading the list count is at least 1 and never equals 0.
        /// </summary>
        public int nSourceCount = 0;
       

        /// <summary>
        /// Replaced by a new chart on every successful result.
        /// </summary>
        private XYChart cXYChart = null;


        private Container components = null;

        /// <summary>
        /// Expects oEdata and its parent to be non-null; the grandparent may be null, and its
        /// children, read as CESource, decide how many bars there are.
        /// </summary>
        public CE_hBarChartCtrl(CEData oEdata, string sParentMenu)
        {
            VToolTip = new ToolTipManager();
            VToolTipStatic = new ToolTipManager();

            oBaseAsync = new CBaseAsync(this);
            oData = oEdata;
            sParentIdentifier = sParentMenu;
            oBaseAsync._EventOnAsyncResult += this.OnValueReceived;
            oData.oBaseAsync = oBaseAsync;
            bRearranged = false;
                              
            if (oEdata.oParent.oParent != null)
            {
                nSourceCount = oEdata.oParent.oParent.oMenuChildCollection.Count;
            }

            // The arrays are sized to the source count, so slot i belongs to child i of the
            // grandparent collection; the keyed list is the chart's, which the controls of its
            // other sources fill too.
            dataValues = oEdata.oParent.oParent != null ? chartDataValues.GetOrCreateValue(oEdata.oParent.oParent) : new CKeyedList();
            data = new double[nSourceCount];
            colourArray = new int[nSourceCount];
            xLabels = new string[nSourceCount];

            // Sets the ChartDirector licence code before the viewer and any chart are created.
            Chart.setLicenseCode("YOUR-CHARTDIRECTOR-LICENSE-CODE");
            InitializeComponent();

        }

        #region private methods
        /// <summary>
        /// clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        /// <returns></returns>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit dispose, not when called from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region public methods

        /// <summary>
        /// Returns the Parent or the container of this given user control. 
        /// </summary>
        public string sParentIdentifier
        {
            get { return sParent; }
            set { sParent = value; }
        }
        /// <summary>
        /// Data changed on the controller will be populated from here to subscribed Labels.
        /// </summary>
        /// <param name="oUpdatedObject"></param>        
        public void OnValueReceived(Object oUpdatedObject, bool bSuccess)
        {
            try
            {
                if (bSuccess)
                {
                    this.SuspendLayout();
                    CEData oUpdatedData = (CEData)oUpdatedObject;

                    //Creating the Chart
                    cXYChart = new XYChart(CHARTWIDTH, CHARTHEIGHT, LIGHT_SILVER, EDGE_COLOUR, -1);
                    string sLegendName = string.Empty;

                    if (oUpdatedData.oParent.oParent != null)
                    {
                        sLegendName = oUpdatedData.oParent.oParent.sLabel;
                    }
                   
                    //Add a title to the chart
                    cXYChart.addTitle(sLegendName, "Arial Bold", 12, WHITE, VELLEDEX_BLUE);

                    //Add a legend box at position (50, 20) using the 8-pt Arial Bold font 
                    cXYChart.addLegend(50, 20, false, "Arial Bold", 8).setBackground(Chart.Transparent);
                    
                    // Plot area is 665 pixels wide and 300 pixels high at location (70, 60). 
                    // The background is white (ffffff). The grid lines are light grey (dadada).                       
                    cXYChart.setPlotArea(plot_START_X, PLOT_START_Y, 665, CHARTPLOTHEIGHT, WHITE, -1, -1, GRID_LINE_COLOUR);

                 
                    // Only a source's first reading is added here; later readings for the same
                    // identifier go through the replace step below.
                    if (!dataValues.Contains(oUpdatedData.oParent.sIdentifier))
                    {
                        dataValues.Add(oUpdatedData.oParent.sIdentifier, oUpdatedData.sValue);
                    }
                    // Bars appear only when the list holds one entry per source; with three
                    // sources, the first two results give an empty plot and the third draws all
                    // three bars.
                    if (dataValues.Count == nSourceCount)
                    {
                        double dMaxValue/*YAXIS*/ = 0.0;
                        double dMinValue/*YAXIS*/ = 0.0;

                        // The value range comes from the first child of the data's parent, read as
                        // a CEAxis.
                        dMaxValue = Convert.ToDouble(((CEAxis)oUpdatedData.oParent.oMenuChildCollection[0]).sMaxValue);
                        dMinValue = Convert.ToDouble(((CEAxis)oUpdatedData.oParent.oMenuChildCollection[0]).sMinValue);
                        // The format-and-parse round trip rounds to two decimals; for example,
                        // 99.996 becomes "100.00" and then 100.
                        dMaxValue = double.Parse(dMaxValue.ToString("#0.00"));
                        dMinValue = double.Parse(dMinValue.ToString("#0.00"));

                        // The tick step is a tenth of the range, so the axis has ten intervals;
                        // for example, a range of 0 to 50 gives a tick every 5.
                        cXYChart.yAxis().setLinearScale(dMinValue, dMaxValue, (dMaxValue - dMinValue) / 10);

                        string sLabel = ((CEAxis)oUpdatedData.oParent.oMenuChildCollection[0]).sLabel;
                        cXYChart.yAxis().setTitle(sLabel);

                        int nIndex=0;
                        // A differing stored value is replaced at the same index with RemoveAt and
                        // Insert, so the bar order does not change.
                        if (!Equals(dataValues.GetValue(oUpdatedData.oParent.sIdentifier), oUpdatedData.sValue))
                        {
                            nIndex = dataValues.IndexOf(oUpdatedData.oParent.sIdentifier);
                            dataValues.RemoveAt(nIndex);
                            dataValues.Insert(nIndex, oUpdatedData.oParent.sIdentifier, oUpdatedData.sValue);
                        }

                        
                        // The count equals nSourceCount here, so every slot is filled. sLineColor
                        // must parse as a decimal integer; otherwise Convert.ToInt32 throws and
                        // the redraw is abandoned and logged.
                        for (int i = 0; i < dataValues.Count; i++)
                        {
                           
                            data.SetValue(Convert.ToDouble(dataValues[i]),i);
                            string colourValue = ((CESource)oUpdatedData.oParent.oParent.oMenuChildCollection[i]).sLineColor;
                            int iColour = Convert.ToInt32(colourValue);
                            colourArray.SetValue(iColour,i);
                            string sSourceLabel = ((CESource)oUpdatedData.oParent.oParent.oMenuChildCollection[i]).sLabel;
                            xLabels.SetValue(sSourceLabel, i);
                            
                        }

                        // Add a bar layer using the given data and colours, and draw the
                        // bar labels using 7 pts Arial Bold font.
                       
                        BarLayer layer = cXYChart.addBarLayer3(data,colourArray,xLabels);
                        // Each bar is 40 pixels thick, and the category labels are tilted 20
                        // degrees.
                        layer.setBarWidth(40);
                        cXYChart.xAxis().setLabels(xLabels).setFontAngle(20);
                        cXYChart.setClipping(1);
                        ChartDirector.TextBox dataLabel = layer.setDataLabelStyle("Arial Bold", 7);
                        dataLabel.setPos(45,0);
                        // Data labels get a white fill, a transparent edge and no raised effect.
                        dataLabel.setBackground(WHITE, Chart.Transparent, 0);

                        // Swapping the axes turns the vertical bars horizontal, so the source
                        // labels run down the side and the value scale runs along the bottom.
                        cXYChart.swapXY();
                    }
                    if (chartViewer != null)
                    {
                        chartViewer.Image = cXYChart.makeImage();
                        // The image map makes each bar a hot spot whose title attribute shows its
                        // value as a tooltip.
                        chartViewer.ImageMap = cXYChart.getHTMLImageMap("clickable", "", "title='   {value} '");
                    }
                    // When there is a great-grandparent, its control hosts this chart;
                    // CRenderControls computes the chart's size and position from the grandparent,
                    // and the host is resized to the render object's parent size.
                    if (this.oData.oParent.oParent.oParent != null)
                    {
                        Control parentControl = this.oData.oParent.oParent.oParent.GetControl();
                        CRenderControls oCreateControl = new CRenderControls(parentControl.Size);

                        CRenderObject oRetVal = oCreateControl.InitCreateControls(this.oData.oParent.oParent);
                        if (oRetVal != null)
                        {
                            this.Size = new Size(oRetVal.Size.Width, oRetVal.Size.Height);
                            this.Location = new Point(oRetVal.Position.X, oRetVal.Position.Y);
                            parentControl.Size = new Size(oRetVal.oParent.Size.Width, oRetVal.oParent.Size.Height);

                        }
                        this.ResumeLayout(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the class and method name and not rethrown.
                CLog.AddToErrorLog(ex.Message, "[CE_hBarChartCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chartViewer = new WinChartViewer();
            this.SuspendLayout();

            Control mParentControl = (oData.oParent.oParent != null && oData.oParent.oParent.oParent != null) ? oData.oParent.oParent.oParent.GetControl() : null;

            chartViewer.Visible = false;

            if (mParentControl != null)
                mParentControl.Controls.Add(this);

            this.Name = oData.sIdentifier;

            chartViewer.Visible = true;

            this.Controls.Add(chartViewer);

            this.ResumeLayout(false);
        }
        #endregion
        #endregion
        #region IRelease Members
        /// <summary>
        /// Clean up any resources being used by the bar chart control.
        /// </summary>
        public void Release()
        {
            // Can be called whether or not the control is already disposed; the references are
            // dropped in either case.
            try
            {
                if (!this.IsDisposed)
                {
                    // The children are copied out first because disposing a child control removes
                    // it from Controls, which would change the collection during the loop.
                    ArrayList oControls = new ArrayList(this.Controls);
                    if (components != null)
                        oControls.AddRange(components.Components);

                    foreach (Control c in oControls)
                        c.Dispose();
                }
                chartViewer = null;
                VToolTip = null;
                VToolTipStatic = null;
                if (oData != null)
                {
                    oData.Release();
                    oData = null;
                }
                if (oBaseAsync != null)
                {
                    // Unhooking stops later async results from reaching this released control.
                    oBaseAsync._EventOnAsyncResult -= this.OnValueReceived;
                    this.oBaseAsync = null;
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.Message, "[CE_hBarChartCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        #endregion

    }
}
