/*
 * Wraps each page element as a TabPage inside one TabCtrlSingleton shared by all sibling pages in
 * the parent's control. The constructor links a CPagesCtrlAux bridge, hands a CBaseAsync to the
 * data object and subscribes OnValueReceived; InitializeComponent then finds or creates the shared
 * tab control. Device results rename, relabel and lay out the page. A click, or a layout pass
 * while the left button is held and another page is active, runs OnClick, which releases the
 * previously active page, records this page's label in Common.Global.activePageName and restarts
 * this page's observers. OnChangedLayout then repositions the child controls from the render
 * engine.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Timers;
using System.Runtime.InteropServices;
using RenderingEngine;
using UserInterfaceBase;
using Logger;

namespace IxmeMex
{

    /// <summary>
    /// Derives from CBaseControl on behalf of CETabPages, whose single base class is TabPage; the
    /// two convert into each other through oTabPages.
    /// </summary>
    internal class CPagesCtrlAux : CBaseControl
    {
        internal CETabPages oTabPages;

        internal CPagesCtrlAux() { }

        /// <summary>
        /// Recovers the owning tab page from a CBaseControl reference.
        /// </summary>
        public static implicit operator CETabPages(CPagesCtrlAux oPageAux)
        {
            return oPageAux.oTabPages;
        }
    }

    [ToolboxItem(true)]
    public class CETabPages : System.Windows.Forms.TabPage, IRelease
    {
        /// <summary>
        /// Native cursor and input calls from user32, used by LeftMouseClick and by the simulated
        /// press in OnChangedLayout.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int x, int y);
        [DllImport("user32.dll")]
        public static extern void mouse_event(int dwFlags, int dx, int dy, int cButtons, int dwExtraInfo);

        /// <summary>
        /// Button-down and button-up flag values passed to mouse_event.
        /// </summary>
        public const int MOUSEEVENTF_LEFTDOWN = 0x02;
        public const int MOUSEEVENTF_LEFTUP = 0x04;

        private CPagesCtrlAux oPagesCtrlAux;
        private System.ComponentModel.Container components = null;
        protected CEData oData = null;
        public CBaseAsync oBaseAsync = null;
        protected bool bRearranged = false;
        /// <summary>
        /// Shared tab control this page was added to; set only when the data is valid and a parent
        /// control exists.
        /// </summary>
        private TabCtrlSingleton tabControl;
        public string clickedButton = string.Empty;

        public CETabPages(CEData oEdata)
        {
            oPagesCtrlAux = new CPagesCtrlAux();
            oPagesCtrlAux.oTabPages = this;
            oBaseAsync = new CBaseAsync(this);
            oData = oEdata;
            oBaseAsync._EventOnAsyncResult += new CBaseAsync.delOnAsyncResult(OnValueReceived);
            oData.oBaseAsync = this.oBaseAsync;
            bRearranged = false;

            // InitializeComponent reads oData and oData.oParent, so it must run after the
            // assignment above.
            InitializeComponent();
            
        }

        /// <summary>
        /// Returns the page's data object, which is null once Release has run.
        /// </summary>
        public CEData GetData()
        {
            return oData;
        }
        /// <summary>
        /// implicitily converts the control to CBaseControl
        /// </summary>
        /// <param name="tbPages"></param>
        /// <returns></returns>
        public static implicit operator CBaseControl(CETabPages tbPages)
        {
            return tbPages.oPagesCtrlAux;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        
        /// <summary>
        /// Creates the component container, starts the page at size 0 until a result is laid out,
        /// wires Click and Layout, and attaches the page to the parent's TabCtrlSingleton. The
        /// first valid page under a parent creates that tab control, names it after the parent's
        /// identifier and sizes it to the parent's width and 75 less than its height, e.g. 800 by
        /// 525 for an 800 by 600 parent; later pages find it among the parent's controls and join
        /// it. Invalid data or a missing parent control leaves the page unattached.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = this.oData.sIdentifier;
            this.Text = this.oData.sLabel;
            this.Size = new System.Drawing.Size(0, 0);
            bool bIsTabCtrlPresent = false;
            this.Click += new System.EventHandler(OnClick);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(OnChangedLayout);

            Control oParentControl = this.oData.oParent.GetControl();
            if (this.oData.bValidity && oParentControl != null)
            {
                foreach (Control ctrl in oParentControl.Controls)
                {
                    if (ctrl is IxmeMex.TabCtrlSingleton)
                    {
                        this.tabControl = ctrl as IxmeMex.TabCtrlSingleton;
                        this.tabControl.Controls.Add(this);
                        bIsTabCtrlPresent = true;
                        break;
                    }
                }
                if (!bIsTabCtrlPresent)
                {
                    this.tabControl = new TabCtrlSingleton();
                    this.tabControl.Size = new System.Drawing.Size(oParentControl.Size.Width, oParentControl.Size.Height - 75);
                    this.tabControl.Name = this.oData.oParent.sIdentifier;
                    this.tabControl.Controls.Add(this);
                    oParentControl.Controls.Add(this.tabControl);
                }
            }
            this.ResumeLayout(false);
        }

        /// <summary>
        /// To Receive the value from the  device and Update the UI
        /// </summary>
        /// <param name="oUpdatedObject"></param>
        /// <param name="bSuccess"></param>
        public virtual void OnValueReceived(Object oUpdatedObject, Boolean bSuccess)
        {
            // Records whether SuspendLayout ran, so the finally block resumes layout only when it
            // was suspended, including after an exception.
            bool bLayoutSuspended = false;
            try
            {
                if (bSuccess && oUpdatedObject != null)
                {
                    this.SuspendLayout();
                    bLayoutSuspended = true;
                    // Throws InvalidCastException for anything but a CEPage, which the general
                    // catch logs.
                    CEPage oMenuElement = (CEPage)oUpdatedObject;
                    // Identifier and label replace the constructor values only when the result
                    // supplies them.
                    if (oMenuElement.sIdentifier != null)
                        this.Name = oMenuElement.sIdentifier;
                    if (oMenuElement.sLabel != null)
                        this.Text = oMenuElement.sLabel;
                    Control oParentControl = this.oData.oParent.GetControl();
                    if (oParentControl != null)
                    {
                        CRenderControls oRenderControl = new CRenderControls(oParentControl.Size);
                        RenderingEngine.CRenderObject oRenderObject = oRenderControl.InitCreateControls(this.oData);
                        if (oRenderObject != null)
                        {
                            this.Size = new System.Drawing.Size(oRenderObject.Size.Width, oRenderObject.Size.Height);
                            this.Location = new System.Drawing.Point(oRenderObject.Position.X, oRenderObject.Position.Y);
                            // A CEDialogCtrl parent keeps its own size; any other parent takes the
                            // size the render engine computed for it.
                            if (!(oParentControl is CEDialogCtrl))
                                oParentControl.Size = new System.Drawing.Size(oRenderObject.oParent.Size.Width, oRenderObject.oParent.Size.Height);
                        }
                        
                    }
                    // Raised only after the result was processed without an exception.
                    Common.Global.tabPageCtrlReceived = true;
                }
            }
            catch (System.OverflowException exc)
            {
                Logger.CLog.AddToErrorLog(exc.ToString(),
                                              "[CETabPages -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
            catch (System.ArgumentException exc)
            {
                Logger.CLog.AddToErrorLog(exc.ToString(),
                                              "[CETabPages -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
            catch (System.Exception exc)
            {
                Logger.CLog.AddToErrorLog(exc.ToString(),
                                              "[CETabPages -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
            finally
            {
                if (bLayoutSuspended)
                    this.ResumeLayout(false);
            }
        }

        /// <summary>
        /// This Method is Called when the user clicks the Tab Page Control.
        /// Logic:
        ///     1. Loop throug the Parent Children and find whether the currently clicked 
        ///         page is new or not.
        ///     2. If new, First release the old one
        ///     3: Update the Static Controls of the current page directly using the local 
        ///         variable (activePageName)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClick(object sender, EventArgs e)
        {
            // The flag is set and then tested at once, so the block below runs on every click; it
            // is cleared before the work starts.
            Common.Global.bIsPageClicked = true;
            try
            {

                if (Common.Global.bIsPageClicked)
                {
                    Common.Global.bIsPageClicked = false;
                   
                    int index = 0;
                    // When the clicked page is already active, nothing is released or restarted;
                    // only the name and timestamp below are refreshed.
                    if (oData.oParent != null && Common.Global.activePageName != this.oData.sLabel)
                    {
                        // Finds this page's position among its siblings by label; siblings that
                        // are not CEPage fail the cast and are skipped, and index stays 0 if no
                        // label matches.
                        for (int i = 0; i < oData.oParent.oMenuChildCollection.Count; i++)
                        {
                            try
                            {
                                CEPage page = (CEPage)oData.oParent.oMenuChildCollection[i];
                                if (page.sLabel == this.oData.sLabel)
                                {
                                    index = i;
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                            }

                        }
                        // Releases the page that was active before the click, passing the clicked
                        // page's index; with duplicate labels only the first match is released.
                        for (int i = 0; i < oData.oParent.oMenuChildCollection.Count; i++)
                        {
                            try
                            {
                                CEPage page = (CEPage)oData.oParent.oMenuChildCollection[i];
                                //To Release all the running variable
                                if (page.sLabel == (Common.Global.activePageName))
                                {
                                    page.ReleaseIndividualPage(index);
                                    break;
                                }

                            }
                            catch (Exception)
                            {
                            }

                        }

                        // The active name must change before the restart loop, which searches for
                        // the page carrying that name.
                        Common.Global.activePageName = this.oData.sLabel;
                        Common.Global.activeAlertChild = false;
                        // Formats the current time as short day name, day, short month name,
                        // four-digit year and 24-hour time.
                        Common.Global.activeAlertsTimeStamp = System.DateTime.Now.ToString("ddd d MMM yyyy HH:mm:ss");

                        for (int i = 0; i < oData.oParent.oMenuChildCollection.Count; i++)
                        {
                            try
                            {
                                CEPage page = (CEPage)oData.oParent.oMenuChildCollection[i];
                                //To Start all the running variable
                                if (page.sLabel == (Common.Global.activePageName))
                                {
                                    // Restarts observers only on the first sibling whose label
                                    // matches the newly active page.
                                    page.ReStartObservers();
                                    break;
                                }

                            }
                            catch (Exception)
                            { }
                        }
                        
                    }
                    
                }
                // Runs even when the page was already active, so every click refreshes the active
                // name and alerts timestamp.
                Common.Global.activePageName = this.oData.sLabel;
                Common.Global.activeAlertsTimeStamp = System.DateTime.Now.ToString("ddd d MMM yyyy HH:mm:ss");
                
                
            }
            catch (System.Exception exc)
            {
                Logger.CLog.AddToErrorLog(exc.ToString(),
                                               "[CETabPages -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }

        }


        /// <summary>
        /// Moves the cursor to the given screen coordinates and sends a left press and release
        /// there.
        /// </summary>
        public static void LeftMouseClick(int xpos, int ypos)
        {
            SetCursorPos(xpos, ypos);
            mouse_event(MOUSEEVENTF_LEFTDOWN, xpos, ypos, 0, 0);
            mouse_event(MOUSEEVENTF_LEFTUP, xpos, ypos, 0, 0);
        }

        /// <summary>
        /// Re-applies the render engine's positions to each child control on every layout of the
        /// page.
        /// </summary>
        private void OnChangedLayout(object sender, System.Windows.Forms.LayoutEventArgs e)
        {
            try
            {
                this.SuspendLayout();
                if (this.oData == null)
                    return;
                else
                {
                    // Scroll is reset to the origin so the positions set below are applied with
                    // the page unscrolled.
                    this.AutoScrollPosition = new Point(0,0);
                   
                    Point ptCursor = new Point(0, 0);
                    // A layout raised while the left button is down and another page is active is
                    // treated as a switch to this page, so OnClick runs even when Click did not
                    // fire.
                    if(Control.MouseButtons == MouseButtons.Left && Common.Global.activePageName != string.Empty && Common.Global.activePageName != this.oData.sLabel)
                    {
                        ptCursor = Cursor.Position;
                        // ypos always works out to 153 whatever the cursor's height: a cursor at Y
                        // 400 gives diff -247 and ypos 153; only X follows the cursor.
                        int diff = 153 - ptCursor.Y;
                        int ypos = ptCursor.Y + diff; ;
                        // Mono's user32 has no mouse_event: the press is skipped, the click
                        // logic and the layout still run.
                        try { mouse_event(MOUSEEVENTF_LEFTDOWN, ptCursor.X, ypos, 0, 0); }
                        catch (EntryPointNotFoundException) { }

                        this.OnClick(sender, e);
                    }
                    Control oParentControl = this.oData.oParent.GetControl();
                    CRenderControls oRenderControl = new CRenderControls(oParentControl.Size);
                    RenderingEngine.CRenderObject oRenderObject = oRenderControl.InitCreateControls(this.oData);
                    // Collects which of the CHART and GROUP types occur among the rendered
                    // children; the list is cleared and rebuilt for each child control.
                    ArrayList oChartType = new ArrayList( );
                    if (oRenderObject != null)
                    {
                        foreach (Control oControl in this.Controls)
                        {
                            oChartType.Clear();
                            for (int i = 0; i < oRenderObject.oMenuChildCollection.Count; i++)
                            {
                                RenderingEngine.CRenderObject oCheckObject = (RenderingEngine.CRenderObject)oRenderObject.oMenuChildCollection[i];
                                if (oCheckObject.sType == "CHART" ||
                                    oCheckObject.sType == "GROUP")
                                {
                                    if (!oChartType.Contains(oCheckObject.sType))
                                    {
                                        oChartType.Add(oCheckObject.sType);
                                    }
                                }
                            }
                            // Controls other than static labels are looked up by their Name; a
                            // control without a render entry keeps its current position.
                            RenderingEngine.CRenderObject oCtrlRenderObject = null;
                            // Static labels match the render identifier up to its last colon, e.g.
                            // a render identifier temp:3 matches a label named temp; an identifier
                            // without a colon makes Substring throw and the outer catch ends the
                            // pass.
                            if (oControl is CEStaticCtrl)
                            {
                                for (int j = 0; j < oRenderObject.oMenuChildCollection.Count; j++)
                                {
                                    RenderingEngine.CRenderObject oTempRenderObject = (RenderingEngine.CRenderObject)oRenderObject.oMenuChildCollection[j];

                                    if (oControl.Name == oTempRenderObject.sIdentifier.Substring(0, oTempRenderObject.sIdentifier.LastIndexOf(':')))
                                    {
                                        oCtrlRenderObject = oTempRenderObject;
                                        break;
                                    }
                                }
                            }
                            else
                                oCtrlRenderObject = (RenderingEngine.CRenderObject)oRenderObject.oMenuChildCollection.GetValue(oControl.Name);
                            if (oCtrlRenderObject != null)
                            {
                                // With a chart present, VFLOATS and IMAGE controls keep their
                                // position; VFLOATS with only a group goes to its render position,
                                // and everything else goes through CalculateLayout's special-case
                                // recalculation. VFLOATS alongside both a chart and a group is
                                // skipped, since the chart test comes first.
                                if ((oCtrlRenderObject.sType == "VFLOATS") && (oChartType.Contains("CHART")))
                                    continue;
                                else if ((oCtrlRenderObject.sType == "VFLOATS") && (oChartType.Contains("GROUP")))
                                {
                                    oControl.Location = new System.Drawing.Point(oCtrlRenderObject.Position.X, oCtrlRenderObject.Position.Y);
                                }
                                else if ((oCtrlRenderObject.sType == "IMAGE") && (oChartType.Contains("CHART")))
                                    continue;
                                else
                                {
                                    CalculateLayout oCalcLayout = new CalculateLayout();
                                    oControl.Location = oCalcLayout.RecalcualtePositionSpecialCase(oCtrlRenderObject);
                                }
                            }
                        }
                    }
                    this.ResumeLayout(false);
                    // Focus returns to the page after each pass, and the catch below does the same
                    // after a failure.
                    this.Focus();
                }
            }
            catch (System.Exception exc)
            {
                this.Focus();

                Logger.CLog.AddToErrorLog(exc.ToString(),
                                               "[CETabPages -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        

        /// <summary>
        /// Releases the resources
        /// </summary>
        public void Release()
        {
            // Calls Release on each child control and component rather than disposing them; a
            // child that does not implement IRelease fails the cast, is logged outside design
            // mode, and the loop moves on.
            try
            {
                if (!IsDisposed)
                {
                    ArrayList oControlList = new ArrayList(this.Controls);
                    if (this.components != null)
                        oControlList.AddRange(this.components.Components);
                    foreach (object oItem in oControlList)
                    {
                        try
                        {
                            ((IRelease)oItem).Release();
                        }
                        catch (System.Exception exc)
                        {
                            if (!this.DesignMode)
                                Logger.CLog.AddToErrorLog(exc.ToString(),
                                                         "[CETabPages -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
                        }
                    }
                }
                // Nulling oData and oBaseAsync lets a repeated call skip these steps, and GetData
                // then returns null.
                if (oData != null)
                {
                    oData.Release();
                    oData = null;
                }
                if (oBaseAsync != null)
                {
                    // A new delegate for the same method and instance compares equal, so this
                    // removes the constructor's subscription.
                    oBaseAsync._EventOnAsyncResult -= new CBaseAsync.delOnAsyncResult(OnValueReceived);
                    oBaseAsync = null;
                }
            }
            catch (System.Exception exc)
            {
                Logger.CLog.AddToErrorLog(exc.ToString(),
                                               "[CETabPages -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
    }
}
