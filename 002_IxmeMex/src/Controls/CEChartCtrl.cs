/*
 * Draws a half-circle ChartDirector meter for one chart variable and redraws it each time an
 * asynchronous reading arrives. The constructor hooks the async result event to OnValueReceived
 * and places the hidden control under the variable's third ancestor. OnValueReceived then runs
 * these steps in order: lay out the meter, read range and label format from axis children, place
 * the needle, set the scale and texts, add coloured bands, and render the image. The band readings
 * live in a static per-chart list, so the controls of every source in one chart add to and read
 * the same entries. Release disposes the child controls, releases the data object and unhooks the
 * event.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

using Logger;			// class CLog is in Logger(SyncLogger) DLL
using ChartDirector;
using System.Reflection;
using RenderingEngine;
using UserInterfaceBase;
using System.Windows.Forms.VisualStyles;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using VelledexCollectionLayer;


namespace IxmeMex.Controls
{
	/// <summary>
	/// Angular meter control displaying the value of a chart variable.
	/// </summary>
	public class CEChartCtrl : CBaseControl, IRelease
	{
		#region variable declarations
		#region public
		/// <summary>
		/// Created in the constructor and also handed to oData, so asynchronous results for the
		/// variable raise OnValueReceived on this control; Release unhooks it and clears the field.
		/// </summary>
		public CBaseAsync oBaseAsync =null;
		public CEData oData = null;	//reference to the parent object (the CCellVariable creating this chart) so that we can have 2-way comm. between the chart and cell variable
		#endregion

		#region private
		private string sParent;
        private ToolTipManager VToolTip = new ToolTipManager();
        private ToolTipManager VToolTipStatic = new ToolTipManager();
        private ChartDirector.WinChartViewer chartViewer;
        private ChartDirector.AngularMeter angMeter;
        /// <summary>
        /// The readings of the chart's band sources are shared by the controls of all its sources
        /// (each source's variable has its own control) and kept per chart.
        /// </summary>
        private static ConditionalWeakTable<CEData, System.Collections.ArrayList> chartValueSourceIDLists = new ConditionalWeakTable<CEData, System.Collections.ArrayList>();
        /// <summary>
        /// Points at the shared list of the chart's band readings, so every control of the same
        /// chart sees and updates the same entries; with no chart above the variable it is a
        /// private empty list.
        /// </summary>
        private System.Collections.ArrayList valueSourceIDList = null;
        /// <summary>
        /// Maps each band source's identifier to its line colour; once every reading is in, the
        /// keys are replaced by the numeric readings and sorted so the list can drive the colour
        /// zones.
        /// </summary>
        private CKeyedList sourceIDColourList = null;
        /// <summary>
        /// Set once the shared reading list holds one entry per band source; only the constructor
        /// clears it, so from then on bands are drawn on every redraw of a chart with more than two
        /// children.
        /// </summary>
        private bool valueColourListFill;
        protected bool bRearranged = false; //flag to check whether layout has rearranged the sizes properly or not
        /// <summary>
        /// Counts all of the chart's children including child 0, the needle's source, so the number
        /// of band sources is nSourceCount - 1.
        /// </summary>
        public int nSourceCount = 0;
        /// <summary>
        /// Needle colour, also used for the value text; it keeps its previous value when the
        /// primary source gives an empty colour.
        /// </summary>
        private int iNiddleColour = 0;
        private string sSample = "#0.";
        #endregion
		#endregion

        #region Container

        private System.ComponentModel.Container components = null;
		#endregion
		
		#region constructor & destructor
		/// <summary>
		/// oData must be assigned before InitializeComponent, which walks its parent chain to find
		/// the container control.
		/// </summary>
		public CEChartCtrl(CEData oEdata, string sParentMenu)
		{
            oBaseAsync = new CBaseAsync(this);
			oData = oEdata;
			sParentIdentifier = sParentMenu;
			
			oBaseAsync._EventOnAsyncResult += new CBaseAsync.delOnAsyncResult(OnValueReceived);
			oData.oBaseAsync = this.oBaseAsync;
			
			bRearranged = false;
			// Registers the ChartDirector licence before any meter is created in OnValueReceived.
			ChartDirector.Chart.setLicenseCode("YOUR-CHARTDIRECTOR-LICENSE-CODE");
            if (oEdata.oParent.oParent != null)
            {
                nSourceCount = oEdata.oParent.oParent.oMenuChildCollection.Count;
            }
            // The chart's list of band readings; child 0 is not a band source.
            valueSourceIDList = oEdata.oParent.oParent != null ? chartValueSourceIDLists.GetOrCreateValue(oEdata.oParent.oParent) : new ArrayList();
            sourceIDColourList = new CKeyedList();
            valueColourListFill = false;
			InitializeComponent();
		}

		/// <summary>
		/// Release runs only on an explicit dispose, not from a finalizer, since it touches other
		/// managed objects; it disposes children, releases oData and unhooks the async event before
		/// the base class finishes.
		/// </summary>
		protected override void  Dispose(bool disposing)
		{
			if (disposing)
			{
				//this method will also release tightly coupled Releasable members.
				Release(); 
				
				if (components != null) 
				{
					components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}
		#endregion

		#region properties

		public string sParentIdentifier { get{return sParent;} set{sParent = value;}}
		public string sValue
		{
			get
			{
				return sValue;
			}
			set
			{
                // The setter stores nothing; it draws the text onto the current meter, 10 px right
                // of centre and anchored at the bottom, so it only takes effect after angMeter
                // exists and before makeImage is called.
                angMeter.addText(this.Size.Width / 2 + 10, this.Size.Height - 15, value, "Arial Bold", 10, iNiddleColour, ChartDirector.Chart.Bottom);
			}
		}
		public string sLable
		{
			get
			{
				return sLable;
			}
			set
			{
                // Likewise draws the caption at the top centre of the current meter in a fixed
                // colour; nothing is stored.
                angMeter.addText(this.Size.Width / 2, 3, value, "Arial Bold", 10, -65534, ChartDirector.Chart.Top);
			}
        }
		#endregion
		#region methods

		/// <summary>
		/// Keeps the control hidden until the first value is drawn and adds it to the control of
		/// the variable's third ancestor when that chain exists; OnValueReceived later moves it
		/// into the variable's own control.
		/// </summary>
		private void InitializeComponent()
		{
			this.Hide();
			this.chartViewer = new ChartDirector.WinChartViewer();
			this.SuspendLayout();

			System.Windows.Forms.Control cParent = (this.oData.oParent.oParent != null && this.oData.oParent.oParent.oParent != null) ? this.oData.oParent.oParent.oParent.GetControl() : null;
			this.chartViewer.Visible = false;
			if(cParent!=null)
			{
				cParent.Controls.Add(this);
			}

			this.Name = (this.oData.sIdentifier);
			this.chartViewer.Visible = true;
			this.Controls.Add(this.chartViewer);
			this.ResumeLayout(false);
		}

        /// <summary>
        /// Returns a ChartDirector label format from a step size: above 10000 gives exponent form,
        /// a fractional step gives more decimals the smaller it is (0.05 gives "{value|2}"), and
        /// otherwise plain "{value}". The incoming sFormatString and iFracLen are overwritten in
        /// every branch.
        /// </summary>
        string GetValueFormate(Double dValue, bool bHasFaction, string sFormatString, int iFracLen)
        {
            if (dValue > 10000)
            {
                sFormatString = "{value|e}";
            }
            else if (bHasFaction == true)
            {
                if (dValue >= 0.1)
                    iFracLen = 1;
                else if (dValue >= 0.01)
                    iFracLen = 2;
                else if (dValue >= 0.001)
                    iFracLen = 3;
                else if (dValue >= 0.0001)
                    iFracLen = 4;
                else
                    iFracLen = 5;

                sFormatString = "{value|" + iFracLen.ToString() + "}";

            }
            else
            {
                sFormatString = "{value}";
            }
            return sFormatString;
        }

        /// <summary>
        /// Runs on each async result; it does nothing unless bSuccess is true and a data object
        /// arrived, and rebuilds the whole meter from scratch each time.
        /// </summary>
        public void OnValueReceived(Object oUpdatedObject, bool bSuccess)
		{
			try
			{
                if (bSuccess == true && oUpdatedObject != null)
                {
                    this.SuspendLayout();

                    CEData oEdata = (CEData)oUpdatedObject;
                    // Nothing is drawn unless the variable has a third ancestor, whose control
                    // gives the size used for layout.
                    if (oData.oParent.oParent.oParent != null)
                    {
                        System.Windows.Forms.Control cParent = this.oData.oParent.oParent.oParent.GetControl();
                        CRenderControls oCRControl = new CRenderControls(cParent.Size);
                        // Lays out the whole chart, the variable's grandparent, inside that size;
                        // the result gives this meter's position and the size the parent control
                        // is set to.
                        CRenderObject oRenderObject = oCRControl.InitCreateControls(oData.oParent.oParent);

                        #region ChartSetting

                        if (oRenderObject != null)
                        {
                            this.Location = new Point(oRenderObject.Position.X, oRenderObject.Position.Y);
                            cParent.Size = new Size(oRenderObject.oParent.Size.Width, oRenderObject.oParent.Size.Height);
                        }
                        #endregion

                        // A null layout leaves the control as it was; layout is resumed so it is
                        // not left suspended.
                        if (oRenderObject == null)
                        {
                            this.ResumeLayout(false);
                            return;
                        }

                        int iRadius = 0;
                        // The dial is a half circle of radius iRadius, plus 65 px for the caption
                        // and value text. If the height cannot hold half the width plus 65, the
                        // radius comes from the height; otherwise the height is shrunk to fit. For
                        // example, 300x150 gives a radius of 85 and a width of 200, and 200x300
                        // gives a radius of 90 and a height of 155.
                        if ((oRenderObject.Size.Height - (oRenderObject.Size.Width / 2)) < 65)
                        {
                            iRadius = oRenderObject.Size.Height - 65;
                            oRenderObject.Size = new Size((iRadius * 2 + 30), oRenderObject.Size.Height);
                           
                        }
                        else
                        {
                            iRadius = (oRenderObject.Size.Width / 2) - 10;
                            oRenderObject.Size = new Size(oRenderObject.Size.Width, iRadius + 65);
                        }
                        this.Size = new Size(oRenderObject.Size.Width, oRenderObject.Size.Height);

                        angMeter = new ChartDirector.AngularMeter(this.Size.Width, this.Size.Height, 0xffffff, 0x000000, 1);
                        // The centre sits 40 px above the bottom edge, leaving room for the value
                        // text, and the dial spans -90 to 90 degrees, a half circle opening
                        // upward.
                        angMeter.setMeter(this.Size.Width / 2, this.Size.Height - 40, iRadius, -90, 90);
                        angMeter.setLabelStyle("Arial", 8);
                        bRearranged = true;
                        // Default range of -1000 to 1000 with four major ticks of 500, used when
                        // the chart has no axis child.
                        double dMin = -1000; double dMax = 1000;
                        double dTicks = (dMax - dMin) / 4;

                        for (int i = 0; i < oEdata.oParent.oMenuChildCollection.Count; i++)
                        {
                            if (oEdata.oParent.oMenuChildCollection[i] != null)
                            {
                                // Axis children are matched by full type name; if there are
                                // several, the last one sets the range and format.
                                switch (oEdata.oParent.oMenuChildCollection[i].GetType().ToString())
                                {
                                    case "IxmeMex.CEAxis":
                                        {
                                            dMin = System.Convert.ToDouble(((CEAxis)oEdata.oParent.oMenuChildCollection[i]).sMinValue);
                                            dMax = System.Convert.ToDouble(((CEAxis)oEdata.oParent.oMenuChildCollection[i]).sMaxValue);
                                            dTicks = (dMax - dMin) / 4;
                                            string sFormatString = "";
                                            // Exponent labels are used for extreme limits: dMax
                                            // above 1e5 or between 0 and 1e-4, or a negative dMin
                                            // nearer zero than 1e-4 or beyond -10000.
                                            if (dMax > 0 && dMax > 1E5)
                                            {
                                                sFormatString = "{value|e}";
                                            }
                                            else if (dMax > 0 && dMax < 0.0001)
                                            {
                                                sFormatString = "{value|e}";
                                            }
                                            else if (dMin < 0 && Math.Abs(dMin) < 0.0001)
                                            {
                                                sFormatString = "{value|e}";
                                            }
                                            else if (dMin < 0 && Math.Abs(dMin) > 10000)
                                            {
                                                sFormatString = "{value|e}";
                                            }
                                            else
                                            {
                                                bool bHasFraction = false;
                                                // Decimals are needed when the quarter step is not
                                                // whole. For example, an axis of 0 to 1 gives a step
                                                // of 0.25, so bHasFraction is true, GetValueFormate
                                                // gets 1/11 ≈ 0.091 and returns "{value|2}". An axis
                                                // of 0 to 100 gives a step of 25 and "{value}".
                                                if ((long)dTicks != dTicks)
                                                    bHasFraction = true;
                                                sFormatString = GetValueFormate(Math.Abs(dMax - dMin) / 11, bHasFraction, sFormatString, 0);
                                            }
                                            angMeter.setLabelFormat(sFormatString);
                                        }
                                        break;
                                }
                            }
                        }

                        // Child 0 of the chart is treated as the primary source; its line colour,
                        // held as numeric text, becomes the needle and value-text colour.
                        string sLineColour = ((CESource)oEdata.oParent.oParent.oMenuChildCollection[0]).sLineColor;
                        if (sLineColour != "")
                        {
                            iNiddleColour = System.Convert.ToInt32(sLineColour);
                        }
                        if (oEdata.sDisplayFormat == null)
                        {
                            oEdata.sDisplayFormat = "#0.00";
                        }

                        double tempValue;
                        // Rounds the reading through the display format with an extra "#" in
                        // front; "3.14159" with "#0.00" gives "3.14" and then 3.14, and this
                        // rounded value is what the needle and text show.
                        tempValue = double.Parse(System.Convert.ToDouble(oEdata.sValue).ToString("#" + oEdata.sDisplayFormat));

                        // A NaN reading pins the needle a tenth of a major tick past dMax.
                        if (oEdata.sValue == "NaN")
                        {
                            angMeter.addPointer(dMax + dTicks / 10, iNiddleColour, iNiddleColour);
                        }
                        else
                        {
                            if (dMin < dMax)
                            {
                                // Out-of-range readings are pinned 2.5 % of the span past the
                                // nearer end so they read as off scale; with 0 to 100, 150 points
                                // at 102.5 and -20 at -2.5. When dMin is not below dMax, no
                                // pinning is done.
                                if (tempValue > dMax)
                                {
                                    angMeter.addPointer(dMax + (dMax - dMin) * (0.025), iNiddleColour, iNiddleColour);
                                }
                                else if (tempValue < dMin)
                                {
                                    angMeter.addPointer(dMin - (dMax - dMin) * (0.025), iNiddleColour, iNiddleColour);
                                }
                                else
                                {
                                    angMeter.addPointer(tempValue, iNiddleColour, iNiddleColour);
                                }
                            }
                            else
                            {
                                angMeter.addPointer(tempValue, iNiddleColour, iNiddleColour);
                            }
                        }

                        // Adding the step four times from dMin can overshoot dMax through
                        // floating-point rounding; dMax is then raised so the last major tick lies
                        // inside the scale. For 0 to 100 the sum is exactly 100 and nothing
                        // changes.
                        double dValue = 0;
                        double dminTemp = dMin;
                        for (int i = 0; i < 4; i++)
                        {
                            dValue = dminTemp + dTicks;
                            dminTemp = dValue;
                        }
                        if (dValue > dMax)
                        {
                            dMax = dValue;
                        }

                        // Major ticks fall at each quarter of the range, minor ticks at half that
                        // step and the smallest at a tenth of it.
                        angMeter.setScale(dMin, dMax, dTicks, dTicks / 2, dTicks / 10);

                        this.sLable = oEdata.oParent.oParent.sLabel;

                        if (oEdata.sValue == "NaN")
                        {
                            // A NaN reading shows a fixed marker text followed by the unit.
                            this.sValue = "1.$ " + ((CEVariableChart)oEdata).sUnit;
                        }
                        else if (tempValue.ToString().ToLower().IndexOf('e') > -1)
                        {
                            this.sValue = tempValue.ToString() + " " + ((CEVariableChart)oEdata).sUnit;
                        }
                        else
                        {
                            this.sValue = tempValue.ToString("#" + oEdata.sDisplayFormat) + " " + ((CEVariableChart)oEdata).sUnit;
                        }
                        
                        // With more than two children, the primary plus at least two band sources,
                        // the dial is split into coloured bands; otherwise one band covers the
                        // whole scale.
                        if (oEdata.oParent.oParent.oMenuChildCollection.Count > 2)
                        {
                            // Runs only for the controls of band sources, whose label differs from
                            // the chart's own label.
                            if (oEdata.sLabel != oEdata.oParent.oParent.sLabel)
                            {
                                // The source-to-colour list is rebuilt with one entry per
                                // non-primary source. Child 0 is the primary source,
                                // whose colour is the needle's.
                                sourceIDColourList = new CKeyedList();
                                // The list was just recreated, so it is empty and gets filled
                                // whenever there is at least one band source; children 1 to
                                // nSourceCount-1 are cast to CESource.
                                if (sourceIDColourList.Count < nSourceCount - 1)
                                {
                                    for (int i = 1; i < nSourceCount; i++)
                                    {
                                        string sSourceId = ((CESource)oEdata.oParent.oParent.oMenuChildCollection[i]).sIdentifier;
                                        string sLineCol = ((CESource)oEdata.oParent.oParent.oMenuChildCollection[i]).sLineColor;
                                        sourceIDColourList.Add(sSourceId, sLineCol);
                                    }
                                }

                                // Each reading is keyed as "value@sourceId". A changed value from
                                // the same source replaces the old entry.
                                string sValueSourceId = oEdata.sValue.ToString() + "@" + oEdata.oParent.sIdentifier;
                                // A new reading of 42.5 from source S2 first removes any entry
                                // ending in "@S2", so each source holds at most one entry in the
                                // shared list.
                                for (int r = valueSourceIDList.Count - 1; r >= 0; r--)
                                {
                                    if (valueSourceIDList[r].ToString().EndsWith("@" + oEdata.oParent.sIdentifier))
                                    {
                                        valueSourceIDList.RemoveAt(r);
                                    }
                                }
                                if (!valueSourceIDList.Contains(sValueSourceId))
                                {
                                    valueSourceIDList.Add(sValueSourceId);
                                }
                                // The list is complete once every band source has reported at
                                // least once.
                                if (valueSourceIDList.Count == nSourceCount - 1)
                                {
                                    valueColourListFill = true;
                                }
                                // With both lists complete, each colour entry's source-id key is
                                // replaced by that source's reading, split at the first "@"; the
                                // colour and the position are kept.
                                if (sourceIDColourList.Count == nSourceCount - 1 && valueSourceIDList.Count == nSourceCount - 1)
                                {
                                    for(int j=0;j<valueSourceIDList.Count;j++)
                                    {
                                        int index = valueSourceIDList[j].ToString().IndexOf("@", 0);
                                        string SourceId = valueSourceIDList[j].ToString().Substring(index + 1);
                                        for (int k = 0; k < sourceIDColourList.Count; k++)
                                        {
                                            if (SourceId == sourceIDColourList.KeyOf(k).ToString())
                                            {
                                                double dSourceValue = System.Convert.ToDouble(valueSourceIDList[j].ToString().Substring(0, index));
                                                int iCol = System.Convert.ToInt32(sourceIDColourList[k].ToString());
                                                sourceIDColourList.RemoveAt(k);
                                                sourceIDColourList.Insert(k,dSourceValue,iCol);
                                                break;
                                            }
                                        }
                                    }
                                    // Sorts the entries by reading in ascending order, swapping
                                    // pairs in place; readings 30 red, 10 blue and 20 green end as
                                    // 10 blue, 20 green, 30 red. The displaced entry is carried as
                                    // "value@colour" text and parsed back.
                                    for (int i = 0; i < sourceIDColourList.Count - 1; i++)
                                    {
                                        double dCurrentValue = System.Convert.ToDouble(sourceIDColourList.KeyOf(i));
                                        for (int j = i + 1; j < sourceIDColourList.Count; j++)
                                        {
                                            double dNextValue = System.Convert.ToDouble(sourceIDColourList.KeyOf(j));
                                            try
                                            {
                                                if (dCurrentValue > dNextValue)
                                                {
                                                    string sTempIDCol = sourceIDColourList.KeyOf(i).ToString() + "@" + sourceIDColourList[i].ToString();
                                                    object oNextKey = sourceIDColourList.KeyOf(j);
                                                    object oNextCol = sourceIDColourList[j];
                                                    sourceIDColourList.RemoveAt(i);
                                                    sourceIDColourList.Insert(i, oNextKey, oNextCol);
                                                    sourceIDColourList.RemoveAt(j);
                                                    int index = sTempIDCol.IndexOf("@", 0);
                                                    double dSwapValue = System.Convert.ToDouble(sTempIDCol.Substring(0, index));
                                                    int iTempCol = System.Convert.ToInt32(sTempIDCol.Substring(index + 1));
                                                    sourceIDColourList.Insert(j, dSwapValue, iTempCol);
                                                    dCurrentValue = dNextValue;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A failed conversion is rethrown with the original
                                                // text and reaches the outer handler, which logs it
                                                // and skips drawing.
                                                throw new Exception(ex.ToString());
                                            }
                                        }
                                    }
                                }
                            }

                            if (valueColourListFill == true)
                            {
                                // Errors in the band loop are swallowed: bands not yet added are
                                // left out, but the meter is still rendered.
                                try
                                {
                                    // Each source's reading is the upper edge of its band. The
                                    // first band starts at dMin, and the last key is replaced by
                                    // dMax so the top band reaches the end of the scale. With 0 to
                                    // 100 and the sorted readings above, the bands are 0–10 blue,
                                    // 10–20 green and 20–100 red.
                                    for (int j = 0; j < sourceIDColourList.Count; j++)
                                    {
                                        if (j == sourceIDColourList.Count - 1)
                                        {
                                            int iColor = System.Convert.ToInt32(sourceIDColourList[j]);
                                            sourceIDColourList.RemoveAt(j);
                                            sourceIDColourList.Insert(j, dMax, iColor);
                                        }
                                        if (j == 0)
                                        {
                                            angMeter.addZone(dMin, System.Convert.ToDouble(sourceIDColourList.KeyOf(j)), System.Convert.ToInt32(sourceIDColourList[j]));
                                        }
                                        else
                                        {
                                            angMeter.addZone(System.Convert.ToDouble(sourceIDColourList.KeyOf(j - 1)), System.Convert.ToDouble(sourceIDColourList.KeyOf(j)), System.Convert.ToInt32(sourceIDColourList[j]));
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        else
                        {
                            // Int32.MaxValue is the fallback colour, used unless there is exactly
                            // one band source, whose line colour then fills the whole scale.
                            string sLineCol = System.Int32.MaxValue.ToString();
                            if (oEdata.oParent.oParent.oMenuChildCollection.Count == 2)
                            {
                                sLineCol = ((CESource)oEdata.oParent.oParent.oMenuChildCollection[1]).sLineColor;
                            }
                            angMeter.addZone(dMin, dMax, System.Convert.ToInt32(sLineCol));
                        }

                         // Renders the finished meter, so all texts, pointer and zones must be
                         // added before this call.
                         chartViewer.Image = angMeter.makeImage();
                        // Moves the control into the variable's own control, which takes it out of
                        // the container it joined at creation; it is then shown for the first
                        // time.
                        if (oEdata.oParent != null && oEdata.oParent is CEVariable)
                        {
                            ((CEVariable)oEdata.oParent).oControl.Controls.Add(this);
                        }

                        this.Show();
                        this.ResumeLayout(false);
                    }
                }
            }
            catch (Exception ex)
			{
				// Any failure during the update is logged with the method name and not rethrown,
				// so the async caller never sees it.
				CLog.AddToErrorLog(ex.ToString(), "[CEChartCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
			}
		}

		/// <summary>
		/// Can run more than once, since Dispose calls it; child disposal happens only while the
		/// control is not disposed, and the data and event steps are guarded by null checks.
		/// </summary>
		public void Release()
		{
			try
			{
				if (this.IsDisposed == false)
				{
                    // The child controls are copied first because disposing a child removes it
                    // from Controls, which would break enumeration of the live collection.
                    System.Collections.ArrayList oItemToDispose = new ArrayList(this.Controls);

                    if (this.components != null)
                        oItemToDispose.AddRange(this.components.Components);

                    foreach (System.Windows.Forms.Control c in oItemToDispose)
                    {
                        c.Dispose();
                    }
                }
                 chartViewer = null;
                 angMeter = null;
                 VToolTip = null;
                 VToolTipStatic = null;
                
				if(this.oData != null)
				{	
					// Releases the data object as well, so the variable linked to this control
					// goes with it.
					this.oData.Release();
					this.oData = null;
				}
                if (oBaseAsync != null)
                {
                    // A new delegate with the same target and method removes the one added in the
                    // constructor, since delegates compare by target and method.
                    oBaseAsync._EventOnAsyncResult -= new CBaseAsync.delOnAsyncResult(OnValueReceived);
                    oBaseAsync = null;
                }
			 }
			catch(Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(), "[CEChartCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
			}
		}
		#endregion
	}
}
