/*
 * Draws an XY line chart with ChartDirector for a graph whose waveform and X values arrive one at
 * a time through OnValueReceived, the handler that Release detaches from oBaseAsync. Each incoming
 * value is filed either as a Y point of a waveform in waveFormData or as an X value in
 * xAxisIdValues. A waveform's line layer is added once it holds iAllXvalueCount points, and the
 * image is shown once the last waveform is complete and bAllLayerShown is set. Much of this state
 * is static and so shared by every instance: waveFormData, the X id tables, the Y bounds and the
 * first-time flags. Zoom in, zoom out, reset, area zoom (drag a rectangle) and pan (drag) change
 * the stored axis bounds and rebuild the chart from the kept visibleYPts arrays, each repeating
 * the same title, plot-area, legend, axis and layer steps.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

using ChartDirector;
using SydaTec.DDSDK1Manager;

using Logger;
using Common;
using RenderingEngine;
using VelledexCollectionLayer;

namespace IxmeMex.Controls
{
	/// <summary>
	/// Summary description for CEGraph_XYCtrl.
	/// </summary>
	public partial class CEGraph_XYCtrl : UserInterfaceBase.CBaseControl, UserInterfaceBase.IRelease
	{
		/// <summary>
		/// These two fields are only cleared in Release; nothing in this class sets or shows them.
		/// </summary>
		private ToolTipManager VToolTip;
		private ToolTipManager VToolTipStatic;

		/// <summary>
		/// Chart image size in pixels. Every rebuild passes CHARTWIDTH-100 = 665 as the plot-area
		/// width and CHARTPLOTHEIGHT = 300 as its height.
		/// </summary>
		public const int CHARTWIDTH = 765;
		public const int CHARTPLOTWIDTH = CHARTWIDTH - plot_START_X - 50;
		public const int CHARTHEIGHT = 400;
		public const int CHARTPLOTHEIGHT = CHARTHEIGHT - 100;
		protected bool bRearranged;
		
		/// <summary>
		/// Colours are 0xRRGGBB integers, the form ChartDirector takes for fills, edges and text.
		/// </summary>
		public const int LIGHT_SILVER = 0xEEEEEE; 
		public const int GRID_LINE_COLOUR = 0xdadada;
		public const int METALLIC_BLUE = 0x9999ff;
		public const int VELLEDEX_BLUE = 0x1b3c79;
		public const int WHITE = 0xffffff;
		public const int EDGE_COLOUR = 0x505050;
		/// <summary>
		/// Top-left corner of the plot area inside the chart image. OnMouseUp also uses these
		/// values to turn mouse pixels into axis steps.
		/// </summary>
		public const int PLOT_START_Y = 55;
		public const int plot_START_X = 70;

		public const int PEN_COLOUR = 0x66;
		public const int LAYER_COLOUR = 0xff0001;
		/// <summary>
		/// Fraction of the visible range that a zoom-in removes, half from each end. Zoom out
		/// divides the range by 1 - 0.3, so one zoom out exactly undoes one zoom in.
		/// </summary>
		public const double ZOOM_IN_OUT_PERCENT = 0.3;

		private ChartDirector.WinChartViewer chartViewer;
		private string sParent;
		public ChartDirector.XYChart cXYChart;
		public UserInterfaceBase.CBaseAsync oBaseAsync;
		public CEData oData;
		
		/// <summary>
		/// Once set, these first-time flags stay set for every instance, because they are static
		/// and nothing here clears them. bFirstX gates building the X id table, bFirstY gates
		/// reading the Y axis definition, and bInitialXValue gates recording the reset X bounds.
		/// </summary>
		private static bool bFirstX=false;
		private static bool bFirstY=false;
		private static bool bInitialXValue = false;
		/// <summary>
		/// Current Y bounds, shared by all instances. They start at 0..100 until an axis definition
		/// is read, and are then moved by zoom, pan and reset.
		/// </summary>
		private static double dMaxYValue = 100;
		private static double dMinYValue = 0;
		
		/// <summary>
		/// Current X bounds for this instance only, unlike the static Y bounds. setXAxis always
		/// reads these fields.
		/// </summary>
		private double dMaxXValue;
		private double dMinXValue;
		
		/// <summary>
		/// The visible points count is one less than the number of X values. It sizes visibleYPts
		/// as count + 1 entries.
		/// </summary>
		private static int iXAxisVisiblePts = 1;
		/// <summary>
		/// Number of X values the graph expects. A waveform, and likewise the X axis, counts as
		/// complete when its keyed list reaches this count, and it also sizes xAxisIds and
		/// allYPoints.
		/// </summary>
		private static int iAllXvalueCount = 0;
		/// <summary>
		/// Its items are read in order as object references whose Names become xAxisIds, so it must
		/// hold at least iAllXvalueCount items.
		/// </summary>
		public SDKSingleValueList initialXValuesList;
		public static string[] xAxisIds = null;
		/// <summary>
		/// Target of the CopyTo once all X values are in, so it must already be allocated with at
		/// least iAllXvalueCount slots. Index 0 is read as the X maximum and the last index as the
		/// minimum.
		/// </summary>
		public object[] xAxisAllValues;
		/// <summary>
		/// Maps each X id to its received value; an id is only added if it appears in xAxisIds. It
		/// is null until the first non-zero update builds it.
		/// </summary>
		public static CKeyedList xAxisIdValues = null;
		public string[] xAxisLabels;
		/// <summary>
		/// One Waveform_Data per waveform of the graph, shared by all instances. The index of an
		/// entry is also its index into colorArray and its position in the legend.
		/// </summary>
		public static ArrayList waveFormData = new ArrayList();
		/// <summary>
		/// How many leading children of the graph are scanned for waveforms, and the cap on
		/// waveFormData's length.
		/// </summary>
		public int nWaveformCount;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		/// <summary>
		/// Line colour per waveform index; it needs at least as many entries as waveFormData.
		/// </summary>
		public int[] colorArray;
		/// <summary>
		/// X pixel where setLegends places the next legend box.
		/// </summary>
		private int iLegendStart;
		private string sSample1;
		private static string graphTitle = string.Empty;
		private static string sYAxisLabel=null;
		/// <summary>
		/// Set once the last waveform's layer has been drawn. Until then OnValueReceived renders
		/// nothing, and the zoom, reset, area-zoom and pan handlers return without changing the
		/// chart.
		/// </summary>
		private static bool bAllLayerShown = false;
		
		/// <summary>
		/// Bounds that resetButtonOnClick restores: Y from the first axis definition read, X from
		/// the first complete set of X values.
		/// </summary>
		public static double dInitialMaxYValue = 100;
		public static double dInitialMinYValue = 0;
		public static double dInitialMaxXValue = 1;
		public static double dInitialMinXValue = 0;
		private Button panButton;
		private Button areaZoomButton;
		private Button zoomInButton;
		private Button zoomOutButton;
		private Button resetButton;
		private ToolTip buttonToolTip;

		/// <summary>
		/// Rectangle that OnPaint draws dotted over the viewer; OnMouseUp shrinks it to zero size
		/// after an area zoom.
		/// </summary>
		private System.Drawing.Rectangle _rec;
		/// <summary>
		/// Pixel coordinates of the drag start and end within the chart viewer, shared by area zoom
		/// and pan.
		/// </summary>
		private int startY;
		private int endY;
		private int startX;
		private int endX;
		/// <summary>
		/// Records that the left button moved during a pan drag; a press and release without
		/// movement pans nothing.
		/// </summary>
		private bool bIsMouseLeft;
		/// <summary>
		/// The data object of the latest update. The rebuilds in the zoom and pan handlers pass it
		/// on to setLegends.
		/// </summary>
		private CEData oCEData;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer component container is disposed here; the child controls are
			// disposed in Release.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}

			base.Dispose( disposing );
		}

		public string sParentIdentifier
		{
			set
			{
				sParent = value;
			}
			get
			{
				return sParent;
			}
		}

		/// <summary>
		/// Looks only at the first child of the graph, which is the grandparent of oCEData, because
		/// the loop breaks after one pass whatever that child is. If its runtime type name is
		/// exactly IxmeMex.CEWaveForm_XY, the child's own first child is returned as the axis
		/// definition; otherwise the result is null and the caller keeps the current Y bounds. The
		/// cXYChart argument is not used.
		/// </summary>
		public CEAxis getYAxis(CEData oCEData, XYChart cXYChart)
		{
			CEAxis oCEAxis = null;
			CEGraph oCEGraph = ((CEGraph)oCEData.oParent.oParent);
			if(oCEGraph.oMenuChildCollection.Count>0)
			{
				for(int n = 0;n<oCEGraph.oMenuChildCollection.Count;n++)
				{
					CEData oChildData = ((CEData)oCEGraph.oMenuChildCollection[n]);
					if(oChildData.GetType().ToString() == "IxmeMex.CEWaveForm_XY")
					{
						oCEAxis = (CEAxis)oChildData.oMenuChildCollection[0];
					}
					break;
				}
			}
			return oCEAxis;
		}

		public void setYAxis(double dCurrentMin, double dCurrentMax, XYChart cXYChart)
		{
			// Ten equal steps over the range, so a 0..100 axis is labelled every 10.
			cXYChart.yAxis().setLinearScale(dCurrentMin, dCurrentMax, (dCurrentMax-dCurrentMin)/10.0);
			string strLabel = string.Empty;
			double dChartLabelDiff = (dCurrentMax-dCurrentMin)/10;
			// The number of decimals comes from the step's text: it is the position of the first
			// non-zero digit after the dot. A step of 0.005 gives the text "005", which tests 0,
			// then 00, then 005, so the format is {value|3}; a step of 0.1 gives {value|1}.
			int iDotIndex = dChartLabelDiff.ToString().IndexOf(".", 0);
			string sRemString = dChartLabelDiff.ToString().Substring(iDotIndex + 1);
			int iExpIndex = sRemString.IndexOf("E", 0);
			// Steps whose text uses an exponent, such as 1E-05 or 1.5E-05, get five decimals. A
			// whole-number step such as 10 has no dot, so no label format is set and the chart's
			// default applies.
			if(iExpIndex == -1)
			{
				if(iDotIndex != -1)
				{
					for(int n = 1; n <= sRemString.Length; n++)
					{
						string strNextString = sRemString.Substring(0, n);
						// sSample1 grows by one "0" per tested digit and is not read anywhere in
						// this class.
						sSample1 += "0";
						if(Convert.ToDouble(strNextString) != 0)
						{
							int iNoOfDecPlaces = n;
							strLabel = "{value|" + iNoOfDecPlaces.ToString()  + "}";
							cXYChart.yAxis().setLabelFormat(strLabel);
							break;
						}
					}
				}
			}
			else
			{
				strLabel = "{value|5}";
				cXYChart.yAxis().setLabelFormat(strLabel);
			}
			// The title is the static label read from the axis definition, so it is null until
			// getYAxis has found one.
			cXYChart.yAxis().setTitle(sYAxisLabel);
		}

		public void setXAxis(double dCurrentMin, double dCurrentMax, XYChart cXYChart)
		{
			// The scale is taken from the fields dMinXValue and dMaxXValue, not from the
			// arguments; every caller passes those same fields.
			cXYChart.xAxis().setLinearScale(dMinXValue, dMaxXValue, (dMaxXValue-dMinXValue)/10.0);
			// Labels are rotated 20 degrees, shown at every step and formatted with two decimals.
			cXYChart.xAxis().setLabelStyle("ARIAL_BOLD_FONT", 7.5).setFontAngle(20);
			cXYChart.xAxis().setLabelStep(1);
			string strLabel = "{value|2}";
			cXYChart.xAxis().setLabelFormat(strLabel);        
		}

		/// <summary>
		/// Renders the field cXYChart rather than the argument; every caller passes that same
		/// field. The image map gives each data point a hover title showing its value.
		/// </summary>
		public void CreateGraphImage(WinChartViewer chartViewer, XYChart cXYChart)
		{
			try
			{
				if(chartViewer!=null)
				{
					chartViewer.Image = this.cXYChart.makeImage();
					chartViewer.ImageMap = this.cXYChart.getHTMLImageMap("clickable", "", "title='   {value} '");
					// Every point of a waveform has a graph control at the graph's place; the one
					// that drew last is shown.
					this.BringToFront();
					panButton.Visible = true;
					areaZoomButton.Visible = true;
					zoomInButton.Visible = true;
					zoomOutButton.Visible = true;
					// The buttons stay hidden from InitializeComponent until the first image
					// exists. Any rendering exception is swallowed, leaving the previous image and
					// the buttons as they were.
					resetButton.Visible = true;
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Legends appear only when there is more than one waveform, one box per waveform at y =
		/// 20. Each box starts further right by the length of the previous label in characters, so
		/// labels "A1" and "B22" are placed at x = 70 and x = 72. oCurrentData is not used.
		/// </summary>
		public void setLegends(XYChart cXYChart, CEData oCurrentData)
		{
			iLegendStart = plot_START_X;
			if(waveFormData.Count>1)
			{
				for(int count =0;count<waveFormData.Count;count++)
				{
					LegendBox oLegend = cXYChart.addLegend(iLegendStart, 20, false, "ARIAL_BOLD_FONT",7.5);
					oLegend.addKey(iLegendStart, ((Waveform_Data)waveFormData[count]).W_label, colorArray[count]);
					oLegend.setBackground(LIGHT_SILVER, LIGHT_SILVER);
					int iLength = ((Waveform_Data)waveFormData[count]).W_label.Length;
					iLegendStart += (iLength);
				}
			}
		}

		/// <summary>
		/// Handles one asynchronous value. oUpdatedObject is a CEData whose grandparent is the
		/// graph and whose sIdentifier is either a Y point id of some waveform or an X id. Nothing
		/// happens when bSuccess is false. Any exception is logged with this method's name rather
		/// than thrown.
		/// </summary>
		public void OnValueReceived(object oUpdatedObject, bool bSuccess)
		{
			try
			{
				if(bSuccess)
				{
					// The matching ResumeLayout only runs when the control's data has a
					// great-grandparent.
					this.SuspendLayout();
					oCEData = (CEData)oUpdatedObject;
					if(oCEData.oParent.oParent != null)
					{
						graphTitle = oCEData.oParent.oParent.sLabel;
					}

					// Each update draws the graph anew.
					cXYChart = new XYChart(CHARTWIDTH, CHARTHEIGHT, LIGHT_SILVER, EDGE_COLOUR, -1);
					ChartDirector.TextBox oTitle = cXYChart.addTitle(graphTitle, "Arial Bold", 12, WHITE, VELLEDEX_BLUE);
					oTitle.setHeight(25);
					LegendBox oLegend = cXYChart.addLegend(50, 30, false, "Arial Bold", 9);
					oLegend.setBackground(Chart.Transparent);
					cXYChart.setPlotArea(plot_START_X, PLOT_START_Y, CHARTWIDTH-100, CHARTPLOTHEIGHT, WHITE, -1, -1, GRID_LINE_COLOUR);
					//Get no of Visible Points in x-axis
					if(!bFirstX)
					{
						// Until the X ids are built, every X value counts as visible: with 5 X
						// values this gives 4, and visibleYPts gets 5 slots.
						iXAxisVisiblePts = iAllXvalueCount - 1;
					}
					//Get Yaxis Values
					if(!bFirstY)
					{
						CEAxis oCEAxis = getYAxis(oCEData, cXYChart);
						if(oCEAxis != null)
						{
							dMaxYValue = Convert.ToDouble(oCEAxis.sMaxValue);
							dMinYValue = Convert.ToDouble(oCEAxis.sMinValue);
							dInitialMaxYValue = dMaxYValue;
							dInitialMinYValue = dMinYValue;
							sYAxisLabel = oCEAxis.sLabel;
							bFirstY = true;
						}
					}

					setYAxis(dMinYValue, dMaxYValue, cXYChart);

					if(oCEData.oParent.oParent != null)
					{
						// Scans the first nWaveformCount children of the graph. Only children
						// whose runtime type name is exactly IxmeMex.CEWaveForm_XY become
						// waveforms.
						for(int count = 0; count < nWaveformCount;count++)
						{
							CEData oCurrentData = (CEData)oCEData.oParent.oParent.oMenuChildCollection[count];
							if(oCurrentData.GetType().ToString() == "IxmeMex.CEWaveForm_XY")
							{
								CEWaveForm_XY oCEWaveForm = (CEWaveForm_XY)oCurrentData;
								Waveform_Data oWFData = new Waveform_Data();
								oWFData.W_ID = oCEWaveForm.sIdentifier;
								oWFData.W_label = oCEWaveForm.sLabel;
								if(!waveFormData.Contains(oWFData.W_ID))
								{
									// The count check keeps waveFormData from growing past
									// nWaveformCount. Entries are appended in child order, which
									// fixes each waveform's colour and legend position.
									if(waveFormData.Count<nWaveformCount)
									{
										oWFData.yPointsIds = new ArrayList();
										oWFData.yPtsIds_Values = new CKeyedList();
										// allYPoints gets one slot more than iAllXvalueCount, and
										// only the first iAllXvalueCount slots are filled below.
										oWFData.allYPoints = new double[iAllXvalueCount + 1];
										oWFData.visibleYPts = new double[iXAxisVisiblePts + 1];
										for(int yCount=0;yCount<oCEWaveForm.yValueList.Count;yCount++)
										{
											SDKDDObjectReference oDDObjectRef = (SDKDDObjectReference)oCEWaveForm.yValueList.GetItem(yCount);
											// The Names in yValueList are the ids whose values
											// belong to this waveform.
											oWFData.yPointsIds.Add(oDDObjectRef.Name);
										}
										waveFormData.Add(oWFData);
									}
								}
							}
						}
						if(waveFormData.Count>0)
						{
							for(int outCount = 0; outCount<waveFormData.Count;outCount++)
							{
								ArrayList alYPointsIds = ((Waveform_Data)waveFormData[outCount]).yPointsIds;
								// A value is stored only if its id belongs to the waveform and its
								// parent's label equals the waveform label, which assigns an id
								// shared by two waveforms to the right one.
								if(alYPointsIds.Contains(oCEData.sIdentifier) && oCEData.oParent.sLabel == ((Waveform_Data)waveFormData[outCount]).W_label)
								{
									((Waveform_Data)waveFormData[outCount]).yPtsIds_Values.AddIfNew(oCEData.sIdentifier, oCEData.sValue);
								}
								// A waveform is complete once it holds one value per X value; 5 X
								// values need 5 stored Y values.
								if(((Waveform_Data)waveFormData[outCount]).yPtsIds_Values.Count == iAllXvalueCount)
								{
									//get Yvalues
									for(int y = 0; y <iAllXvalueCount;y++)
									{
										double dOut = Convert.ToDouble(((Waveform_Data)waveFormData[outCount]).yPtsIds_Values[y]);
										((Waveform_Data)waveFormData[outCount]).allYPoints[y] = dOut; 
									}
									// visibleYPts is refilled from allYPoints before each reverse,
									// so repeated updates never undo the reversal. The Y order
									// ends up reversed, in line with the X values, whose first
									// entry is read as the maximum.
									Array.Copy(((Waveform_Data)waveFormData[outCount]).allYPoints, ((Waveform_Data)waveFormData[outCount]).visibleYPts, iXAxisVisiblePts+1);
									Array.Reverse(((Waveform_Data)waveFormData[outCount]).visibleYPts);

									//Add current layer
									LineLayer oLineLayer = cXYChart.addLineLayer(((Waveform_Data)waveFormData[outCount]).visibleYPts, colorArray[outCount]);
									oLineLayer.setLineWidth(1);
									cXYChart.setClipping(1);
									// Legends and bAllLayerShown are set when the last entry of
									// waveFormData is complete, which lets the image be made and
									// the zoom and pan buttons act.
									if(outCount == waveFormData.Count - 1)
									{
										setLegends(cXYChart, oCEData);
										bAllLayerShown = true;
									}
								}
							}
						}
					}
					//Build XAxis values
					if(!bFirstX && (Convert.ToDouble(oCEData.sValue) != 0))
					{
						bFirstX = true;
						xAxisIds = new string[iAllXvalueCount];
						xAxisIdValues = new CKeyedList();
						for(int x = 0; x<iAllXvalueCount;x++)
						{
							SDKDDObjectReference oXDDObjectRef =  (SDKDDObjectReference)initialXValuesList.GetItem(x);
							xAxisIds.SetValue(oXDDObjectRef.Name, x);
						}
					}
					// Only ids listed in xAxisIds are recorded, each once.
					if(!xAxisIdValues.Contains(oCEData.sIdentifier))
					{
						for(int x = 0; x<xAxisIds.Length;x++)
						{
							if(oCEData.sIdentifier == xAxisIds[x])
							{
								xAxisIdValues.Add(oCEData.sIdentifier, oCEData.sValue);
								break;
							}
						}
					}
					if(xAxisIdValues.Count == iAllXvalueCount)
					{
						xAxisIdValues.Values.CopyTo(xAxisAllValues);
						if(xAxisAllValues.Length > 1)
						{
							// Index 0 is read as the maximum and the last index as the minimum, so
							// X values 5, 4, 3, 2, 1 give an axis from 1 to 5.
							dMinXValue = Convert.ToDouble(xAxisAllValues[iAllXvalueCount-1]);
							dMaxXValue = Convert.ToDouble(xAxisAllValues[0]);
							if(!bInitialXValue)
							{
								dInitialMaxXValue = dMaxXValue;
								dInitialMinXValue = dMinXValue;
								bInitialXValue = true;
							}
							setXAxis(dMinXValue, dMaxXValue, cXYChart);
						}
					}
					// setXAxis runs again here so a chart built on an update that didn't complete
					// the X values still gets the stored, possibly zoomed, X bounds before it is
					// rendered.
					if(bAllLayerShown)
					{
						setXAxis(dMinXValue, dMaxXValue, cXYChart);
						CreateGraphImage(chartViewer, cXYChart);
					}
					if(oData.oParent.oParent.oParent != null)
					{
						// The control sits in the container of the graph's parent. CRenderControls
						// computes the graph's position from that container's size.
						Control oParent = oData.oParent.oParent.oParent.GetControl();
						CRenderControls oRenderControls = new CRenderControls(oParent.Size);
						CRenderObject oRenderObject = oRenderControls.InitCreateControls(oData.oParent.oParent);
						if(oRenderObject != null)
						{
							this.Size = new Size(CHARTWIDTH, CHARTHEIGHT);
							// Adding AutoScrollPosition, which is zero or negative, keeps the
							// control in place in a scrolled container: position (100, 200)
							// scrolled down 50 pixels gives a location of (100, 150).
							Point oScroll = (oParent is ScrollableControl) ? ((ScrollableControl)oParent).AutoScrollPosition : Point.Empty;
							this.Location = new Point(oRenderObject.Position.X + oScroll.X, oRenderObject.Position.Y + oScroll.Y);
							// The container is resized to the size the layout computed for the
							// graph's parent.
							oParent.Size = new Size(oRenderObject.oParent.Size.Width, oRenderObject.oParent.Size.Height);
						}
						this.ResumeLayout(false);
					}
				}
			}
			catch(Exception oException)
			{
				CLog.AddToErrorLog(oException.Message, "[CEGraph_XYCtrl -" + (System.Reflection.MethodBase.GetCurrentMethod()).Name + "] : ");
			}
		}
	
		/// <summary>
		/// Decodes a base64 string into an image; Convert.FromBase64String throws on text that is
		/// not valid base64.
		/// </summary>
		public System.Drawing.Image GetCurrentImage(String ImageData)
		{
			System.Drawing.Image oImage=null;

			Byte[] ImageBytes = System.Convert.FromBase64String(ImageData);			
			if(ImageBytes!=null)
			{
				// The stream is not disposed: an Image made with Image.FromStream needs its stream
				// open for as long as the image is used.
				MemoryStream ms = new MemoryStream(ImageBytes);
				oImage = System.Drawing.Image.FromStream(ms);
			}
			return oImage;
		}

		/// <summary>
		/// Each hover creates a new ToolTip and sets its text for this button; the four handlers
		/// below do the same for their buttons.
		/// </summary>
		private void zoomInButtonMouseHover(object sender, System.EventArgs e)
		{
			this.buttonToolTip = new ToolTip();
			this.buttonToolTip.SetToolTip(this.zoomInButton, "Zoom In");
		}

		private void zoomOutButtonMouseHover(object sender, System.EventArgs e)
		{
			this.buttonToolTip = new ToolTip();
			this.buttonToolTip.SetToolTip(this.zoomOutButton, "Zoom Out");
		}

		private void resetButtonMouseHover(object sender, System.EventArgs e)
		{
			this.buttonToolTip = new ToolTip();
			this.buttonToolTip.SetToolTip(this.resetButton, "Reset");
		}

		private void areaZoomButtonMouseHover(object sender, System.EventArgs e)
		{
			this.buttonToolTip = new ToolTip();
			this.buttonToolTip.SetToolTip(this.areaZoomButton, "Area Zoom");
		}

		private void panButtonMouseHover(object sender, System.EventArgs e)
		{
			this.buttonToolTip = new ToolTip();
			this.buttonToolTip.SetToolTip(this.panButton, "Pan");
		}

		/// <summary>
		/// Marks zoom in as the chosen tool and detaches the area-zoom and pan mouse-down handlers;
		/// removing a handler that is not attached has no effect. The zoom takes 15% of the current
		/// axis range off each end of the stored bounds, so an axis of 0..100 becomes 15..85.
		/// </summary>
		private void zoomInButtonOnClick(object sender, System.EventArgs e)
		{
			try
			{
				panButton.Image = GetCurrentImage(Global.panningInit);
				areaZoomButton.Image = GetCurrentImage(Global.partialPanInit);
				zoomInButton.Image = GetCurrentImage(Global.zoonInClick);
				zoomOutButton.Image = GetCurrentImage(Global.zoomOutInit);
				this.chartViewer.MouseDown -= new MouseEventHandler(OnMouseDown);
				this.chartViewer.MouseDown -= new MouseEventHandler(chartViewer_MouseDown_Scroll);
				this.zoomInButton.SuspendLayout();
				this.panButton.SuspendLayout();
				this.areaZoomButton.SuspendLayout();
				this.zoomInButton.SuspendLayout();
				this.zoomOutButton.SuspendLayout();
				this.resetButton.SuspendLayout();
				// Before all layers are shown, the click only changes the button images and
				// handlers.
				if(!bAllLayerShown)
				{
					return;
				}
				double dMinYValueLocal = 0;
				double dMaxYValueLocal = 0;
				double dYrange = 0;
				double dMinXValueLocal = 0;
				double dMaxXValueLocal = 0;
				double dXrange = 0;

				dMinXValueLocal = cXYChart.xAxis().getMinValue();
				dMaxXValueLocal = cXYChart.xAxis().getMaxValue();
				dXrange = dMaxXValueLocal - dMinXValueLocal;
				dMinXValue = dMinXValue + ((dXrange*ZOOM_IN_OUT_PERCENT)/2);
				dMaxXValue = dMaxXValue - ((dXrange*ZOOM_IN_OUT_PERCENT)/2);

				dMinYValueLocal = cXYChart.yAxis().getMinValue();
				dMaxYValueLocal = cXYChart.yAxis().getMaxValue();
				dYrange = dMaxYValueLocal - dMinYValueLocal;
				dMinYValue = dMinYValue + ((dYrange*ZOOM_IN_OUT_PERCENT)/2);
				dMaxYValue = dMaxYValue - ((dYrange*ZOOM_IN_OUT_PERCENT)/2);
				// The chart is rebuilt only if both ends of the Y bounds, or both ends of the X
				// bounds, differ from the current axis.
				if((dMinYValueLocal != dMinYValue && dMaxYValueLocal != dMaxYValue) || (dMinXValueLocal!= dMinXValue && dMaxXValueLocal != dMaxXValue))
				{
					cXYChart = new XYChart(CHARTWIDTH, CHARTHEIGHT, LIGHT_SILVER, EDGE_COLOUR, -1);
					ChartDirector.TextBox oTitle = cXYChart.addTitle(graphTitle, "Arial Bold", 12, WHITE, VELLEDEX_BLUE);
					oTitle.setHeight(25);
					LegendBox oLegend = cXYChart.addLegend(50, 30, false, "Arial Bold", 9);
					oLegend.setBackground(Chart.Transparent);
					cXYChart.setPlotArea(plot_START_X, PLOT_START_Y, CHARTWIDTH-100, CHARTPLOTHEIGHT, WHITE, -1, -1, GRID_LINE_COLOUR);
					setLegends(cXYChart, oCEData);
					setYAxis(dMinYValue, dMaxYValue, cXYChart);
					setXAxis(dMinXValue, dMaxXValue, cXYChart);
					// The layers are rebuilt from the stored visibleYPts arrays; no new values are
					// read.
					for(int outCount = 0; outCount<waveFormData.Count;outCount++)
					{
						LineLayer oLineLayer = cXYChart.addLineLayer(((Waveform_Data)waveFormData[outCount]).visibleYPts, colorArray[outCount]);
						oLineLayer.setLineWidth(1);
					}
					cXYChart.setClipping(1);
					CreateGraphImage(chartViewer, cXYChart);
				}
				this.zoomInButton.ResumeLayout(false);
				this.panButton.ResumeLayout(false);
				this.areaZoomButton.ResumeLayout(false);
				this.zoomInButton.ResumeLayout(false);
				this.zoomOutButton.ResumeLayout(false);
				this.resetButton.ResumeLayout(false);
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Marks zoom out as the chosen tool and detaches the area-zoom and pan handlers. The new
		/// range is the current one divided by 0.7 and keeps the same centre: 15..85, a range of 70
		/// and centre 50, becomes 0..100.
		/// </summary>
		private void zoomOutButtonOnClick(object sender, System.EventArgs e)
		{
			try
			{
				panButton.Image = GetCurrentImage(Global.panningInit);
				areaZoomButton.Image = GetCurrentImage(Global.partialPanInit);
				zoomInButton.Image = GetCurrentImage(Global.zoomInInit);
				zoomOutButton.Image = GetCurrentImage(Global.zoomOutClick);
				this.chartViewer.MouseDown -= new MouseEventHandler(OnMouseDown);
				this.chartViewer.MouseDown -= new MouseEventHandler(chartViewer_MouseDown_Scroll);
				this.zoomOutButton.SuspendLayout();
				this.zoomInButton.SuspendLayout();
				this.panButton.SuspendLayout();
				this.areaZoomButton.SuspendLayout();
				this.zoomInButton.SuspendLayout();
				this.resetButton.SuspendLayout();
				if(!bAllLayerShown)
				{
					return;
				}
				double dMinYValueLocal = 0;
				double dMaxYValueLocal = 0;
				double dYrange = 0;
				double dMinXValueLocal = 0;
				double dMaxXValueLocal = 0;
				double dXrange = 0;

				dMinXValueLocal = cXYChart.xAxis().getMinValue();
				dMaxXValueLocal = cXYChart.xAxis().getMaxValue();
				dXrange = dMaxXValueLocal - dMinXValueLocal;
				// These bounds come from the axis itself, not from the stored fields as in zoom
				// in.
				dMinXValue = (dMaxXValueLocal + dMinXValueLocal - (dXrange/(1 - ZOOM_IN_OUT_PERCENT)))/2;
				dMaxXValue = (dMaxXValueLocal + dMinXValueLocal + (dXrange/(1 - ZOOM_IN_OUT_PERCENT)))/2;

				dMinYValueLocal = cXYChart.yAxis().getMinValue();
				dMaxYValueLocal = cXYChart.yAxis().getMaxValue();
				dYrange = dMaxYValueLocal - dMinYValueLocal;
				dMinYValue = (dMaxYValueLocal + dMinYValueLocal - (dYrange/(1 - ZOOM_IN_OUT_PERCENT)))/2;
				dMaxYValue = (dMaxYValueLocal + dMinYValueLocal + (dYrange/(1 - ZOOM_IN_OUT_PERCENT)))/2;

				if((dMinYValueLocal != dMinYValue && dMaxYValueLocal != dMaxYValue) || (dMinXValueLocal!= dMinXValue && dMaxXValueLocal != dMaxXValue))
				{
					cXYChart = new XYChart(CHARTWIDTH, CHARTHEIGHT, LIGHT_SILVER, EDGE_COLOUR, -1);
					ChartDirector.TextBox oTitle = cXYChart.addTitle(graphTitle, "Arial Bold", 12, WHITE, VELLEDEX_BLUE);
					oTitle.setHeight(25);
					LegendBox oLegend = cXYChart.addLegend(50, 30, false, "Arial Bold", 9);
					oLegend.setBackground(Chart.Transparent);
					cXYChart.setPlotArea(plot_START_X, PLOT_START_Y, CHARTWIDTH-100, CHARTPLOTHEIGHT, WHITE, -1, -1, GRID_LINE_COLOUR);
					setLegends(cXYChart, oCEData);
					setYAxis(dMinYValue, dMaxYValue, cXYChart);
					setXAxis(dMinXValue, dMaxXValue, cXYChart);
					for(int outCount = 0; outCount<waveFormData.Count;outCount++)
					{
						LineLayer oLineLayer = cXYChart.addLineLayer(((Waveform_Data)waveFormData[outCount]).visibleYPts, colorArray[outCount]);
						oLineLayer.setLineWidth(1);
					}
					cXYChart.setClipping(1);
					CreateGraphImage(chartViewer, cXYChart);
				}
				this.zoomOutButton.ResumeLayout(false);
				this.zoomInButton.ResumeLayout(false);
				this.panButton.ResumeLayout(false);
				this.areaZoomButton.ResumeLayout(false);
				this.zoomInButton.ResumeLayout(false);
				this.resetButton.ResumeLayout(false);
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Restores the bounds recorded on the first axis definition and the first complete set of
		/// X values. As with zoom, the chart is redrawn only if both ends of one axis differ from
		/// what is now shown.
		/// </summary>
		private void resetButtonOnClick(object sender, System.EventArgs e)
		{
			try
			{
				panButton.Image = GetCurrentImage(Global.panningInit);
				areaZoomButton.Image = GetCurrentImage(Global.partialPanInit);
				zoomInButton.Image = GetCurrentImage(Global.zoomInInit);
				zoomOutButton.Image = GetCurrentImage(Global.zoomOutInit);
				this.chartViewer.MouseDown -= new MouseEventHandler(OnMouseDown);
				this.chartViewer.MouseDown -= new MouseEventHandler(chartViewer_MouseDown_Scroll);
				this.resetButton.SuspendLayout();
				this.zoomInButton.SuspendLayout();
				this.panButton.SuspendLayout();
				this.areaZoomButton.SuspendLayout();
				this.zoomInButton.SuspendLayout();
				this.zoomOutButton.SuspendLayout();
				if(!bAllLayerShown)
				{
					return;
				}
				double dMinXValueLocal = cXYChart.xAxis().getMinValue();
				double dMaxXValueLocal = cXYChart.xAxis().getMaxValue();
				dMinXValue = dInitialMinXValue;
				dMaxXValue = dInitialMaxXValue;

				double dMinYValueLocal = cXYChart.yAxis().getMinValue();
				double dMaxYValueLocal = cXYChart.yAxis().getMaxValue();
				dMaxYValue = dInitialMaxYValue;
				dMinYValue = dInitialMinYValue;

				if((dMinYValueLocal!= dMinYValue && dMaxYValueLocal != dMaxYValue) || (dMinXValueLocal!= dMinXValue && dMaxXValueLocal != dMaxXValue))
				{
					cXYChart = new XYChart(CHARTWIDTH, CHARTHEIGHT, LIGHT_SILVER, EDGE_COLOUR, -1);
					ChartDirector.TextBox oTitle = cXYChart.addTitle(graphTitle, "Arial Bold", 12, WHITE, VELLEDEX_BLUE);
					oTitle.setHeight(25);
					LegendBox oLegend = cXYChart.addLegend(50, 30, false, "Arial Bold", 9);
					oLegend.setBackground(Chart.Transparent);
					cXYChart.setPlotArea(plot_START_X, PLOT_START_Y, CHARTWIDTH-100, CHARTPLOTHEIGHT, WHITE, -1, -1, GRID_LINE_COLOUR);
					setLegends(cXYChart, oCEData);
					setYAxis(dMinYValue, dMaxYValue, cXYChart);
					setXAxis(dMinXValue, dMaxXValue, cXYChart);
					for(int outCount = 0; outCount<waveFormData.Count;outCount++)
					{
						LineLayer oLineLayer = cXYChart.addLineLayer(((Waveform_Data)waveFormData[outCount]).visibleYPts, colorArray[outCount]);
						oLineLayer.setLineWidth(1);
					}
					cXYChart.setClipping(1);
					CreateGraphImage(chartViewer, cXYChart);
				}
				this.resetButton.ResumeLayout(false);
				this.zoomInButton.ResumeLayout(false);
				this.panButton.ResumeLayout(false);
				this.areaZoomButton.ResumeLayout(false);
				this.zoomInButton.ResumeLayout(false);
				this.zoomOutButton.ResumeLayout(false);
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Switches the viewer's mouse-down handling to area zoom: the pan handler is removed and
		/// OnMouseDown is attached.
		/// </summary>
		private void areaZoomButtonOnClick(object sender, System.EventArgs e)
		{
			try
			{
				panButton.Image = GetCurrentImage(Global.panningInit);
				areaZoomButton.Image = GetCurrentImage(Global.partialPanClick);
				zoomInButton.Image = GetCurrentImage(Global.zoomInInit);
				zoomOutButton.Image = GetCurrentImage(Global.zoomOutInit);
				this.areaZoomButton.SuspendLayout();
				this.zoomInButton.SuspendLayout();
				this.panButton.SuspendLayout();
				this.zoomInButton.SuspendLayout();
				this.zoomOutButton.SuspendLayout();
				this.resetButton.SuspendLayout();
				this.chartViewer.MouseDown -= new MouseEventHandler(this.chartViewer_MouseDown_Scroll);
				this.chartViewer.MouseDown += new MouseEventHandler(this.OnMouseDown);
				this.areaZoomButton.ResumeLayout(false);
				this.zoomInButton.ResumeLayout(false);
				this.panButton.ResumeLayout(false);
				this.zoomInButton.ResumeLayout(false);
				this.zoomOutButton.ResumeLayout(false);
				this.resetButton.ResumeLayout(false);
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Draws _rec as a one-pixel black rectangle with a dash pattern of one on, one off.
		/// </summary>
		private void OnPaint(object sender, PaintEventArgs e)
		{
			float[] dashValues = {1.0F,1.0F}; 
			using (Pen p  = new Pen(Color.Black, 1.0F))
			{
				p.DashPattern = dashValues;
				e.Graphics.DrawRectangle(p,_rec);
			}
		}

		/// <summary>
		/// Ends an area-zoom drag: it repaints to remove the rectangle and detaches the drag
		/// handlers. It then turns the rectangle's distance from each plot edge into whole tenths
		/// of the axis range and moves the stored bounds inward by that many tenths. Partial tenths
		/// are dropped by integer division.
		/// </summary>
		private void OnMouseUp(object sender, MouseEventArgs e)
		{
			Invalidate();
			this.chartViewer.MouseUp -= new MouseEventHandler(OnMouseUp);
			this.chartViewer.Paint -= new PaintEventHandler(OnPaint);
			this.chartViewer.MouseMove -= new MouseEventHandler(OnMouseMove);
			if(!bAllLayerShown)
			{
				return;
			}
			endY = e.Y;
			int iSizeL = 0;
			int iNum = 0;
			int iDriftY = 0;
			int iVisibleUpY = 0;
			int iSliceL = 0;
			int iTimes = 0;
			double dMinYValueLocal = 0;
			double dMaxYValueLocal = 0;
			double dYrange = 0;
			// Y example with a height of 400: the plot is 300 pixels high, each slice is 30, and
			// the plot bottom is at 355. A start at y = 115 gives a drift of 60, or 2 slices, so
			// the maximum drops by 2 tenths. An end at y = 295 is 60 above the bottom, so the
			// minimum rises by 2 tenths, and 0..100 becomes 20..80.
			iSizeL = this.Size.Height - 100;
			iNum = 10;
			iDriftY = startY - PLOT_START_Y;
			iVisibleUpY = (PLOT_START_Y + (this.Size.Height - 100)) - endY;
			iSliceL = iSizeL / iNum;
			dMinYValueLocal = cXYChart.yAxis().getMinValue();
			dMaxYValueLocal = cXYChart.yAxis().getMaxValue();
			dYrange = (dMaxYValueLocal - dMinYValueLocal)/iNum;
			iTimes = iDriftY/iSliceL;
			dMaxYValue = dMaxYValue - (dYrange * iTimes);
			iTimes = iVisibleUpY/iSliceL;
			dMinYValue = dMinYValue + (dYrange * iTimes);

			endX = e.X;
			// The same variables are reused for X. The plot is 665 pixels wide, so each slice is
			// 66 and the right edge is at 735. A start at x = 202 and an end at x = 603 each lie
			// 132 pixels, or 2 slices, inside the plot, so the minimum rises and the maximum falls
			// by 2 tenths.
			iSizeL = CHARTWIDTH - 100;
			iNum = 10;
			iDriftY = startX - plot_START_X;
			iVisibleUpY = (CHARTWIDTH-30) - endX;
			double dXrange = 0;
			double dMinXValueLocal = 0;
			double dMaxXValueLocal = 0;
			iSliceL = 0;
			iTimes = 0;
			iSliceL = iSizeL / iNum;
			dMinXValueLocal = cXYChart.xAxis().getMinValue();
			dMaxXValueLocal = cXYChart.xAxis().getMaxValue();
			dXrange = (dMaxXValueLocal - dMinXValueLocal)/iNum;
			iTimes = iDriftY/iSliceL;
			dMinXValue = dMinXValue + (dXrange * iTimes);
			iTimes = iVisibleUpY/iSliceL;
			dMaxXValue = dMaxXValue - (dXrange * iTimes);
			if((dMinYValueLocal != dMinYValue && dMaxYValueLocal != dMaxYValue) || (dMinXValueLocal!= dMinXValue && dMaxXValueLocal != dMaxXValue))
			{
				cXYChart = new XYChart(CHARTWIDTH, CHARTHEIGHT, LIGHT_SILVER, EDGE_COLOUR, -1);
				ChartDirector.TextBox oTitle = cXYChart.addTitle(graphTitle, "Arial Bold", 12, WHITE, VELLEDEX_BLUE);
				oTitle.setHeight(25);
				LegendBox oLegend = cXYChart.addLegend(50, 30, false, "Arial Bold", 9);
				oLegend.setBackground(Chart.Transparent);
				cXYChart.setPlotArea(plot_START_X, PLOT_START_Y, CHARTWIDTH-100, CHARTPLOTHEIGHT, WHITE, -1, -1, GRID_LINE_COLOUR);
				setLegends(cXYChart, oCEData);
				setYAxis(dMinYValue, dMaxYValue, cXYChart);
				setXAxis(dMinXValue, dMaxXValue, cXYChart);
				for(int outCount = 0; outCount<waveFormData.Count;outCount++)
				{
					LineLayer oLineLayer = cXYChart.addLineLayer(((Waveform_Data)waveFormData[outCount]).visibleYPts, colorArray[outCount]);
					oLineLayer.setLineWidth(1);
				}
				cXYChart.setClipping(1);
				CreateGraphImage(chartViewer, cXYChart);
			}
			// Clearing the rectangle stops OnPaint from drawing it on later repaints.
			_rec.Size = new System.Drawing.Size(0, 0);
		}

		/// <summary>
		/// Switches the viewer's mouse-down handling to panning: OnMouseDown is removed and the pan
		/// press handler is attached. Unlike the other tool buttons, this handler has no try block.
		/// </summary>
		private void panButtonOnClick(object sender, System.EventArgs e)
		{
			panButton.Image = GetCurrentImage(Global.panningClick);
			areaZoomButton.Image = GetCurrentImage(Global.partialPanInit);
			zoomInButton.Image = GetCurrentImage(Global.zoomInInit);
			zoomOutButton.Image = GetCurrentImage(Global.zoomOutInit);
			this.panButton.SuspendLayout();
			this.zoomInButton.SuspendLayout();
			this.areaZoomButton.SuspendLayout();
			this.zoomInButton.SuspendLayout();
			this.zoomOutButton.SuspendLayout();
			this.resetButton.SuspendLayout();
			this.chartViewer.MouseDown -= new MouseEventHandler(OnMouseDown);
			this.chartViewer.MouseDown += new MouseEventHandler(this.chartViewer_MouseDown_Scroll);
			this.panButton.ResumeLayout(false);
			this.zoomInButton.ResumeLayout(false);
			this.areaZoomButton.ResumeLayout(false);
			this.zoomInButton.ResumeLayout(false);
			this.zoomOutButton.ResumeLayout(false);
			this.resetButton.ResumeLayout(false);
		}

		/// <summary>
		/// Records the start point for a left-button press. On any press it attaches the move and
		/// release handlers, which the release handler detaches again.
		/// </summary>
		private void chartViewer_MouseDown_Scroll(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				startY = e.Y;
				startX = e.X;
				base.Invalidate();
			}
			this.chartViewer.MouseMove += new MouseEventHandler(this.chartViewer_MouseMove_Scroll);
			this.chartViewer.MouseUp += new MouseEventHandler(this.chartViewer_MouseUp_Scroll);
		}

		private void chartViewer_MouseMove_Scroll(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				bIsMouseLeft = true;
				base.Invalidate();
			}
		}

		/// <summary>
		/// Ends a pan. Both ends of each axis move by whole tenths of the range in the drag's
		/// direction. With a height of 400 each Y slice is 30 pixels, so a downward drag of 95
		/// pixels gives 3 tenths and turns 0..100 into 30..130. With X slices of 66 pixels, a
		/// rightward drag of 140 pixels adds 2 tenths to both X bounds.
		/// </summary>
		private void chartViewer_MouseUp_Scroll(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Invalidate();
			this.chartViewer.MouseUp -= new MouseEventHandler(this.chartViewer_MouseUp_Scroll);
			this.chartViewer.MouseMove -= new MouseEventHandler(this.chartViewer_MouseMove_Scroll);
			if(bAllLayerShown)
			{
				if(bIsMouseLeft)
				{
					bIsMouseLeft = false;
					bool bIsPositive = false;
					bool bIsHorizontalPositive = false;
					int iSizeL = 0;
					int iDist = 0;
					int iSliceL = 0;
					int iTimes = 0;
					int iNum = 10;
					int iUnit = 0;
					endX = e.X;
					endY = e.Y;
					if(endX >= startX)
					{
						bIsHorizontalPositive = true;
					}
					if(endY >= startY)
					{
						iUnit = endY - startY;
						bIsPositive = true;
					}
					else
					{
						iUnit = startY - endY;
					}
					double dMinYValueLocal = 0;
					double dMaxYValueLocal = 0;
					double dYrange = 0;
					iSizeL = this.Size.Height - 100;
					iDist = iUnit;
					iSliceL = iSizeL / iNum;
					iTimes = iDist/iSliceL;
					dMinYValueLocal = cXYChart.yAxis().getMinValue();
					dMaxYValueLocal = cXYChart.yAxis().getMaxValue();
					dYrange = (dMaxYValueLocal - dMinYValueLocal)/iNum;
					if(bIsPositive)
					{
						dMinYValue = dMinYValue + (dYrange * iTimes);
						dMaxYValue = dMaxYValue + (dYrange * iTimes);
					}
					else
					{
						dMinYValue = dMinYValue - (dYrange * iTimes);
						dMaxYValue = dMaxYValue - (dYrange * iTimes);
					}
					double dMinXValueLocal = 0;
					double dMaxXValueLocal = 0;
					double dXrange = 0;
					iSizeL = CHARTWIDTH - 100;
					iDist = Math.Abs(endX - startX);
					iSliceL = iSizeL / iNum;
					iTimes = iDist/iSliceL;
					dMinXValueLocal = cXYChart.xAxis().getMinValue();
					dMaxXValueLocal = cXYChart.xAxis().getMaxValue();
					dXrange = (dMaxXValueLocal - dMinXValueLocal)/iNum;
					if(bIsHorizontalPositive)
					{
						dMinXValue = dMinXValue + (dXrange * iTimes);
						dMaxXValue = dMaxXValue + (dXrange * iTimes);
					}
					else
					{
						dMinXValue = dMinXValue - (dXrange * iTimes);
						dMaxXValue = dMaxXValue - (dXrange * iTimes);
					}
					// The same redraw test as the zoom handlers: the chart is rebuilt only if both
					// ends of one axis moved.
					if((dMinYValueLocal != dMinYValue && dMaxYValueLocal != dMaxYValue) || (dMinXValueLocal!= dMinXValue && dMaxXValueLocal != dMaxXValue))
					{
						cXYChart = new XYChart(CHARTWIDTH, CHARTHEIGHT, LIGHT_SILVER, EDGE_COLOUR, -1);
						ChartDirector.TextBox oTitle = cXYChart.addTitle(graphTitle, "Arial Bold", 12, WHITE, VELLEDEX_BLUE);
						oTitle.setHeight(25);
						LegendBox oLegend = cXYChart.addLegend(50, 30, false, "Arial Bold", 9);
						oLegend.setBackground(Chart.Transparent);
						cXYChart.setPlotArea(plot_START_X, PLOT_START_Y, CHARTWIDTH-100, CHARTPLOTHEIGHT, WHITE, -1, -1, GRID_LINE_COLOUR);
						setLegends(cXYChart, oCEData);
						setYAxis(dMinYValue, dMaxYValue, cXYChart);
						setXAxis(dMinXValue, dMaxXValue, cXYChart);
						for(int outCount = 0; outCount<waveFormData.Count;outCount++)
						{
							LineLayer oLineLayer = cXYChart.addLineLayer(((Waveform_Data)waveFormData[outCount]).visibleYPts, colorArray[outCount]);
							oLineLayer.setLineWidth(1);
						}
						cXYChart.setClipping(1);
						CreateGraphImage(chartViewer, cXYChart);
					}
				}
			}
		}

		/// <summary>
		/// Builds the viewer and five 25-by-25 tool buttons side by side at x = 0, 25, 50, 75 and
		/// 100, all hidden until CreateGraphImage shows them. oData must be set before this runs,
		/// because the control adds itself to the container found through oData's ancestors and
		/// takes oData's identifier as its Name. If a step in the try block throws, the rest of
		/// that block is skipped, but the viewer is still added.
		/// </summary>
		private void InitializeComponent()
		{
			this.chartViewer = new ChartDirector.WinChartViewer();
			this.panButton = new System.Windows.Forms.Button();
			this.areaZoomButton = new System.Windows.Forms.Button();
			this.zoomInButton = new System.Windows.Forms.Button();
			this.zoomOutButton = new System.Windows.Forms.Button();
			this.resetButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			Control oParent = (oData.oParent != null && oData.oParent.oParent != null && oData.oParent.oParent.oParent != null) ? oData.oParent.oParent.oParent.GetControl() : null;

			this.chartViewer.Visible = false;
			this.panButton.Visible = false;
			this.areaZoomButton.Visible = false;
			this.zoomInButton.Visible = false;
			this.zoomOutButton.Visible = false;
			this.resetButton.Visible = false;
			try
			{				
				this.panButton.Image = GetCurrentImage(Global.panningInit);
				this.panButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
				this.panButton.Location = new System.Drawing.Point(0, 0);
				this.panButton.Name = "zoomIN";
				this.panButton.Size = new System.Drawing.Size(25, 25);
				this.panButton.TabIndex = 1;
				this.panButton.Click += new System.EventHandler(this.panButtonOnClick);
				this.panButton.MouseHover +=new System.EventHandler(this.panButtonMouseHover);

				this.areaZoomButton.Image = GetCurrentImage(Global.partialPanInit);
				this.areaZoomButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
				this.areaZoomButton.Location = new System.Drawing.Point(25, 0);
				this.areaZoomButton.Name = "zoomIN";
				this.areaZoomButton.Size = new System.Drawing.Size(25, 25);
				this.areaZoomButton.TabIndex = 2;
				this.areaZoomButton.Click += new System.EventHandler(this.areaZoomButtonOnClick);
				this.areaZoomButton.MouseHover +=new System.EventHandler(this.areaZoomButtonMouseHover);

				this.zoomInButton.Image = GetCurrentImage(Global.zoomInInit);
				this.zoomInButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
				this.zoomInButton.Location = new System.Drawing.Point(50, 0);
				this.zoomInButton.Name = "zoomIN";
				this.zoomInButton.Size = new System.Drawing.Size(25, 25);
				this.zoomInButton.TabIndex = 1;
				this.zoomInButton.Click += new System.EventHandler(this.zoomInButtonOnClick);
				this.zoomInButton.MouseHover +=new System.EventHandler(this.zoomInButtonMouseHover);
				
				this.zoomOutButton.Image = GetCurrentImage(Global.zoomOutInit);
				this.zoomOutButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
				this.zoomOutButton.Location = new System.Drawing.Point(75, 0);
				this.zoomOutButton.Name = "zoomOUT";
				this.zoomOutButton.Size = new System.Drawing.Size(25, 25);
				this.zoomOutButton.TabIndex = 2;
				this.zoomOutButton.Click += new System.EventHandler(this.zoomOutButtonOnClick);
				this.zoomOutButton.MouseHover +=new System.EventHandler(this.zoomOutButtonMouseHover);
				
				this.resetButton.Image = GetCurrentImage(Global.resetU);
				this.resetButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
				this.resetButton.Location = new System.Drawing.Point(100, 0);
				this.resetButton.Name = "zoomIN";
				this.resetButton.Size = new System.Drawing.Size(25, 25);
				this.resetButton.TabIndex = 3;
				this.resetButton.Click += new System.EventHandler(this.resetButtonOnClick);
				this.resetButton.MouseHover +=new System.EventHandler(this.resetButtonMouseHover);
				
				this.chartViewer.Controls.Add(this.panButton);
				this.chartViewer.Controls.Add(this.areaZoomButton);
				this.chartViewer.Controls.Add(this.zoomInButton);
				this.chartViewer.Controls.Add(this.zoomOutButton);
				this.chartViewer.Controls.Add(this.resetButton);
				if(oParent!=null)
				{
					oParent.Controls.Add(this);
				}
				this.Name = oData.sIdentifier;
				this.chartViewer.Visible = true;
			}
			catch(Exception)
			{
			}
			this.Controls.Add(this.chartViewer);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Tears the control down: it disposes its child controls and components, drops its
		/// references, releases its data and stops listening for values.
		/// </summary>
		public void Release()
		{
			try
			{
				if(!IsDisposed)
				{
					// The children are copied first because disposing a child control removes it
					// from Controls, which would change the collection during the loop.
					ArrayList _controls=new ArrayList(Controls);
					if(components!=null)
						_controls.AddRange(components.Components);
					foreach(Control ctrl in _controls)
					{
						ctrl.Dispose();
					}
				}
				this.chartViewer = null;
				this.VToolTip = null;
				this.VToolTipStatic = null;
				if(oData != null)
				{
					oData.Release();
					oData = null;
				}
				if(oBaseAsync != null)
				{
					// A new delegate for the same method and target compares equal, so this
					// removes the subscription made for OnValueReceived.
					oBaseAsync._EventOnAsyncResult -= new UserInterfaceBase.CBaseAsync.delOnAsyncResult(this.OnValueReceived);
					oBaseAsync = null;
				}
			}
			catch(Exception oException)
			{
				CLog.AddToErrorLog(oException.Message, "[CEGraph_XYCtrl -" + (System.Reflection.MethodBase.GetCurrentMethod()).Name + "] : ");
			}
		}
	}
}
