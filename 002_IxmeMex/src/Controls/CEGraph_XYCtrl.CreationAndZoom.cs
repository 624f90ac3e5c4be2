using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ChartDirector;
using Logger;

namespace IxmeMex.Controls
{
    /// <summary>
    /// Construction and area-zoom drag of the XY waveform graph.
    /// </summary>
    public partial class CEGraph_XYCtrl
    {
        /// <summary>
        /// Line colours of waveforms whose colour is not (yet) known.
        /// </summary>
        private static readonly int[] DefaultColours = { LAYER_COLOUR, 0x008000, 0x0000ff, 0xff8000, 0x800080, 0x008080 };

        /// <summary>
        /// oEdata is a point variable of a waveform: its parent is the CEWaveForm_XY whose X values
        /// arrived, the waveform's parent the CEGraph with all waveforms.
        /// </summary>
        public CEGraph_XYCtrl(CEData oEdata, string sParentMenu)
        {
            VToolTip = new ToolTipManager();
            VToolTipStatic = new ToolTipManager();
            oBaseAsync = new UserInterfaceBase.CBaseAsync(this);
            oData = oEdata;
            sParentIdentifier = sParentMenu;
            oData.oBaseAsync = oBaseAsync;
            oBaseAsync._EventOnAsyncResult += new UserInterfaceBase.CBaseAsync.delOnAsyncResult(OnValueReceived);
            bRearranged = false;

            cXYChart = new XYChart(CHARTWIDTH, CHARTHEIGHT, LIGHT_SILVER, EDGE_COLOUR, -1);
            CEData oGraph = oEdata.oParent != null ? oEdata.oParent.oParent : null;
            nWaveformCount = oGraph != null ? oGraph.oMenuChildCollection.Count : 0;
            // One colour per waveform, in the order the graph holds them.
            colorArray = new int[nWaveformCount];
            int iWave = 0;
            for (int i = 0; i < nWaveformCount; i++)
            {
                CEWaveForm_XY oWaveForm = oGraph.oMenuChildCollection[i] as CEWaveForm_XY;
                if (oWaveForm == null)
                {
                    continue;
                }
                int iColour;
                if (!int.TryParse(oWaveForm.sLineColor, out iColour))
                {
                    iColour = DefaultColours[iWave % DefaultColours.Length];
                }
                colorArray[iWave++] = iColour;
            }
            for (; iWave < nWaveformCount; iWave++)
            {
                colorArray[iWave] = DefaultColours[iWave % DefaultColours.Length];
            }

            initialXValuesList = oEdata.oParent is CEWaveForm_XY ? ((CEWaveForm_XY)oEdata.oParent).xValueList : null;
            iAllXvalueCount = initialXValuesList != null ? initialXValuesList.Count : 0;
            xAxisAllValues = new object[iAllXvalueCount];

            this.Size = new Size(CHARTWIDTH, CHARTHEIGHT);
            InitializeComponent();
        }

        /// <summary>
        /// Starts the area-zoom rectangle at the pressed point; move draws it, up zooms to it.
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    startX = e.X;
                    startY = e.Y;
                    _rec = new Rectangle(e.X, e.Y, 0, 0);
                    chartViewer.MouseMove -= new MouseEventHandler(OnMouseMove);
                    chartViewer.MouseUp -= new MouseEventHandler(OnMouseUp);
                    chartViewer.Paint -= new PaintEventHandler(OnPaint);
                    chartViewer.MouseMove += new MouseEventHandler(OnMouseMove);
                    chartViewer.MouseUp += new MouseEventHandler(OnMouseUp);
                    chartViewer.Paint += new PaintEventHandler(OnPaint);
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.Message, "[CEGraph_XYCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// Stretches the rectangle between the pressed point and the pointer.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && chartViewer != null)
            {
                _rec = new Rectangle(Math.Min(startX, e.X), Math.Min(startY, e.Y), Math.Abs(e.X - startX), Math.Abs(e.Y - startY));
                chartViewer.Invalidate();
            }
        }
    }
}
