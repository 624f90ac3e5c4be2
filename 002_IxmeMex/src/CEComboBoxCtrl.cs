/*
 * Shows an enumerated data variable as a caption label above a drop-down list that accepts only
 * listed entries, inside a control hosted by the variable's parent. The constructor links the data
 * object to a CBaseAsync whose result event calls OnValueReceived. That handler copies caption,
 * name, help text and read-only state, lays the control out, fills the list once, selects the
 * data's current index and stores the matching key in Value. The control stays hidden from
 * construction until the first successful update calls Show. Leaving the list without saving
 * restores the data's selection, and Release, reached from Dispose, frees children, the data
 * object and the event link.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using RenderingEngine;
using SDKTYPELIBLib;
using UserInterfaceBase;
using Logger;
using Common;

namespace IxmeMex
{
	public partial class CEComboBoxCtrl : CBaseControl , IRelease
	{
	
		#region ----- Local Class Members -----

        /// <summary>
        /// Child controls created in InitializeComponent and set to null by Release; after Release
        /// any member that reaches them throws NullReferenceException, which the try blocks here
        /// catch and log.
        /// </summary>
        private System.Windows.Forms.ComboBox VComboBox;
		private System.Windows.Forms.Label VLabel;
        /// <summary>
        /// VToolTip carries the help text on the caption; VToolTipStatic is only disposed in this
        /// class, by the timer tick and by OnLeave when nothing was saved.
        /// </summary>
        private ToolTipManager VToolTip;
        private ToolTipManager VToolTipStatic;
        private ToolTipInfo toolTipInfo;

        private string sParent;
		/// <summary>
		/// Key of the selected entry, taken from the data object's Findkey for the current index
		/// and exposed through Value.
		/// </summary>
		protected ulong uiValue;
        /// <summary>
        /// isSaved gates OnLeave and saveTimer_Tick: both act only while it is false.
        /// </summary>
        protected bool isSaved;
        /*Used to cross verify whether the variables are from methods.*/
        protected bool isMethodVariable;
		
		private System.ComponentModel.Container components = null;

        public CBaseAsync oBaseAsync = null;
        /// <summary>
        /// Ticks every 5000 ms once started; its handler stops it on the first tick while isSaved
        /// is false.
        /// </summary>
        public System.Windows.Forms.Timer saveTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Data object this control displays; InitializeComponent reads it, so the constructor
        /// assigns it before that call.
        /// </summary>
        public CEData oData = null;
        /// <summary>
        /// bRearranged becomes true after the first fill, so later updates skip clearing and
        /// refilling the list.
        /// </summary>
        protected bool bRearranged = false;
        /// <summary>
        /// While isEditMode is true, updates leave the selection and read-only state alone; OnLeave
        /// sets it back to false.
        /// </summary>
        protected bool isEditMode = false;
        /// <summary>
        /// bVisited limits the group refresh to one call per control.
        /// </summary>
        protected bool bVisited = false;
        /// <summary>
        /// Once bDD4ComboBFound is set, the layout pass in the menu branch of OnValueReceived is
        /// skipped.
        /// </summary>
        protected bool bDD4ComboBFound = false;

		#endregion
		
		#region ----- Constructors and Destructors -----
		
		/// <summary>
		/// Order matters: oData must be set before InitializeComponent, which reads its parent,
		/// validity and identifier; the async object is handed to oData and subscribed so its
		/// results reach OnValueReceived.
		/// </summary>
		public CEComboBoxCtrl(CEData oEdata, string sParentMenu)
		{
            VToolTipStatic = new ToolTipManager();
            VToolTip = new ToolTipManager();
            oBaseAsync = new CBaseAsync(this);

            saveTimer.Interval = 5000;
            saveTimer.Tick += new EventHandler(saveTimer_Tick);

            isMethodVariable = false;
			oData = oEdata;
            isEditMode = false;
            isSaved = false;
            sParentIdentifier = sParentMenu;

            oData.oBaseAsync = oBaseAsync;
			oBaseAsync._EventOnAsyncResult += new CBaseAsync.delOnAsyncResult(OnValueReceived);

            bRearranged = false;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
        }

        /// <summary>
        /// When nothing is saved, disposes the static tooltip and stops the timer, so it acts once
        /// per start; exceptions are swallowed silently.
        /// </summary>
        private void saveTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!isSaved)
                {
                    if (this.VToolTipStatic != null)
                    {
                        VToolTipStatic.Dispose();
                    }

                    saveTimer.Stop();
                }
            }
            catch (Exception)
            { 
            }
        }

        #endregion
		#region ----- Public Properties -----

		/// <summary>
		/// Each setter here calls Invalidate so the control repaints with the new value.
		/// </summary>
		public string sParentIdentifier
		{
			get { return sParent; }
			set { sParent = value; Invalidate();}
		}

		public string Label
		{
			get { return this.VLabel.Text; }
			set { VLabel.Text = value; Invalidate(); }
		}
        
		public ulong Value
		{
			get { return uiValue; }
			set { uiValue = value; Invalidate(); }
		}

		/// <summary>
		/// An index below -1 or at or past the item count makes the ComboBox throw
		/// ArgumentOutOfRangeException; the update handler catches it as ArgumentException and logs
		/// it.
		/// </summary>
		public int SelectedIndex
		{
			get { return VComboBox.SelectedIndex; }
			set { VComboBox.SelectedIndex = value; Invalidate(); }
		}

		/// <summary>
		/// Get/Set for ReadOnly
		/// </summary>
		/// <value> Set ReadOnly Property value. </value>
		public bool	ReadOnly
		{
			// Write-only: true disables the list so the user can't change it; the caption is
			// untouched.
			set { VComboBox.Enabled = !value; Invalidate(); }
		}

        /// <summary>
        /// The getter reads the text back from the caption's tooltip; the setter styles it (light
        /// grey, 250 pixel max width, 30000 ms display) and titles it with the current Label, so
        /// Label should be set first, as OnValueReceived does.
        /// </summary>
        public string ToolTip
        {
            get { return VToolTip.GetToolTip(this.VLabel).Text; }
            set 
            {
                VToolTip.BackColor = System.Drawing.Color.WhiteSmoke;
                VToolTip.MaxWidth = 250;
                VToolTip.AutoPopDelay = 30000;

                VToolTip.SetToolTip(this.VLabel, value,this.Label, ToolTipIconKind.Info);
                Invalidate();
            }
        }

		#endregion

		#region ----- Dispose Override -----
		/// <summary>
		/// With disposing true, Release frees children and the data link before the container is
		/// disposed; base.Dispose runs in both cases.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                Release();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region ----- Local Methods -----

		/// <summary>
		/// An error from adding one item is logged instead of thrown, so one bad item doesn't stop
		/// the fill loop.
		/// </summary>
		public void Add(object value)
		{
			try
            {
                VComboBox.Items.Add(value);
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
		}

        public void Clear()
		{
			VComboBox.Items.Clear();
		}

		public ComboBox.ObjectCollection Items
		{
			get { return VComboBox.Items; }
		}

		/// <summary>
		/// When the user moves away without saving, edit mode ends, the selection returns to the
		/// data's iSelectedIndex, the background goes white, the static tooltip is disposed and
		/// focus moves to the parent. A data object that is not CEVariableEnums makes the cast
		/// throw, which is logged.
		/// </summary>
		private void OnLeave(object sender, System.EventArgs e)
		{

            try
            {
                if (!this.isSaved)
                {
                    this.isEditMode = false;
                    this.SelectedIndex = ((CEVariableEnums)this.oData).iSelectedIndex;
                    this.VComboBox.BackColor = System.Drawing.Color.White;
                    VToolTipStatic.Dispose();
                    this.Parent.Focus();
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
		#endregion

        #region ----- OnInitialized -----

        protected override void OnInitialized()
        {

            base.OnInitialized();
        }


        /// <summary>
        /// Walks up oParent to the object whose identifier is "root_menu" and returns true if any
        /// ancestor on the way, root included, is labelled overview, configure or service tools in
        /// any case; the start's own label is not checked. Example: variable, then "Configure",
        /// then root returns true. A null parent before the root throws, and the flag found so far
        /// is returned.
        /// </summary>
        public bool GetDDType(CEData objCEData)
        {
            bool bIsDD3 = false;

            try
            {
                while (objCEData.sIdentifier != "root_menu")
                {
                    objCEData = objCEData.oParent;
                    if (objCEData.sLabel.ToLower() == "overview" || objCEData.sLabel.ToLower() == "configure" || objCEData.sLabel.ToLower() == "service tools")
                    {
                        bIsDD3 = true;
                    }
                }
                return (bIsDD3);

            }
            catch (Exception)
            {
                return (bIsDD3);
            }
        }

        /// <summary>
		/// Called when the asynchronous value update arrives.
		/// </summary>
		/// <param name="oUpdatedObject">The updated variable object.</param>
		/// <param name="bSuccess"></param>
		public void OnValueReceived(object oUpdatedObject, bool bSuccess)
		{
            // Runs for every async result; with bSuccess false or a null object it does nothing.
            Control oParentControl;
            CRenderControls renderCont;
            CLayout oLayout;
            Control oParentControl1;
            CRenderControls renderCont1;
            CLayout oLayout1;
            

		   try
			{
				if(bSuccess && oUpdatedObject!=null)
				{
                    /*Set the Size of the frame based on the class objects' position*/
                    this.SuspendLayout();
                   
					// The cast throws InvalidCastException for any other object, which the last
					// catch logs.
					CEVariableEnums oEnumVariable = (CEVariableEnums)oUpdatedObject;
                    
					// Caption and control name follow the variable on every update.
					Label = oEnumVariable.sLabel;
				    Name = oEnumVariable.sIdentifier;
                    
                    if (oEnumVariable.sHelp != null)
					{                        
						ToolTip=oEnumVariable.sHelp;
					}
                    #region ------ Check for read only variable/window ------
                    // While editing, read-only is left alone. While a method runs, only controls
                    // hosted in a method variable take the variable's flag; otherwise every
                    // control does.
                    if ((!this.isEditMode))
                    {
                        if (Global.bMethodRunningStatus)
                        {
                            if (isMethodVariable)
                            {
                                ReadOnly = (oEnumVariable.ReadOnly);
                            }
                        }
                        else
                        { ReadOnly = (oEnumVariable.ReadOnly); }
                    }
                    #endregion

                    // Under the named menus the control is sized and placed from the
                    // CRenderControls layout and the parent resized to the layout's parent size,
                    // until bDD4ComboBFound is set; this branch does not check bRearranged.
                    if (GetDDType(oEnumVariable))
                    {

                        oParentControl = oData.oParent.GetControl();
                        if (!this.bDD4ComboBFound)
                        {
                            if ((oParentControl != null))
                            {
                                renderCont = new CRenderControls(oParentControl.Size);
                                oLayout = renderCont.InitCreateControls(oData);

                                if (oLayout != null)
                                {
                                    this.Size = new Size(oLayout.Size.Width, oLayout.Size.Height);
                                    this.Location = new Point(oLayout.Position.X, oLayout.Position.Y);
                                    oParentControl.Size = new Size(oLayout.oParent.Size.Width, oLayout.oParent.Size.Height);


                                }
                            }
                        }
                       
                            // Sets bDD4ComboBFound when the parent control's string form does not
                            // start with the Panel type name and the great-grandparent, or failing
                            // that being a CEWindow, the grandparent, is a CEWindow with
                            // bDD4Window set.
                            if (oParentControl != null && !(oParentControl.ToString()).StartsWith("System.Windows.Forms.Panel"))
                            {
                                if (oData.oParent.oParent.oParent != null && (oData.oParent.oParent.oParent) is CEWindow)
                                {
                                    if (((CEWindow)oData.oParent.oParent.oParent).bDD4Window)
                                    {
                                        this.bDD4ComboBFound = true;
                                    }
                                }

                                else if (oData.oParent.oParent != null && (oData.oParent.oParent) is CEWindow)
                                {
                                    if (((CEWindow)oData.oParent.oParent).bDD4Window)
                                    {
                                        this.bDD4ComboBFound = true;
                                    }
                                }

                            }
                        }

                        else if (!bRearranged)
                        {
                            // Other screens get the same layout, but only before the first fill.
                            oParentControl1 = oData.oParent.GetControl();

                            if ((oParentControl1 != null))
                            {
                                renderCont1 = new CRenderControls(oParentControl1.Size);
                                oLayout1 = renderCont1.InitCreateControls(oData);

                                if (oLayout1 != null)
                                {
                                    this.Size = new Size(oLayout1.Size.Width, oLayout1.Size.Height);
                                    this.Location = new Point(oLayout1.Position.X, oLayout1.Position.Y);
                                    oParentControl1.Size = new Size(oLayout1.oParent.Size.Width, oLayout1.oParent.Size.Height);


                                }

                            }
                        }
                

                    // One-time fill: items are added between BeginUpdate and EndUpdate so the list
                    // redraws once, then the data's index is selected and its key stored.
                    if (!bRearranged)
                    {

                        Clear();
                        VComboBox.BeginUpdate();
                        // Parse out each value

                        for (int iCount = 0; iCount < oEnumVariable.Items.Count; iCount++)
                        {
                            this.Add(oEnumVariable.Items[iCount]);
                        }
                        VComboBox.EndUpdate();

                        #region ------ Check for read only variable/window ------
                                     
                        // Do not update the SelectIndex value if comboBox is in editable state
                        if ((oEnumVariable.Items.Count > 0) && !this.isEditMode)
                        {
                            // Example: iSelectedIndex 2 with four items selects the third entry
                            // and Value becomes Findkey(2); -1 clears the selection and leaves
                            // Value unchanged.
                            this.SelectedIndex = oEnumVariable.iSelectedIndex;
                            if (SelectedIndex > -1)
                            {
                                this.Value = ((CEVariableEnums)this.oData).Findkey(SelectedIndex);
                            }
                        }

                        #endregion

                        // A variable nested in another variable is drawn inside that variable's
                        // control at its top-left corner with the caption hidden, and marked as a
                        // method variable for the read-only check.
                        if ((oEnumVariable.oParent != null) && (oEnumVariable.oParent is CEVariable))
                        {
                            isMethodVariable = true;
                            this.VLabel.Visible = false;
                            this.Location = new Point(0, 0);
                            ((CEVariable)oEnumVariable.oParent).oControl.Controls.Add(this);
                        }

                        this.ResumeLayout(false);
                        // From here on updates keep the list and only refresh caption, state and
                        // selection.
                        bRearranged = true;
                    }

                    // When this variable is the last child of its group,
                    // CDataLayer.RefreshStaticCtrl is called once for it. Example: with children
                    // a, b, c only c's control calls it; an identifier missing from a non-empty
                    // collection gives -1 and never matches.
                    if (oEnumVariable.oParent is CEGroup)
                    {
                        int iIndex = oEnumVariable.oParent.oMenuChildCollection.IndexOf(oEnumVariable.sIdentifier);
                        if (iIndex == oEnumVariable.oParent.oMenuChildCollection.Count - 1 && !bVisited)
                        {
                        CDataLayer.RefreshStaticCtrl(oEnumVariable);
                            bVisited = true;
                        }
                    }

                    // Show ends the hidden state set in InitializeComponent; the selection is
                    // applied again after it on every update, not only on the fill.
                    this.Show();
                    if (oEnumVariable.Items.Count > 0 && !this.isEditMode)
                    {
                        this.SelectedIndex = oEnumVariable.iSelectedIndex;                      
                        if (SelectedIndex > -1)
                        {
                            this.Value = ((CEVariableEnums)this.oData).Findkey(SelectedIndex);
                        }
                    }
                   

                }
			}

			catch (System.OverflowException ex)
			{
				// Every exception type is logged the same way with the method name in the prefix,
				// and the update stops partway.
				CLog.AddToErrorLog(ex.ToString(),"[CEComboBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
			}
			catch (System.ArgumentException ex)
			{
				CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
			}
			catch (Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxCtrl -"  + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
			}
		}

		/// <summary>
		/// Re-sets the caption tooltip from its current text and the label.
		/// </summary>
		private void VLabel_MouseHover(object sender, System.EventArgs e)
		{
			try
			{
                VToolTip.SetToolTip(this.VLabel, ToolTip, this.Label, ToolTipIconKind.Info);
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

		#endregion

		#region ----- Windows Form Controls Construction -----

		/// <summary>
		/// Builds the hidden control with layout suspended: a list that accepts only listed entries
		/// at y 18 under a caption at y -2, widths from CalculateProportinateSize, key press,
		/// committed selection and leave handlers wired, overall size iWidth by 40. It joins the
		/// parent control only when oData is valid and a parent control exists.
		/// </summary>
		private void InitializeComponent()
		{
			this.Hide();
			this.VComboBox = new System.Windows.Forms.ComboBox();
			this.VLabel	   = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// VComboBox
			// 
			this.VComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.VComboBox.Location = new System.Drawing.Point(0,18);
			this.VComboBox.Name = "VComboBox";
			this.VComboBox.Size = new System.Drawing.Size(CalculateProportinateSize(CTRL.EWIDTH), 21);
			this.VComboBox.TabIndex = 0;
			this.VComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(OnKeyPress);
			this.VComboBox.SelectionChangeCommitted +=new EventHandler(OnSelectionChangeCommitted);
            this.VComboBox.Leave+=new EventHandler(OnLeave);
            
			// 
			// VLabel
			// 
			this.VLabel.Location = new System.Drawing.Point(0, -2);
			this.VLabel.Name = "VLabel";
			this.VLabel.Size = new System.Drawing.Size(CalculateProportinateSize(CTRL.FWIDTH), 14);
			this.VLabel.TabIndex = 1;
            VLabel.TextAlign = ContentAlignment.TopLeft;
		
			// Add controls to the derived class
			Controls.Add(VLabel);
			Controls.Add(VComboBox);
            this.SizeChanged += new EventHandler(OnSizeChanged);
			// 
			// CEComboBoxCtrl
			//

			this.Size = new System.Drawing.Size(iWidth, 40);
			Control oParentControl = oData.oParent.GetControl();
			if(oData.bValidity && oParentControl != null)
			{
				oParentControl.Controls.Add(this);
			}
			Name = oData.sIdentifier;

			this.ResumeLayout(false);
		}

        /// <summary>
        /// iWidth takes the new width before both child sizes are recomputed; heights become 20 and
        /// 16, not the 21 and 14 set at construction. The cast expects the sender to be this
        /// control type.
        /// </summary>
        private void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                iWidth = ((CEComboBoxCtrl)sender).Size.Width;
                this.VComboBox.Size = new System.Drawing.Size(CalculateProportinateSize(CTRL.EWIDTH), 20);
                this.VLabel.Size = new System.Drawing.Size(CalculateProportinateSize(CTRL.FWIDTH), 16);
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
		#endregion

        #region ----- Memory Management & Clean-Up -----
        /// <summary>
        /// Copies child controls and container components into a list first, because disposing a
        /// child removes it from Controls and would change the collection during the loop; each
        /// disposal has its own try so one failure doesn't stop the rest.
        /// </summary>
        public void Release()
        {
            try
            {
                if (!base.IsDisposed)
                {
                    ArrayList oObjectCollection = new ArrayList(base.Controls);
                    if (components != null)
                    {
                        oObjectCollection.AddRange(components.Components);
                    }


                    foreach (object oChild in oObjectCollection)
                    {
                        try
                        {
                            ((Control)oChild).Dispose();
                        }
                        catch (Exception ex)
                        {
                            if (!DesignMode)
                            {
                                CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
                            }
                        }
                    }

                    VComboBox = null;
                    VLabel = null;
                    VToolTip = null;
                    VToolTipStatic = null;

                }

                // The data object is released and dropped even if the control was already
                // disposed.
                if (oData != null)
                {
                    oData.Release();
                    oData = null;
                }

               
                

                if (oBaseAsync != null)
                {
                    // A new delegate for the same target and method matches the subscribed one, so
                    // this detaches OnValueReceived.
                    oBaseAsync._EventOnAsyncResult -= new CBaseAsync.delOnAsyncResult(OnValueReceived);
                    oBaseAsync = null;
                }
               
            }

            catch (Exception ex)
            {

                CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
       
	
	
        #endregion

    }
}
