#region Using Declarations 

using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using Logger;
using UserInterfaceBase;
using RenderingEngine;
using VelledexCollectionLayer;

#endregion

namespace IxmeMex
{
	/// <summary>
	/// Control for an enumerated bitstring variable.
	/// </summary>
	public partial class CEListBoxCtrl : CBaseControl, IRelease
	{
		#region Private Variables
		private ToolTipManager VToolTip;
		private ToolTipManager VToolTipStatic;
		private ToolTipInfo toolTipInfo;
		private string sParent;
		protected UInt64 uiValue;
		protected bool isSaved;
		private System.Windows.Forms.ListBox VListBox;
		// Discrete Addition
		protected bool isMethodVariable;

		public CBaseAsync oBaseAsync = null;
		public CEData oData = null;		
		protected bool bRearranged = false;

		// To contains my Dispose method
		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of CEListBoxCtrl
		/// </summary>
		/// <param name="oEdata"></param>
		/// <param name="sParentMenu"></param>
		public CEListBoxCtrl(CEData oEdata, string sParentMenu)
		{
			VToolTip = new ToolTipManager();
			VToolTipStatic = new ToolTipManager();
			oBaseAsync = new CBaseAsync(this);
		
			// Discrete Addition
			this.isMethodVariable = false;
			oData = oEdata;
			sParentIdentifier = sParentMenu;
			oData.oBaseAsync = this.oBaseAsync;
			oBaseAsync._EventOnAsyncResult +=new CBaseAsync.delOnAsyncResult(OnValueReceived);
			bRearranged = false;
			InitializeComponent();
		}
		#endregion
		#region Protected Method
		/// <summary>
		/// Clean up all used resources.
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
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the Parent Identifier of the control.
		/// </summary>
		public string sParentIdentifier
		{
			get { return sParent; }
			set 
			{
				sParent = value;
				Invalidate();
			}
		}
		public UInt64 Value
		{
			get
			{
				return this.uiValue;
			}
			set
			{
				this.uiValue = value;
				Invalidate();
			}
		}

		/// <summary>
		/// When Set,
		/// Gets or Sets the ToolTip text for the Label Control
		/// </summary>
		public string ToolTip
		{
			get
			{
				return VToolTip.GetToolTip(this).Text;
			}
			set
			{
				VToolTip.BackColor = Color.WhiteSmoke;
				VToolTip.MaxWidth = 250;
				VToolTip.AutoPopDelay = 30000;
				VToolTip.SetToolTip(this, value, "Help", ToolTipIconKind.Info);
				Invalidate();
			}
		}
		#endregion
		#region Event Methods
		/// <summary>
		/// Call Back method for onLeave Item Event
		/// </summary>
		private void OnLeave(object sender, EventArgs e)
		{
			try
			{
				if (isSaved == false)
				{
					VListBox.BackColor = Color.White;
					VToolTipStatic.Dispose();
				}
			}
			catch (Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(), 
					"[CECheckBoxCtrl -" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
			}
		}

