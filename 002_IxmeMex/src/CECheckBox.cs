/*
 * Check box that marks an unsaved change by colour. IsChecked holds the value last loaded, and
 * each click paints the box ChangedColor (yellow by default) when Checked differs from it. When
 * the two match again, the box is painted UndoColor, the back colour captured at construction.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using Logger;


namespace IxmeMex
{
	/// <summary>
	/// Summary description for CECheckBox.
	/// </summary>
	public class CECheckBox : System.Windows.Forms.CheckBox
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Index of this box within its CECheckBoxCtrl; set only when there are several boxes.
		/// </summary>
		public int iCBCntInParent = 0;
		public string sHelpString = null;

		public CECheckBox()
		{
			base.Appearance = System.Windows.Forms.Appearance.Normal;
			base.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
			base.FlatStyle=FlatStyle.Flat;
			_ChangedColor=Color.Yellow;
			
			_UndoColor=this.BackColor;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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
		#region Properties ChangeColor
private System.Drawing.Color _ChangedColor;
private System.Drawing.Color _UndoColor;
/// <summary>
/// Loaded baseline state, set by CECheckBoxCtrl when values arrive; clicks leave it unchanged.
/// </summary>
public bool IsChecked;

		public System.Drawing.Color ChangedColor
		{
			get{return _ChangedColor;}
			set
			{
							
				_ChangedColor=value;
				this.Invalidate();
			}
			
		}
		public System.Drawing.Color UndoColor
		{
			get{return _UndoColor;}
			set
			{
				
				_UndoColor=value;
				this.Invalidate();
			}
			
		}
		protected override void OnClick(EventArgs e)
		{
			try
			{
				// The base handler toggles Checked first, so the comparison sees the new state:
				// with IsChecked true, one click turns the box yellow and a second click restores
				// UndoColor.
				base.OnClick(e);
				if (IsChecked != base.Checked)
				{
					this.BackColor=_ChangedColor;
				}
				else
				{
					this.BackColor=_UndoColor;
				}
				this.Invalidate();
			}
			catch(Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(), "[CECheckBox -"+ MethodInfo.GetCurrentMethod().Name+"] : ");
			}
		}      
		#endregion 
	}
}
