/*
 * Shows one data item as a label, a right-aligned text box and a unit label, kept up to date from
 * asynchronous value replies. The constructor attaches a new CBaseAsync to oData and subscribes
 * OnValueReceived to its result event. The control stays hidden until a successful reply arrives.
 * That reply copies the value, read-only state, label, help and unit, positions the control
 * through CRenderControls by the item's place in the oParent chain, and then shows it.
 * ValidateUserValue checks typed text against sMinValue1 and sMaxValue1 by variable type, and
 * Release disposes the children, releases oData and removes the event handler.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Logger;
using System.Reflection;
using RenderingEngine;
using UserInterfaceBase;
using Common;

namespace IxmeMex
{
    public partial class CETextBoxCtrl : CBaseControl, IRelease
    {
        /// <summary>
        /// Source of the variable type, identifier, parent chain, bounds and stored value; it must
        /// be set before InitializeComponent reads it, and Release releases it and sets it to null.
        /// </summary>
        public CEData oData = null; // This class doesn't derive CEData, hence it has to be publically available via a using an object
        /// <summary>
        /// Created for each control in the constructor; its _EventOnAsyncResult event is wired to
        /// OnValueReceived and unhooked in Release.
        /// </summary>
        public CBaseAsync oBaseAsync = null;
        /// <summary>
        /// Set once the non-DD layout in OnValueReceived has run, so later value updates keep the
        /// size and position computed the first time.
        /// </summary>
        protected bool bRearranged = false;
        /// <summary>
        /// While true, OnValueReceived leaves the text box content and its read-only state alone;
        /// label, help, unit and layout still update.
        /// </summary>
        protected bool isEditMode = false;
        public CEData oRootData = null;
        public bool bUserValue = true;
        /// <summary>
        /// Ticks every 5000 ms once started; the tick disposes the static tooltip and stops the
        /// timer when nothing is saved, so in that case it fires only once.
        /// </summary>
        public Timer saveTimer = new Timer();

        // Validation Types
        public const int CHECK_NONE = 0;
        /// <summary>
        /// Chosen by GetRangeCheckType when only a minimum exists; ValidateUserValue then rejects
        /// values below that minimum.
        /// </summary>
        public const int CHECK_LESS_THAN = 1;
        /// <summary>
        /// Chosen when only a maximum exists; values above it are rejected.
        /// </summary>
        public const int CHECK_GREATER_THAN = 2;
        /// <summary>
        /// Chosen when both bounds exist and max &gt;= min; the value must lie between them
        /// inclusively, so 0..100 accepts 100 but not 101.
        /// </summary>
        public const int CHECK_IN_RANGE = 3;
        /// <summary>
        /// Chosen when both bounds exist but max &lt; min; the value must avoid the open gap
        /// between them, so min 10, max 5 accepts 4, 5, 10 and 12 but rejects 7.
        /// </summary>
        public const int CHECK_OUT_OF_RANGE = 4;

        #region Control Declaration
        /// <summary>
        /// The label sits on the top row at y 0, and the text box and unit share the row at y 18,
        /// with the unit placed right after the text box.
        /// </summary>
        private Label VUnit;
        private TextBox VTextBox;
        private Label VLabel;
        #endregion

        #region tooltip
        /// <summary>
        /// VToolTip holds the help text on the label, with the label text as its title;
        /// VToolTipStatic is disposed by the save timer, by OnLeave and by a value received while
        /// online.
        /// </summary>
        private ToolTipManager VToolTip;
        private ToolTipManager VToolTipStatic;
        private ToolTipInfo toolTipInfo;
        #endregion

        /// <summary>
        /// Backing store for sParentIdentifier, holding the parent menu name passed to the
        /// constructor.
        /// </summary>
        private string sParent;
        /// <summary>
        /// Starts false; while false, OnLeave puts oData.sValue back into the text box and the save
        /// timer tick disposes the static tooltip.
        /// </summary>
        protected bool isSaved;

        /// <summary>
        /// Set when a received item's parent is itself a CEVariable; while a method is running,
        /// only such controls take the read-only state from received data.
        /// </summary>
        protected bool isMethodVariable;
        /// <summary>
        /// Makes sure CDataLayer.RefreshStaticCtrl is called at most once per control, and only
        /// from the last child of a group.
        /// </summary>
        protected bool bVisited = false;
        /// <summary>
        /// Set only to true, in the DD branch of OnValueReceived, when the enclosing window two or
        /// three levels up has bDD4Window set.
        /// </summary>
        protected bool bDD4TextBoxFound = false;
        /// <summary>
        /// Designer container; Dispose disposes it, and Release adds its components to the list it
        /// disposes.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// oEdata must not be null: it is dereferenced here and throughout InitializeComponent,
        /// which therefore runs last, after oData and the async link are in place.
        /// </summary>
        public CETextBoxCtrl(CEData oEdata, string sParentMenu)
        {
            this.VToolTip = new ToolTipManager();
            this.VToolTipStatic = new ToolTipManager();
            // The helper receives this control and is attached to oData below; its result event is
            // the path by which values reach OnValueReceived.
            oBaseAsync = new CBaseAsync(this);

            // Second tick after 5 Seconds
            this.saveTimer.Interval = 5000;
            // Only the interval and handler are prepared here; the timer is not started.
            this.saveTimer.Tick += new EventHandler(this.saveTimer_Tick);
            isEditMode = false;
            this.isSaved = false;
            this.oData = oEdata;
            this.sParentIdentifier = sParentMenu;
            // Attaches the helper to the data object before subscribing to its result event, so
            // replies for this item are handled by this control.
            oData.oBaseAsync = oBaseAsync;
            oBaseAsync._EventOnAsyncResult += new UserInterfaceBase.CBaseAsync.delOnAsyncResult(OnValueReceived);
            bRearranged = false;
            // Runs after oData is assigned because InitializeComponent reads its type, identifier,
            // parent and validity.
            InitializeComponent();
        }



        /// <summary>
        /// When the value is still unsaved, disposes the static tooltip and stops the timer; when
        /// isSaved is true the tick does nothing and the timer keeps running.
        /// </summary>
        private void saveTimer_Tick(object sender, EventArgs e)
        {
            // Exceptions are swallowed without logging, unlike the other handlers in this class.
            try
            {
                if (!isSaved)
                {
                    if (this.VToolTipStatic != null)
                    {
                        this.VToolTipStatic.Dispose();
                    } 
                    this.saveTimer.Stop();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Name of the parent menu given to the constructor, stored in sParent.
        /// </summary>
        public string sParentIdentifier
        {
            get
            {
                return sParent;
            }
            set
            {
                this.sParent = value;
            }
        }

        /// <summary>
        /// Reads and writes the label text directly; the label also serves as the tooltip title, so
        /// set it before ToolTip for the title to match.
        /// </summary>
        public string Label
        {
            get
            {
                return this.VLabel.Text;
            }
            set
            {
                this.VLabel.Text = value;
                base.Invalidate();
            }
        }

        /// <summary>
        /// Setting the unit does not resize anything; ReAdjustTextInternalCtrls must run afterwards
        /// to collapse an empty unit label or restore it, as OnValueReceived does.
        /// </summary>
        public string Unit
        {
            get
            {
                return this.VUnit.Text;
            }
            set
            {
                this.VUnit.Text = value;
                base.Invalidate();
            }
        }

        public string Value
        {
            get
            {
                return this.VTextBox.Text;
            }
            set
            {
                // The setter trims, so "  12.5 " is stored as "12.5", and a null value throws;
                // OnValueReceived assigns only non-null values.
                this.VTextBox.Text = value.Trim();

                base.Invalidate();
            }
        }

        /// <summary>
        /// Also colours the text box: SystemColors.Control when read-only, white when editable.
        /// </summary>
        public bool ReadOnly
        {
            set
            {
                VTextBox.ReadOnly = value;
                if (VTextBox.ReadOnly)
                    VTextBox.BackColor = SystemColors.Control;
                else VTextBox.BackColor = Color.White;

                base.Invalidate();
            }

            get
            {
                return VTextBox.ReadOnly;
            }
        }

        /// <summary>
        /// Enables or disables only the inner text box; the label and unit keep their state.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return VTextBox.Enabled;
            }
            set
            {
                VTextBox.Enabled = value;
                base.Invalidate();
            }
        }

        /// <summary>
        /// The getter reads the help text that VToolTip holds for the label; the setter styles it
        /// (WhiteSmoke, 250 px wide, visible for 30000 ms) and takes the current Label text as its
        /// title.
        /// </summary>
        public string ToolTip
        {
            get
            {
                return VToolTip.GetToolTip(VLabel).Text;
            }
            set
            {
				VToolTip.BackColor = Color.WhiteSmoke ;
                VToolTip.MaxWidth = 250;
                VToolTip.AutoPopDelay = 30000;
                VToolTip.SetToolTip(VLabel, value, this.Label, ToolTipIconKind.Info);
                base.Invalidate();
            }
        }

        #region release
        /// <summary>
        /// Release runs before base.Dispose, while IsDisposed is still false, so its child-disposal
        /// pass executes; the components container is disposed after it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Release();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region WinFormsDesigner

        /// <summary>
        /// Builds the label, text box and unit and keeps the control hidden until the first value
        /// arrives. It requires oData to be set. The control joins the parent only when oData.bValidity is
        /// true. SizeChanged is hooked before Size is assigned, so that assignment can already run
        /// OnSizeChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.Hide();
            // Control Declaration

            // Textbox
            this.VTextBox = new TextBox();
            base.SuspendLayout();
            this.VTextBox.Anchor = AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Left;
            this.VTextBox.Location = new Point(0, 18);
            this.VTextBox.Name = "VTextBox";
            this.VTextBox.Size = new Size(base.CalculateProportinateSize(CTRL.TEXT), 20);
            this.VTextBox.TabIndex = 0;
            this.VTextBox.Text = string.Empty;
            this.VTextBox.TextAlign = HorizontalAlignment.Right;
            this.VTextBox.KeyPress += new KeyPressEventHandler(this.OnKeyPress);
            this.VTextBox.TextChanged += new EventHandler(this.OnTextChanged);
            this.VTextBox.Leave += new EventHandler(this.OnLeave);

            // Label
            this.VLabel = new Label();
            this.VLabel.Location = new Point(37, 0);
            this.VLabel.Name = "VLabel";
            this.VLabel.Size = new Size(base.CalculateProportinateSize(CTRL.LABEL), 14);
            this.VLabel.TabIndex = 1;
            this.VLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.VLabel.MouseHover += new EventHandler(this.VLabel_MouseHover);

            // Unit
            this.VUnit = new Label();
            this.VUnit.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            this.VUnit.Location = new Point(base.CalculateProportinateSize(CTRL.TEXT), 18);
            this.VUnit.Name = "VUnit";
            this.VUnit.Size = new Size(base.CalculateProportinateSize(CTRL.UNIT), 14);
            this.VUnit.TabIndex = 2;
            this.VUnit.TextAlign = ContentAlignment.MiddleLeft;

            // Password Character Should be displayed
            if (oData.eType == SDKTYPELIBLib.enumSDKVariableType.enumSDKPassword)
            {
                VTextBox.PasswordChar = '*';
            }

            this.BackColor = SystemColors.Control;

            base.Controls.Add(this.VTextBox);
            base.Controls.Add(this.VUnit);
            base.Controls.Add(this.VLabel);
            base.Name = oData.sIdentifier;


            Control oParentCtrl = oData.oParent.GetControl();
            
            if (oData.bValidity && oParentCtrl != null)
            {
                oParentCtrl.Controls.Add(this);
              
            }

            base.SizeChanged += new EventHandler(OnSizeChanged);
            base.Size = new Size(iWidth, 20);

            
            base.ResumeLayout(false);
        }

    

        /// <summary>
        /// Raised by the Size assignment in InitializeComponent and by every later resize; the
        /// sender is cast to CETextBoxCtrl, and the new width is stored in iWidth before the inner
        /// controls are resized.
        /// </summary>
        private void OnSizeChanged(Object sender, EventArgs e)
        {
            iWidth = ((CETextBoxCtrl)sender).Size.Width;
            ReAdjustTextInternalCtrls();
        }

        #endregion

        /// <summary>
        /// Only forwards to the base implementation.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        /// <summary>
        /// Walks up oParent from objCEData until it reaches an item with identifier root_menu, and
        /// returns true if any item passed on the way, root included but the start item excluded,
        /// has a lower-cased label of overview, configure or service tools. Example: item, then
        /// group "Configure", then root_menu gives true.
        /// </summary>
        public bool GetDDType(CEData objCEData)
        {
           
            bool bIsDD3 = false;
            // If the chain reaches null before root_menu, or a label is null, the exception is
            // swallowed and the result found so far is returned.
            try
            {
                // The loop stops only at root_menu, so a chain that never reaches it ends through
                // the exception path.
                while (objCEData.sIdentifier != "root_menu")
                {
                    objCEData = objCEData.oParent;
                    if (objCEData.sLabel.ToLower() == "overview" || objCEData.sLabel.ToLower() == "configure" || objCEData.sLabel.ToLower() == "service tools")
                        bIsDD3 = true;
                }
            }
            catch (Exception)
            {
                
                return bIsDD3;
            }
            return bIsDD3; 
        }

        /// <summary>
        /// Handles the async helper's result; a failed or null result is ignored, so a control that
        /// has received no value stays hidden.
        /// </summary>
        public void OnValueReceived(Object oUpdatedObject, bool bSuccess)
        {
            try
            {
                if (bSuccess && oUpdatedObject != null)
                {
                    // Layout stays suspended through all changes below and resumes after Show.
                    this.SuspendLayout();
                    CEData oReceivedData = (CEData)oUpdatedObject;

                    // While the connection status string equals the online state, every received
                    // value disposes the static tooltip.
                    if (Common.Global.currentStatus == ((int)(SDKTYPELIBLib.enumSDKConnectionState.enum_SDK_ONLINE)).ToString() && this.VToolTipStatic != null)
                        this.VToolTipStatic.Dispose();

                    if (!isEditMode)
                    {
                            if (oReceivedData.sValue != null)
                                Value = oReceivedData.sValue;
                         

                            // During a running method, only controls already marked as method
                            // variables take the read-only flag; isMethodVariable is set further
                            // down this method, so the first value of such a control does not
                            // apply it.
                            if (Common.Global.bMethodRunningStatus)
                            {
                                if (this.isMethodVariable)
                                {
                                    ReadOnly = oReceivedData.ReadOnly;
                                }
                            }
                            else
                            {
                                ReadOnly = oReceivedData.ReadOnly;
                            }
                    }

                    // The label is set before the help so that the ToolTip setter below uses the
                    // new label as the title.
                    if (oReceivedData.sLabel != null)
                        this.VLabel.Text = oReceivedData.sLabel;

                    if (oReceivedData.sHelp != null)
                        ToolTip = oReceivedData.sHelp;

                    // Only integer and float variables carry a unit; for other types Unit keeps
                    // whatever it already held.
                    if (oReceivedData is CEVariableIntegers)
                    {
                        Unit = ((CEVariableIntegers)oReceivedData).sUnit;
                    }

                    if (oReceivedData is CEVariableFloats)
                        Unit = ((CEVariableFloats)oReceivedData).sUnit;

                    // In the DD branch the layout below runs on every received value, but only for
                    // identifiers containing ve-category; the other branch lays out only once.
                    if (GetDDType(oReceivedData))
                    {
                        // Create and render object on value response by default because when DD4 loads object might not be avilable for rendering
                        Control ctrlParent = oData.oParent.GetControl();


                       // Assign category color to parent panel backcolor property
                        if (oData.sIdentifier.Contains("ve-category"))
                        {
                            // Colours the parent panel from the active theme, keyed by the
                            // provider's current category.
                            ctrlParent.BackColor = CTheme.dictActiveTheme[CTRuntime.provider.currentCategory];
                            // Fixed ancestor depths select the case: the sixth ancestor must be a
                            // CEGroup and the fourth must be leftVEContainerMenu for the
                            // left-container rearrangement to apply.
                            bool isLeft = this.oData.oParent.oParent.oParent.oParent.oParent.oParent is CEGroup;
                            bool isRearrangeDD4Data = false;

                            if (isLeft && this.oData.oParent.oParent.oParent.oParent.sIdentifier.Equals("leftVEContainerMenu"))
                            {
                                isRearrangeDD4Data = true;
                            }

                            // Stays 0 unless the left-container case applies; it is passed to
                            // InitCreateControls below.
                            float splitterDistance = 0;
                            if (isRearrangeDD4Data)
                            {
                                // If the group's window uses a splitter, its stored category
                                // container width is taken.
                                if (((CEWindow)((CEGroup)this.oData.oParent.oParent.oParent.oParent.oParent.oParent).oParent).bUseSplitter)
                                {
                                    splitterDistance = ((CEWindow)((CEGroup)this.oData.oParent.oParent.oParent.oParent.oParent.oParent).oParent).dVeCategoriesContainerWidth;
                                }
                                else
                                {
                                    // Without a splitter, and unless the eighth ancestor is
                                    // veRootMenu, the seventh ancestor's control width is scaled
                                    // by CDataLayer.maxWidth percent and rounded, so 800 px at
                                    // maxWidth 30 gives 240. Otherwise the width of Panel1 of the
                                    // SplitContainer three parents above the group is used.
                                    if (!this.oData.oParent.oParent.oParent.oParent.oParent.oParent.oParent.oParent.sIdentifier.Equals("veRootMenu"))
                                        splitterDistance = Convert.ToInt32(this.oData.oParent.oParent.oParent.oParent.oParent.oParent.oParent.GetControl().Width * (CDataLayer.maxWidth / 100.0F));
                                    else
                                        splitterDistance = ((SplitContainer)((CEGroup)this.oData.oParent.oParent.oParent.oParent.oParent.oParent).oParent.oParent.oParent.GetControl()).Panel1.Width;
                                }
                            }

                            // A missing parent control still yields a renderer, sized 0 by 0.
                            CRenderControls renderControl = null;
                            if (ctrlParent == null)
                                renderControl = new CRenderControls(new Size(0, 0));
                            else
                                renderControl = new CRenderControls(ctrlParent.Size);

                            // The DPI-converted data and the splitter distance produce a render
                            // object; this control takes its size and position, and the parent
                            // control takes its parent size.
                            RenderingEngine.CRenderObject oRenderObject = renderControl.InitCreateControls(KolConvertDPI(oData, this), splitterDistance);

                            // A null render object leaves size and position unchanged.
                            if (oRenderObject != null)
                            {
                                this.Size = new Size(oRenderObject.Size.Width, oRenderObject.Size.Height);
                                this.Location = new Point(oRenderObject.Position.X, oRenderObject.Position.Y);

                                if (ctrlParent != null)
                                {
                                    ctrlParent.Size = new Size(oRenderObject.oParent.Size.Width, oRenderObject.oParent.Size.Height);
                                }
                            }
                        }


                        // The type test uses the control's string form, which begins with its
                        // type's full name, so a plain Panel parent is excluded.
                        if (ctrlParent != null && !ctrlParent.ToString().StartsWith("System.Windows.Forms.Panel"))
                        {
                            // The window is sought three levels up first; the grandparent is
                            // checked only when the great-grandparent is not a CEWindow, and only
                            // a CEWindow with bDD4Window set raises the flag.
                            if (oData.oParent.oParent.oParent != null && oData.oParent.oParent.oParent is CEWindow)
                            {
                                if (((CEWindow)oData.oParent.oParent.oParent).bDD4Window)
                                    bDD4TextBoxFound = true;
                            }
                            else
                            {
                                if (oData.oParent.oParent != null && oData.oParent.oParent is CEWindow)
                                {
                                    if (((CEWindow)oData.oParent.oParent).bDD4Window)
                                        bDD4TextBoxFound = true;
                                }
                            }
                        }

                    }
                    else if (!bRearranged)
                    {
                        //Rearrage the textbox according to its LML property
                        Control ctrlParent = oData.oParent.GetControl();
                        // One-time layout for everything outside the DD branch, using the same
                        // renderer setup as above.
                        CRenderControls renderControl = null;
                        if (ctrlParent == null)
                            renderControl = new CRenderControls(new Size(0, 0));
                        else
                            renderControl = new CRenderControls(ctrlParent.Size);

                        // Code added for DCS based system
                        CEWindow oWindow = (oData.oParent.oParent?.oParent as CEWindow);

                        // The window comes from three levels up, and null-conditional access gives
                        // null when a link is missing or the item is not a CEWindow. Only a plain
                        // Panel parent inside a window whose window object and content exist is
                        // resized here, and the renderer also receives that content's menu type.
                        if (ctrlParent.ToString().StartsWith("System.Windows.Forms.Panel") && oWindow?.oWindObject != null && oWindow.oWindObject.oContent != null) 
                        {
                            renderControl.menutype = oWindow.oWindObject.oContent.eMenuType;
                            // Device width scaled by a percentage: maxWidth alone while
                            // CRenderControls.dRatio is below 100, otherwise maxWidth plus
                            // minWidth; device width 1000, dRatio 80 and maxWidth 70 give 700.
                            float RtDataWidth = (((CEWindow)oWindow.oParent).dDeviceWidth) * (CRenderControls.dRatio < 100 ? CDataLayer.maxWidth : (CDataLayer.maxWidth + CDataLayer.minWidth)) / 100;
                            // The parent window's relative width as a fraction, so 50 becomes 0.5.
                            float windRelativeWidth = (((CEWindow)oWindow.oParent).dWinRelativeWidth) / 100;
                            // Without split view, the width is the window fraction times the
                            // content's relative width less 20 pixels, so 0.5 × 800 gives 380, and
                            // the height is capped at the content height.
                            if (oWindow.oWindObject.bSplitView)
                            {
                                if (!oWindow.oWindObject.bUseSplitter)
                                {
                                    // Split view without a splitter: the width is clamped to the
                                    // scaled device width, so a 900 px parent with 700 computed
                                    // becomes 700; the height is kept.
                                    ctrlParent.Size = new Size((int)(Math.Min(RtDataWidth, ctrlParent.Size.Width)), ctrlParent.Size.Height);
                                }
                                else
                                {
                                    // With a splitter, the width is the window fraction times the
                                    // content's relative width minus the splitter's width, so 0.5
                                    // × 800 − 4 gives 396, and the height is capped at the content
                                    // height.
                                    ctrlParent.Size = new Size((int)((windRelativeWidth * oWindow.oWindObject.dWinRelativeWidth) - oWindow.splitter.Width), (int)(Math.Min(oWindow.oWindObject.dContentHeight, ctrlParent.Size.Height)));
                                    // This control may grow to the same width without the splitter
                                    // deduction, 400 in that example, and to the same height cap.
                                    this.MaximumSize = new Size((int)((windRelativeWidth * oWindow.oWindObject.dWinRelativeWidth)), (int)(Math.Min(oWindow.oWindObject.dContentHeight, ctrlParent.Size.Height)));
                                }
                            }
                            else
                                    ctrlParent.Size = new Size((int)(windRelativeWidth * oWindow.oWindObject.dWinRelativeWidth) - 20, (int)(Math.Min(oWindow.oWindObject.dContentHeight, ctrlParent.Size.Height)));
                        }

                        
                        // The second argument is the parent's width, possibly just changed above,
                        // not a splitter distance; the result is applied as in the DD branch.
                        RenderingEngine.CRenderObject oRenderObject = renderControl.InitCreateControls(KolConvertDPI(oData, this), ctrlParent.Size.Width);
                        if (oRenderObject != null)
                        {
                            this.Size = new Size(oRenderObject.Size.Width, oRenderObject.Size.Height);
                            this.Location = new Point(oRenderObject.Position.X, oRenderObject.Position.Y);

                            if (ctrlParent != null)
                            {
                                ctrlParent.Size = new Size(oRenderObject.oParent.Size.Width, oRenderObject.oParent.Size.Height);
                            }
                        }

                       // Set even when rendering returned null, so later values skip this branch.
                       bRearranged = true;

                    }

                    // A value whose parent is itself a variable is shown without its own label and
                    // is moved into that parent's control, at least as high as its text box.
                    if (oReceivedData.oParent != null && oReceivedData.oParent is CEVariable)
                    {
                        // Marks the control for the read-only rule that applies to later values
                        // while a method is running.
                        this.isMethodVariable = true;
                        this.VLabel.Visible = false;
                        // The text box sits at y 18 and is 20 high, so its bottom is 38 and a
                        // 20-pixel control grows to 38.
                        this.Height = Math.Max(this.Height, this.VTextBox.Bottom);
                        // Adding to the parent item's control moves this control out of any
                        // container it joined earlier.
                        oData.oParent.GetControl().Controls.Add(this);
                    }
                    // Runs after the unit may have changed, so the unit label collapses or
                    // reappears to match.
                    ReAdjustTextInternalCtrls();
                    if (oReceivedData.oParent is CEGroup)
                    {
                        // Finds this item's position among its group's children by identifier;
                        // only the last child triggers the static refresh, and only once.
                        int iChildPos = oReceivedData.oParent.oMenuChildCollection.IndexOf(oReceivedData.sIdentifier);
                        // loop to last item
                        if (iChildPos == oReceivedData.oParent.oMenuChildCollection.Count - 1 && !bVisited)
                        {
                            //Need not call, thru LUT2 refresh in validity it will call, moreover as the controls are not released refresh all ctrl values is failing,
                            //By the time, refresh static ctrl is called, there might already be a copy of same time index, which will result in deadlock.
                            CDataLayer.RefreshStaticCtrl(oReceivedData);
                            bVisited = true;
                        }
                    }



                    // The control was hidden in InitializeComponent; the first successful value
                    // makes it visible.
                    this.Show();
                    this.ResumeLayout(false);
                }


            }
            catch (OverflowException ex)
            {
                // Each exception type is logged the same way, prefixed with the class and method
                // name.
                CLog.AddToErrorLog(ex.ToString(), "[CETextBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
            catch (ArgumentException ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CETextBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CETextBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// Resizes the inner controls from the proportional sizes. The label is always resized.
        /// With an empty unit, the unit label shrinks to 0 by 0 and the text box takes the
        /// TEXTNOUNIT width; otherwise the text box takes the TEXT width and the unit is placed
        /// directly after it at y 18.
        /// </summary>
        private void ReAdjustTextInternalCtrls()
        {
            this.SuspendLayout();
            this.VLabel.Size = new Size(base.CalculateProportinateSize(CTRL.LABEL), 14);
            if (this.VUnit.Text == string.Empty)
            {
                //Minimize unit textbox                
                this.VUnit.Size = new Size(0, 0);
                this.VTextBox.Size = new Size(base.CalculateProportinateSize(CTRL.TEXTNOUNIT), 20);            }
            else
            {
                this.VTextBox.Size = new Size(base.CalculateProportinateSize(CTRL.TEXT), 20);
                this.VUnit.Location = new Point(base.CalculateProportinateSize(CTRL.TEXT), 18);
                this.VUnit.Size = new Size(base.CalculateProportinateSize(CTRL.UNIT), 14);
            }
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Applies the tooltip again on hover, with its current text and the current label as
        /// title, so a label changed after the help was set shows the new title.
        /// </summary>
        private void VLabel_MouseHover(Object sender, EventArgs e)
        {
            try
            {
                VToolTip.SetToolTip(VLabel, ToolTip, this.Label, ToolTipIconKind.Info);
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CETextBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// When the user leaves the text box with nothing saved, the edit is discarded: the text
        /// goes back to oData.sValue, without the trimming of the Value setter, and the static
        /// tooltip is disposed.
        /// </summary>
        private void OnLeave(Object sender, EventArgs e)
        {
            try
            {
                if (!this.isSaved)
                {
                    VTextBox.Text = oData.sValue;
                    VToolTipStatic.Dispose();
                }    
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CETextBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// Returns Range check type given minVal and maxVal
        /// </summary>
        /// <param name="minVal"> minVal</param>
        /// <param name="maxVal"> maxVal</param>
        /// <returns> check type</returns>
        private int GetRangeCheckType(string minVal, string maxVal)
        {
            // Bounds are compared as doubles in the current culture: min "0" and max "100" give
            // CHECK_IN_RANGE, min "10" and max "5" give CHECK_OUT_OF_RANGE, and a non-numeric
            // bound throws FormatException to the caller.
            int checkType = CHECK_NONE;

            if (minVal != null)
            {
                if (maxVal != null)
                {
                    if (Convert.ToDouble(maxVal) >= Convert.ToDouble(minVal))
                        checkType = CHECK_IN_RANGE;
                    else
                        checkType = CHECK_OUT_OF_RANGE;
                }
                else
                    checkType = CHECK_LESS_THAN;
            }
            else if (maxVal != null)
                checkType = CHECK_GREATER_THAN;

            return checkType;
        }


        /// <summary>
        /// Returns a Boolen value depending on the validation of the user Value
        /// </summary>
        /// <param name="sValue">user Value</param>
        /// <returns>validation type</returns>
        private bool ValidateUserValue(string sValue)
        {
            // Starts valid; a type with no matching case, or a bound check that passes, leaves it
            // true.
            bool isValid = true;
            try
            {
                // Each numeric case parses the input and the bounds with the variable's own type,
                // so text that is not a number or does not fit the type lands in the catches below
                // as invalid; a bound that does not fit makes every input invalid.
                switch (this.oData.eType)
                {
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKFloat:
                        Single fValue = Convert.ToSingle(sValue);
                        // The bound strings are parsed again for each comparison.
                        switch (GetRangeCheckType(this.oData.sMinValue1, this.oData.sMaxValue1))
                        {
                            case CHECK_LESS_THAN:                               
                                if (fValue < Convert.ToSingle(this.oData.sMinValue1))
                                    isValid = false;
                                break;
                            case CHECK_GREATER_THAN:                               
                                if (fValue > Convert.ToSingle(this.oData.sMaxValue1))
                                    isValid = false;
                                break;
                            case CHECK_IN_RANGE:                               
                                if (Convert.ToSingle(this.oData.sMinValue1) <= fValue && fValue <= Convert.ToSingle(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_OUT_OF_RANGE:                               
                                if (Convert.ToSingle(this.oData.sMinValue1) <= fValue || fValue <= Convert.ToSingle(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_NONE:
                                // NaN and infinities fail these comparisons and are rejected; any
                                // finite float passes.
                                if (Single.MinValue <= fValue && fValue <= Single.MaxValue)
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                        }
                        break;

                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKDouble:
                        Double dblValue = Convert.ToDouble(sValue);
                        switch (GetRangeCheckType(this.oData.sMinValue1, this.oData.sMaxValue1))
                        {
                            // Example with only min "1.5": input "1.2" gives 1.2 < 1.5 and is
                            // invalid.
                            case CHECK_LESS_THAN:                               
                                if (dblValue < Convert.ToDouble(this.oData.sMinValue1))
                                    isValid = false;
                                break;
                            case CHECK_GREATER_THAN:                               
                                if (dblValue > Convert.ToDouble(this.oData.sMaxValue1))
                                    isValid = false;
                                break;
                            case CHECK_IN_RANGE:                              
                                if (Convert.ToDouble(this.oData.sMinValue1) <= dblValue && dblValue <= Convert.ToDouble(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_OUT_OF_RANGE:                               
                                if (Convert.ToDouble(this.oData.sMinValue1) <= dblValue || dblValue <= Convert.ToDouble(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_NONE:
                                if (Double.MinValue <= dblValue && dblValue <= Double.MaxValue)
                                    isValid = true;
                                break;
                        }
                        break;

                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKInt8:
                        // Convert.ToSByte accepts -128 to 127, so "200" overflows and is reported
                        // invalid.
                        sbyte iValue8 = Convert.ToSByte(sValue);
                        switch (GetRangeCheckType(this.oData.sMinValue1, this.oData.sMaxValue1))
                        {
                            case CHECK_LESS_THAN:                               
                                if (iValue8 < Convert.ToSByte(this.oData.sMinValue1))
                                    isValid = false;
                                break;
                            case CHECK_GREATER_THAN:                               
                                if (iValue8 > Convert.ToSByte(this.oData.sMaxValue1))
                                    isValid = false;
                                break;
                            case CHECK_IN_RANGE:                               
                                if (Convert.ToSByte(this.oData.sMinValue1) <= iValue8 && iValue8 <= Convert.ToSByte(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_OUT_OF_RANGE:                               
                                if (Convert.ToSByte(this.oData.sMinValue1) <= iValue8 || iValue8 <= Convert.ToSByte(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_NONE:
                                // A successful parse already keeps the value within the type's
                                // range, so here only the parse itself can reject input.
                                if (SByte.MinValue <= iValue8 && iValue8 <= SByte.MaxValue)
                                    isValid = true;
                                break;
                        }
                        break;

                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKInt16:
                        // Int16 accepts -32768 to 32767, so "40000" overflows and is rejected.
                        Int16 iValue16 = Convert.ToInt16(sValue);
                        switch (GetRangeCheckType(this.oData.sMinValue1, this.oData.sMaxValue1))
                        {
                            case CHECK_LESS_THAN:                                
                                if (iValue16 < Convert.ToInt16(this.oData.sMinValue1))
                                    isValid = false;
                                break;
                            case CHECK_GREATER_THAN:                               
                                if (iValue16 > Convert.ToInt16(this.oData.sMaxValue1))
                                    isValid = false;
                                break;
                            case CHECK_IN_RANGE:                               
                                if (Convert.ToInt16(this.oData.sMinValue1) <= iValue16 && iValue16 <= Convert.ToInt16(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_OUT_OF_RANGE:                               
                                if (Convert.ToInt16(this.oData.sMinValue1) <= iValue16 || iValue16 <= Convert.ToInt16(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_NONE:
                                if (Int16.MinValue <= iValue16 && iValue16 <= Int16.MaxValue)
                                    isValid = true;
                                break;
                        }
                        break;

                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKInt32:
                        // Example with min "0" and max "100": "100" passes and "101" fails the
                        // inclusive range.
                        Int32 iValue32 = Convert.ToInt32(sValue);
                        switch (GetRangeCheckType(this.oData.sMinValue1, this.oData.sMaxValue1))
                        {
                            case CHECK_LESS_THAN:                                
                                if (iValue32 < Convert.ToInt32(this.oData.sMinValue1))
                                    isValid = false;
                                break;
                            case CHECK_GREATER_THAN:                               
                                if (iValue32 > Convert.ToInt32(this.oData.sMaxValue1))
                                    isValid = false;
                                break;
                            case CHECK_IN_RANGE:                              
                                if (Convert.ToInt32(this.oData.sMinValue1) <= iValue32 && iValue32 <= Convert.ToInt32(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_OUT_OF_RANGE:
                                if (Convert.ToInt32(this.oData.sMinValue1) <= iValue32 || iValue32 <= Convert.ToInt32(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_NONE:
                                // As with the other integer types, this test passes for any value
                                // that parsed.
                                if (Int32.MinValue <= iValue32 && iValue32 <= Int32.MaxValue)
                                    isValid = true;
                                break;
                        }
                        break;

                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKUInt8:
                        // A negative input such as "-1" overflows the unsigned type and is
                        // rejected.
                        Byte uiValue8 = Convert.ToByte(sValue);
                        switch (GetRangeCheckType(this.oData.sMinValue1, this.oData.sMaxValue1))
                        {
                            case CHECK_LESS_THAN:                               
                                if (uiValue8 < Convert.ToByte(this.oData.sMinValue1))
                                    isValid = false;
                                break;
                            case CHECK_GREATER_THAN:                               
                                if (uiValue8 > Convert.ToByte(this.oData.sMaxValue1))
                                    isValid = false;
                                break;
                            case CHECK_IN_RANGE:
                                if (Convert.ToByte(this.oData.sMinValue1) <= uiValue8 && uiValue8 <= Convert.ToByte(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_OUT_OF_RANGE:
                                if (Convert.ToByte(this.oData.sMinValue1) <= uiValue8 || uiValue8 <= Convert.ToByte(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_NONE:
                                if (Byte.MinValue <= uiValue8 && uiValue8 <= Byte.MaxValue)
                                    isValid = true;
                                break;
                        }
                        break;

                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKUInt16:
                        // UInt16 accepts 0 to 65535, so "70000" overflows.
                        UInt16 uiValue16 = Convert.ToUInt16(sValue);
                        switch (GetRangeCheckType(this.oData.sMinValue1, this.oData.sMaxValue1))
                        {
                            case CHECK_LESS_THAN:                               
                                if (uiValue16 < Convert.ToUInt16(this.oData.sMinValue1))
                                    isValid = false;
                                break;
                            case CHECK_GREATER_THAN:                               
                                if (uiValue16 > Convert.ToUInt16(this.oData.sMaxValue1))
                                    isValid = false;
                                break;
                            case CHECK_IN_RANGE:                           
                                if (Convert.ToUInt16(this.oData.sMinValue1) <= uiValue16 && uiValue16 <= Convert.ToUInt16(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_OUT_OF_RANGE:
                                if (Convert.ToUInt16(this.oData.sMinValue1) <= uiValue16 || uiValue16 <= Convert.ToUInt16(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_NONE:
                                if (UInt16.MinValue <= uiValue16 && uiValue16 <= UInt16.MaxValue)
                                    isValid = true;
                                break;
                        }
                        break;

                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKUInt32:
                        // UInt32 accepts 0 to 4294967295.
                        UInt32 uiValue32 = Convert.ToUInt32(sValue);
                        switch (GetRangeCheckType(this.oData.sMinValue1, this.oData.sMaxValue1))
                        {
                            case CHECK_LESS_THAN:                               
                                if (uiValue32 < Convert.ToUInt32(this.oData.sMinValue1))
                                    isValid = false;
                                break;
                            case CHECK_GREATER_THAN:                               
                                if (uiValue32 > Convert.ToUInt32(this.oData.sMaxValue1))
                                    isValid = false;
                                break;
                            case CHECK_IN_RANGE:                               
                                if (Convert.ToUInt32(this.oData.sMinValue1) <= uiValue32 && uiValue32 <= Convert.ToUInt32(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_OUT_OF_RANGE:                               
                                if (Convert.ToUInt32(this.oData.sMinValue1) <= uiValue32 || uiValue32 <= Convert.ToUInt32(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_NONE:
                                if (UInt32.MinValue <= uiValue32 && uiValue32 <= UInt32.MaxValue)
                                    isValid = true;
                                break;
                        }
                        break;

                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKInt64:
                        // Int64.Parse gives the same outcomes for bad text as Convert:
                        // FormatException or OverflowException, both reported invalid.
                        Int64 lValue64 = Int64.Parse(sValue);
                        switch (GetRangeCheckType(this.oData.sMinValue1, this.oData.sMaxValue1))
                        {
                            case CHECK_LESS_THAN:                               
                                if (lValue64 < Int64.Parse(this.oData.sMinValue1))
                                    isValid = false;
                                break;
                            case CHECK_GREATER_THAN:                               
                                if (lValue64 > Int64.Parse(this.oData.sMaxValue1))
                                    isValid = false;
                                break;
                            case CHECK_IN_RANGE:                               
                                if (Int64.Parse(this.oData.sMinValue1) <= lValue64 && lValue64 <= Int64.Parse(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_OUT_OF_RANGE:                              
                                // Example with min "0" and max "-1": every integer is either at
                                // least 0 or at most -1, so all values pass.
                                if (Int64.Parse(this.oData.sMinValue1) <= lValue64 || lValue64 <= Int64.Parse(this.oData.sMaxValue1))
                                    isValid = true;
                                else
                                    isValid = false;
                                break;
                            case CHECK_NONE:
                                if (Int64.MinValue <= lValue64 && lValue64 <= Int64.MaxValue)
                                    isValid = true;
                                break;
                        }
                        break;

                    // Included enum types enumSDKPassword and enumSDKUnicodeString
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKPassword:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKUnicodeString:

                        // Length limit: sMaxValue1 parsed as UInt32 is the maximum character
                        // count, and 0, or a null bound that Convert turns into 0, means no limit.
                        // With "8", a 9-character entry is invalid.
                        if (Convert.ToUInt32(this.oData.sMaxValue1) > 0)
                        {
                            if (sValue.Length <= Convert.ToUInt32(this.oData.sMaxValue1))
                                isValid = true;
                            else
                                isValid = false;
                        }
                        else
                            isValid = true;
                        break;

                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKString:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKAlarm:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKIntUnit:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKDate:

                        // The same length rule applies to plain strings and the other text-like
                        // types listed.
                        if (Convert.ToUInt32(this.oData.sMaxValue1) > 0)
                        {
                            if (sValue.Length <= Convert.ToUInt32(this.oData.sMaxValue1))
                                isValid = true;
                            else
                                isValid = false;
                        }
                        else
                            isValid = true;
                        break;

                    // to include all enum types
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKAccessRights:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKAddress160:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKAnsiString:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKAnsiStringMix:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKBitEnum:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKBlob:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKBoolean:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKDDItem:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKEuc:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKEuc2:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKEucString:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKLangCode:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKMenuTemplate:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKSignInInfo:
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKValuePairs:
                        // These types get no check and stay valid.
                        break;

                }
            }
            catch (FormatException)
            {
                // Input or bounds that cannot be parsed end here as invalid.
                isValid = false;               
            }
            catch (OverflowException)
            {
                // Values or bounds outside the target type end here as invalid.
                isValid = false;                
            }
            return isValid;
        }
        

        #region Release Controls & Variables

        /*******************************************************************
           Purpose: Release Controls and variables
           ********************************************************************/
        public void Release()
        {
            // Disposes the child controls only while this control is not yet disposed, then drops
            // the inner references, releases oData and unhooks OnValueReceived; exceptions are
            // logged.
            try
            {
                if (!this.IsDisposed)
                {
                    // Children are copied to a list first because disposing a child removes it
                    // from Controls, which would change the collection during the loop.
                    ArrayList allControls = new ArrayList(base.Controls);
                    if (components != null)
                        allControls.AddRange(components.Components);

                    foreach (Control innerCtrl in allControls)
                    {
                        innerCtrl.Dispose();
                    }
                }
                VTextBox = null;
                VLabel = null;
                VUnit = null;
                VToolTip = null;
                VToolTipStatic = null;
                // oData is released and set to null so that a second Release call skips it; the
                // same holds for oBaseAsync below.
                if (this.oData != null)
                {
                    oData.Release();
                    oData = null;
                }
                if (oBaseAsync != null)
                {
                    // Removing with a new delegate instance works because delegates compare equal
                    // by target and method.
                    oBaseAsync._EventOnAsyncResult -= new UserInterfaceBase.CBaseAsync.delOnAsyncResult(OnValueReceived);
                    oBaseAsync = null;
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CETextBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        #endregion                
    }
}
