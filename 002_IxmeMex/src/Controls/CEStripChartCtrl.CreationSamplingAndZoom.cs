namespace IxmeMex.Controls
{
    using ChartDirector;
    using Logger;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using UserInterfaceBase;
    using VelledexCollectionLayer;

    /// <summary>
    /// Construction, sampling timer and area-zoom drag of the strip chart.
    /// </summary>
    public partial class CEStripChartCtrl
    {
        #region Constructor
        /// <summary>
        /// oEdata is the strip-chart variable: its parent is the source, the source's parent the
        /// CEChartStrip whose children are all the sources. The view starts with ten minutes of
        /// one-second samples, labelled every minute from now.
        /// </summary>
        public CEStripChartCtrl(CEData oEdata, string sParentMenu)
        {
            VToolTip = new ToolTipManager();
            VToolTipStatic = new ToolTipManager();
            oBaseAsync = new CBaseAsync(this);
            oData = oEdata;
            sParentIdentifier = sParentMenu;
            oData.oBaseAsync = oBaseAsync;
            oBaseAsync._EventOnAsyncResult += new CBaseAsync.delOnAsyncResult(OnValueReceived);
            oBaseAsync._EventOnAsyncResult += new CBaseAsync.delOnAsyncResult(StartSampling);
            bRearranged = false;

            nSourceCount = (oEdata.oParent != null && oEdata.oParent.oParent != null) ? oEdata.oParent.oParent.oMenuChildCollection.Count : 0;
            // Shared by the controls of all sources of a chart, so the first drawn sample finds
            // the first value of every source.
            zeroCountValues = (oEdata.oParent != null && oEdata.oParent.oParent != null) ? chartZeroCountValues.GetOrCreateValue(oEdata.oParent.oParent) : new CKeyedList();
            Count = -1;
            TotalCount = 0;
            AllSources = new ArrayList();
            data = new object[TEN_MIN_TIME];
            colourArray = new int[nSourceCount];
            legendLabel = new string[nSourceCount];
            LeftYAxis = new Axis[nSourceCount];
            MultiYMinValues = new double[nSourceCount];
            MultiYMaxValues = new double[nSourceCount];
            MultiYMinValBkUp = new double[nSourceCount];
            MultiYMaxValBkUp = new double[nSourceCount];
            MultiYUnits = new string[nSourceCount];

            iFirstViewInterval = TEN_MIN_TIME;
            iViewInterval = iFirstViewInterval;
            iLabelStep = ONE_MIN_TIME;
            ilabelGap = 2;
            plot_START_X = 75;
            plot_Width = CHARTPLOTWIDTH;
            TempMin = DateTime.Now.ToString("HH:mm:ss");
            TimeArray = XValue();

            stripChartTimer = new System.Windows.Forms.Timer();
            stripChartTimer.Interval = 1000;
            stripChartTimer.Tick += new EventHandler(stripChartTimer_Tick);
            this.Disposed += new EventHandler(StopSampling);

            this.Size = new Size(CHARTWIDTH, CHARTHEIGHT);
            InitializeComponent();
        }
        #endregion

        #region Sampling
        /// <summary>
        /// The timer samples the variable's value once a second and redraws. It starts with the
        /// first value, after OnValueReceived has taken the axis range and the size.
        /// </summary>
        private void StartSampling(object oUpdatedObject, bool bSuccess)
        {
            if (bSuccess && stripChartTimer != null && !stripChartTimer.Enabled && !this.IsDisposed)
            {
                stripChartTimer.Start();
            }
        }

        private void StopSampling(object sender, EventArgs e)
        {
            if (stripChartTimer != null)
            {
                stripChartTimer.Stop();
                stripChartTimer.Dispose();
            }
        }
        #endregion

        #region Area zoom
        /// <summary>
        /// Starts the area-zoom rectangle at the pressed point; move draws it, up zooms to it.
        /// </summary>
        private void chartViewer_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    startX = e.X;
                    startY = e.Y;
                    _rec = new Rectangle(e.X, e.Y, 0, 0);
                    chartViewer.MouseMove -= new MouseEventHandler(chartViewer_MouseMove);
                    chartViewer.MouseUp -= new MouseEventHandler(chartViewer_MouseUp);
                    chartViewer.Paint -= new PaintEventHandler(chartViewer_Paint);
                    chartViewer.MouseMove += new MouseEventHandler(chartViewer_MouseMove);
                    chartViewer.MouseUp += new MouseEventHandler(chartViewer_MouseUp);
                    chartViewer.Paint += new PaintEventHandler(chartViewer_Paint);
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.Message, "[CEStripChartCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// Stretches the rectangle between the pressed point and the pointer.
        /// </summary>
        private void chartViewer_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && chartViewer != null)
            {
                _rec = new Rectangle(Math.Min(startX, e.X), Math.Min(startY, e.Y), Math.Abs(e.X - startX), Math.Abs(e.Y - startY));
                chartViewer.Invalidate();
            }
        }
        #endregion
    }
}
