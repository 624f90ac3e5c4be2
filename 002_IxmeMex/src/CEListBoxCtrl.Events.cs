using System;
using System.Drawing;
using Logger;

namespace IxmeMex
{
	/// <summary>
	/// A click in the list marks the selection as changed until Enter writes it (OnKeyPress) or
	/// Escape or leaving drops it.
	/// </summary>
	public partial class CEListBoxCtrl
	{
		#region Editing handlers
		private void OnClick(object sender, EventArgs e)
		{
			try
			{
				isSaved = false;
				VListBox.BackColor = Color.Yellow;
				toolTipInfo = new ToolTipInfo("Press ENTER to write the value, ESC to cancel.", "Help", ToolTipIconKind.Info);
				VToolTipStatic.SetStaticToolTip(VListBox, toolTipInfo, ToolTipManager.ToolTipStaticPosition.BottomLeft);
			}
			catch (Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(), "[CEListBoxCtrl -" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
			}
		}
		#endregion
	}
}
