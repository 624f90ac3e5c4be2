/*
 * Lets the user edit a bit-enum's checkboxes and then commit or cancel the edit with the keyboard.
 * OnClick opens edit mode, clears isSaved and starts saveTimer. On Enter, OnKeyPress folds the
 * checked boxes into one number and writes it; on Escape it restores the boxes. Each box's
 * IsChecked holds the last written state, and Escape returns to that state.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Logger;

namespace IxmeMex
{
	/// <summary>
	/// Editing of CECheckBoxCtrl: a click marks the bit-enum as being edited, Enter writes the
	/// checked bits, Escape goes back to the device's bits.
	/// </summary>
	public partial class CECheckBoxCtrl
	{
		#region Editing handlers
		private void OnClick(object sender, EventArgs e)
		{
			try
			{
				// Any click opens edit mode, even one that leaves every box as it was.
				isEditMode = true;
				isSaved = false;
				toolTipInfo = new ToolTipInfo("Press ENTER to write the value, ESC to cancel.", this.Label, ToolTipIconKind.Info);
				VToolTipStatic.SetStaticToolTip((Control)sender, toolTipInfo, ToolTipManager.ToolTipStaticPosition.BottomLeft);
				saveTimer.Start();
			}
			catch (Exception exception)
			{
				CLog.AddToErrorLog(exception.ToString(), "[CECheckBoxCtrl -" + MethodInfo.GetCurrentMethod().Name + "] : ");
			}
		}

		private void OnKeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				if (e.KeyChar == (char)Keys.Enter && isEditMode)
				{
					// The written value has the bit of every checked item set.
					uint uiNewValue = 0;
					CEVariableBitEnum oVariable = (CEVariableBitEnum)oData;
					for (int iCount = 0; iCount < iNoOfCheckBoxes; iCount++)
					{
						if (VCheckBox[iCount].Checked)
						{
							// Each checked index ORs in its item's key; with the items keyed 1 and
							// 4 checked, the written value is 5.
							uiNewValue |= Convert.ToUInt32(oVariable.Items.KeyOf(iCount));
						}
					}
					// Initialize runs before WriteValue so the write goes through the data
					// object's SDK manager.
					this.Initialize("VelledexControls", 0, string.Empty, oData.ioISDKManager);
					base.WriteValue(oData.eAccess, sParentIdentifier, oData.sIdentifier, uiNewValue);
					for (int iCount = 0; iCount < iNoOfCheckBoxes; iCount++)
					{
						// Records the written state so that a later Escape returns to it.
						VCheckBox[iCount].IsChecked = VCheckBox[iCount].Checked;
						VCheckBox[iCount].BackColor = this.BackColor;
					}
					isSaved = true;
					isEditMode = false;
				}
				else if (e.KeyChar == (char)Keys.Escape)
				{
					isEditMode = false;
					for (int iCount = 0; iCount < iNoOfCheckBoxes; iCount++)
					{
						VCheckBox[iCount].Checked = VCheckBox[iCount].IsChecked;
						VCheckBox[iCount].BackColor = this.BackColor;
					}
					VToolTipStatic.Dispose();
				}
			}
			catch (Exception exception)
			{
				CLog.AddToErrorLog(exception.ToString(), "[CECheckBoxCtrl -" + MethodInfo.GetCurrentMethod().Name + "] : ");
			}
		}
		#endregion
	}
}
