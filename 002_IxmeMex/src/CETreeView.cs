#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common;
using Logger;
using UserInterfaceBase;

#endregion

namespace IxmeMex
{
    ///<summary>
    /// Auxiliary control object that refers to a CETreeView.
    ///</summary>
    internal class CTreeViewAux : CBaseControl
    {
        #region " Member variable section "

        /// <summary>
        ///     Object of CETreeView.
        /// </summary>
        internal CETreeView oTreeView;

        #endregion

        #region " Constructor "

        /// <summary>
        /// Constructor
        /// </summary>
        internal CTreeViewAux()
        {
        }

        #endregion

        #region " implicit operator conversion code "

        /// <summary>
        ///     Implicit operator function for CETreeView class.
        /// </summary>
        /// <param name="oBaseCTreeViewAux">Object of CTreeViewAux class.</param>
        /// <returns>Object of CETreeView Class.</returns>
        public static implicit operator CETreeView(CTreeViewAux oBaseCTreeViewAux)
        {
            // Returns null when no tree view has been assigned.
            return oBaseCTreeViewAux.oTreeView;
        }

        #endregion
    }

    /// <summary>
    /// This class is the CETreeView Class inherited from the TreeView Class
    /// </summary>
    public class CETreeView : TreeView, IRelease
    {
        #region Member variable Declaration

        #region " Member variable section "

        private CTreeViewAux oTreeViewAux;

        #endregion

        #endregion

        #region Implicit operator

        /// <summary>
        ///     Implicit operator function for CBaseControl class.
        /// </summary>
        /// <param name="oTreeView">Object of CETreeView class.</param>
        /// <returns>Object of CBaseControl Class.</returns>
        public static implicit operator CBaseControl(CETreeView oTreeView)
        {
            return oTreeView.oTreeViewAux;
        }

        #endregion

        #region TreeView Node Event Class Implementation

        private ItemSelectEventHandler afterNodeSelectHandler;
        /// <summary>
        /// Raised when a node is selected, expanded or collapsed.
        /// </summary>
        public event ItemSelectEventHandler AfterNodeSelect
        {
            // Lock-free add: the combined delegate is swapped in only if the field hasn't changed
            // since it was read, otherwise it retries, so handlers added at the same time are not
            // lost.
            add
            {
                ItemSelectEventHandler oCurrentHandler = afterNodeSelectHandler;
                ItemSelectEventHandler oExpectedHandler;
                do
                {
                    oExpectedHandler = oCurrentHandler;
                    oCurrentHandler = System.Threading.Interlocked.CompareExchange(ref afterNodeSelectHandler, (ItemSelectEventHandler)
                                                                                                   System.Delegate.Combine(oExpectedHandler, value), oCurrentHandler);
                } while (oCurrentHandler != oExpectedHandler);
            }
            // Same compare-and-retry loop as add, using Delegate.Remove.
            remove
            {
                ItemSelectEventHandler oCurrentHandler = afterNodeSelectHandler;
                ItemSelectEventHandler oExpectedHandler;
                do
                {
                    oExpectedHandler = oCurrentHandler;
                    oCurrentHandler = System.Threading.Interlocked.CompareExchange(ref afterNodeSelectHandler, (ItemSelectEventHandler)
                                                                                                   System.Delegate.Remove(oExpectedHandler, value), oCurrentHandler);
                } while (oCurrentHandler != oExpectedHandler);
            }
        }

        #endregion

        #region " Member variable section "

        /// <summary>
        ///     Container holding the control components.
        /// </summary>
        private Container components = null;

        /// <summary>
        /// Event arguments carrying the data of the selected node.
        /// </summary>
        public class ItemSelectEventArgs : EventArgs
        {
            #region " Member Variable Section "

            /// <summary>
            /// Object of CEData.
            /// </summary>
            public CEData oData;

            #endregion
        }

        /// <summary>
        /// Handler for the node selection event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ItemSelectEventHandler(Object sender, ItemSelectEventArgs e);

        /// <summary>
        /// Position of the last mouse press (TreeViewMouseDown), read by the click, collapse and
        /// expand handlers; before any press those handlers throw and the exception is caught.
        /// </summary>
        private MouseEventArgs parentMouse = null;

        /// <summary>
        /// Menu data associated with the tree view.
        /// </summary>
        public CEData oEDataMenu = null;
        /// <summary>
        /// Indicates whether the selection is handled automatically.
        /// </summary>
        public bool isAuto = true;

