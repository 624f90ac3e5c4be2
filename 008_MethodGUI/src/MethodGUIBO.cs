/*
 * Keeps a method dialog window and a shared wait screen in step with variables observed on a
 * connected device. Observer callbacks (OnUpdate) and the show-delay timer (OnTimer) do not touch
 * the window themselves. Each wraps a variable index and a value in an SDKUpdateJob and queues it
 * on the job manager, which hands it to ExecuteCall. ExecuteCall switches on the index and updates
 * the shared state: the sequence counter, the timer, the access type and the reported GUI status.
 * OnInitialized must run before any update, since it creates the job manager and the dialog and
 * registers the observers. OnRelease unregisters the observers and drops both objects.
 */
using System;
using System.Windows.Forms;
using CodeWrights.JobManager;
using System.Threading;

using UserInterfaceBase;
using SDKTYPELIBLib;

namespace MethodGUI
{
    /// <summary>
    /// Carries one observed change through the job queue: the variable index that routes it in
    /// ExecuteCall, the kind of observer that produced it, and the new value. The fields are set
    /// only in the constructors.
    /// </summary>
    public class SDKUpdateJob : CodeWrights.JobManager.clsAsyncJob
    {
        private enumSDKStdAttributeObserver _enAttributeObservation;
        private UserInterfaceBase.enumLabelModuleObserverType _enLabelObservation;
        private object _objUpdateValue;
        private int _iVariable;

        public SDKUpdateJob(int iVariable,
                            UserInterfaceBase.enumLabelModuleObserverType enLabelObserver,
                            object objUpdateValue,
                            int newJobTypeID,
                            string newJobTypeDescription,
                            CodeWrights.JobManager.delAsyncJobExecute Executor)
            : base(newJobTypeID, newJobTypeDescription, Executor)
        {
            _iVariable = iVariable;
            // No attribute observer is given here, so -1 cast to the enum is stored in its place.
            // Readers of AttributeObservation get that value for label-observer jobs.
            _enAttributeObservation = (enumSDKStdAttributeObserver)(-1);
            _enLabelObservation = enLabelObserver;
            _objUpdateValue = objUpdateValue;
        }

        /// <summary>
        /// This constructor never sets _enLabelObservation, so it keeps the enum's default zero
        /// value.
        /// </summary>
        public SDKUpdateJob(int iVariable,
                            enumSDKStdAttributeObserver enObserver,
                            object objUpdateValue,
                            int newJobTypeID,
                            string newJobTypeDescription,
                            CodeWrights.JobManager.delAsyncJobExecute Executor)
            : base(newJobTypeID, newJobTypeDescription, Executor)
        {
            _iVariable = iVariable;
            _enAttributeObservation = enObserver;
            _objUpdateValue = objUpdateValue;
        }

        public enumSDKStdAttributeObserver AttributeObservation
        {
            get
            {
                return _enAttributeObservation;
            }
        }

        public UserInterfaceBase.enumLabelModuleObserverType LabelObservation
        {
            get
            {
                return _enLabelObservation;
            }
        }

        public object UpdateValue
        {
            get
            {
                return _objUpdateValue;
            }
        }

        public int Variable
        {
            get
            {
                return _iVariable;
            }
        }
    }

    public enum BUTTON_STATUS
    {
        HIDDEN = 0,
        DISPLAY = 1,
        ACTIVATED = 2,
        DISABLED = 3
    }

    /// <summary>
    /// ExecuteCall compares Convert.ToInt32 of the observed status value against these numbers.
    /// They must match what the device reports.
    /// </summary>
    public enum METHOD_STATUS
    {
        INACTIVE = 0,
        BEGIN_METHOD_SEQUENCE = 1,
        END_METHOD_SEQUENCE = 2,
        RUNNING = 3,
        WAITING_USER_INPUT = 4,
        WAITING_IO = 5,
        WAITING_TIME = 6,
        ABORTING = 7,
        FINISHED = 8
    }

    public class MethodGUIBO : CBaseControl, IXPObserverCallback
    {
        /// <summary>
        /// SetMethodGUIStatus writes these numbers to the device's GUI status variable, so
        /// renumbering changes what the device receives.
        /// </summary>
        public enum METHOD_GUI_STATUS
        {
            NonExisting = 0,
            NoMethodRunning = 1,
            MethodRunningClose = 2,
            MethodRunningOpen = 3
        }

