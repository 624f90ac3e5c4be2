/*
 * Holds a CETreeNode in a base control and converts implicitly to that node by returning its
 * oTreeNode field.
 */
using Logger;


namespace IxmeMex
{
    internal class CETreeNodeAux : UserInterfaceBase.CBaseControl
    {
        internal CETreeNode oTreeNode;

        internal CETreeNodeAux()
        {   
        }

        public static implicit operator CETreeNode(CETreeNodeAux oTreeNodeAux)
        {
            return (oTreeNodeAux.oTreeNode);
        }
    }
}