        /// <summary>
        /// The most recently selected tree node.
        /// </summary>
        public static TreeNode tnSelectedNode = null;

        #endregion

        #region " Dispose function of the control "

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">A value indicating whether the managed resources are disposed or not.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Nodes are released before the base dispose removes them; Release checks
                // IsDisposed so it does nothing once disposal has finished.
                Release();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region " Constructor / Destructor and hidden functions "

        /// <summary>
        ///     Default constructor.
        /// </summary>
        public CETreeView()
        {
            oTreeViewAux = new CTreeViewAux();
            oTreeViewAux.oTreeView = this;

            InitializeComponent();
        }
        #endregion

        #region " function implimentation "
        /// <summary>
        /// This method is used to initialise the Controls
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            //
            // TreeView
            //
            Name = "TreeView";
            BorderStyle = BorderStyle.FixedSingle;
            Visible = true;
            AfterSelect += TreeViewNodeAfterSelect;

            Click += TreeViewNodeClick;

            AfterCollapse += TreeViewAfterCollapse;

            AfterExpand += TreeViewAfterExpand;

            MouseDown += TreeViewMouseDown;
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            ResumeLayout(false);
        }

        /// <summary>
        /// Resets every node to white before the selected node is set to silver, so only one node
        /// stays highlighted.
        /// </summary>
        private void ClearBackColor()
        {
            foreach (TreeNode tn in Nodes)
            {
                tn.BackColor = Color.White;
                ClearRecursive(tn);
            }
        }

        private void ClearRecursive(TreeNode treeNode)
        {

            foreach (TreeNode tn in treeNode.Nodes)
            {
                tn.BackColor = Color.White;
                // Sets the parent on each pass as well, which is harmless because the parent was
                // already cleared by the caller.
                tn.Parent.BackColor = Color.White;
                ClearRecursive(tn);

            }


        }

