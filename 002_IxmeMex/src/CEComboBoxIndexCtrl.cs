/*
 * Shows an indexed data variable as a caption over a drop-down list that accepts only listed
 * entries, built hidden and hosted by the variable's parent control. The constructor links the
 * data object to a CBaseAsync whose result event calls OnValueReceived. That handler refreshes
 * caption, name, help and read-only state, and fills and lays out the list while not editing. It
 * then shows the control, selects the data's index and stores the matching key in Value. Leaving
 * the list unsaved restores the data's index, and Release, called from Dispose, frees children,
 * the data object and the event link.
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
	public partial class CEComboBoxIndexCtrl : CBaseControl , IRelease
	{
	
		#region ----- Local Class Members -----

        /// <summary>
        /// Children built in InitializeComponent and nulled by Release; handlers reaching them
        /// afterwards throw NullReferenceException, which their try blocks log.
        /// </summary>
        private System.Windows.Forms.ComboBox VComboBox;
		private System.Windows.Forms.Label VLabel;
        private ToolTipManager VToolTip;
        /// <summary>
        /// VToolTipStatic is only disposed in this class: by the timer, by OnLeave, and by the
        /// update handler when the SDK state is STARTED.
        /// </summary>
        private ToolTipManager VToolTipStatic;
        private ToolTipInfo toolTipInfo;

        private string sParent;
		/// <summary>
		/// Key for the selected entry, read from the data object's Findkey.
		/// </summary>
		protected ulong uiValue;
        /// <summary>
        /// While false, OnLeave and the timer tick undo the edit state.
        /// </summary>
        protected bool isSaved;
        /*Used to cross verify whether the variables are from methods.*/
        protected bool isMethodVariable;
		
		private System.ComponentModel.Container components = null;

        public CBaseAsync oBaseAsync = null;
        /// <summary>
        /// 5000 ms timer whose tick stops it after one run while isSaved is false.
        /// </summary>
        public System.Windows.Forms.Timer saveTimer = new System.Windows.Forms.Timer();

        public CEData oData = null;
        /// <summary>
        /// Once true, bRearranged blocks further fills.
        /// </summary>
        protected bool bRearranged = false;
        /// <summary>
        /// While isEditMode is true, updates skip the fill and leave selection and read-only state
        /// alone.
        /// </summary>
        protected bool isEditMode = false;

		#endregion
		
		#region ----- Constructors and Destructors -----
		
		/// <summary>
		/// oData is assigned before InitializeComponent because that method reads its parent,
		/// validity and identifier; the async object is attached to oData and subscribed so its
		/// results reach OnValueReceived.
		/// </summary>
		public CEComboBoxIndexCtrl(CEData oEdata, string sParentMenu)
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
        /// At each tick with nothing saved, disposes the static tooltip and stops the timer; any
        /// exception is ignored.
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
		/// WinForms throws ArgumentOutOfRangeException for an index below -1 or at or past the item
		/// count; callers here log it through their ArgumentException catch.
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
			// Write-only; true disables the list while the caption stays as is.
			set { VComboBox.Enabled = !value; Invalidate(); }
		}

        /// <summary>
        /// The setter styles the caption tooltip and uses the current Label as its title, so Label
        /// must be set first for the title to match.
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
		/// Release runs before the container is disposed, and only on explicit disposal;
		/// base.Dispose always runs.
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
		/// Logs and swallows an error from adding one item so the fill continues.
		/// </summary>
		public void Add(object value)
		{
			try
            {
                VComboBox.Items.Add(value);
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxIndexCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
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
		/// Leaving the list without saving ends edit mode, restores the data's iSelectedIndex,
		/// resets the colour, disposes the static tooltip and hands focus to the parent; a failed
		/// cast to CEVariableIndex is logged.
		/// </summary>
		private void OnLeave(object sender, System.EventArgs e)
		{

            try
            {
                if (!this.isSaved)
                {
                    this.isEditMode = false;
                    this.SelectedIndex = ((CEVariableIndex)this.oData).iSelectedIndex;
                    this.VComboBox.BackColor = System.Drawing.Color.White;
                    VToolTipStatic.Dispose();
                    this.Parent.Focus();
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxIndexCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
		#endregion

        #region ----- OnInitialized -----

        protected override void OnInitialized()
        {

            base.OnInitialized();
        }


        /// <summary>
        /// Climbs oParent until the "root_menu" identifier, true when any ancestor above the start,
        /// root included, is labelled overview, configure or service tools in any case. Example:
        /// start, then "Service Tools", then root returns true. A null parent before the root
        /// throws; the catch returns the flag gathered so far.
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
            // Handles each async result; a failed result or a null object changes nothing.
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
					CEVariableIndex oIndexVariable = (CEVariableIndex)oUpdatedObject;

                    // Once the connection status text equals the STARTED state name, each update
                    // disposes the static tooltip while the field is non-null.
                    if (Global.currentStatus == enumSDKConnectionState.STARTED.ToString() && VToolTipStatic != null)
                    {
                        VToolTipStatic.Dispose();
                    }
           
					// Caption, name and help follow the variable on every update; Label is set
					// before ToolTip so the tooltip title is current.
					Label = oIndexVariable.sLabel;
                   
				    Name = oIndexVariable.sIdentifier;
                    
                    if (oIndexVariable.sHelp != null)
					{
                        ToolTip = oIndexVariable.sHelp;
					}
                    #region ------ Check for read only variable/window ------
                    // When not editing and a method is running, the read-only flag is copied only
                    // for method variables, found either by the earlier flag or by a CEVariable
                    // parent; with no method running it is always copied.
                    if ((!this.isEditMode))
                    {
                        if (Global.bMethodRunningStatus)
                        {
                            if (isMethodVariable || ((oIndexVariable.oParent != null) && (oIndexVariable.oParent is CEVariable)))
                            {
                                ReadOnly= (oIndexVariable.ReadOnly);
                            }
                        }
                        else { ReadOnly = (oIndexVariable.ReadOnly); }
                    }
                    #endregion


                   
                    // The fill runs once, but bRearranged is only set on the layout branch with a
                    // parent control. Screens under the named menus, or with no parent control,
                    // are filled again on each update, except while the user is editing.
                    if (!bRearranged && !this.isEditMode)
                        {
                            // The list is rebuilt with redraw held off between BeginUpdate and
                            // EndUpdate.
                            Clear();
                            VComboBox.BeginUpdate();

                            // Parse out each value
                            for (int iCount = 0; iCount < oIndexVariable.Items.Count; iCount++)
                            {
                                this.Add(oIndexVariable.Items[iCount]);
                            }
                            VComboBox.EndUpdate();
 #region ------ Check for read only variable/window ------

                            if ((oIndexVariable.Items.Count > 0) && !this.isEditMode)
                            {
                                // Example: with five items and iSelectedIndex 4 the last entry is
                                // selected and Value becomes Findkey(4); an index of 5 throws, and
                                // the rest of the update is skipped.
                                this.SelectedIndex = oIndexVariable.iSelectedIndex;                              
                                if (SelectedIndex > -1)
                                {
                                    this.Value = ((CEVariableIndex)this.oData).Findkey(SelectedIndex);
                                }
                            }
                            #endregion

                            // Layout sizes and places this control from the CRenderControls result
                            // and resizes the parent control to the layout's parent size; a null
                            // layout leaves both as they were.
                            if (GetDDType(oIndexVariable))
                            {
                                oParentControl = oData.oParent.GetControl();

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
                            else if (!bRearranged)
                            {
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
                                    // Set whenever the parent control exists, even when the layout
                                    // came back null.
                                    bRearranged = true;
                                }

                            }

                            // A variable nested in another variable moves into that variable's
                            // control at its top-left with the caption hidden, and is flagged as a
                            // method variable.
                            if ((oIndexVariable.oParent != null) && (oIndexVariable.oParent is CEVariable))
                            {
                                isMethodVariable = true;
                                this.VLabel.Visible = false;
                                this.Location = new Point(0, 0);
                                ((CEVariable)oIndexVariable.oParent).oControl.Controls.Add(this);
                            }
                        
                    }
                    // Balances the SuspendLayout above on every update that gets this far, whether
                    // or not the fill ran.
                    this.ResumeLayout(false);

                    // Show ends the hidden state from InitializeComponent; the selection is
                    // applied again afterwards on every update, not just on the fill.
                    this.Show();
                    if (oIndexVariable.Items.Count > 0 && !this.isEditMode)
                    {
                        this.SelectedIndex = oIndexVariable.iSelectedIndex;                        
                        if (SelectedIndex > -1)
                        {
                            this.Value = ((CEVariableIndex)this.oData).Findkey(SelectedIndex);
                        }
                    }
                }
			}

			catch (System.OverflowException ex)
			{
				// All three handlers log the same way; an exception leaves the update half
				// applied.
				CLog.AddToErrorLog(ex.ToString(),"[CEComboBoxIndexCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
			}
			catch (System.ArgumentException ex)
			{
				CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxIndexCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
			}
			catch (Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxIndexCtrl -"  + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
			}
		}

		private void VLabel_MouseHover(object sender, System.EventArgs e)
		{
			try
			{
                // Refreshes the caption tooltip from its own text and title.
                VToolTip.SetToolTip(this.VLabel, ToolTip, this.Label, ToolTipIconKind.Info);
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxIndexCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

		#endregion

		#region ----- Windows Form Controls Construction -----

		/// <summary>
		/// Builds the hidden control with layout suspended: a list that accepts only listed entries
		/// at y 18 below a caption at y -2, widths from CalculateProportinateSize, key press,
		/// committed selection and leave handlers attached, overall size iWidth by 40. It is added
		/// to the parent control only when oData is valid and a parent control exists.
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
			// CEComboBoxIndexCtrl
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
        /// Stores the new width in iWidth first, then recomputes both child sizes with heights of
        /// 20 and 16.
        /// </summary>
        private void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                iWidth = ((CEComboBoxIndexCtrl)sender).Size.Width;
                this.VComboBox.Size = new System.Drawing.Size(CalculateProportinateSize(CTRL.EWIDTH), 20);
                this.VLabel.Size = new System.Drawing.Size(CalculateProportinateSize(CTRL.FWIDTH), 16);
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxIndexCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
		#endregion

        #region ----- Memory Management & Clean-Up -----
        /// <summary>
        /// Works on a copy of Controls plus the container components, so disposing children, which
        /// removes them from Controls, doesn't alter the list being walked; each disposal has its
        /// own try, and errors are logged except in design mode.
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

                // Runs even on an already disposed control, releasing and dropping the data
                // object.
                if (oData != null)
                {
                    oData.Release();
                    oData = null;
                }

               
                

                if (oBaseAsync != null)
                {
                    // A fresh delegate for the same target and method matches the subscribed one,
                    // so this detaches OnValueReceived.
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
