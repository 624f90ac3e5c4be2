/*
 * Holds the init, exit and refresh action methods of one OFC data item. Each group is an array of
 * data items, or null when there are none. The Perform methods mark every member of a non-empty
 * group Running and hand the whole group to the control management as one method sequence. Members
 * return to Idle through their own completion callback. getRefreshActionsStatus reports the
 * highest status found among the refresh members.
 */
#region File details
#endregion

using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace DeviceDriver
{
    public partial class CTLODataItemOFCActions
    {
        /// <summary>
        /// Owning item; its device driver supplies the control management that runs the sequences.
        /// </summary>
        private CTLODataItemOFC _DataItemOFC;
        /// <summary>
        /// Null means no actions of that kind. SetActionMethods fills all three groups from the VM
        /// block and the ID lists.
        /// </summary>
        private CTLODataItemOFC[] _InitActionMethods;
        private CTLODataItemOFC[] _ExitActionMethods;
        private CTLODataItemOFC[] _RefreshActionMethods;

        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasActions()
        {
            return ( this._InitActionMethods    != null
                  || this._ExitActionMethods    != null
                  || this._RefreshActionMethods != null
                   );
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasRefreshActions()
        {
            return ( this._RefreshActionMethods != null );
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool PerformInitActions()
        {
            return PerformActionMethods(this._InitActionMethods);
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool PerformExitActions()
        {
            return PerformActionMethods(this._ExitActionMethods);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PerformRefreshActions()
        {
            return PerformActionMethods(this._RefreshActionMethods);
        }

        public CTLODataItemOFCMethodStatus getRefreshActionsStatus()
        {
            CTLODataItemOFCMethodStatus StatusRefreshAction = CTLODataItemOFCMethodStatus.Idle;
            int refreshActionIdx;

            // Starts at Idle and keeps the largest status in enum order, so any refresh member
            // above Idle makes the whole group report that status.
            if (this._RefreshActionMethods != null)
                for(refreshActionIdx = 0; refreshActionIdx < this._RefreshActionMethods.Length; refreshActionIdx++) 
                    if (StatusRefreshAction < this._RefreshActionMethods[refreshActionIdx].MethodExecutionStatus)
                    {
                        StatusRefreshAction = this._RefreshActionMethods[refreshActionIdx].MethodExecutionStatus;
                    }
            return StatusRefreshAction;
        }        


        private unsafe void SetActionMethods(VMBlock *pVMBlock,
                                             ITEM_ID_LIST *initActionIDs,
                                             ITEM_ID_LIST *exitActionIDs,
                                             ITEM_ID_LIST *refreshActionIDs)
        {
            this._InitActionMethods    = GetActionMethods(pVMBlock, initActionIDs);
            this._ExitActionMethods    = GetActionMethods(pVMBlock, exitActionIDs);
            this._RefreshActionMethods = GetActionMethods(pVMBlock, refreshActionIDs);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool PerformActionMethods(CTLODataItemOFC[] ofcActionMethods)
        {
            bool methodSequenceExecuteRequested = false;
            int actionIdx;

            // An empty array behaves like null here: nothing runs and false is returned, although
            // HasActions still counts it as present.
            if (ofcActionMethods != null  &&  ofcActionMethods.Length > 0)
            {
                // Members are marked Running before the sequence is requested, so the refresh
                // timer sees them as busy right away.
                for(actionIdx = 0; actionIdx < ofcActionMethods.Length; actionIdx++) 
                    ofcActionMethods[actionIdx].MethodExecutionStatus = CTLODataItemOFCMethodStatus.Running;

                this._DataItemOFC.GetDeviceDriver().GetControlManagement().ExecuteMethodSequence(ofcActionMethods);
                methodSequenceExecuteRequested = true;
            }
            return methodSequenceExecuteRequested;
        }
    }
}