        /// <summary>
        /// This method implimends logic when treenode is selected
        /// </summary>
        /// <param name="sender">Object of sender</param>
        /// <param name="e">>Object of TreeViewEventArgs</param>
        protected void TreeViewNodeAfterSelect(Object sender, TreeViewEventArgs e)
        {
            try
            {

                ClearBackColor();

                CEData oSelectedData = null;
                var oEventArgs = new ItemSelectEventArgs();
                TreeNode tnSelected = null;
                if (e != null)
                {
                    BeginUpdate();
                    tnSelected = e.Node;
                    tnSelected.BackColor = Color.Silver;
                    tnSelectedNode = tnSelected;
                    oSelectedData = tnSelected.Tag as CEData;
                    // The children are cleared so the next data for this node fills them again;
                    // AddChilds then sees an empty list.
                    tnSelected.Nodes.Clear();
                    EndUpdate();
                }
                // With a null e, tnSelected stays null and this cast throws; the catch logs it
                // and no event is raised.
                if (isAuto)
                {
                    oEventArgs.oData = (CEData)tnSelected.Tag;
                    oEventArgs.oData.oMenuChildCollection.Clear();
                }
                else
                {
                    if (oSelectedData != null)
                    {
                        oEventArgs.oData = oSelectedData;
                        oSelectedData.oMenuChildCollection.Clear();
                        if (oSelectedData is CEWindow && (oSelectedData as CEWindow).oTreeNode != null)
                        {
                            (oSelectedData as CEWindow).oTreeNode.Release();
                        }
                        else if (oSelectedData is CEMenu && (oSelectedData as CEMenu).oTreeNode != null)
                        {
                            (oSelectedData as CEMenu).oTreeNode.Release();
                        }
                    }
                }

                // The page state is cleared only when no page click is pending; writing false
                // again does not change it.
                if (Global.bIsPageClicked == false)
                {
                    Global.activePageName = string.Empty;
                    Global.bIsPageClicked = false;
                    Global.activeAlertChild = false;
                }

                // Throws if nobody has subscribed; the catch logs it, so selection still works
                // without a handler.
                afterNodeSelectHandler(this, oEventArgs);
            }

            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CETreeView -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// This Method implements logic when treenode is double clicked
        /// </summary>
        /// <param name="sender">Object of sender</param>
        /// <param name="e">>Object of EventArgs</param>
        private void TreeViewNodeDoubleClick(Object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// This Method implements logic when treenode is  clicked
        /// </summary>
        /// <param name="sender">Object of sender</param>
        /// <param name="e">>Object of EventArgs</param>
        private void TreeViewNodeClick(Object sender, System.EventArgs e)
        {
            try
            {
                // Uses the position saved in parentMouse; GetNodeAt may find no node, and then the
                // current selection is used.
                var pt = new Point(((CETreeView)sender).parentMouse.X, ((CETreeView)sender).parentMouse.Y);
                // PointToClient returns a new point that is thrown away, so pt stays in the
                // coordinates saved in parentMouse.
                PointToClient(pt);
                tnSelectedNode = GetNodeAt(pt);
                if (tnSelectedNode == null)
                {
                    tnSelectedNode = SelectedNode;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This Method implements logic when treenode is  collapsed
        /// </summary>
        /// <param name="sender">Object of sender</param>
        /// <param name="e">>Object of TreeViewAfterCollapse</param>
        private void TreeViewAfterCollapse(Object sender, TreeViewEventArgs e)
        {
            try
            {
                var pt = new Point(((CETreeView)sender).parentMouse.X, ((CETreeView)sender).parentMouse.Y);
                PointToClient(pt);
                tnSelectedNode = GetNodeAt(pt);

                if (tnSelectedNode == null)
                {
                    tnSelectedNode = SelectedNode;
                }
                else
                {
                    // Setting SelectedNode here can raise AfterSelect, so subscribers may get two
                    // events for one collapse.
                    SelectedNode = tnSelectedNode;
                }

                var oEventArgs = new ItemSelectEventArgs();
                oEventArgs.oData = tnSelectedNode.Tag as CEData;
                if (oEventArgs.oData != null)
                {
                    // Same reset as in AfterSelect, so the next load rebuilds the menu's child
                    // list.
                    oEventArgs.oData.oMenuChildCollection.Clear();
                }
                afterNodeSelectHandler(this, oEventArgs);
            }

            catch (Exception exBase)
            {
                CLog.AddToErrorLog(exBase.ToString(), "[CETreeView -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// This Method implements logic when treenode is  after expand
        /// </summary>
        /// <param name="sender">Object of sender</param>
        /// <param name="e">>Object of EventArgs</param>
        private void TreeViewAfterExpand(Object sender, TreeViewEventArgs e)
        {
            try
            {
                var pt = new Point(((CETreeView)sender).parentMouse.X, ((CETreeView)sender).parentMouse.Y);
                PointToClient(pt);
                tnSelectedNode = GetNodeAt(pt);

                if (tnSelectedNode == null)
                {
                    tnSelectedNode = SelectedNode;
                }
                else
                {
                    SelectedNode = tnSelectedNode;
                }

                var oEventArgs = new ItemSelectEventArgs();
                oEventArgs.oData = tnSelectedNode.Tag as CEData;
                if (oEventArgs.oData != null)
                {
                    oEventArgs.oData.oMenuChildCollection.Clear();
                }

                afterNodeSelectHandler(this, oEventArgs);
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keeps the position of the last press for the click, collapse and expand handlers.
        /// </summary>
        private void TreeViewMouseDown(Object sender, MouseEventArgs e)
        {
            parentMouse = e;
        }

        /// <summary>
        /// This method sets the name of cursor
        /// </summary>
        /// <param name="crs"></param>
        private void SetCursor(Cursor crs)
        {
            Cursor = crs;

            // Throws if the control has no parent.
            Parent.Cursor = crs;
        }

        /// <summary>
        /// This method released objects after it is used
        /// </summary>
        public void Release()
        {
            try
            {
                if (IsDisposed == false)
                {
                    // Casting in the foreach makes a top-level node that isn't a CETreeNode throw,
                    // which ends the loop; child nodes are not visited.
                    foreach (CETreeNode tnNode in Nodes)
                    {
                        try
                        {
                            tnNode.Release();
                        }

                        catch (Exception exBase)
                        {
                            if (DesignMode == false)
                            {
                                CLog.AddToErrorLog(exBase.ToString(), "[CETreeView -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
                            }
                        }
                    }
                }
            }
            catch (Exception exBase)
            {
                {
                    CLog.AddToErrorLog(exBase.ToString(), "[CETreeView -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
                }
            }
        }
        #endregion
    }
}