        /// <summary>
        /// Implicit values 0 to 4 serve both as the index passed when registering observers and as
        /// the case labels in ExecuteCall. TIMER is never registered as an observer; only jobs
        /// queued by OnTimer carry it.
        /// </summary>
        private enum OBSERVERS
        {
            VISIBLE_ITEMS,
            STATUS,
            TIMER,
            TIMER_INTERVAL,
            ACCESS_TYPE
        }

        /// <summary>
        /// Default delay in milliseconds before the dialog is shown for a running method. The
        /// TIMER_INTERVAL observer can replace it.
        /// </summary>
        const int _ciTimerInterval = 4000;

        /// <summary>
        /// Starts at NonExisting, the enum's zero value, so the first
        /// SetMethodGUIStatus(NoMethodRunning) call in OnInitialized is not skipped as unchanged.
        /// </summary>
        private METHOD_GUI_STATUS _CurrentGUIStatus;

        private delAsyncJobExecute _JobExecuter;
        private clsJobManager _JobManager;
        private MethodGUI _MethodGUI;

        private enumSDKAccessType m_enCurrentAccessType;

        /// <summary>
        /// Nesting depth of method sequences. FINISHED tears the dialog down only when this is 0.
        /// For example, BEGIN, BEGIN, END leaves 1, so the next FINISHED is ignored.
        /// </summary>
        private int m_iSequenceCount;
        
        private System.Timers.Timer m_TimerShowGUI;


        public MethodGUIBO()
            : base(true)
        {
            m_enCurrentAccessType = enumSDKAccessType.SDK_READ_ACCESS;

            m_iSequenceCount = 0;
            
            // A System.Timers.Timer starts disabled and raises Elapsed on a pool thread. OnTimer
            // therefore only queues a job, and ExecuteCall does the UI work.
            m_TimerShowGUI = new System.Timers.Timer(_ciTimerInterval);
            m_TimerShowGUI.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimer);
        }

        /// <summary>
        /// Job executor for the job manager. Jobs that are not SDKUpdateJob are ignored, and the
        /// method returns true in every case.
        /// </summary>
        private bool ExecuteCall(clsAsyncJob Job, bool bSynchronous)
        {
            SDKUpdateJob oUpdateJob = Job as SDKUpdateJob;

            if (oUpdateJob != null)
            {
                switch (oUpdateJob.Variable)
                {
                    case (int)OBSERVERS.VISIBLE_ITEMS:
                        {
                            // A nonzero value opens the dialog only if private dialogs are
                            // enabled. It is not brought up while the menu is displayed, but the
                            // status is still set to open. A null value converts to 0, and a value
                            // above 65535 makes Convert.ToUInt16 throw.
                            if ((Convert.ToUInt16(oUpdateJob.UpdateValue) != 0) &&
                                (((ISDKUserInteraction)SDKManager).PrivateDialogEnabled()))
                            {
                                if (Common.Global.isMenuDisplay == false)
                                {
                                    _MethodGUI.TopMost = true;
                                    _MethodGUI.Show();
                                }

                                SetMethodGUIStatus(METHOD_GUI_STATUS.MethodRunningOpen);
                            }
                        }
                        break;

                    case (int)OBSERVERS.STATUS:
                        switch (Convert.ToInt32(oUpdateJob.UpdateValue))
                        {
                            // BEGIN and END only adjust the nesting depth used by the FINISHED
                            // case below.
                            case (int)METHOD_STATUS.BEGIN_METHOD_SEQUENCE:
                                m_iSequenceCount++;
                                break;

                            case (int)METHOD_STATUS.END_METHOD_SEQUENCE:
                                m_iSequenceCount--;
                                break;

                            // Any active state reports the dialog as closed, which
                            // SetMethodGUIStatus ignores once it is open. It also starts the delay
                            // timer if it is not already running, so the dialog appears after the
                            // interval rather than at once.
                            case (int)METHOD_STATUS.WAITING_USER_INPUT:
                            case (int)METHOD_STATUS.WAITING_IO:
                            case (int)METHOD_STATUS.WAITING_TIME:
                            case (int)METHOD_STATUS.RUNNING:
                            case (int)METHOD_STATUS.ABORTING:
                                SetMethodGUIStatus(METHOD_GUI_STATUS.MethodRunningClose);
                                if (m_TimerShowGUI.Enabled == false)
                                    m_TimerShowGUI.Enabled = true;
                                break;

                            case (int)METHOD_STATUS.FINISHED:
                                // Only the outermost sequence's FINISHED stops the timer, hides
                                // both the dialog and the shared wait screen, and reports that no
                                // method is running.
                                if (m_iSequenceCount == 0)
                                {
                                    m_TimerShowGUI.Enabled = false;
                                    _MethodGUI.Hide();
                                    Common.Global.objWaitScreen.Hide();
                                    Common.Global.waitScreenOpened = false;

                                    SetMethodGUIStatus(METHOD_GUI_STATUS.NoMethodRunning);
                                }
                                break;
                        }
                        break;

                    case (int)OBSERVERS.TIMER:
                        // If a FINISHED was handled first, the timer is already disabled and this
                        // late job does nothing. Disabling it here means one start leads to one
                        // show.
                        if (m_TimerShowGUI.Enabled == true)
                        {
                            m_TimerShowGUI.Enabled = false;

                            if (((ISDKUserInteraction)SDKManager).PrivateDialogEnabled())
                            {
                                if (Common.Global.isMenuDisplay == false)
                                {
                                    _MethodGUI.TopMost = true;
                                    _MethodGUI.Show();
                                }

                                SetMethodGUIStatus(METHOD_GUI_STATUS.MethodRunningOpen);
                            }
                        }

                        break;

                    case (int)OBSERVERS.TIMER_INTERVAL:
                        // System.Timers.Timer rejects an interval of 0 or less with an
                        // ArgumentException.
                        OnTimerInterval(Convert.ToInt32(oUpdateJob.UpdateValue));
                        break;

                    case (int)OBSERVERS.ACCESS_TYPE:
                        // A nonzero value means the method runs with write access. Only in that
                        // mode does a dropped connection abort the dialog in
                        // OnConnectionStateChange.
                        if (Convert.ToByte(oUpdateJob.UpdateValue) != 0)
                            m_enCurrentAccessType = enumSDKAccessType.SDK_WRITE_ACCESS;
                        else
                            m_enCurrentAccessType = enumSDKAccessType.SDK_READ_ACCESS;
                        break;
                }
            }

            return true;
        }

