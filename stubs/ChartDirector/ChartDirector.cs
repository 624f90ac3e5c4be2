// Stand-in for the commercial ChartDirector chart renderer: only the types and members the chart
// controls of IxmeMex call. makeImage() draws a blank bitmap of the chart's size holding its title,
// its texts and the values it was given written as text; axes keep their scale and labels so the
// zoom and pan code can read them back.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace ChartDirector
{
    /// <summary>
    /// Colour and alignment constants, and the licence registration.
    /// </summary>
    public class Chart
    {
        public const int Transparent = unchecked((int)0xff000000);
        public const int Bottom = 2;
        public const int Left = 4;
        public const int Top = 8;
        public const int TopLeft2 = 10;

        /// <summary>
        /// Accepts and ignores the code; no code is ever accepted, so every image is marked unlicensed.
        /// </summary>
        public static void setLicenseCode(string strCode)
        {
        }
    }

    /// <summary>
    /// A piece of text on a chart (title, axis title, free text, label style).
    /// </summary>
    public class TextBox
    {
        internal string sText;
        internal int iColor;
        internal int iX, iY, iAlignment, iHeight;
        internal double dFontAngle;

        internal TextBox(string strText, int iColorValue)
        {
            sText = strText;
            iColor = iColorValue;
        }

        public void setHeight(int iHeightValue) { iHeight = iHeightValue; }
        public void setFontAngle(double dAngle) { dFontAngle = dAngle; }
        public void setAlignment(int iAlign) { iAlignment = iAlign; }
        public void setPos(int x, int y) { iX = x; iY = y; }
        public void setBackground(int iColorValue, int iEdgeColor = -1, int iRaised = 0) { }
    }

    /// <summary>
    /// A legend; its keys are written on the image.
    /// </summary>
    public class LegendBox
    {
        internal List<string> lstKeys = new List<string>();

        public void setBackground(int iColorValue, int iEdgeColor = -1) { }

        public void addKey(int iPos, string strText, int iColor)
        {
            lstKeys.Add(strText);
        }
    }

    /// <summary>
    /// An axis: keeps its scale, labels and title so that they can be read back.
    /// </summary>
    public class Axis
    {
        private readonly XYChart _Chart;
        private readonly bool _bIsX;
        private bool _bScaleSet;
        private double _dMin, _dMax, _dTick;
        internal string[] astrLabels;
        internal string sTitle, sLabelFormat;
        internal int iLabelStep, iLabelGap;

        internal Axis(XYChart oChart, bool bIsX)
        {
            _Chart = oChart;
            _bIsX = bIsX;
        }

        public void setLinearScale(double dLow, double dHigh, double dTick)
        {
            _dMin = dLow; _dMax = dHigh; _dTick = dTick; _bScaleSet = true;
        }

        internal bool bScaleSet { get { return _bScaleSet; } }

        public void setLabelFormat(string strFormat) { sLabelFormat = strFormat; }

        public TextBox setLabels(string[] astrText)
        {
            astrLabels = astrText;
            return new TextBox(null, 0);
        }

        public TextBox setLabelStyle(string strFont, double dSize) { return new TextBox(null, 0); }
        public void setLabelStep(int iStep) { iLabelStep = iStep; }
        public void setLabelGap(int iGap) { iLabelGap = iGap; }
        public void setRounding(bool bRoundMin, bool bRoundMax) { }

        public TextBox setTitle(string strText, string strFont = null)
        {
            sTitle = strText;
            return new TextBox(strText, 0);
        }

        /// <summary>
        /// The label given to setLabels at that index, or null outside them.
        /// </summary>
        public string getLabel(double dIndex)
        {
            int i = (int)dIndex;
            return (astrLabels != null && i >= 0 && i < astrLabels.Length) ? astrLabels[i] : null;
        }

        /// <summary>
        /// The scale set on the axis; without one, the range of the data it shows.
        /// </summary>
        public double getMinValue() { return _bScaleSet ? _dMin : _Chart.DataRange(this, _bIsX)[0]; }
        public double getMaxValue() { return _bScaleSet ? _dMax : _Chart.DataRange(this, _bIsX)[1]; }
    }

    /// <summary>
    /// A data layer: its data sets, and the names of its points (bar layers).
    /// </summary>
    public class Layer
    {
        internal List<double[]> lstData = new List<double[]>();
        internal string[] astrNames;
        internal Axis oYAxis;

        public void setLineWidth(int iWidth) { }
        public void setXData(double dStart, double dEnd) { }
        public void addDataSet(double[] adData, int iColor) { lstData.Add(adData ?? new double[0]); }
        public void setUseYAxis(Axis oAxis) { oYAxis = oAxis; }
    }

    public class LineLayer : Layer
    {
    }

    public class BarLayer : Layer
    {
        public void setBarWidth(int iWidth) { }
        public TextBox setDataLabelStyle(string strFont, double dSize) { return new TextBox(null, 0); }
    }

    /// <summary>
    /// What every chart shares: size, title, free texts, and the image built from them.
    /// </summary>
    public abstract class BaseChart
    {
        private const int _ciCellPadding = 8;
        private const int _ciLineHeight = 14;

        protected int m_iWidth, m_iHeight;
        protected TextBox m_oTitle;
        protected List<TextBox> m_lstTexts = new List<TextBox>();

        protected BaseChart(int iWidth, int iHeight)
        {
            m_iWidth = Math.Max(1, iWidth);
            m_iHeight = Math.Max(1, iHeight);
        }

        public TextBox addTitle(string strText, string strFont, double dSize, int iColor, int iBgColor)
        {
            m_oTitle = new TextBox(strText, iColor);
            return m_oTitle;
        }

        public TextBox addText(int x, int y, string strText, string strFont, double dSize, int iColor, int iAlignment)
        {
            TextBox oText = new TextBox(strText, iColor);
            oText.setPos(x, y);
            oText.setAlignment(iAlignment);
            m_lstTexts.Add(oText);
            return oText;
        }

        /// <summary>
        /// The lines written under the title (scale, legend, texts).
        /// </summary>
        protected abstract List<string> GetTextLines();

        /// <summary>
        /// The values written after the lines, one cell each.
        /// </summary>
        protected abstract List<string> GetValues();

        /// <summary>
        /// Places the title, the lines and one cell per value, left to right and wrapping.
        /// </summary>
        private List<KeyValuePair<RectangleF, string>> Layout(Graphics g, Font oFont, out List<string> lstValues)
        {
            List<KeyValuePair<RectangleF, string>> lstCells = new List<KeyValuePair<RectangleF, string>>();
            float y = 4;
            if (m_oTitle != null && !string.IsNullOrEmpty(m_oTitle.sText))
            {
                lstCells.Add(new KeyValuePair<RectangleF, string>(new RectangleF(4, y, m_iWidth - 8, _ciLineHeight), m_oTitle.sText));
                y += Math.Max(_ciLineHeight, m_oTitle.iHeight);
            }
            foreach (string strLine in GetTextLines())
            {
                lstCells.Add(new KeyValuePair<RectangleF, string>(new RectangleF(4, y, m_iWidth - 8, _ciLineHeight), strLine));
                y += _ciLineHeight;
            }
            int iFirstValue = lstCells.Count;
            lstValues = GetValues();
            float x = 4;
            foreach (string strValue in lstValues)
            {
                float w = g.MeasureString(strValue, oFont).Width + _ciCellPadding;
                if (x + w > m_iWidth && x > 4)
                {
                    x = 4;
                    y += _ciLineHeight;
                }
                lstCells.Add(new KeyValuePair<RectangleF, string>(new RectangleF(x, y, w, _ciLineHeight), strValue));
                x += w;
            }
            return lstCells;
        }

        /// <summary>
        /// A blank bitmap of the chart's size with the title, texts and values written on it.
        /// </summary>
        public Image makeImage()
        {
            Bitmap oImage = new Bitmap(m_iWidth, m_iHeight);
            using (Graphics g = Graphics.FromImage(oImage))
            using (Font oFont = new Font(FontFamily.GenericSansSerif, 8f))
            {
                g.Clear(Color.White);
                List<string> lstValues;
                List<KeyValuePair<RectangleF, string>> lstCells = Layout(g, oFont, out lstValues);
                for (int i = 0; i < lstCells.Count; i++)
                {
                    // The title is centred at the top, as the renderer places a chart's title.
                    bool bTitle = i == 0 && m_oTitle != null && !string.IsNullOrEmpty(m_oTitle.sText);
                    g.DrawString(lstCells[i].Value, oFont, Brushes.Black, lstCells[i].Key, new StringFormat { Alignment = bTitle ? StringAlignment.Center : StringAlignment.Near });
                }
                g.DrawString("(unlicensed)", oFont, Brushes.Gray, 4, m_iHeight - _ciLineHeight);
            }
            return oImage;
        }

        /// <summary>
        /// One area per value cell of the image, the value put in for {value} in the attributes.
        /// </summary>
        public string getHTMLImageMap(string strUrl, string strQuery, string strExtraAttr)
        {
            StringBuilder sbMap = new StringBuilder();
            using (Bitmap oBitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(oBitmap))
            using (Font oFont = new Font(FontFamily.GenericSansSerif, 8f))
            {
                List<string> lstValues;
                List<KeyValuePair<RectangleF, string>> lstCells = Layout(g, oFont, out lstValues);
                string strHref = string.IsNullOrEmpty(strQuery) ? strUrl : strUrl + "?" + strQuery;
                for (int i = lstCells.Count - lstValues.Count; i < lstCells.Count; i++)
                {
                    RectangleF r = lstCells[i].Key;
                    sbMap.AppendFormat("<area shape=\"rect\" coords=\"{0},{1},{2},{3}\" href=\"{4}\" {5}>\n",
                        (int)r.Left, (int)r.Top, (int)r.Right, (int)r.Bottom, strHref,
                        (strExtraAttr ?? string.Empty).Replace("{value}", lstCells[i].Value));
                }
            }
            return sbMap.ToString();
        }

        internal static string Format(double dValue)
        {
            return dValue.ToString("G6");
        }
    }

    /// <summary>
    /// A chart with x and y axes and line or bar layers.
    /// </summary>
    public class XYChart : BaseChart
    {
        private readonly Axis _XAxis, _YAxis;
        private readonly List<Axis> _lstExtraAxes = new List<Axis>();
        private readonly List<Layer> _lstLayers = new List<Layer>();
        private readonly List<LegendBox> _lstLegends = new List<LegendBox>();
        private bool _bSwapXY;

        public XYChart(int iWidth, int iHeight, int iBgColor, int iEdgeColor, int iRaised)
            : base(iWidth, iHeight)
        {
            _XAxis = new Axis(this, true);
            _YAxis = new Axis(this, false);
        }

        public LegendBox addLegend(int x, int y, bool bVertical, string strFont, double dSize)
        {
            LegendBox oLegend = new LegendBox();
            _lstLegends.Add(oLegend);
            return oLegend;
        }

        public void setPlotArea(int x, int y, int iWidth, int iHeight, int iBgColor, int iAltBgColor, int iEdgeColor, int iGridColor) { }
        public Axis xAxis() { return _XAxis; }
        public Axis yAxis() { return _YAxis; }

        public Axis addAxis(int iAlignment, int iOffset)
        {
            Axis oAxis = new Axis(this, false);
            _lstExtraAxes.Add(oAxis);
            return oAxis;
        }

        public LineLayer addLineLayer()
        {
            LineLayer oLayer = new LineLayer();
            _lstLayers.Add(oLayer);
            return oLayer;
        }

        public LineLayer addLineLayer(double[] adData, int iColor)
        {
            LineLayer oLayer = addLineLayer();
            oLayer.addDataSet(adData, iColor);
            return oLayer;
        }

        public BarLayer addBarLayer3(double[] adData, int[] aiColors, string[] astrNames)
        {
            BarLayer oLayer = new BarLayer();
            oLayer.addDataSet(adData, 0);
            oLayer.astrNames = astrNames;
            _lstLayers.Add(oLayer);
            return oLayer;
        }

        public void setClipping(int iMargin) { }
        public void swapXY() { _bSwapXY = true; }
        public void addExtraField(string[] astrTexts) { }

        /// <summary>
        /// The range of the data an axis shows: for the x axis the point indices, for a y axis the
        /// values of the layers drawn against it (the main y axis takes the layers without one).
        /// </summary>
        internal double[] DataRange(Axis oAxis, bool bIsX)
        {
            double dMin = double.MaxValue, dMax = double.MinValue;
            foreach (Layer oLayer in _lstLayers)
            {
                foreach (double[] adData in oLayer.lstData)
                {
                    if (bIsX)
                    {
                        if (adData.Length > 0) { dMin = Math.Min(dMin, 0); dMax = Math.Max(dMax, adData.Length - 1); }
                    }
                    else if ((oLayer.oYAxis ?? _YAxis) == oAxis)
                    {
                        foreach (double d in adData) { dMin = Math.Min(dMin, d); dMax = Math.Max(dMax, d); }
                    }
                }
            }
            return dMin > dMax ? new double[] { 0, 0 } : new double[] { dMin, dMax };
        }

        protected override List<string> GetTextLines()
        {
            List<string> lstLines = new List<string>();
            Axis oValueAxis = _YAxis;
            lstLines.Add((_bSwapXY ? "x: " : "y: ") + Format(oValueAxis.getMinValue()) + " .. " + Format(oValueAxis.getMaxValue())
                + (oValueAxis.sTitle != null ? " " + oValueAxis.sTitle : string.Empty));
            if (_XAxis.bScaleSet && !_bSwapXY)
            {
                lstLines.Add("x: " + Format(_XAxis.getMinValue()) + " .. " + Format(_XAxis.getMaxValue())
                    + (_XAxis.sTitle != null ? " " + _XAxis.sTitle : string.Empty));
            }
            foreach (Axis oAxis in _lstExtraAxes)
            {
                lstLines.Add("y: " + Format(oAxis.getMinValue()) + " .. " + Format(oAxis.getMaxValue())
                    + (oAxis.sTitle != null ? " " + oAxis.sTitle : string.Empty));
            }
            foreach (LegendBox oLegend in _lstLegends)
            {
                if (oLegend.lstKeys.Count > 0)
                    lstLines.Add(string.Join(", ", oLegend.lstKeys.ToArray()));
            }
            return lstLines;
        }

        protected override List<string> GetValues()
        {
            List<string> lstValues = new List<string>();
            foreach (Layer oLayer in _lstLayers)
            {
                foreach (double[] adData in oLayer.lstData)
                {
                    for (int i = 0; i < adData.Length; i++)
                    {
                        string strName = (oLayer.astrNames != null && i < oLayer.astrNames.Length) ? oLayer.astrNames[i] + ": " : string.Empty;
                        lstValues.Add(strName + Format(adData[i]));
                    }
                }
            }
            return lstValues;
        }
    }

    /// <summary>
    /// A gauge: scale, zones, pointers and free texts.
    /// </summary>
    public class AngularMeter : BaseChart
    {
        private double _dMin, _dMax;
        private readonly List<double> _lstPointers = new List<double>();
        private readonly List<string> _lstZones = new List<string>();

        public AngularMeter(int iWidth, int iHeight, int iBgColor, int iEdgeColor, int iRaised)
            : base(iWidth, iHeight)
        {
        }

        public void setMeter(int cx, int cy, int iRadius, double dStartAngle, double dEndAngle) { }
        public TextBox setLabelStyle(string strFont, double dSize) { return new TextBox(null, 0); }
        public void setLabelFormat(string strFormat) { }

        public void setScale(double dLow, double dHigh, double dMajor, double dMinor, double dMicro)
        {
            _dMin = dLow;
            _dMax = dHigh;
        }

        public void addPointer(double dValue, int iFillColor, int iEdgeColor) { _lstPointers.Add(dValue); }

        public void addZone(double dFrom, double dTo, int iColor)
        {
            _lstZones.Add(Format(dFrom) + " .. " + Format(dTo));
        }

        protected override List<string> GetTextLines()
        {
            List<string> lstLines = new List<string>();
            lstLines.Add("scale: " + Format(_dMin) + " .. " + Format(_dMax));
            if (_lstZones.Count > 0)
                lstLines.Add("zones: " + string.Join(", ", _lstZones.ToArray()));
            foreach (TextBox oText in m_lstTexts)
                lstLines.Add(oText.sText);
            return lstLines;
        }

        protected override List<string> GetValues()
        {
            return _lstPointers.ConvertAll(new Converter<double, string>(Format));
        }
    }

    /// <summary>
    /// A picture box that shows a chart image at its size; ImageMap holds the image map of its
    /// areas.
    /// </summary>
    public class WinChartViewer : PictureBox
    {
        public new Image Image
        {
            get { return base.Image; }
            set
            {
                base.Image = value;
                if (value != null)
                {
                    Size = value.Size;
                }
            }
        }

        public string ImageMap { get; set; }
    }
}
