/*
 * Forwards observer notifications to the owning CBaseControl. Only label notifications are
 * handled: the variable id picks user-level or data-set-lock, and the new value goes to the
 * matching parent handler as an int.
 */
using System;
using SDKTYPELIBLib;

namespace UserInterfaceBase
{
    class CWXPObserverCallback : IXPObserverCallback
    {
        /// <summary>
        /// Members have ordinal values 0 and 1, which OnUpdate compares against the incoming
        /// variable id.
        /// </summary>
        internal enum enHandles
        {
            USER_LEVEL,
            DATA_SET_LOCK
        }
        internal const string _cstrDataSetLock = "__DDC__DATASETLOCKSTATE";
        internal const string _cstrUserLevel = "__DDC__FDTUserLevel";


        CBaseControl _Parent;

        internal CWXPObserverCallback(CBaseControl parent)
        {
            _Parent = parent;
        }

        public void OnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue)
        {
            if (enObserver == enumSDKStdAttributeObserver.Observer_Labels)
            {
                // Ids other than 0 or 1 still cast but reach default and are ignored.
                switch ((enHandles)iVariable)
                {
                    case enHandles.USER_LEVEL:
                        // Convert.ToInt32 turns a null value into 0.
                        _Parent.Handle_UserLevelUpdate((CBaseControl.enUserLevel)(Convert.ToInt32(newValue)));
                        break;

                    case enHandles.DATA_SET_LOCK:
                        _Parent.Handle_DataSetLock(Convert.ToInt32(newValue));
                        break;

                    default:
                        break;
                }
            }
        }
    }
}