        public void ExecuteValue(enumSDKAccessType enAccessType,
                                 string strMenu,
                                 string strParam,
                                 object objValue)
        {
            // Thin wrapper over the base class write. SetMethodGUIStatus uses it to publish the
            // GUI status.
            base.WriteValue(enAccessType, strMenu, strParam, objValue);
        }

        public bool IsLabelModuleActive()
        {
            return (base.SDKLabelModule!=null);
        }

        protected override void OnConnectionStateChange(enumSDKConnectionState newstate)
        {
            // The dialog is torn down only when the method holds write access and the connection
            // leaves the ready state. The base handler runs in every case.
            if ((m_enCurrentAccessType == enumSDKAccessType.SDK_WRITE_ACCESS) &&
                (newstate != enumSDKConnectionState.SDK_CONNSTATE_READY))
            {
                _MethodGUI.AbortDialog();

                _MethodGUI.Hide();
                Common.Global.objWaitScreen.Hide();
                Common.Global.waitScreenOpened = false;

                SetMethodGUIStatus(METHOD_GUI_STATUS.NoMethodRunning);
            }

            base.OnConnectionStateChange(newstate);
        }

        protected override void OnInitialized()
        {
            string strTypeLibraryName = this.GetType().Assembly.FullName;
            // The logger name is the assembly's simple name, the text before the first comma. For
            // example, "MethodGUI, Culture=neutral" gives "MethodGUI".
            string strLoggerMain = strTypeLibraryName.Substring(0, strTypeLibraryName.IndexOf(','));

            _JobManager = new clsJobManager(
                false,
                -1,
                GetType(),
                strLoggerMain);

            // The executor and the dialog must exist before the observers below are registered,
            // because any update queues a job that uses both.
            _JobExecuter = this.ExecuteCall;
            _MethodGUI = new MethodGUI();
            _MethodGUI.Initialize(ComponentManager, SDKManager, this);

            //register events
            ComponentManager.AddComponent("GUISwitchStatus",
                                            new CSingleObserver(enumSDKAccessType.SDK_READ_ACCESS,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_METHODSTATUS_ENUM",
                                                                this,
                                                                (int)OBSERVERS.STATUS,
                                                                enumSDKStdAttributeObserver.SDK_STD_ATTRIBUTE_OBSERVER_VALUE));

            // Each observer is read-only and watches the value attribute. The OBSERVERS index
            // passed here comes back as iVariable in OnUpdate and picks the case in ExecuteCall.
            ComponentManager.AddComponent("GUISwitchVisibleItems",
                                            new CSingleObserver(enumSDKAccessType.SDK_READ_ACCESS,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_VISIBLEDIALOGELEMENTS",
                                                                this,
                                                                (int)OBSERVERS.VISIBLE_ITEMS,
                                                                enumSDKStdAttributeObserver.SDK_STD_ATTRIBUTE_OBSERVER_VALUE));

            ComponentManager.AddComponent("GUITimerInterval",
                                            new CSingleObserver(enumSDKAccessType.SDK_READ_ACCESS,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_GUITIMERINTERVAL",
                                                                this,
                                                                (int)OBSERVERS.TIMER_INTERVAL,
                                                                enumSDKStdAttributeObserver.SDK_STD_ATTRIBUTE_OBSERVER_VALUE));

            ComponentManager.AddComponent("GUIAccessType",
                                            new CSingleObserver(enumSDKAccessType.SDK_READ_ACCESS,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_METHOD_ACCESSMODE_ENUM",
                                                                this,
                                                                (int)OBSERVERS.ACCESS_TYPE,
                                                                enumSDKStdAttributeObserver.SDK_STD_ATTRIBUTE_OBSERVER_VALUE));
            // Publishes the initial state to the device. This works because the stored status is
            // still NonExisting.
            SetMethodGUIStatus(METHOD_GUI_STATUS.NoMethodRunning);

            base.OnInitialized();
        }

