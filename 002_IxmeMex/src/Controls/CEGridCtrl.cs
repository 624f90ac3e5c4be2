/*
 * Shows a table of values in a DataGrid that fills in one cell at a time as asynchronous results
 * arrive. The constructor wires the control's CBaseAsync to OnValueReceived and takes two tables
 * from the parent grid's dataset: one holds cell values and a parallel one holds each cell's
 * access. Each result goes through SearchVariableInCollection, which writes the value into the
 * cell whose row reference name matches the variable's identifier. Once the bottom-right cell is
 * written, the parent grid is marked filled, and OnValueReceived then sizes, positions, labels,
 * binds and shows the grid. Release disposes child controls and unsubscribes from the async
 * object, and Dispose calls it.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SDKTYPELIBLib;
using Logger;
using UserInterfaceBase;
using RenderingEngine;

namespace IxmeMex.Controls
{
	/// <summary>
	/// Summary description for CEGridCtrl.
	/// </summary>
	public class CEGridCtrl : CBaseControl, IRelease
	{
		/// <summary>
		/// Created in the constructor and handed to oData so results reach OnValueReceived; Release
		/// unsubscribes from it and sets it to null.
		/// </summary>
		public CBaseAsync oBaseAsync = null;
		private DataGrid dataGrid1;
		/// <summary>
		/// Cell values, indexed [Row][Column] the same way as dtHandling_Var, which holds
		/// "writable" or "readonly" for the same cell; both stay null unless the parent is a
		/// CEGrid.
		/// </summary>
		public DataTable dtGridData = null;
		public DataTable dtHandling_Var = null;

		public CEData oData = null;
		protected bool bRearranged = false;

		private ToolTipManager VToolTip;
		private ToolTipManager VToolTipStatic;

		/// <summary>
		/// Default column width in pixels, also used when the parent's width name matches no case.
		/// </summary>
		public const int gridColWidth=150;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Label gridLabel;
		
		public CEGridCtrl(CEData oEdata, string sParentMenu)
			: base()
		{
			VToolTip = new ToolTipManager();
			VToolTipStatic = new ToolTipManager();
			oBaseAsync = new CBaseAsync(this);
			oData = oEdata;
			oBaseAsync._EventOnAsyncResult +=new CBaseAsync.delOnAsyncResult(OnValueReceived);
			oData.oBaseAsync = this.oBaseAsync;
			bRearranged = false;
			// Both tables are looked up by name in the parent grid's dataset, so every CEGridCtrl
			// under one CEGrid works on the same tables.
			if (oEdata.oParent is CEGrid)
			{
				CEGrid GridData = (CEGrid)oEdata.oParent;
				dtGridData = GridData.dsAllDataTables.Tables["Grid_Data"];
				dtHandling_Var = GridData.dsAllDataTables.Tables["dataHandling"];
			}
			// Must run after oData is set, because it adds this control to the control of oData's
			// grandparent.
			this.InitializeComponent();
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				// Release runs first so oData and the async subscription are let go before the
				// container and base are disposed.
				Release();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public void SearchVariableInCollection(Object oUpdatedObject)
		{
			try
			{
				// Cells are filled only while the parent grid is not yet marked filled; after
				// that, or for a non-grid parent, the else branch runs instead.
				if (((CEData)oUpdatedObject).oParent is CEGrid
					&& ((CEGrid)((CEData)oUpdatedObject).oParent).isGridFilled == false)
				{
					bool bDone = false;
					CEVariableGrid ogriddata = (CEVariableGrid)oUpdatedObject;
					// Columns form the outer loop. Each column's reference vector from the parent
					// menu item names the variable in each row, and the search ends at the first
					// name equal to this variable's identifier.
					for (int Column = 0; Column < dtGridData.Columns.Count; Column++)
					{
						ISDKDDGridVector oItemReferenceList = (ISDKDDGridVector)ogriddata.oParent.oMenuItem.GetValue(Column);
						// Row is bounded by both the table and the vector, so a shorter vector
						// leaves the lower rows of that column unsearched.
						for (int Row = 0; Row < dtGridData.Rows.Count && Row < oItemReferenceList.Count; Row++)
						{
							string RowName = ((ISDKDDObjectReference)oItemReferenceList.GetItem(Row)).Name.ToString();

							if (ogriddata.sIdentifier == RowName)
							{
								// Writting value into cell.
								string Variable_Access = null;
								if (ogriddata.ReadOnly != true)
								{
									Variable_Access = "writable";
								}
								else
								{
									Variable_Access = "readonly";
								}

								dtGridData.Rows[Row][Column] = ogriddata.sValue;
								dtHandling_Var.Rows[Row][Column] = Variable_Access;
								bDone = true;

								// To check if data is received for the last cell.
								// If so make isGridFilled flag true.
								if (Column == dtGridData.Columns.Count - 1 && Row == dtGridData.Rows.Count - 1)
								{
									if (ogriddata.oParent is CEGrid)
									{
										((CEGrid)ogriddata.oParent).isGridFilled = true;
									}
								}
								break;
							}
						}
						if (bDone == true)
						{
							break;
						}
					}
				}
				else
				{
					// Every row whose cells all read "0" is blanked to " ". For example, a row of
					// 0,0,0 shows empty, while a row of 0,5,0 stays as it is.
					for (int Row = 0; Row < dtGridData.Rows.Count; Row++)
					{
						bool bAllZero = true;
						for (int Column = 0; Column < dtGridData.Columns.Count; Column++)
						{
							if (dtGridData.Rows[Row][Column].ToString() != "0")
							{
								bAllZero = false;
							}
						}
						if (bAllZero)
						{
							for (int Column = 0; Column < dtGridData.Columns.Count; Column++)
							{
								dtGridData.Rows[Row][Column] = " ";
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		public void OnValueReceived(Object oUpdatedObject, bool bSuccess)
		{
			try
			{
				if (bSuccess && oUpdatedObject != null)
				{
					this.SuspendLayout();
					// 402 is only a starting value; both sizes are set again before use in the
					// render branch.
					int nHeight = 402, nWidth;

					// This function put values of each cell into GridData variable list.
					this.SearchVariableInCollection(oUpdatedObject);

					CEData oVariable = (CEData)oUpdatedObject;

					// To check if cells are filled with values and if oData is not null.
					// If so, then draw the grid.
					if (oVariable.oParent is CEGrid && ((CEGrid)oVariable.oParent).isGridFilled == true
						&& oData.oParent != null)
					{
						Control oTabPage = oData.oParent.oParent.GetControl();
						CRenderControls oControl = new CRenderControls(oTabPage.Size);
						CRenderObject oLabelCreated = oControl.InitCreateControls(oData.oParent);
						if (oLabelCreated != null)
						{
							// Named widths divide a fixed total evenly among the columns. For
							// example, "sdkNSMedium" over 5 columns gives 710 / 5 = 142, then 139
							// after the 3 is subtracted below. An unknown name uses the label
							// width less 10 and the fixed 150 column width.
							switch (oData.oParent.sWidth)
							{
								case "sdkNSXXLarge":
									nWidth = 1820;
									dataGrid1.PreferredColumnWidth = nWidth / dtGridData.Columns.Count;
									break;
								case "sdkNSXLarge":
									nWidth = 1450;
									dataGrid1.PreferredColumnWidth = nWidth / dtGridData.Columns.Count;
									break;
								case "sdkNSLarge":
									nWidth = 1080;
									dataGrid1.PreferredColumnWidth = nWidth / dtGridData.Columns.Count;
									break;
								case "sdkNSMedium":
									nWidth = 710;
									dataGrid1.PreferredColumnWidth = nWidth / dtGridData.Columns.Count;
									break;
								case "sdkNSSmall":
									nWidth = 350;
									dataGrid1.PreferredColumnWidth = nWidth / dtGridData.Columns.Count;
									break;
								case "sdkNSXSmall":
								case "sdkNSXXSmall":
									nWidth = 350;
									dataGrid1.PreferredColumnWidth = nWidth / dtGridData.Columns.Count;
									break;
								default:
									// Resize DataGrid Column Width proportionately to fit.
									nWidth = oLabelCreated.Size.Width - 10;
									dataGrid1.PreferredColumnWidth = CEGridCtrl.gridColWidth;
									break;
							}
							dataGrid1.PreferredColumnWidth = dataGrid1.PreferredColumnWidth - 3;

							switch (oData.oParent.sHeight)
							{
								case "sdkNSXXLarge":
									nHeight = 671;
									break;
								case "sdkNSXLarge":
									nHeight = 565;
									break;
								case "sdkNSLarge":
									nHeight = 459;
									break;
								case "sdkNSMedium":
									nHeight = 406;
									break;
								case "sdkNSSmall":
									nHeight = 353;
									break;
								case "sdkNSXSmall":
									nHeight = 247;
									break;
								case "sdkNSXXSmall":
									nHeight = 141;
									break;
								default:
									nHeight = 322 + 60;
									break;
							}
							// The height is capped at the label's height, and the control is 18
							// pixels shorter than that. For example, "sdkNSLarge" gives 459; with
							// a 400 high label this becomes 400, making a 382 high control.
							if (nHeight > oLabelCreated.Size.Height)
							{
								nHeight = oLabelCreated.Size.Height;
							}
							this.Size = new Size(nWidth, nHeight - 18);
							dataGrid1.Size = this.Size;
							this.Location = new System.Drawing.Point(oLabelCreated.Position.X,
							oLabelCreated.Position.Y);
							oTabPage.Size = new Size(oLabelCreated.Size.Width + 20,
							oLabelCreated.oParent.Size.Height);

						}
						if (oVariable.oParent.sLabel != null)
						{
							if (oVariable.oParent.sLabel == "No Label Available")
								this.gridLabel.Text = "";
							else
							{
								this.gridLabel.Text = oVariable.oParent.sLabel;
								this.gridLabel.AutoSize = true;
							}
							// Centers the label over the control: a 700 wide control and a 200
							// wide label put it at 350 - 100 = 250.
							int iHalfCtrlWidth = (this.Size.Width / 2);
							int iHalfLabelWidth = (this.gridLabel.Size.Width / 2);
							this.gridLabel.Location = new Point(iHalfCtrlWidth - iHalfLabelWidth, this.gridLabel.Location.Y);
						}
						if (oVariable.oParent.oParent != null)
						{
							if (oVariable.oParent is CEVariable)
							{
								((CEVariable)oVariable.oParent).oControl.Controls.Add(this);
							}
						}
						// The table is bound only now, after the cells are placed.
						this.dataGrid1.DataSource = this.dtGridData;
						dataGrid1.BackgroundColor = Color.LightGray;

						// Auto scroll on the tab page lets a grid larger than the page still be
						// reached.
						if (oData.oParent.oParent.GetControl() is CETabPages)
						{
							CETabPages tab = (CETabPages)oData.oParent.oParent.GetControl();
							tab.AutoScroll = true;
						}
						// The control was hidden in InitializeComponent and is shown only once the
						// grid is drawn.
						this.Show();
						this.ResumeLayout(false);

					}
				}
			}
			catch (Exception ex)
			{
				// Any failure while drawing is logged, and the control stays as it was, hidden if
				// it was never drawn.
				CLog.AddToErrorLog(ex.ToString(), "[CEGridCtrl -"
					+ System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
			}
		}

		/// <summary>
		/// Method to initialize datagrid control
		/// </summary>
		private void InitializeComponent()
		{
			this.dataGrid1 = new DataGrid();
			this.gridLabel = new Label();
			this.SuspendLayout();
			this.Hide();

			this.gridLabel.Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Bold);
			this.gridLabel.ForeColor = Color.Black;
			// 
			// dataGrid1
			// 
			this.dataGrid1.Location = new System.Drawing.Point(0, 24);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.TabIndex = 0;
			this.dataGrid1.ReadOnly = true;
			this.dataGrid1.RowHeadersVisible = false;
			this.dataGrid1.AllowSorting = false;
			this.dataGrid1.ColumnHeadersVisible = true;
			this.dataGrid1.PreferredColumnWidth = CEGridCtrl.gridColWidth;
			this.dataGrid1.CaptionVisible = false;
			this.dataGrid1.BackgroundColor = System.Drawing.Color.LightGray;
			this.dataGrid1.ForeColor = Color.Black;
			this.dataGrid1.GridLineColor = Color.Black;
			this.Controls.Add(gridLabel);
			this.Controls.Add(dataGrid1);														
			this.Name = "CEGridCtrl";

			Control myParent = this.oData.oParent.oParent.GetControl();
			if (myParent != null)
			{
				myParent.Controls.Add(this);
			}
			this.ResumeLayout(false);
		}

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
					ArrayList oControls = new ArrayList(Controls);
					if (components != null)
					{
						oControls.AddRange(components.Components);
					}
					
					// Loop through the object to dispose all the child controls.
					foreach(Component oComponent in oControls)
					{
						// An exception from any dispose ends the loop and is logged by the outer
						// catch.
						oComponent.Dispose();
					}
				}
				// These steps run even when the control is already disposed; a repeat call skips
				// oData and oBaseAsync because they are already null.
				VToolTip = null;
				VToolTipStatic = null;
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
					"[CEGridCtrl -" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
			}     
		}
	}
}
