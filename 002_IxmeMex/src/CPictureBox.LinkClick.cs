using System;
using System.Reflection;
using System.Windows.Forms;

namespace IxmeMex
{
    public partial class CPictureBox
    {
        /// <summary>
        /// A left click on an image that links to another item opens it: a linked window that has
        /// a node in the menu tree is selected there (the tree then builds its screen); any other
        /// linked item with a control has that control shown.
        /// </summary>
        private void Image_Click(object sender, EventArgs e)
        {
            try
            {
                if (clickedButton != "Left" || oData == null || oData.oMenuChildCollection == null || oData.oMenuChildCollection.Count == 0)
                {
                    return;
                }
                CEData oLinked = (CEData)oData.oMenuChildCollection[0];
                CEWindow oWindow = oLinked as CEWindow;
                if (oWindow != null && oWindow.oTreeNode != null && oWindow.oTreeNode.TreeView != null)
                {
                    oWindow.oTreeNode.TreeView.SelectedNode = oWindow.oTreeNode;
                    return;
                }
                Control oLinkedCtrl = oLinked.GetControl();
                if (oLinkedCtrl != null && !oLinkedCtrl.IsDisposed)
                {
                    oLinkedCtrl.Show();
                    oLinkedCtrl.BringToFront();
                }
            }
            catch (Exception exc)
            {
                Logger.CLog.AddToErrorLog(exc.ToString(), "[CPictureBox -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
    }
}
