/*
 * Hosts three WinForms containers: a top-most dialog form, a group box and a panel. The dialog and
 * the group box each bind to a CEData node, register a CBaseAsync result callback and, when a
 * successful result arrives, use CRenderControls to compute their size and position from the
 * parent control's size. The dialog also shows up to three option buttons taken from
 * Global.optionLabels. An option click writes the chosen zero-based index through CEFormAux and
 * resets the shared menu flags in Global. Release cascades through child controls that implement
 * IRelease. Small auxiliary CBaseControl classes keep back-references so that controls convert
 * implicitly to and from CBaseControl.
 */
namespace IxmeMex
{
    using SDKTYPELIBLib;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using UserInterfaceBase;
    using Common;
    using Logger;
    using RenderingEngine;
    using System.IO;

    /// <summary>
    /// A top-most, fixed-border form with a bottom action bar holding a Close button and up to
    /// three option buttons. Its state is split between instance fields and static flags in Global
    /// that other dialogs read and write, so the order in which dialogs are opened and closed
    /// matters.
    /// </summary>
    public class CEDialogCtrl : System.Windows.Forms.Form, UserInterfaceBase.IRelease
    {
        /// <summary>
        /// DDC FormAux to be used for value write this dialog.
        /// </summary>
        private CEFormAux oFormAux;
        /// <summary>
        /// Bottom bar placed at y = 620. It holds the timestamp label and all four buttons, and
        /// because it is a CEPanelCtrl it is released by this form's Release.
        /// </summary>
        private CEPanelCtrl PanelActionArea;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOption1, btnOption2, btnOption3;
        private System.Windows.Forms.Label lblTimeStamp;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// True means the constructor shows the form with ShowDialog; false means
        /// InitializeComponent shows it with Show. It must be assigned before InitializeComponent
        /// runs, and the parameterless constructor leaves it false, so that path always shows the
        /// form modelessly.
        /// </summary>
        private bool bModel = false;
        /// <summary>
        /// Data node whose results drive the layout; it supplies the parent control and the SDK
        /// manager that the button handlers use. It stays null when the parameterless constructor
        /// is used.
        /// </summary>
        public CEData oData = null;
        public CBaseAsync oBaseAsync = null;
        /// <summary>
        /// Stays false until the first successful OnValueReceived has sized and positioned the
        /// form.
        /// </summary>
        protected bool bRearranged = false;

        /// <summary>
        /// Managed RecursiveGroup.
        /// </summary>
        /// <param name="oEdata">Initial Dialog Data</param>
        /// <param name="bDialog">Whether the dialog is shown modal</param>
        public CEDialogCtrl(CEData oEdata, bool bDialog)
        {
            // The aux object is created before anything else so the implicit conversion to
            // CBaseControl can return it; the back-reference lets code that holds only the aux
            // object reach this form.
            oFormAux = new CEFormAux();
            oFormAux.oDialogCtrl = this;
            // The async helper is created and attached to the data before InitializeComponent
            // runs. Once the form is shown, results may be raised to OnValueReceived.
            oBaseAsync = new CBaseAsync(this);                       
            oData = oEdata;
            oData.oBaseAsync = oBaseAsync;
            oBaseAsync._EventOnAsyncResult += new CBaseAsync.delOnAsyncResult(OnValueReceived);        

            // Display Dialog box either as Modal or Modeless
               bModel = bDialog;

            // To indicate whether or not this dialog is got arranged.
               bRearranged = false;

               // InitializeComponent shows a modeless dialog. A modal one is shown at the end, after
               // its title and timestamp are set, as ShowDialog blocks until it is closed.
               InitializeComponent();
               // The first dialog constructed while a menu display is pending claims it by setting
               // isMenuDisplayOpened. InitializeComponent has already filled the option buttons,
               // because its check for isMenuDisplayOpened == false ran before this assignment.
               if ((Global.isMenuDisplay == true) && (Global.isMenuDisplayOpened == false))
               {
                   Global.isMenuDisplayOpened = true;
                   this.Text = Global.menuDisplayTitle;
               }
               // The timestamp line is shown only for a dialog titled exactly "Alerts" that was
               // opened from the alert popup; every other dialog hides the label.
               if (this.Text == "Alerts" && Global.alertPopupClicked == true)
               {
                   lblTimeStamp.Text = "Active Alerts as of: " + Global.activeAlertsTimeStamp + ". To refresh the screen close this page and re-open.";
                   lblTimeStamp.Visible = true;
               }
               else
                   lblTimeStamp.Visible = false;
               if (bModel == true)
                   this.ShowDialog();
        }

