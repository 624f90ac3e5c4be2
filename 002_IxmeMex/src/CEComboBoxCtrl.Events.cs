/*
 * Lets the user pick another enum item and commit or cancel it with the keyboard.
 * OnSelectionChangeCommitted opens edit mode only when the pick differs from the variable's
 * iSelectedIndex; it then marks the box yellow and starts saveTimer. On Enter, OnKeyPress turns
 * the list index into the item's key with Findkey and writes that key; on Escape it puts the
 * variable's index back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Logger;

namespace IxmeMex
{
	/// <summary>
	/// Editing of CEComboBoxCtrl: a committed choice marks the box as being edited, Enter writes the
	/// key of the chosen item, Escape goes back to the device's choice.
	/// </summary>
	public partial class CEComboBoxCtrl
	{
		#region Editing handlers
		private void OnSelectionChangeCommitted(object sender, EventArgs e)
		{
			try
			{
				if (SelectedIndex != ((CEVariableEnums)oData).iSelectedIndex)
				{
					isEditMode = true;
					isSaved = false;
					VComboBox.BackColor = Color.Yellow;
					toolTipInfo = new ToolTipInfo("Press ENTER to write the value, ESC to cancel.", this.Label, ToolTipIconKind.Info);
					VToolTipStatic.SetStaticToolTip(VComboBox, toolTipInfo, ToolTipManager.ToolTipStaticPosition.BottomLeft);
					saveTimer.Start();
				}
			}
			catch (Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(), "[CEComboBoxCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
			}
		}

		private void OnKeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				// SelectedIndex is -1 when nothing is chosen, so no key is looked up or written
				// then.
				if (e.KeyChar == (char)Keys.Enter && isEditMode && SelectedIndex > -1)
				{
					ulong ulKey = ((CEVariableEnums)oData).Findkey(SelectedIndex);
					this.Initialize("VelledexControls", 0, string.Empty, oData.ioISDKManager);
					base.WriteValue(oData.eAccess, sParentIdentifier, oData.sIdentifier, ulKey);
					Value = ulKey;
					isSaved = true;
					isEditMode = false;
					VComboBox.BackColor = Color.White;
					saveTimer.Stop();
				}
				else if (e.KeyChar == (char)Keys.Escape)
				{
					isEditMode = false;
					// Escape resets the choice even outside edit mode.
					SelectedIndex = ((CEVariableEnums)oData).iSelectedIndex;
					VComboBox.BackColor = Color.White;
					VToolTipStatic.Dispose();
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