        protected override void OnRelease()
        {
            // The observers are removed first so that no new updates are queued while the dialog
            // is being shut down.
            ComponentManager.RemoveComponent("GUISwitchStatus");
            ComponentManager.RemoveComponent("GUISwitchVisibleItems");
            ComponentManager.RemoveComponent("GUITimerInterval");
            ComponentManager.RemoveComponent("GUIAccessType");

            _MethodGUI.AbortDialog();

            _MethodGUI.Hide();
            Common.Global.objWaitScreen.Hide();
            Common.Global.waitScreenOpened = false;

            // The NonExisting status is published before the dialog is released and the references
            // are cleared.
            SetMethodGUIStatus(METHOD_GUI_STATUS.NonExisting);

            _MethodGUI.Release();
            _MethodGUI = null;
            _JobManager = null;

            base.OnRelease();
        }

        private void OnTimer(object source, System.Timers.ElapsedEventArgs e)
        {
            // Queued from the timer's thread with the TIMER index. The value 0 is ignored by
            // ExecuteCall.
            _JobManager.QueueJob(new SDKUpdateJob((int)OBSERVERS.TIMER,
                                                  enumSDKStdAttributeObserver.SDK_STD_ATTRIBUTE_OBSERVER_VALUE,
                                                  0,
                                                  0,
                                                  "UpdateJob",
                                                  _JobExecuter));
        }

        private void OnTimerInterval(int interval)
        {
            m_TimerShowGUI.Interval = interval;
        }

        public void OnUpdate(int iVariable,
                             enumSDKStdAttributeObserver enObserver,
                             object newValue)
        {
            // Observer callback. Every change is queued as a job under type ID 0 instead of being
            // handled on the calling thread.
            _JobManager.QueueJob(new SDKUpdateJob(iVariable,
                                                  enObserver,
                                                  newValue,
                                                  0,
                                                  "UpdateJob",
                                                  _JobExecuter));
        }

        public void SetMethodGUIStatus(METHOD_GUI_STATUS newStatus)
        {
            // The write is skipped when the status is unchanged. It is also skipped on a move from
            // Open to Close, so running statuses after the dialog appeared do not report it
            // closed. From Open, only NoMethodRunning or NonExisting get through. For example,
            // Open followed by Close leaves Open stored and sends nothing.
            if (newStatus != _CurrentGUIStatus)
            {
                if ((_CurrentGUIStatus != METHOD_GUI_STATUS.MethodRunningOpen) || (newStatus != METHOD_GUI_STATUS.MethodRunningClose))
                {
                    _CurrentGUIStatus = newStatus;
                    ExecuteValue(
                        enumSDKAccessType.SDK_READ_ACCESS,
                        "__DDC_ADDONS.0.__DDC__METHODGUI_MENU",
                        "__DDC_ADDONS.0.__DDC__METHODGUI_GUISTATUS_ENUM",
                        (int)newStatus);
                }
            }
        }
    }
}
