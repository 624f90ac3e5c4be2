/*
 * Shows a CEData record as a WinForms tree node whose caption is the record's label, or its
 * identifier when there is no label. The constructor links the node, a CBaseAsync object and the
 * record to each other, and subscribes OnValueReceived so that async results replace the node's
 * Tag and caption. AddChilds drops the "Please wait..." placeholder and adds a child only when no
 * sibling has the same identifier. Release frees the record held since construction and clears the
 * reference.
 */
#region

using System;
using System.Windows.Forms;
using Logger;
using UserInterfaceBase;

#endregion

namespace IxmeMex
{
    /// <summary>
    /// Tree node bound to a CEData object.
    /// </summary>
    public class CETreeNode : TreeNode, IRelease
    {
        #region " Member variable section "

        /// <summary>
        /// Companion object that points back to this node; the implicit conversion to CBaseControl
        /// returns it.
        /// </summary>
        private readonly CETreeNodeAux oTreeNodeAux;

        /// <summary>
        ///     Object of CEData
        /// </summary>
        protected CEData oData = null;

        /// <summary>
        ///     Object of CBaseAsync
        /// </summary>
        public CBaseAsync oBaseAsync = null;

        #endregion

        #region " Constructor / Destructor and hidden functions "

        /// <summary>
        ///     Default constructor.
        /// </summary>
        /// <param name="oEdata">Object of CEData.</param>
        public CETreeNode(CEData oEdata)
        {
            oTreeNodeAux = new CETreeNodeAux();
            oTreeNodeAux.oTreeNode = this;

            // The async object gets this node, and the record gets the same async object, so
            // results for the record come back through OnValueReceived.
            oBaseAsync = new CBaseAsync(this);
            oData = oEdata;
            InitializeComponent();
            Tag = oData;
            oData.oBaseAsync = oBaseAsync;
            //Register OnValueReceive Event to assosiated class of HMI.
            oBaseAsync._EventOnAsyncResult += OnValueReceived;
            // This overrides the identifier set by InitializeComponent: label if present, else the
            // placeholder caption, else the identifier.
            if (oData.sLabel != null)
            {
                Text = oData.sLabel;
            }
            else if (oData.sIdentifier == "root_menu_please_wait")
            {
                Text = "Please wait...";
            }
            else
            {
                Text = oData.sIdentifier;
            }
        }

        #endregion

        #region " implicit operator conversion code "
        //Code added to represent as base class to 
        //to singify that, this is a parent of CTreeViewNode.
        public static implicit operator CBaseControl(CETreeNode oTreeNode)
        {
            return oTreeNode.oTreeNodeAux;
        }

        #endregion

        #region " Algorithms section "

        /// <summary>
        ///     Algorithm to add childs.
        /// </summary>
        /// <param name="oNewNode"></param>
        /// <returns></returns>
        public bool AddChilds(CETreeNode oNewNode)
        {
            var bAlreadyExists = false;
            bool bAddSafe = false;
            // Only the first child is checked, so a placeholder in any other position is kept.
            if (FirstNode != null)
            {
                if (FirstNode.Text == "Please wait...")
                {
                    Nodes.Remove(FirstNode);
                }
            }
            // Every child's Tag must be a CEData; any other Tag type makes the cast throw, and
            // nothing here catches it.
            foreach (TreeNode node in Nodes)
            {
                if (((CEData)node.Tag).sIdentifier == ((CEData)oNewNode.Tag).sIdentifier)
                {
                    bAlreadyExists = true;
                    break;
                }
            }
            if (bAlreadyExists == false)
            {
                // A node that is not yet in a TreeView never gets children, and the call returns
                // false.
                if (TreeView != null)
                {
                    TreeView.BeginUpdate();
                    Nodes.Add(oNewNode);
                    TreeView.EndUpdate();
                    bAddSafe = true;
                }
            }
            // True only when the node was actually added; a duplicate identifier or a detached
            // parent gives false.
            return bAddSafe;
        }



        #endregion

        #region " Event Section "

        /// <summary>
        ///     Event of OnValueReceived
        /// </summary>
        /// <param name="oUpdatedObject"></param>
        /// <param name="bSuccess"></param>
        public virtual void OnValueReceived(object oUpdatedObject, bool bSuccess)
        {
            try
            {
                if (bSuccess == true)
                {
                    if (oUpdatedObject != null)
                    {
                        // The Tag is replaced, but oData keeps the record from the constructor,
                        // and Release frees only that one.
                        var oReceivedData = (CEData)oUpdatedObject;
                        Tag = oReceivedData;
                        if (oReceivedData.sLabel != null)
                        {
                            Text = oReceivedData.sLabel;
                        }
                        else
                        {
                            Text = oReceivedData.sIdentifier;
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CETreeNode -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        #endregion

        #region " Inherited Function "
        /// <summary>
        /// Its caption is always overwritten by the constructor's label or placeholder choice right
        /// after this call.
        /// </summary>
        private void InitializeComponent()
        {
            Text = oData.sIdentifier;
        }

        #endregion

        #region IRelease Members
        /// <summary>
        /// Function which actully releases the object of CETreeNode and CEData.
        /// Implimentation of release is used accorss HMI.
        /// </summary> 
        public void Release()
        {
            try
            {
                // Clearing oData after release makes repeated calls to Release do nothing.
                if (oData != null)
                {
                    oData.Release();
                    oData = null;
                }
            }
            catch (Exception exBase)
            {
                {
                    CLog.AddToErrorLog(exBase.ToString(), "[CETreeNode -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
                }
            }
        }

        #endregion
    }
}