        /// <summary>
        /// Callback for control interaction - Key press.
        /// </summary>
        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == (char)Keys.Enter)
                {
                    UInt64 ulNewValue = 0;

                    for (int iCount = 0; iCount < VListBox.Items.Count; iCount++)
                    {
                        if (VListBox.GetSelected(iCount))
                        {
                            // The written value is the sum of the keys of the selected items; with
                            // keys 1, 4 and 8 and the first two selected it is 5, assuming each
                            // key is a distinct bit.
                            ulNewValue += Convert.ToUInt64(((CEVariableBitEnum)oData).Items.KeyOf(iCount));
                        }
                    }

                    // The base writer is initialised just before each write, using the device
                    // manager held by the data object.
                    this.Initialize("VelledexControls", 0, string.Empty, oData.ioISDKManager);
                    base.WriteValue(oData.eAccess, sParentIdentifier, oData.sIdentifier, ulNewValue);
                    VToolTipStatic.Dispose();
                    VListBox.BackColor = Color.White;
                    // Once saved, leaving the list or pressing Escape no longer resets the colour
                    // or the selection.
                    isSaved = true;
                }
                else if (e.KeyChar == (char)Keys.Escape)
                {
                    // Escape restores the selection from the last received Value, so edits made
                    // since then are dropped.
                    if (isSaved == false)
                    {
                        CEVariableBitEnum oVariable = ((CEVariableBitEnum)oData);

                        for (int iCount = 0; iCount < VListBox.Items.Count; iCount++)
                        {
                            // Value and the keys are narrowed to 32 bits here; values above that
                            // range throw OverflowException, which reaches the outer catch and is
                            // only logged.
                            if ((Convert.ToUInt32(Value) & ((Convert.ToUInt32(oVariable.Items.KeyOf(iCount)))))!= 0x00)
                            {
                                VListBox.SetSelected(iCount,true);
                            }
                            else
                            {
                                VListBox.SetSelected(iCount, false);
                            }
                        }

                        VListBox.BackColor  = Color.White ;
                        VToolTipStatic.Dispose();
                    }
                }
           }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(),
                    "[CECheckBoxCtrl -" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
            }
        }

		/// <summary>
		/// Callback method to handle CEData Events (ValueReceived)
		/// </summary>
		public void OnValueReceived(Object oUpdatedObject, bool bSuccess)
		{
			try
			{
				if (bSuccess == true)
				{
					SuspendLayout();
					CEVariableBitEnum oVariable = (CEVariableBitEnum)oUpdatedObject;

					// Value is parsed from the data object's string, not from oUpdatedObject; a
					// value that cannot be parsed throws and the list is left unchanged.
					this.Value = Convert.ToUInt64(this.oData.sValue);
					this.Name = oVariable.sIdentifier;

					if (oVariable.sHelp != null)
					{
						ToolTip = oVariable.sHelp;	
					}

					// The items are rebuilt on every received value, so the selection always
					// matches the newest value.
					VListBox.Items.Clear();
					for(int i = 0; i < oVariable.Items.Count; ++i)
					{
						VListBox.Items.Add((string)oVariable.Items[i]);
						// An item is selected when its key bit is set in the value, with the same
						// 32-bit narrowing as for Escape.
						if ((Convert.ToUInt32(Value) & ((Convert.ToUInt32(oVariable.Items.KeyOf(i)))))!= 0x00)
						{
							VListBox.SetSelected(i,true);
						}
						else
						{
							VListBox.SetSelected(i, false);
						}
					}

					// Render Control
					Control oParentCtrl = oData.oParent.GetControl();
					CRenderControls oRenderControl = new CRenderControls(oParentCtrl.Size);
					CRenderObject oLayout = oRenderControl.InitCreateControls(oData);
					if (oLayout != null)
					{
						Location = new Point(0, 0);
						// The parent page is resized to the control's size plus a margin of 50 by
						// 10.
						oParentCtrl.Size = new Size(Width + 50, Height + 10);
					}
					bRearranged = true;

					// Discrete Addition
					if (oVariable.oParent != null)
					{
						// Discrete Addition
						if (oVariable.oParent is CEVariable)
						{
							// When the variable belongs to a method variable, the control is moved
							// into that variable's container instead of the tab page.
							this.isMethodVariable = true;
							((CEVariable)oVariable.oParent).oControl.Controls.Add(this);
						}
					}
					ResumeLayout(false);
				}
				else
				{
					return;
				}
			}
			catch (System.OverflowException ex)
			{
				// Ignore if the value can't be accomodated in UInt32 variable.
				// The control displays "0" as initialized previously.
				return;
			}
			catch(System.ArgumentException ex)
			{
				// to handle invalid cast exception
				return;
			}
			catch (Exception ex)
			{
				return;
			}
		}
		#endregion
		#region UI Designer generated code
		/// <summary>
		/// This function releases all the resources used by the object.
		/// </summary>
		public void Release()
		{
			try
			{
				// Dispose only if the object is not already disposed.
				if (! IsDisposed)
				{
					//	If there are any child controls which contain object data and must be disposed, then a create an array list with all the
					//	controls first and also add the components if any.
					// Discrete Addition
					ArrayList oControls = new ArrayList(this.Controls);

					if (this.components != null)
					{
						oControls.AddRange(this.components.Components);
					}
					
					// Loop through the object to dispose all the child controls.
					foreach(Component oComponent in oControls)
					{
						try
						{
							oComponent.Dispose();
						}
							// To handle all the exceptions that might occur during the control dispose operation.
						catch(Exception oException)
						{
							// Log error If designer flag is not set
							if(! DesignMode)
							{
								CLog.AddToErrorLog(oException.ToString(), 
									"[CEComboBoxCtrl -" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
							}
							// A component that fails to dispose is logged and skipped, so the rest
							// are still disposed.
							continue;
						}
					}
					VListBox=null;
					VToolTip = null;
					VToolTipStatic = null;
				}
				if (oData != null)
				{
					oData.Release();
					oData=null;
				}
				if (oBaseAsync != null)
				{
					oBaseAsync._EventOnAsyncResult -=new CBaseAsync.delOnAsyncResult(OnValueReceived);
					oBaseAsync=null;
				}
			}
			catch(Exception oException)
			{
				CLog.AddToErrorLog(oException.ToString(), 
					"[CEComboBoxCtrl -" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
			}     
		}
		private void InitializeComponent()
		{
			this.VListBox = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// VListBox
			// 
			this.VListBox.Location = new System.Drawing.Point(8, 8);
			this.VListBox.Name = "VListBox";
			this.VListBox.Size = new System.Drawing.Size(280, 100);
			this.VListBox.SelectionMode = SelectionMode.MultiSimple;
			this.VListBox.Click += new EventHandler(OnClick);
			this.VListBox.KeyPress+=new KeyPressEventHandler(OnKeyPress);
			this.VListBox.TabIndex = 1;
			// 
			// CEListBoxCtrl
			// 
			this.Controls.Add(this.VListBox);
			this.Name = oData.sIdentifier;
			this.Size = new System.Drawing.Size(392, 108);
			this.Leave+= new EventHandler(OnLeave);
			Control oParentCtrl = this.oData.oParent.GetControl();
			if (oParentCtrl != null)
			{
				oParentCtrl.Controls.Add(this);
			}
			this.ResumeLayout(false);
		}
		#endregion
	}
}