        /// <summary>
        /// Lets the form be passed wherever a CBaseControl is expected by handing out its
        /// CEFormAux. A form built with the parameterless constructor has no aux object, so the
        /// conversion yields null.
        /// </summary>
        public static implicit operator CBaseControl(CEDialogCtrl oDialogCtrl)
        {
            return oDialogCtrl.oFormAux;
        }

        protected virtual void OnInitialized()
        {
        }

        /// <summary>
        /// In Disconnection we just show the Message. C# DDC will handle the Disconnection process.
        /// </summary>
        public void DisconnectingNow()
        {
            // Blocks the calling thread until the user dismisses the message box.
            System.Windows.Forms.MessageBox.Show("Disconnecting...");
        }

        public CEDialogCtrl()
        {

          //
          // Required for Windows Form Designer support
          //
            InitializeComponent();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>

        protected override void Dispose(bool disposing)
        {
            // Release and the global resets run only when disposing from managed code with
            // components assigned. InitializeComponent always assigns components, so in practice
            // this covers every disposal of a fully constructed form.
            if (disposing)
            {
                if (components != null)
                {
                    this.Release();
                    // Closing any dialog clears the alert-popup flag; the active page name is
                    // cleared only when this dialog was marked as an active alert child.
                    Global.alertPopupClicked = false;
                    if (Global.activeAlertChild)
                    {
                        Global.activeAlertChild = false;
                        Global.activePageName = "";
                    }                    
                }                  
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Rearranges the dialog when its data is received.
        /// </summary>
        /// <param name="oUpdatedObject"></param>
        /// <param name="bSuccess"></param>
        public virtual void OnValueReceived(object oUpdatedObject, bool bSuccess)
        {
            try
            {
                // A failed or empty result is ignored and leaves bRearranged unchanged, so the
                // form keeps its default 825 x 690 size.
                if (bSuccess == true && oUpdatedObject != null)
                {
                    this.SuspendLayout();

                    // Any result that is not a CEWindow is cast to CEDialog. Another type throws
                    // InvalidCastException there, which the general catch below logs.
                    if (oUpdatedObject is CEWindow)
                    {
                        CEWindow oWindow = (CEWindow)oUpdatedObject;
                        this.Text = oWindow.sLabel;
                        this.Enabled = !oWindow.ReadOnly;
                    }
                    else
                    {
                        CEDialog oDialog = (CEDialog)oUpdatedObject;
                        this.Text = oDialog.sLabel;
                        this.Enabled = !oDialog.ReadOnly;
                    }
                    Control oParentCtrl = null;
                    // This branch is taken only when a menu display is pending that the
                    // constructor did not claim. It then re-parents oData under
                    // Global.MethodButtonData and takes the title from that node.
                    if ((Global.isMenuDisplay == true) && (Global.isMenuDisplayOpened == false))
                    {
                        oParentCtrl = ((CEData)Global.MethodButtonData).GetControl();
                        oData.oParent = (CEData)Global.MethodButtonData;
                        this.Text = oData.oParent.sLabel;
                    }
                    else
                    {
                        oParentCtrl = oData.oParent.GetControl();
                    }
                    // The renderer starts from the parent control's current size, and
                    // InitCreateControls returns the layout for oData. It can return null, in
                    // which case the form's size, location and the parent's size are all left as
                    // they are.
                    CRenderControls oRenderControl = new CRenderControls(oParentCtrl.Size);
                    CRenderObject oRender = oRenderControl.InitCreateControls(oData);

                    if (oRender != null)
                    {
                        this.Size = new Size(oRender.Size.Width, oRender.Size.Height);
                        this.Location = new Point(oRender.Position.X, oRender.Position.Y);
                        // Rendering can change the parent's size too, so the parent control is
                        // resized to the size the render reports for the parent node.
                        oParentCtrl.Size = new Size(oRender.oParent.Size.Width, oRender.oParent.Size.Height);
                    }
                    ReinitializeButtonColtrols();

                    // To indicate whether or not this dialog is got arranged.
                    bRearranged = true;

                    this.ResumeLayout(false);
                }
            }
            catch (System.OverflowException ex)
            {
                // Every exception, whatever its type, is logged with the class and method name as
                // a prefix and is not rethrown, so a failed rearrange leaves bRearranged false.
                CLog.AddToErrorLog(ex.ToString(), "[CEDialogCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
             catch (System.ArgumentException ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEDialogCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
            catch (System.Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEDialogCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }

        }

        /// <summary>
        /// Builds the form, then shows it modelessly when bModel is false. The buttons are laid out
        /// right to left, 80 px wide with a 100 px pitch: Close at x = 725, option 3 at 625, option
        /// 2 at 525 and option 1 at 425.
        /// </summary>
        private void InitializeComponent()
        {
            this.ControlBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.PanelActionArea = new CEPanelCtrl();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOption1 = new System.Windows.Forms.Button();
            this.btnOption2 = new System.Windows.Forms.Button();
            this.btnOption3 = new System.Windows.Forms.Button();
            this.lblTimeStamp = new System.Windows.Forms.Label();

            this.BringToFront();

            //-------------------------------
            this.PanelActionArea.SuspendLayout();

            //-------------------------------
            // this
            //-------------------------------
            this.SuspendLayout();
            this.TopMost = true;
            //-------------------------------
            // PanelActionArea
            //-------------------------------
            this.PanelActionArea.Controls.Add(this.lblTimeStamp);
            this.PanelActionArea.Controls.Add(this.btnCancel);
            this.PanelActionArea.Controls.Add(this.btnOption3);
            this.PanelActionArea.Controls.Add(this.btnOption2);
            this.PanelActionArea.Controls.Add(this.btnOption1);
            this.PanelActionArea.Dock = DockStyle.None;
            this.PanelActionArea.Location = new Point(0, 620);
            this.PanelActionArea.Name = "PanelActionArea";
            this.PanelActionArea.Size = new System.Drawing.Size(824, 40);
            this.PanelActionArea.TabIndex = 0;
            //-------------------------------       
            //btnCancel
            //-------------------------------
            this.btnCancel.Location = new System.Drawing.Point(725, 6);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Close";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.Click += new System.EventHandler(this.On_Cancel_Click);
            //-------------------------------
            //btnOption3
            //-------------------------------
            this.btnOption3.Location = new System.Drawing.Point(625, 6);
            this.btnOption3.Name = "btnOption3";
            this.btnOption3.TabIndex = 3;
            this.btnOption3.Text = "3";
            this.btnOption3.Size = new System.Drawing.Size(80, 24);
            this.btnOption3.Visible = false;
            this.btnOption3.Click += new System.EventHandler(this.Option3_Click);
            //-------------------------------
            //btnOption2
            //-------------------------------
            this.btnOption2.Location = new System.Drawing.Point(525, 6);
            this.btnOption2.Name = "btnOption2";
            this.btnOption2.TabIndex = 2;
            this.btnOption2.Text = "2";
            this.btnOption2.Size = new System.Drawing.Size(80, 24);
            this.btnOption2.Visible = false;
            this.btnOption2.Click += new System.EventHandler(this.Option2_Click);
            //-------------------------------
            //btnOption1
            //-------------------------------
            this.btnOption1.Location = new System.Drawing.Point(425, 6);
            this.btnOption1.Name = "btnOption1";
            this.btnOption1.TabIndex = 1;
            this.btnOption1.Text = "1";
            this.btnOption1.Size = new System.Drawing.Size(80, 24);
            this.btnOption1.Visible = false;
            this.btnOption1.Click += new System.EventHandler(this.Option1_Click);

            //Menu Display Buttons
            if (Global.optionLabels.Count > 0 && Global.isMenuDisplayOpened == false)
            {
                switch (Global.optionLabels.Count)
                {
                    case 1:
                        this.Text = Global.menuDisplayTitle;
                        btnOption3.Text = Global.optionLabels[0].ToString();
                        btnOption3.Visible = true;
                        break;
                    case 2:
                        this.Text = Global.menuDisplayTitle;
                        btnOption3.Text = Global.optionLabels[1].ToString();
                        btnOption3.Visible = true;
                        btnOption2.Text = Global.optionLabels[0].ToString();
                        btnOption2.Visible = true;
                        break;
                    case 3:
                        this.Text = Global.menuDisplayTitle;
                        btnOption3.Text = Global.optionLabels[2].ToString();
                        btnOption3.Visible = true;
                        btnOption2.Text = Global.optionLabels[1].ToString();
                        btnOption2.Visible = true;
                        btnOption1.Text = Global.optionLabels[0].ToString();
                        btnOption1.Visible = true;
                        break;
                    default:
                        btnOption1.Visible = false;
                        btnOption2.Visible = false;
                        btnOption3.Visible = false;
                        break;
                }
                 
            }

            //
            // lblTimeStamp
            //
            this.lblTimeStamp.AutoSize = true;
            this.lblTimeStamp.Location = new System.Drawing.Point(16, 8);
            this.lblTimeStamp.Name = "lblTimeStamp";
            this.lblTimeStamp.Size = new System.Drawing.Size(101, 16);
            this.lblTimeStamp.TabIndex = 4;
            this.lblTimeStamp.Text = "Active Alerts as of :";
            lblTimeStamp.Visible = false;

            //-------------------------------
            // PanelButtons
            //-------------------------------
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(824, 638);
            this.Controls.Add(this.PanelActionArea);
            this.Name = "CEDialogCtrl";
            this.Text = "CEDialogCtrl";
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();

            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;

            // Display Dialog box centered on its parent.
            // -------------------
            this.StartPosition = FormStartPosition.CenterParent;
            if (oData != null)
            {
                this.Name = oData.sIdentifier;
                this.Text = oData.sLabel;
            }
            this.AutoScroll = true;

            //Set the Icon and Std Size
            Image img = null;
            byte[] fileBytes = Convert.FromBase64String(Global.IconBase64);
            if (fileBytes != null)
            {
                MemoryStream stream = new MemoryStream(fileBytes);
                img = Image.FromStream(stream);
            }
            this.Icon = Icon.FromHandle(((Bitmap)img).GetHicon());
           
            this.Size = new Size(825, 690);

            //Displays a modeless Dialog Box (the constructor shows a modal one)
            // ------------------------
            if (bModel == false)
                this.Show();

            this.ResumeLayout(false);
        }

        private void ReinitializeButtonColtrols()
        {
        }
        /// <summary>
        /// Closes the form first and then decides whether to abort the pending menu. The abort is
        /// written only when a menu display is open and this dialog's parent is the menu button
        /// data.
        /// </summary>
        private void On_Cancel_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
                if ((Global.isMenuDisplay == true) && (Global.isMenuDisplayOpened == true) && oData.oParent == (CEData)Global.MethodButtonData)
                {
                    // When a third-level group was found, the flag is consumed and nothing is
                    // written, so Global.isMenuDisplay and isMenuDisplayOpened stay set for the
                    // next dialog.
                    if (Global.thirdLevelGroupFound)
                    {
                        Global.thirdLevelGroupFound = false;
                    }
                    else
                    {
                        // Opens the aux connection through the dialog's SDK manager before
                        // writing, and writes 2 to the abort enum. That is the same pattern each
                        // option handler uses for its button enum.
                        oFormAux.Initialize("VelledexControls", 0, string.Empty, oData.ioISDKManager);
                        oFormAux.WriteValue(enumSDKAccessType.Write, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU", "__DDC_ADDONS.0.__DDC__METHODGUI_BUTTONBARABORT_ENUM", 2);
                        Global.isMenuDisplay = false;
                        Global.isMenuDisplayOpened = false;
                    }
                }
                // Every exit path hides the option buttons and empties Global.optionLabels, so the
                // next dialog does not reuse stale menu labels.
                btnOption1.Visible = false;
                btnOption2.Visible = false;
                btnOption3.Visible = false;
                Global.optionLabels.Clear();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Option 1 is visible only when three labels exist and shows optionLabels[0], so its
        /// result index is always 0.
        /// </summary>
        private void Option1_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
                oFormAux.Initialize("VelledexControls", 0, string.Empty, oData.ioISDKManager);
                oFormAux.WriteValue(enumSDKAccessType.Write, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU", "__DDC_ADDONS.0.__DDC__METHODGUI_CHOICESRESULT", 0);
                oFormAux.WriteValue(enumSDKAccessType.Write, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU", "__DDC_ADDONS.0.__DDC__METHODGUI_DIALOGBUTTON1_ENUM", 2);
                Global.isMenuDisplay = false;
                Global.isMenuDisplayOpened = false;
                btnOption1.Visible = false;
                btnOption2.Visible = false;
                btnOption3.Visible = false;
                Global.optionLabels.Clear();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Labels are filled from the right, so option 2 shows optionLabels[1] when option 1 is
        /// also visible (three labels) and optionLabels[0] otherwise (two labels). The index
        /// written matches. For example, with two labels option 2 writes 0.
        /// </summary>
        private void Option2_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
                oFormAux.Initialize("VelledexControls", 0, string.Empty, oData.ioISDKManager);
                if (btnOption1.Visible)
                {
                    oFormAux.WriteValue(enumSDKAccessType.Write, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU", "__DDC_ADDONS.0.__DDC__METHODGUI_CHOICESRESULT", 1);
                    oFormAux.WriteValue(enumSDKAccessType.Write, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU", "__DDC_ADDONS.0.__DDC__METHODGUI_DIALOGBUTTON1_ENUM", 2);
                }
                else
                {
                    oFormAux.WriteValue(enumSDKAccessType.Write, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU", "__DDC_ADDONS.0.__DDC__METHODGUI_CHOICESRESULT", 0);
                    oFormAux.WriteValue(enumSDKAccessType.Write, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU", "__DDC_ADDONS.0.__DDC__METHODGUI_DIALOGBUTTON1_ENUM", 2);
                }
                Global.isMenuDisplay = false;
                Global.isMenuDisplayOpened = false;
                btnOption1.Visible = false;
                btnOption2.Visible = false;
                btnOption3.Visible = false;
                Global.optionLabels.Clear();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Option 3 always shows the last label, and its index is worked out from which buttons to
        /// its left are visible. With three labels it writes 2; with two, only option 2 is visible,
        /// so it writes 1; with one label it writes 0. In every case the index equals
        /// optionLabels.Count - 1.
        /// </summary>
        private void Option3_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
                oFormAux.Initialize("VelledexControls", 0, string.Empty, oData.ioISDKManager);
                if (btnOption1.Visible)
                {
                    oFormAux.WriteValue(enumSDKAccessType.Write, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU", "__DDC_ADDONS.0.__DDC__METHODGUI_CHOICESRESULT", 2);
                    oFormAux.WriteValue(enumSDKAccessType.Write, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU", "__DDC_ADDONS.0.__DDC__METHODGUI_DIALOGBUTTON1_ENUM", 2);
                }
                else if (btnOption2.Visible)
                {
                    oFormAux.WriteValue(enumSDKAccessType.Write, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU", "__DDC_ADDONS.0.__DDC__METHODGUI_CHOICESRESULT", 1);
                    oFormAux.WriteValue(enumSDKAccessType.Write, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU", "__DDC_ADDONS.0.__DDC__METHODGUI_DIALOGBUTTON1_ENUM", 2);
                }
                else
                {
                    oFormAux.WriteValue(enumSDKAccessType.Write, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU", "__DDC_ADDONS.0.__DDC__METHODGUI_CHOICESRESULT", 0);
                    oFormAux.WriteValue(enumSDKAccessType.Write, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU", "__DDC_ADDONS.0.__DDC__METHODGUI_DIALOGBUTTON1_ENUM", 2);
                }
                Global.isMenuDisplay = false;
                Global.isMenuDisplayOpened = false;
                btnOption1.Visible = false;
                btnOption2.Visible = false;
                btnOption3.Visible = false;
                Global.optionLabels.Clear();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Nehelp: Release Memory allocations if any.
        /// </summary>
        public void Release()
        {
            // Takes a snapshot of the direct child controls and of the components container. Only
            // IRelease children are released here: for this form that is PanelActionArea, whose
            // own Release then disposes lblTimeStamp and leaves the buttons alone.
            if (IsDisposed == false)
            {
                ArrayList oAllCtrl = new ArrayList(this.Controls);
                if (this.components != null)
                    oAllCtrl.AddRange(this.components.Components);

                foreach (object oCtrl in oAllCtrl)
                {
                    if (oCtrl is UserInterfaceBase.IRelease)
                    {
                        try
                        {
                            (((UserInterfaceBase.IRelease)oCtrl)).Release();
                            //IsDisposed cannot be used as we are not releasing form but its components
                        }
                        catch (System.Exception ex)
                        {
                            // Release errors are logged only at run time, and each failure is
                            // logged separately so one failing child does not stop the others from
                            // being released.
                            if (!this.DesignMode)//already in design mode code cant actually run as project is not run
                                CLog.AddToErrorLog(ex.ToString(), "[CEDialogCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Aux wrapper that lets a CEGroupCtrl travel as a CBaseControl; oGroupCtrl must be set before
    /// the conversion back is used.
    /// </summary>
    internal class CGroupCtrlAux : CBaseControl
    {
        internal CEGroupCtrl oGroupCtrl;
        internal CGroupCtrlAux()
        {

        }

        public static implicit operator CEGroupCtrl(CGroupCtrlAux oGroupCtrlAux)
        {
            return oGroupCtrlAux.oGroupCtrl;
        }

    }

    /// <summary>
    /// A group box bound to one CEData node. It attaches itself to the node's parent control while
    /// hidden, and it becomes visible only after the first successful result has been laid out.
    /// </summary>
    public class CEGroupCtrl : System.Windows.Forms.GroupBox,UserInterfaceBase.IRelease
    {
        private CGroupCtrlAux oGroupCtrlAux;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        protected CEData oData = null;
        public CBaseAsync oBaseAsync = null;
        protected bool bRearranged = false;

        /// <summary>
        /// Managed RecursiveGroup.
        /// </summary>
        /// <param name="oEdata">Initial Group Data</param>

        public CEGroupCtrl(CEData oEdata)
        {
            // oData is assigned before InitializeComponent, which reads its identifier, validity
            // and parent control.
            oGroupCtrlAux = new CGroupCtrlAux();
            oGroupCtrlAux.oGroupCtrl = this;
            oData = oEdata;
            oBaseAsync = new CBaseAsync(this);
            oData.oBaseAsync = oBaseAsync;
            oBaseAsync._EventOnAsyncResult += new CBaseAsync.delOnAsyncResult(OnValueReceived);

            // To indicate whether or not this group is got arranged.
            bRearranged = false;

            InitializeComponent();
        }

        /// <summary>
        /// Returns the aux object so the group can be passed as a CBaseControl; converting that aux
        /// object back yields this same group.
        /// </summary>
        public static implicit operator CBaseControl(CEGroupCtrl oGroupCtrl)
        {
            return oGroupCtrl.oGroupCtrlAux;
        }

        /// <summary>
        /// Rearranges the group when its data is received.
        /// </summary>
        /// <param name="oUpdatedObject"></param>
        /// <param name="bSuccess"></param>
        public virtual void OnValueReceived(object oUpdatedObject, bool bSuccess)
        {
            try
            {
                if (bSuccess == true && oUpdatedObject != null)
                {
                    this.SuspendLayout();

                    // Every successful result is cast to CEGroup, and any other type is logged by
                    // the general catch.
                    CEGroup oGroup = (CEGroup)oUpdatedObject;
                    this.Name = oGroup.sIdentifier;
                    // The placeholder label "No Label Available" becomes an empty caption, so the
                    // group box shows no title text.
                    if (oGroup.sLabel == "No Label Available")
                        this.Text = "";
                    else
                        this.Text = oGroup.sLabel;

                    System.Windows.Forms.Control oParentCtrl = oData.oParent.GetControl();
                    // Without a parent control the group is neither laid out nor shown, yet
                    // bRearranged is still set to true below.
                    if (oParentCtrl != null)
                    {                        
                        CRenderControls oRenderControl = new CRenderControls(oParentCtrl.Size);
                        CRenderObject oRender = oRenderControl.InitCreateControls(oData);
                        if (oRender != null)
                        {
                            this.Size = new Size(oRender.Size.Width, oRender.Size.Height);
                            this.Location = new Point(oRender.Position.X, oRender.Position.Y);
                            oParentCtrl.Size = new Size(oRender.oParent.Size.Width, oRender.oParent.Size.Height);
                        }
                        // Show is called here rather than in InitializeComponent, so a group stays
                        // hidden until its first result has been laid out.
                        this.Show();
                    }

                    // To indicate whether or not this group is got arranged.
                    bRearranged = true;

                    this.ResumeLayout(false);
                }
            }
            catch (System.OverflowException ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEGroupCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
            catch (System.ArgumentException ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEGroupCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
            catch (System.Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEGroupCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }

        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
        /// Adds the group to its parent only when the node is valid and the parent control exists.
        /// Otherwise the group exists but belongs to no container. The SizeChanged hook is attached
        /// in either case.
        /// </summary>
        private void InitializeComponent()
        {
            this.Hide();
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();
            this.Name = oData.sIdentifier;
            
            System.Windows.Forms.Control oParentCtrl = oData.oParent.GetControl();
            if (oData.bValidity == true && oParentCtrl != null)
                oParentCtrl.Controls.Add(this);
            this.SizeChanged += new System.EventHandler(this.GroupReSized);

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Re-runs the layout whenever the group's size changes. Setting Size here raises
        /// SizeChanged again if the new value differs, so the handler can be re-entered.
        /// </summary>
        private void GroupReSized(object sender, EventArgs e)
        {
            try
            {
                this.SuspendLayout();
                Control parent = oData.oParent.GetControl();
                CRenderControls oRenderControl = new CRenderControls(parent.Size);
                CRenderObject oRender = oRenderControl.InitCreateControls(oData);
                //Groups with columns are not resized here, to reduce parameter window flickering
                CEGroup thisGroup = (CEGroup)((CEGroupCtrl)sender).oData;
                // Groups with columns keep their current bounds, but the sibling repositioning
                // below still runs for them.
                if (oRender != null && !thisGroup.bColumnFound)
                {
                    this.Size = new Size(oRender.Size.Width, oRender.Size.Height);
                    this.Location = new Point(oRender.Position.X, oRender.Position.Y);
                    parent.Size = new Size(oRender.oParent.Size.Width, oRender.oParent.Size.Height);
                }
                // Only when the parent is a GROUP and this group has a non-zero height are the
                // later siblings moved to the positions the render computed for them.
                if (oRender.oParent.sType == "GROUP" && oRender.Size.Height != 0)
                {
                    try
                    {
                        // The data collection and the render collection are indexed in parallel by
                        // i. For example, with count 4 and index 1, siblings 2 and 3 are moved and
                        // separators are skipped; when the group is last, nothing moves.
                        int index = oRender.oParent.oMenuChildCollection.IndexOf(oRender.sIdentifier);
                        int count = oRender.oParent.oMenuChildCollection.Count;
                        if (index != count - 1)
                        {
                            for (int i = index + 1; i < count; i++)
                            {
                                CEData oSiblingData = (CEData)oData.oParent.oMenuChildCollection[i];
                                if (oSiblingData.eStyle != enumMenuType.SEPERATOR)
                                {
                                    Control oSiblingCtrl = oSiblingData.GetControl();
                                    System.Drawing.Point pt = ((CRenderObject)oRender.oParent.oMenuChildCollection[i]).Position;
                                    oSiblingCtrl.Location = pt;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Wrapping the error as text sends it to the outer catch, which swallows
                        // it without logging. Any failure in this handler therefore ends it
                        // silently.
                        throw new Exception(ex.ToString());
                    }
                }
                this.ResumeLayout(false);
            }
            catch (Exception)
            {

            }

        }
        /// <summary>
        /// Nehelp: Release Memory allocations if any.
        /// </summary>
        public void Release()
        {
            // Children are cast to IRelease without a type check. A child that does not implement
            // it throws at the cast, and the inner catch logs that separately.
            try
            {
                if (IsDisposed == false)
                {
                    ArrayList oAllCtrl = new ArrayList(this.Controls);
                    if (this.components != null)
                        oAllCtrl.AddRange(this.components.Components);

                    foreach (object oCtrl in oAllCtrl)
                    {
                        try
                        {
                            (((UserInterfaceBase.IRelease)oCtrl)).Release();
                            //IsDisposed cannot be used as we are not releasing form but its components
                        }
                        catch (System.Exception ex)
                        {
                            if (!this.DesignMode)//already in design mode code cant actually run as project is not run
                                CLog.AddToErrorLog(ex.ToString(), "[CEGroupCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
                        }
                    }
                }
                // Releasing the data node and unsubscribing the callback means later async results
                // no longer reach this group; oData is null from here on.
                if (oData != null)
                {
                    oData.Release();
                    oData = null;
                }
                this.oBaseAsync._EventOnAsyncResult -= new CBaseAsync.delOnAsyncResult(OnValueReceived);
                this.oBaseAsync = null;
               
            }
            catch (System.Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEGroupCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
      

    }

    /// <summary>
    /// A panel whose Release releases IRelease children and disposes Label children; any other
    /// child is left as it is.
    /// </summary>
    public class CEPanelCtrl : System.Windows.Forms.Panel, UserInterfaceBase.IRelease
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Nehelp: Default Constructor
        /// </summary>

        public CEPanelCtrl()
        {
            /* Designer Generated Functions*/
            InitializeComponent();
        }

        /// <summary>
        /// Nehelp: Clean up any resources being used.
        /// </summary>

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the children before the base disposal runs.
                Release();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Nehelp: Clears the containing controls. This function should be called before any update to container control
        /// </summary>

        public void ClearControls()
        {
            // Layout is suspended for the whole clear. The finally block resumes it, resets the
            // scroll to the origin and forces a layout even if a child's Release or Dispose
            // throws.
            this.SuspendLayout();
            try
            {
                if (this.Controls != null)
                {
                    //Release is called before the controls are disposed, so that contained child controls are released too
                    Control[] oCtrlArray = new Control[this.Controls.Count];
                    // The children are copied out before Clear so they can still be released and
                    // disposed after they have been removed from the collection.
                    this.Controls.CopyTo(oCtrlArray, 0);
                    this.Controls.Clear();
                    foreach (Control oCtrl in oCtrlArray)
                    {
                        if (oCtrl is UserInterfaceBase.IRelease)
                        {
                            ((IRelease)oCtrl).Release();
                        }
                        if (oCtrl != null)
                        {
                            oCtrl.Dispose();
                        }
                    }

                    oCtrlArray = null;
                }
            }
            catch (System.Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEPanelCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
            finally
            {
                this.ResumeLayout(false);
                this.AutoScrollPosition = new System.Drawing.Point(0, 0);
                this.PerformLayout(this, "Bounds");
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>
        /// Nehelp: Clear all the containing & contained controls. Also releases memorry references if controls are managed.
        /// </summary>
        public void Clear()
        {
            // Unlike ClearControls, this releases the children and then removes them without
            // disposing the non-Label ones; Labels are already disposed inside Release.
            Release();
            this.Controls.Clear();
        }

        public void RearrangeControls(Control ParentCtrl, CBaseControl Ctrl)
        {
            // A null parent is ignored and nothing is added.
            if (ParentCtrl != null)
                ParentCtrl.Controls.Add(Ctrl);
        }

        /// <summary>
        /// Nehelp: Designer generated Code
        /// </summary>

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #region IRelease Members

        /// <summary>
        /// Nehelp: Release Memory allocations if any.
        /// </summary>
        public void Release()
        {
            try
            {
                if (IsDisposed == false)
                {
                    ArrayList oAllCtrl = new ArrayList(this.Controls);
                    if (this.components != null)
                        oAllCtrl.AddRange(this.components.Components);

                    foreach (object oCtrl in oAllCtrl)
                    {
                        // IRelease children are released first, and each failure is logged
                        // separately. Labels are disposed directly because they hold no managed
                        // data.
                        if (oCtrl is UserInterfaceBase.IRelease)
                        {
                            try
                            {
                                (((UserInterfaceBase.IRelease)oCtrl)).Release();
                                //IsDisposed cannot be used as we are not releasing form but its components
                            }
                            catch (System.Exception ex)
                            {
                                if (!this.DesignMode)//already in design mode code cant actually run as project is not run
                                    CLog.AddToErrorLog(ex.ToString(), "[CEPanelCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
                            }
                        }
                        else if (oCtrl is System.Windows.Forms.Label)
                        {
                            ((System.Windows.Forms.Label)oCtrl).Dispose();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEPanelCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        #endregion
    }

    /// <summary>
    /// Aux wrapper converting to a CPictureBox. The constructor leaves oPictureBox null, so the
    /// conversion yields null until the field is set.
    /// </summary>
    internal class BaseAux : CBaseControl
    {
        internal CPictureBox oPictureBox;
        internal BaseAux()
        {

        }

        public static implicit operator CPictureBox(BaseAux oBaseAux)
        {
            return oBaseAux.oPictureBox;
        }

    }
}
