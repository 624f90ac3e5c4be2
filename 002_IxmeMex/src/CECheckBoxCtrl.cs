/*
 * Shows a bit-enumeration variable as an optional label above one check box per enumeration item,
 * each box checked when its item key shares a bit with the variable's value. The constructor links
 * a CBaseAsync to the data item so results arrive at OnValueReceived. The first result lays out
 * the control and builds the boxes; later results only resync checked and enabled states while not
 * in edit mode. Each CECheckBox's IsChecked holds the loaded state, which OnLeave restores when
 * changes are not saved. Release disposes the children, releases the data item and unsubscribes
 * from the async event, and Dispose calls it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.Reflection;
using UserInterfaceBase;
using RenderingEngine;
using Logger;


namespace IxmeMex
{
	/// <summary>
	/// Summary description for CECheckBoxCtrl.
	/// </summary>
	#region Class declarations
	public partial class CECheckBoxCtrl : CBaseControl, IRelease
	{ 
		#region Members
		private System.Windows.Forms.Label VLabel;
		private ToolTipManager VToolTip;
		private ToolTipManager VToolTipStatic;
		private ToolTipInfo toolTipInfo;
		/// <summary>
		/// One box per enumeration item, built on the first result and null until then.
		/// </summary>
		public CECheckBox[] VCheckBox = null;
		protected bool isSaved;
		private int iNoOfCheckBoxes;
		private string sParent;
		/// <summary>
		/// Value parsed from the data item's text; each box tests its item key against it.
		/// </summary>
		protected uint uiValue;
		/// <summary>
		/// Set when the control is moved into a CEVariable's control; while a method runs, only
		/// such controls get their boxes' enabled state updated.
		/// </summary>
		protected bool isMethodVariable;
		/// <summary>
		/// Becomes true once the first result builds the boxes, so later results take the resync
		/// branch instead.
		/// </summary>
		protected bool bRearranged = false;

		public CEData oData = null;
		public CBaseAsync oBaseAsync = null;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private StringBuilder sbValue = null;
		protected bool isEditMode = false;
		/// <summary>
		/// Five-second timer that disposes the static tooltip when the value is not saved.
		/// </summary>
		public Timer saveTimer = new Timer();
		#endregion

		#region Constructors
		protected bool bVisited = false;
		/// <summary>
		/// Once true, later calls skip the layout on the path where GetDDType is true; it is set
		/// when the great-grandparent or grandparent is a CEWindow with bDD4Window.
		/// </summary>
		protected bool bDD4CheckBFound = false;
		/// <summary>
		/// oData and the async subscription are set up before InitializeComponent, which reads
		/// oData's parent, validity and identifier.
		/// </summary>
		public CECheckBoxCtrl(CEData oEdata,string sParentMenu)
		{
			VToolTip = new ToolTipManager();
			VToolTipStatic = new ToolTipManager();
			oBaseAsync = new CBaseAsync(this);
			isMethodVariable = false;
			isEditMode = false;
			saveTimer.Interval = 5000;
			saveTimer.Tick += new EventHandler(saveTimer_Tick);
			oData = oEdata;
			sParentIdentifier=sParentMenu;
			oData.oBaseAsync=oBaseAsync;
			oBaseAsync._EventOnAsyncResult += new CBaseAsync.delOnAsyncResult(OnValueReceived);
			bRearranged =false;
			InitializeComponent();
		}

		/// <summary>
		/// Stops itself only in the unsaved case; when isSaved is true the timer keeps ticking.
		/// </summary>
		private void saveTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				if(!isSaved)
				{
					if(VToolTipStatic!=null)
					VToolTipStatic.Dispose();
					saveTimer.Stop();
				}
			}
			catch (Exception ex)
			{
			}
		}
		#endregion

		#region Release Method
		/// <summary>
		/// Release runs first so the children and data item are freed, and any exception is
		/// swallowed so base.Dispose still runs.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
			if( disposing )
			{
				this.Release();
				if(components != null)
					components.Dispose();
			}
			}
			catch (Exception e)
			{
			}//Do Nothing
			base.Dispose( disposing );
		}
		#endregion

		#region Properties and method declarations
		/// <summary>
		/// Parent menu identifier passed to the constructor.
		/// </summary>
		public string sParentIdentifier
		{
			set
			{
				sParent=value;
				this.Invalidate();
			}
			get
			{
				return sParent;
			}
		}
		public uint Value
		{
			set
			{
				uiValue=value;
				this.Invalidate();
			}
			get
			{
				return uiValue;
			}
		}
		public string Label
		{
			get{return VLabel.Text;}
			set
			{
				VLabel.Text=value;
				this.Invalidate();
			}
		}
		public string ToolTip
		{
			// Returns the text of the tooltip stored for the label.
			get{return VToolTip.GetToolTip(VLabel).Text;}
			// Applies a fixed back colour, a 250-pixel width and a 30-second display time, then
			// attaches the text to the label with the label text as title. If the label does not
			// exist yet, only the style is set.
			set
			{
				VToolTip.BackColor=System.Drawing.Color.WhiteSmoke;
        VToolTip.MaxWidth=250;
				VToolTip.AutoPopDelay=30000;
				if(this.VLabel!=null)
				VToolTip.SetToolTip(VLabel,value,Label,ToolTipIconKind.Info);
				this.Invalidate();
			}
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// Discards unsaved edits when focus leaves: edit mode ends, and each box's background
		/// returns to the container colour to clear the change highlight. The static tooltip is
		/// then disposed; with no boxes built, the loop does nothing.
		/// </summary>
		private void OnLeave(object sender,System.EventArgs e)
		{
			try
			{
				//Assign back the stored checked values to VCheckBox[i].Checked;
				if(!isSaved)
				{
					isEditMode = false;
					for(int iCount=0; iCount<this.iNoOfCheckBoxes; iCount++)
					{
						VCheckBox[iCount].Checked = VCheckBox[iCount].IsChecked;
						VCheckBox[iCount].BackColor = this.BackColor;
					}
					this.VToolTipStatic.Dispose();
				}
			}
			catch(Exception exception)
			{
				CLog.AddToErrorLog(exception.ToString(), "[CECheckBoxCtrl -"+ MethodInfo.GetCurrentMethod().Name+"] : ");
			}
		}
		protected override void OnInitialized()
		{
			base.OnInitialized ();
		}
		private void VLabel_MouseHover(object sender, System.EventArgs e)
		{
      try
      {
			// Rebuilds the tooltip on each hover from the current ToolTip and Label values.
			this.VToolTip.SetToolTip(this.VLabel ,this.ToolTip,this.Label, ToolTipIconKind.Info);
      }
      catch(Exception exception)
      {
        CLog.AddToErrorLog(exception.ToString(), "[CECheckBoxCtrl -"+ MethodInfo.GetCurrentMethod().Name+"] : ");
      }	
		}
		protected void BitEnum_MouseHover(object sender, System.EventArgs e)
		{
			try
			{
				// Each box carries its own help text in sHelpString, set while the boxes are
				// built.
				CECheckBox oCheckBox = (CECheckBox)sender;
				string sLabelText = oCheckBox.Text;
				this.VToolTip.SetToolTip(oCheckBox ,oCheckBox.sHelpString,sLabelText, ToolTipIconKind.Info);
			}
			catch(Exception exception)
			{
				CLog.AddToErrorLog(exception.ToString(), "[CECheckBoxCtrl -"+ MethodInfo.GetCurrentMethod().Name+"] : ");
			}
		}
		#endregion
		#region CreateLabel
		private void CreateLabel()
		{
			try
			{//Add a label for the CheckBox Control
				VLabel = new Label();
				this.SuspendLayout();
				this.VLabel.Location = new System.Drawing.Point(0, 0);
				this.VLabel.Name = "VLabel";
				// Proportional width, 40 pixels high, at the top, so several boxes below it start
				// at y 40.
				this.VLabel.Size = new System.Drawing.Size(CalculateProportinateSize(CTRL.LABEL_WIDTH), 40);
				this.VLabel.TabIndex = 0;
				this.VLabel.TextAlign = ContentAlignment.BottomLeft;
				this.VLabel.MouseHover+=new EventHandler(VLabel_MouseHover);
				Controls.Add(this.VLabel);
				this.ResumeLayout(false);
			}
			catch(Exception exception)
			{
				CLog.AddToErrorLog(exception.ToString(), "[CECheckBoxCtrl -"+ MethodInfo.GetCurrentMethod().Name+"] : ");
			}
		}
		#endregion
		#region GetDDType
		/// <summary>
		/// Same walk as CEButtonCtrl.GetDDType: the given item is skipped, and every ancestor up to
		/// and including root_menu is checked for the labels overview, configure or service tools
		/// in any case. An exception returns the flag found so far.
		/// </summary>
		public bool GetDDType(CEData objCEData)
		{
			bool bIsDD3 = false;
			try
			{
				while(objCEData.sIdentifier != "root_menu")
				{
					objCEData = objCEData.oParent;
					if (objCEData.sLabel.ToLower() == "overview" || objCEData.sLabel.ToLower() == "configure" || objCEData.sLabel.ToLower() == "service tools")
					{
						bIsDD3 = true;
					}
				}
				return bIsDD3;
			}
			catch(Exception ex)
			{
				return bIsDD3;
			}
		}
		#endregion

		#region OnValueReceived
		public void OnValueReceived(object oUpdatedObject, bool bSuccess)
		{
			try
			{
				if(bSuccess && oUpdatedObject  != null)
				{
					this.SuspendLayout();

					// The result must be a CEVariableBitEnum; any other type throws and ends in
					// the general catch.
					CEVariableBitEnum objVarBitEnum=(CEVariableBitEnum)oUpdatedObject;
					// When the global status equals the END_CURRENT_METHOD connection-state name,
					// the static tooltip is closed.
					if(Common.Global.currentStatus == SDKTYPELIBLib.enumSDKConnectionState.END_CURRENT_METHOD.ToString())
					{
					if(this.VToolTipStatic!=null)
							this.VToolTipStatic.Dispose();

					}
						// Value and its binary text are parsed from oData.sValue, not from the
						// received object: for "5", Value is 5 and sbValue holds "101". A negative
						// or too large number throws OverflowException, which is logged.
						Value=Convert.ToUInt32(oData.sValue);
						string sBinaryValue = Convert.ToString(Convert.ToUInt32(oData.sValue),2);
						sbValue = new StringBuilder();
						sbValue.Append(sBinaryValue);

						this.Name=objVarBitEnum.sIdentifier;
						// The tooltip is replaced only when the variable has help text.
						if(objVarBitEnum.sHelp!=null)
							this.ToolTip=objVarBitEnum.sHelp;
						Control oParentCtrl;
					// First result only: lays out the control, builds the boxes and places the
					// control. bRearranged is set on both layout paths, so later results go to the
					// resync branch.
					if(!bRearranged)
					{
					if (GetDDType(objVarBitEnum))
					{
						oParentCtrl = oData.oParent.GetControl();
						// The rebuild sets bRearranged even when the parent control is null, in
						// which case the later parent checks are skipped.
						if(!bDD4CheckBFound)
						{
							if(oParentCtrl!=null)
							{
								CRenderControls oRenderObj=new CRenderControls(oParentCtrl.Size);
								CRenderObject oLayoutCtrl = oRenderObj.InitCreateControls(oData);
								if(oLayoutCtrl!=null)
								{
									// Unlike the button, both width and height come from the
									// layout engine, and the parent is resized to the layout's
									// parent size.
									this.Size = new System.Drawing.Size(oLayoutCtrl.Size.Width, oLayoutCtrl.Size.Height);
									this.Location =new Point(oLayoutCtrl.Position.X, oLayoutCtrl.Position.Y);
									oParentCtrl.Size = new System.Drawing.Size(oLayoutCtrl.oParent.Size.Width,oLayoutCtrl.oParent.Size.Height);
								}
							}
							bRearranged = true;
						}
						// The CEWindow lookup is skipped when the parent control's ToString, which
						// begins with its type name, names a Panel. Otherwise the
						// great-grandparent is checked before the grandparent.
						if(oParentCtrl!=null && !oParentCtrl.ToString().StartsWith("System.Windows.Forms.Panel"))
						{
							if(oData.oParent.oParent.oParent != null && oData.oParent.oParent.oParent is IxmeMex.CEWindow)
							{
								if(((IxmeMex.CEWindow)oData.oParent.oParent.oParent).bDD4Window == true)
								{
									bDD4CheckBFound = true;
								}
							}
							else if(oData.oParent.oParent != null && oData.oParent.oParent is IxmeMex.CEWindow && ((IxmeMex.CEWindow)oData.oParent.oParent).bDD4Window == true)
							{
								bDD4CheckBFound = true;
							}
						}
					}
					else
					{
						if (!bRearranged)
						{
							Control oParentCtrl1 = oData.oParent.GetControl();
							if(oParentCtrl1!=null)
							{
								CRenderControls oRenderObj=new CRenderControls(oParentCtrl1.Size);
								CRenderObject oLayoutCtrl = oRenderObj.InitCreateControls(oData);
								if(oLayoutCtrl!=null)
								{
									this.Size = new System.Drawing.Size(oLayoutCtrl.Size.Width, oLayoutCtrl.Size.Height);
									this.Location =new Point(oLayoutCtrl.Position.X, oLayoutCtrl.Position.Y);
									oParentCtrl1.Size = new System.Drawing.Size(oLayoutCtrl.oParent.Size.Width,oLayoutCtrl.oParent.Size.Height);
								}
							}
							bRearranged = true;
						}
					}
					#region Presentation Logic
					// The box count is fixed here from the item count; later results reuse these
					// boxes.
					this.iNoOfCheckBoxes =objVarBitEnum.Items.Count;
					this.VCheckBox = new CECheckBox[this.iNoOfCheckBoxes];
					// Removes earlier children, a previous label included, before rebuilding.
					this.Controls.Clear();
						// The label is created only when the label text is non-empty.
						if(objVarBitEnum.sLabel!=string.Empty)
						{
							this.CreateLabel();
							this.Label=objVarBitEnum.sLabel;	
						}
						for(int iCtrlCnt=0; iCtrlCnt<this.iNoOfCheckBoxes; iCtrlCnt++)
						{
							this.VCheckBox[iCtrlCnt] = new CECheckBox();
							this.VCheckBox[iCtrlCnt].Size = new System.Drawing.Size(CalculateProportinateSize(UserInterfaceBase.CBaseControl.CTRL.CHECKBOX_WIDTH), 40);
							// Several boxes stack 40 pixels apart below the label area, each with
							// its own Help entry; three items land at y 40, 80 and 120. A single
							// box sits at the top with the variable's help when there is no label,
							// or under the label otherwise, without a hover tooltip.
							if(this.iNoOfCheckBoxes >1)
							{	
								this.VCheckBox[iCtrlCnt].Location=new System.Drawing.Point(0,40+(iCtrlCnt*40));
								this.VCheckBox[iCtrlCnt].MouseHover += new System.EventHandler(this.BitEnum_MouseHover);
								this.VCheckBox[iCtrlCnt].iCBCntInParent = iCtrlCnt;
                this.VCheckBox[iCtrlCnt].sHelpString=objVarBitEnum.Help[iCtrlCnt].ToString();
							}
							else if(objVarBitEnum.sLabel == string.Empty)
							{
								this.VCheckBox[iCtrlCnt].Location=new System.Drawing.Point(0, (iCtrlCnt*15));
								this.VCheckBox[iCtrlCnt].MouseHover += new System.EventHandler(this.BitEnum_MouseHover);
								this.VCheckBox[iCtrlCnt].sHelpString = objVarBitEnum.sHelp;
							}
							else
							{
								this.VCheckBox[iCtrlCnt].Location=new System.Drawing.Point(0,VLabel.Size.Height);
							}
							this.VCheckBox[iCtrlCnt].KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress);
							this.VCheckBox[iCtrlCnt].Click +=new System.EventHandler(this.OnClick);
							this.VCheckBox[iCtrlCnt].Name=iCtrlCnt.ToString();
							this.VCheckBox[iCtrlCnt].Text=(string)objVarBitEnum.Items[iCtrlCnt];
							// A box is checked when its item key ANDed with Value is non-zero:
							// with Value 5 and keys 1, 2 and 4, the first and third boxes are
							// checked. IsChecked records the loaded state for change highlighting
							// and for OnLeave.
							if((this.Value & System.Convert.ToUInt32(objVarBitEnum.Items.KeyOf(iCtrlCnt))) != 0)
							{//AND Operation
								this.VCheckBox[iCtrlCnt].Checked=true;
								this.VCheckBox[iCtrlCnt].IsChecked = true;
								this.VCheckBox[iCtrlCnt].Refresh();
							}
							else
							{
								this.VCheckBox[iCtrlCnt].IsChecked = false;
							}
							// Read-only variables get disabled boxes.
							this.VCheckBox[iCtrlCnt].Enabled=!objVarBitEnum.ReadOnly;
							this.Controls.Add(this.VCheckBox[iCtrlCnt]);

							this.Invalidate();
						}
					#endregion
					// A variable owned by a CEVariable is moved into that variable's control and
					// marked as a method variable.
					if((objVarBitEnum.oParent!=null) && (objVarBitEnum.oParent is CEVariable))
					{
						isMethodVariable = true;
						((CEVariable)objVarBitEnum.oParent).oControl.Controls.Add(this);
					}
					this.Show();
					this.ResumeLayout(false);
					// Only the item whose identifier is last in the group's menu collection
					// refreshes the static controls, and bVisited keeps this to once.
					if(objVarBitEnum.oParent is CEGroup)
					{
						int iIndex = objVarBitEnum.oParent.oMenuChildCollection.IndexOf(objVarBitEnum.sIdentifier);
						if (iIndex == (objVarBitEnum.oParent.oMenuChildCollection.Count - 1))
						{
							if (!bVisited)
							{
								//Refresh static ctrls
								CDataLayer.RefreshStaticCtrl(objVarBitEnum);
								bVisited = true;
							}
						}
					}
					}
					else if(!isEditMode)
					{
						for(int iCntCheckBox = 0; iCntCheckBox<this.iNoOfCheckBoxes; iCntCheckBox++)
						{
							if((this.Value & System.Convert.ToUInt32(objVarBitEnum.Items.KeyOf(iCntCheckBox))) != 0)
							{//AND Operation
								this.VCheckBox[iCntCheckBox].Checked=true;
								this.VCheckBox[iCntCheckBox].IsChecked = true;
								this.VCheckBox[iCntCheckBox].Refresh();
							}
							else 
							{
								this.VCheckBox[iCntCheckBox].Checked = false;
								this.VCheckBox[iCntCheckBox].IsChecked = false;
							}
							// While a method runs, only method variables update their enabled
							// state; other boxes keep theirs.
							if(Common.Global.bMethodRunningStatus)
							{
								if(isMethodVariable)
								{
									this.VCheckBox[iCntCheckBox].Enabled=!objVarBitEnum.ReadOnly;
								}
							}
							else
							{
								this.VCheckBox[iCntCheckBox].Enabled=!objVarBitEnum.ReadOnly;
							}
						}
						this.Refresh();
					}
				}
			}
			catch(OverflowException oFlowException)
			{
				CLog.AddToErrorLog(oFlowException.ToString(), "[CECheckBoxCtrl -"+ MethodInfo.GetCurrentMethod().Name+"] : ");
			}
			catch(ArgumentException oArgException)
			{
				CLog.AddToErrorLog(oArgException.ToString(), "[CECheckBoxCtrl -"+ MethodInfo.GetCurrentMethod().Name+"] : ");
			}
			catch(Exception exception)
			{
				CLog.AddToErrorLog(exception.ToString(), "[CECheckBoxCtrl -"+ MethodInfo.GetCurrentMethod().Name+"] : ");
			}
		}
		#endregion
		#region InitializeComponent
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			base.Hide ();
			this.SuspendLayout();
			this.Leave += new System.EventHandler(this.OnLeave);
			this.Size = new System.Drawing.Size(iWidth, 40);
			Control oParentCtrl;
			oParentCtrl=oData.oParent.GetControl();
			if(oData.bValidity)
			{
				if(oParentCtrl!=null)
				{
					oParentCtrl.Controls.Add(this);
				}
			}
			this.Name=oData.sIdentifier;
			this.ResumeLayout(false);
		}
		#endregion
		
		#region Release
		/// <summary>
		/// Copies children and designer components into a list before disposing them, since
		/// disposing removes a child from Controls. Each disposal has its own try so one failure
		/// does not stop the rest, and errors are logged outside design mode.
		/// </summary>
		public void Release()
		{
			try
			{
				if (!this.IsDisposed)
				{
					ArrayList oControlList=new ArrayList(base.Controls);
					if(components!=null)
					oControlList.AddRange(components.Components);
					foreach( Control oCHild in oControlList)
					{
						try
					{
							oCHild.Dispose();
					}
						catch(Exception ex)
						{
							if(!base.DesignMode)
							{
								CLog.AddToErrorLog(ex.ToString(),"[CECheckBoxCtrl -"+ MethodInfo.GetCurrentMethod().Name+"] : ");
							}
						}
					}
					// Drops the references to the disposed boxes, label and tooltip managers.
					this.VCheckBox =null;
					this.VLabel =null;
					this.VToolTip =null;
					this.VToolTipStatic =null;
					}
				// The null checks let Release run again, as it does from Dispose, without
				// releasing the data item twice.
				if (oData != null)
				{
					oData.Release();
					oData=null;
				}
				if(oBaseAsync != null)
				{
					// Unsubscribing with a new delegate for the same method and target removes the
					// earlier handler, so the async object no longer calls into this control.
					oBaseAsync._EventOnAsyncResult -= new CBaseAsync.delOnAsyncResult(OnValueReceived);
				}
				oBaseAsync = null;
			}
			catch(Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(),"[CECheckBoxCtrl -"+ MethodInfo.GetCurrentMethod().Name+"] : ");
			}
		}
		#endregion
	}
	#endregion
}
