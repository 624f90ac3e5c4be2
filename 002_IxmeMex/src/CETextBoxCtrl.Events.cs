using System;
using System.Drawing;
using System.Windows.Forms;
using Logger;

namespace IxmeMex
{
	/// <summary>
	/// Editing of CETextBoxCtrl: typing marks the field as being edited, Enter writes a valid value
	/// to the device, Escape goes back to the device's value.
	/// </summary>
	public partial class CETextBoxCtrl
	{
		#region Editing handlers
		/// <summary>
		/// A change the user types (not one set from the device) starts edit mode.
		/// </summary>
		private void OnTextChanged(Object sender, EventArgs e)
		{
			try
			{
				if (!VTextBox.ReadOnly && VTextBox.Text.Trim() != Convert.ToString(oData.sValue).Trim())
				{
					isEditMode = true;
					isSaved = false;
					VTextBox.BackColor = Color.Yellow;
					toolTipInfo = new ToolTipInfo("Press ENTER to write the value, ESC to cancel.", this.Label, ToolTipIconKind.Info);
					VToolTipStatic.SetStaticToolTip(VTextBox, toolTipInfo, ToolTipManager.ToolTipStaticPosition.BottomLeft);
					saveTimer.Start();
				}
			}
			catch (Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(), "[CETextBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
			}
		}

		/// <summary>
		/// Enter writes the edited text when it is valid for the variable's type and range; Escape
		/// drops the edit.
		/// </summary>
		private void OnKeyPress(Object sender, KeyPressEventArgs e)
		{
			try
			{
				if (e.KeyChar == (char)Keys.Enter && isEditMode)
				{
					e.Handled = true;
					if (ValidateUserValue(VTextBox.Text))
					{
						this.Initialize("VelledexControls", 0, string.Empty, oData.ioISDKManager);
						base.WriteValue(oData.eAccess, sParentIdentifier, oData.sIdentifier, VTextBox.Text.Trim());
						isSaved = true;
						isEditMode = false;
						VTextBox.BackColor = Color.White;
						saveTimer.Stop();
					}
					else
					{
						VTextBox.BackColor = Color.Red;
						VToolTipStatic.SetToolTip(VTextBox, "Invalid value", this.Label, ToolTipIconKind.Error);
					}
				}
				else if (e.KeyChar == (char)Keys.Escape)
				{
					e.Handled = true;
					isEditMode = false;
					isSaved = false;
					VTextBox.Text = oData.sValue;
					VTextBox.BackColor = VTextBox.ReadOnly ? SystemColors.Control : Color.White;
					VToolTipStatic.Dispose();
				}
			}
			catch (Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(), "[CETextBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
			}
		}
		#endregion

		#region DPI
		/// <summary>
		/// Scale (DPI / 96) already applied to the sizes of this control's data object.
		/// </summary>
		private float fDpiScale = 1F;

		/// <summary>
		/// Converts the data object's layout sizes (sWidth, sHeight: pixels at 96 dpi) to the DPI
		/// of the display the control is on and gives back the data object to render. At 96 dpi
		/// nothing changes; a size that is not a number (a size name) is kept. A size is scaled
		/// once, however often the layout runs.
		/// </summary>
		private CEData KolConvertDPI(CEData oDataObject, Control oCtrl)
		{
			try
			{
				float fDpi;
				using (Graphics oGraphics = oCtrl.IsHandleCreated ? oCtrl.CreateGraphics() : Graphics.FromHwnd(IntPtr.Zero))
				{
					fDpi = oGraphics.DpiX;
				}
				float fFactor = (fDpi / 96F) / fDpiScale;
				if (fFactor != 1F)
				{
					oDataObject.sWidth = ScaleSize(oDataObject.sWidth, fFactor);
					oDataObject.sHeight = ScaleSize(oDataObject.sHeight, fFactor);
					fDpiScale = fDpi / 96F;
				}
			}
			catch (Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(), "[CETextBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
			}
			return oDataObject;
		}

		/// <summary>
		/// A size in pixels times fFactor, rounded; anything but a whole number is given back as is.
		/// </summary>
		private static string ScaleSize(string sSize, float fFactor)
		{
			int iSize;
			if (int.TryParse(sSize, out iSize))
			{
				return Convert.ToString((int)Math.Round(iSize * fFactor));
			}
			return sSize;
		}
		#endregion
	}
}
