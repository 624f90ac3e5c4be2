using System;
using SDKTYPELIBLib;
using Logger;

namespace UserInterfaceBase
{
    /// <summary>
    /// Writes one value through the SDK's menu processing: StartMenu, EnterMenuObject,
    /// ExecuteMenuObject with the value, ExitMenuObject and ExitMenu. Each step starts from the
    /// status the SDK reports for the step before it. Start and Enter must complete (or report
    /// invalid input, which the SDK's menu calls go on after); once the element is entered it is
    /// always exited, and once the menu is started it is always exited.
    /// </summary>
    internal class CWriteValueSequence
    {
        #region Nested types
        private enum enStep { START_MENU, ENTER_OBJECT, EXECUTE_OBJECT, EXIT_OBJECT, EXIT_MENU }

        /// <summary>
        /// The status of one step: the first finished status set on it moves the sequence on.
        /// </summary>
        private class CStepStatus : ISDKAsyncStatus
        {
            private readonly CWriteValueSequence _Sequence;
            private readonly enStep _enStep;
            private enumSDKAsyncStatus _enStatus;
            private bool _bFinished;

            internal CStepStatus(CWriteValueSequence oSequence, enStep enStepValue)
            {
                _Sequence = oSequence;
                _enStep = enStepValue;
            }

            public object WorkerData { get; set; }
            public object Result { get; set; }
            public object OwnerData { get; set; }
            public string ErrorInformation { get; set; }

            public enumSDKAsyncStatus Status
            {
                get { return _enStatus; }
                set
                {
                    _enStatus = value;
                    if (_bFinished || value == enumSDKAsyncStatus.enReady || value == enumSDKAsyncStatus.enSending)
                        return;
                    _bFinished = true;
                    _Sequence.OnStepFinished(_enStep, value != enumSDKAsyncStatus.enError, ErrorInformation);
                }
            }
        }
        #endregion

        #region Variables
        private readonly ISDKDDProcessing _DDProcessing;
        private readonly ISDKDDObjectID _MenuID;
        private readonly ISDKDDObjectID _ElementID;
        private readonly object _objValue;
        #endregion

        #region Constructor
        internal CWriteValueSequence(ISDKDDProcessing pDDProcessing, ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, object objValue)
        {
            _DDProcessing = pDDProcessing;
            _MenuID = pMenuID;
            _ElementID = pElementID;
            _objValue = objValue;
        }
        #endregion

        #region Methods
        internal void Start()
        {
            Run(enStep.START_MENU);
        }

        private void Run(enStep enNext)
        {
            try
            {
                CStepStatus oStatus = new CStepStatus(this, enNext);
                switch (enNext)
                {
                    case enStep.START_MENU:
                        _DDProcessing.StartMenu(_MenuID, oStatus);
                        break;
                    case enStep.ENTER_OBJECT:
                        _DDProcessing.EnterMenuObject(_MenuID, _ElementID, oStatus);
                        break;
                    case enStep.EXECUTE_OBJECT:
                        _DDProcessing.ExecuteMenuObject(_MenuID, _ElementID, _objValue, oStatus);
                        break;
                    case enStep.EXIT_OBJECT:
                        _DDProcessing.ExitMenuObject(_MenuID, _ElementID, oStatus);
                        break;
                    case enStep.EXIT_MENU:
                        _DDProcessing.ExitMenu(_MenuID, oStatus);
                        break;
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CWriteValueSequence - " + enNext + "] : ");
            }
        }

        private void OnStepFinished(enStep enDone, bool bSuccess, string strError)
        {
            if (!bSuccess)
                CLog.AddToErrorLog("Write step " + enDone + " failed: " + strError, "[CWriteValueSequence] : ");
            switch (enDone)
            {
                case enStep.START_MENU:
                    if (bSuccess)
                        Run(enStep.ENTER_OBJECT);
                    break;
                case enStep.ENTER_OBJECT:
                    Run(bSuccess ? enStep.EXECUTE_OBJECT : enStep.EXIT_MENU);
                    break;
                case enStep.EXECUTE_OBJECT:
                    Run(enStep.EXIT_OBJECT);
                    break;
                case enStep.EXIT_OBJECT:
                    Run(enStep.EXIT_MENU);
                    break;
            }
        }
        #endregion
    }
}
