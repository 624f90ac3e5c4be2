/*
 * Shows a data item as a WinForms button that is laid out and labelled when the item's value
 * arrives asynchronously. The constructor links a CBaseAsync to the item so results reach
 * OnValueReceived. That method renames and relabels the button and computes its size and position
 * through CRenderControls. It also enables the button by the item's validity and, for the last
 * child of a group, refreshes static controls once. Because the button derives from Button rather
 * than CBaseControl, a paired CEButtonAux supplies CBaseControl sizing, and implicit casts convert
 * between the two. A one-second timer, the Escape key and leaving the button dispose the static
 * tooltip manager, while Release disposes children and releases the data item.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using UserInterfaceBase;
using RenderingEngine;
using Logger;

namespace IxmeMex
{
	#region CEButtonAux class declarations
	/// <summary>
	/// Carries the CBaseControl side of a CEButtonCtrl: it holds a back reference to the button and
	/// converts to it implicitly, so code working with CBaseControl can reach the button.
	/// </summary>
	public class CEButtonAux:CBaseControl
	{
		/// <summary>
		/// Back reference set by the CEButtonCtrl constructor; until it is set, the conversion to
		/// CEButtonCtrl yields null.
		/// </summary>
		internal CEButtonCtrl  oButtonCtrl;
		internal  CEButtonAux()
		{
		}
		public static implicit operator CEButtonCtrl( CEButtonAux oButtonAux )
		{
			return oButtonAux.oButtonCtrl;
		}
	}
	#endregion
	
	#region CEButtonCtrl class declarations
	public partial class CEButtonCtrl : System.Windows.Forms.Button, IRelease  
	{
		/// <summary>
		/// Paired CBaseControl, created before InitializeComponent because that method calls its
		/// CalculateProportinateSize for the button width.
		/// </summary>
		private CEButtonAux oButtonAux;
		private ToolTipManager VToolTipStatic;
		private ToolTipInfo toolTipInfo;
		/// <summary>
		/// Ticks after 1000 ms, then stops itself and disposes the static tooltip.
		/// </summary>
		private System.Windows.Forms.Timer ToolTipTimer;
		#region Members
		/// <summary>
		/// Data item shown by the button; set in the constructor and cleared by Release.
		/// </summary>
		public CEData oData = null;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		public CBaseAsync oBaseAsync = null;
		public CBaseControl ioMethodGUIBO = null;
		/// <summary>
		/// Set after the first layout on the path where GetDDType is false, so that layout is
		/// computed only once.
		/// </summary>
		protected bool bRearranged =false;
		#endregion

		/// <summary>
		/// Limits the static-control refresh for the last child of a group to a single call.
		/// </summary>
		protected bool bVisited = false;
		/// <summary>
		/// Once true, the path where GetDDType is true stops recomputing layout on later results.
		/// It becomes true when the item's great-grandparent or grandparent is a CEWindow with
		/// bDD4Window set.
		/// </summary>
		protected bool bDD4ButtonFound = false;
		#region Constructors
		/// <summary>
		/// Order matters: the back reference and oData must be set before InitializeComponent,
		/// which reads oData.sIdentifier and oData.oParent and sizes through oButtonAux. The
		/// handler is subscribed so that values fetched through oData.oBaseAsync come back to
		/// OnValueReceived.
		/// </summary>
		public CEButtonCtrl(CEData oEdata)
		{
			oButtonAux = new CEButtonAux();
			oButtonAux.oButtonCtrl=this;
			VToolTipStatic = new ToolTipManager();
			oBaseAsync = new CBaseAsync(this);
			oData = oEdata;
			oData.oBaseAsync=oBaseAsync;
			oBaseAsync._EventOnAsyncResult += new CBaseAsync.delOnAsyncResult(OnValueReceived);
			bRearranged =false;
			InitializeComponent();
		}
		#endregion

		#region Cast Operator Implementation
		/// <summary>
		/// Returns the paired CEButtonAux, so a button can be passed where a CBaseControl is
		/// expected and cast back through CEButtonAux's own operator.
		/// </summary>
		public static implicit operator CBaseControl(  CEButtonCtrl oButtonCtrl )
		{
			return oButtonCtrl.oButtonAux;
		}	
		#endregion

		#region Release Method
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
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
			this.ToolTipTimer = new Timer();		
			this.SuspendLayout();
			this.Name=oData.sIdentifier;
			this.ToolTipTimer.Interval =1000;
			this.ToolTipTimer.Tick += new EventHandler(this.OnTimer);
			this.Click += new EventHandler(OnClick);
			this.Size = new System.Drawing.Size(oButtonAux.CalculateProportinateSize(UserInterfaceBase.CBaseControl.CTRL.CONTROL_WIDTH), 30);
			this.Leave += new System.EventHandler(this.OnLeave);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress);
			Control oParentCtrl;
			oParentCtrl=oData.oParent.GetControl();
			if(oParentCtrl !=null)
			{
				oParentCtrl.Controls.Add(this);
			}			
			this.ResumeLayout(false);
		}
		#endregion
		
		#region Release
		public void Release()
		{
			try
			{
				if (!this.IsDisposed)
				{
					// Children are copied into a list first because disposing a control removes it
					// from its parent's Controls collection, which would change the collection
					// while it is being enumerated.
					ArrayList oControlList=new ArrayList(base.Controls);
					if(components!=null)
					oControlList.AddRange(components.Components);
					foreach( Control oCHild in oControlList)
					{
						oCHild.Dispose();
					}
				}
				if (oData != null)
				{
					// A dialog control belonging to the data item is disposed before the item
					// itself is released.
					if(oData.GetControl() is CEDialogCtrl)
					{
						oData.GetControl().Dispose();
					}
					oData.Release();
					oData=null;
				}
			}
			catch(Exception ex)
			{
					// Errors are logged with the class and method name rather than rethrown.
					CLog.AddToErrorLog(ex.ToString(),"[CEButtonCtrl -"+ MethodInfo.GetCurrentMethod().Name+"] : ");
			}
		}
		#endregion

		#region Event handlers on GUI 
		
		private void OnKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Escape closes the tooltip before the timer would, and stops the timer so it does not
			// tick again.
			if (e.KeyChar == (char)Keys.Escape )
			{
				this.ToolTipTimer.Stop ();
				this.VToolTipStatic.Dispose();
			}	
		}
		private void OnTimer(object sender,System.EventArgs e)
		{
			this.ToolTipTimer.Stop ();
			this.VToolTipStatic.Dispose();
		}
		private void OnLeave(object sender,System.EventArgs e)
		{
			this.VToolTipStatic.Dispose();
		}
		#endregion

		#region GetDDType
		/// <summary>
		/// Walks from the given item up the oParent chain until it reaches the node whose
		/// identifier is "root_menu". It returns true if any ancestor visited on the way, the root
		/// included, is labelled overview, configure or service tools in any case. The starting
		/// item is not tested, so a root_menu item returns false at once. For item → Configure →
		/// root_menu, the first step sets the flag and the walk stops at the root. Any exception,
		/// such as a null parent, returns the flag as it stood.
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
			catch(Exception)
			{
				return bIsDD3;
			}
		}
		#endregion

		#region OnValueReceived delegate's implementation
		/// <summary>
		/// This method is the handler to get the Tagvalue from EDDLLib.
		/// </summary>
		public virtual void OnValueReceived(object oUpdatedObject,bool bSuccess)
		{
			try
			{
				// Only successful, non-null results are handled; anything else leaves the button
				// unchanged.
				if( bSuccess && oUpdatedObject  != null)
				{
					this.SuspendLayout();
					if((oUpdatedObject is CEData)==false)
					{
						return;
					}
					CEData oEdata =oUpdatedObject as CEData;
					// Name and text come from the received item, while the layout below is
					// computed from the oData the button was created with.
					this.Name=oEdata.sIdentifier;
					this.Text=oEdata.sLabel;
					// When GetDDType is true, the layout is recomputed on every result until
					// bDD4ButtonFound is set; otherwise it runs once, guarded by bRearranged.
					if (GetDDType(oEdata))
					{
						if (!bDD4ButtonFound)
						{
							Control oParentCtrl = oData.oParent.GetControl();
							if(oParentCtrl!=null)
							{
								CRenderControls oRenderObj=new CRenderControls(oParentCtrl.Size);
								CRenderObject oLayoutCtrl = oRenderObj.InitCreateControls(oData);
								if(oLayoutCtrl!=null)
								{
									// Width stays the proportional control width; only the height,
									// the position and the parent's size come from the layout
									// engine.
									this.Size = new System.Drawing.Size(oButtonAux.CalculateProportinateSize(UserInterfaceBase.CBaseControl.CTRL.CONTROL_WIDTH), oLayoutCtrl.Size.Height);
									this.Location =new Point(oLayoutCtrl.Position.X, oLayoutCtrl.Position.Y);
									oParentCtrl.Size = new System.Drawing.Size(oLayoutCtrl.oParent.Size.Width,oLayoutCtrl.oParent.Size.Height);
								}
							}
						}
						// The great-grandparent is checked first; the grandparent is checked only
						// when the great-grandparent is null or not a CEWindow.
						if(oData.oParent.oParent.oParent != null && oData.oParent.oParent.oParent is IxmeMex.CEWindow)
						{
							if(((IxmeMex.CEWindow)oData.oParent.oParent.oParent).bDD4Window == true)
							{
								bDD4ButtonFound = true;
							}
						}
						else if(oData.oParent.oParent != null && oData.oParent.oParent is IxmeMex.CEWindow && ((IxmeMex.CEWindow)oData.oParent.oParent).bDD4Window == true)
						{
							bDD4ButtonFound = true;
						}
					}
					else
					{
						if (!bRearranged)
						{
							Control oParentCtrl = oData.oParent.GetControl();
							if(oParentCtrl!=null)
							{
								CRenderControls oRenderObj=new CRenderControls(oParentCtrl.Size);
								CRenderObject oLayoutCtrl = oRenderObj.InitCreateControls(oData);
								if(oLayoutCtrl!=null)
								{
									this.Size = new System.Drawing.Size(oButtonAux.CalculateProportinateSize(UserInterfaceBase.CBaseControl.CTRL.CONTROL_WIDTH), oLayoutCtrl.Size.Height);
									this.Location =new Point(oLayoutCtrl.Position.X, oLayoutCtrl.Position.Y);
									oParentCtrl.Size = new System.Drawing.Size(oLayoutCtrl.oParent.Size.Width ,oLayoutCtrl.oParent.Size.Height);
								}
							}
							bRearranged = true;
						}
					}
					// Enabled follows the item's validity, and the button is shown only now
					// because InitializeComponent hid it.
					this.Enabled= oEdata.bValidity;
					this.Show();
					// An item owned by a CEVariable is moved into that variable's control instead
					// of its menu parent.
					if((oEdata.oParent!=null) && (oEdata.oParent is CEVariable))
					{
						((CEVariable)oEdata.oParent).oControl.Controls.Add(this);
					}
					this.ResumeLayout(false);
					if(oEdata.oParent is CEGroup)
					{
						// Only the item whose identifier is last in the group's menu collection
						// triggers the refresh, and bVisited limits it to once.
						int iIndex = oEdata.oParent.oMenuChildCollection.IndexOf(oEdata.sIdentifier);
						if (iIndex == (oEdata.oParent.oMenuChildCollection.Count - 1))
						{
							if (!bVisited)
							{
								//Refresh static ctrls
								CDataLayer.RefreshStaticCtrl(oEdata);
								bVisited = true;
							}
						}
					}
				}
			}
			catch(OverflowException oFlowException)
			{
				CLog.AddToErrorLog(oFlowException.ToString(), "[CEButtonCtrl -"+ MethodInfo.GetCurrentMethod().Name+"] : ");
			}
			catch(ArgumentException oArgException)
			{
				CLog.AddToErrorLog(oArgException.ToString(), "[CEButtonCtrl -"+ MethodInfo.GetCurrentMethod().Name+"] : ");
			}
			catch(Exception exception)
			{
				CLog.AddToErrorLog(exception.ToString(), "[CEButtonCtrl -"+ MethodInfo.GetCurrentMethod().Name+"] : ");
			}
		}
		#endregion		
		/// <summary>
		/// Unlike OnValueReceived, takes both width and height from the layout engine; it requires
		/// the parent control to be non-null.
		/// </summary>
		private void CEButtonCtrl_SizeChanged(object sender, System.EventArgs e)
		{
			this.SuspendLayout();
			Control oParentCtrl;
			oParentCtrl=oData.oParent.GetControl();
			CRenderControls oRenderObj=new CRenderControls(oParentCtrl.Size);
			CRenderObject oLayoutCtrl = oRenderObj.InitCreateControls(oData);
			if(oLayoutCtrl!=null)
			{
				this.Size = new System.Drawing.Size(oLayoutCtrl.Size.Width, oLayoutCtrl.Size.Height);
				this.Location =new Point(oLayoutCtrl.Position.X, oLayoutCtrl.Position.Y);
				oParentCtrl.Size = new System.Drawing.Size(oLayoutCtrl.oParent.Size.Width,oLayoutCtrl.oParent.Size.Height);
			}
			this.ResumeLayout(false);
		}
	}
	#endregion
}
