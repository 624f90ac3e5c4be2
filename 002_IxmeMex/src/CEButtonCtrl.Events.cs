using System;
using System.Reflection;
using Logger;

namespace IxmeMex
{
	/// <summary>
	/// Click handling of CEButtonCtrl: a method button runs its DD method, a window or dialog
	/// button opens the window in its own form.
	/// </summary>
	public partial class CEButtonCtrl
	{
		#region Event handlers on GUI
		private void OnClick(object sender, EventArgs e)
		{
			try
			{
				if (oData is CEMethods)
				{
					// The method runs in the menu that holds the button.
					((CEMethods)oData).DDMethodCalling(oData.oParent.sIdentifier, oData.sIdentifier);
				}
				else if ((oData is CEDialog || oData is CEWindow) && !(oData.GetControl() is CEDialogCtrl && !oData.GetControl().IsDisposed))
				{
					CDataLayer.Instance().OpenWindow(oData, false);
				}
			}
			catch (Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(), "[CEButtonCtrl -" + MethodInfo.GetCurrentMethod().Name + "] : ");
			}
		}
		#endregion
	}
}
