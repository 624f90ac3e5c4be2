using System;
using System.Windows.Forms;
using SDKTYPELIBLib;
using Logger;

namespace UserInterfaceBase
{
    /// <summary>
    /// Base of the SDK modules (EltaVel's CEltaVel, MethodGUI's MethodGUIBO) and of the IxmeMex
    /// element controls and their helpers. A module is handed its SDK manager, init string and
    /// component manager through IXPSDKModule (see GetSDKModuleInterface), watches the user level
    /// and data-set lock labels, and runs OnInitialized, OnConnectionStateChange and OnRelease. A
    /// control that is no hosted module gets its SDK manager through Initialize and writes values
    /// with WriteValue.
    /// </summary>
    public class CBaseControl : UserControl, ISDKModule, IXPSDKModule
    {
        #region Enums
        /// <summary>
        /// The element parts CalculateProportinateSize gives widths for.
        /// </summary>
        public enum CTRL
        {
            CONTROL_WIDTH,
            CHECKBOX_WIDTH,
            LABEL_WIDTH,
            TEXT,
            LABEL,
            UNIT,
            TEXTNOUNIT,
            EWIDTH,
            FWIDTH
        }

        /// <summary>
        /// The FDT user roles, as the __DDC__FDTUserLevel label reports them.
        /// </summary>
        public enum enUserLevel
        {
            Observer = 0,
            Operator = 1,
            Maintenance = 2,
            PlanningEngineer = 3,
            Administrator = 4,
            OEMService = 5
        }
        #endregion

        #region Constants
        /// <summary>
        /// Width of an element control before its first resize: one variable field of the
        /// two-column layout (RenderingEngine Default.VARABLEX).
        /// </summary>
        private const int _ciDefaultWidth = 336;

        /// <summary>
        /// A text box element's label starts this far in (CETextBoxCtrl).
        /// </summary>
        private const int _ciLabelIndent = 37;

        private const string _cstrModule = "[CBaseControl - ";
        #endregion

        #region Variables
        /// <summary>
        /// The control's current width, which the proportional sizes are taken from.
        /// </summary>
        public int iWidth = _ciDefaultWidth;

        private ISDKManager _SDKManager;
        private string _strInitString;
        private CModuleComponentManager _ComponentManager;
        private CWXPObserverCallback _LabelCallback;
        private CSingleObserver[] _aLabelObservers;
        private bool _bLabelsWatched;
        private bool _bReleased;
        private enUserLevel _enUserLevel;
        private int _iDataSetLock;
        #endregion

        #region Constructors
        public CBaseControl()
        {
        }

        /// <summary>
        /// For a module that shows no surface of its own (MethodGUIBO); it is set up like any other.
        /// </summary>
        public CBaseControl(bool bNoUserInterface)
            : this()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// The SDK manager handed to the module (or given to Initialize); null before.
        /// </summary>
        public ISDKManager SDKManager
        {
            get { return _SDKManager; }
        }

        /// <summary>
        /// The init string handed to the module, "&lt;key&gt; = &lt;menu name&gt;".
        /// </summary>
        public string InitString
        {
            get { return _strInitString; }
        }

        /// <summary>
        /// The module's component manager: a CSingleObserver added to it starts watching.
        /// </summary>
        protected ISydaTecManager ComponentManager
        {
            get { return _ComponentManager; }
        }

        /// <summary>
        /// The label watcher of the module, or null when no label could be watched.
        /// </summary>
        protected IXPObserverCallback SDKLabelModule
        {
            get { return _bLabelsWatched ? _LabelCallback : null; }
        }

        /// <summary>
        /// The user level last reported by the __DDC__FDTUserLevel label.
        /// </summary>
        public enUserLevel UserLevel
        {
            get { return _enUserLevel; }
        }

        /// <summary>
        /// The lock state last reported by the __DDC__DATASETLOCKSTATE label (0 = not locked).
        /// </summary>
        public int DataSetLockState
        {
            get { return _iDataSetLock; }
        }
        #endregion

        #region Module life cycle
        /// <summary>
        /// The object the SDK manager drives as this module: the control itself, which is its
        /// ISDKModule and takes the hand-over (IXPSDKModule).
        /// </summary>
        public object GetSDKModuleInterface()
        {
            return this;
        }

        void IXPSDKModule.InitializeModule(ISDKManager pSDKManager, string strInitString, ISydaTecManager pComponentManager)
        {
            _SDKManager = pSDKManager;
            _strInitString = strInitString;
            _ComponentManager = new CModuleComponentManager(this, pComponentManager);
            _bReleased = false;
            WatchLabels();
            OnInitialized();
        }

        void IXPSDKModule.ConnectionStateChange(enumSDKConnectionState enNewState)
        {
            OnConnectionStateChange(enNewState);
        }

        void IXPSDKModule.ReleaseModule()
        {
            if (_bReleased)
                return;
            _bReleased = true;
            OnRelease();
            if (_aLabelObservers != null)
            {
                foreach (CSingleObserver oObserver in _aLabelObservers)
                    oObserver.Release();
                _aLabelObservers = null;
                _bLabelsWatched = false;
            }
            if (_ComponentManager != null)
                _ComponentManager.ReleaseAll();
        }

        /// <summary>
        /// Runs once the module has its SDK manager, init string and component manager.
        /// </summary>
        protected virtual void OnInitialized()
        {
        }

        /// <summary>
        /// Runs when the module is released.
        /// </summary>
        protected virtual void OnRelease()
        {
        }

        /// <summary>
        /// Runs when the connection to the device changes.
        /// </summary>
        protected virtual void OnConnectionStateChange(enumSDKConnectionState enNewState)
        {
        }

        /// <summary>
        /// Watches the user level (handle 0) and data-set lock (handle 1) labels.
        /// </summary>
        private void WatchLabels()
        {
            _LabelCallback = new CWXPObserverCallback(this);
            _aLabelObservers = new CSingleObserver[]
            {
                new CSingleObserver(enumSDKAccessType.SDK_READ_ACCESS, CWXPObserverCallback._cstrUserLevel, _LabelCallback,
                                    (int)CWXPObserverCallback.enHandles.USER_LEVEL, enumSDKStdAttributeObserver.Observer_Labels),
                new CSingleObserver(enumSDKAccessType.SDK_READ_ACCESS, CWXPObserverCallback._cstrDataSetLock, _LabelCallback,
                                    (int)CWXPObserverCallback.enHandles.DATA_SET_LOCK, enumSDKStdAttributeObserver.Observer_Labels)
            };
            _bLabelsWatched = false;
            foreach (CSingleObserver oObserver in _aLabelObservers)
                _bLabelsWatched |= oObserver.Attach(_SDKManager);
        }

        protected internal virtual void Handle_UserLevelUpdate(enUserLevel enLevel)
        {
            _enUserLevel = enLevel;
        }

        protected internal virtual void Handle_DataSetLock(int iLockState)
        {
            _iDataSetLock = iLockState;
        }
        #endregion

        #region ISDKModule
        void ISDKModule.LockGUI()
        {
            RunOnUIThread(delegate { Enabled = false; });
        }

        void ISDKModule.UnlockGUI()
        {
            RunOnUIThread(delegate { Enabled = true; });
        }

        /// <summary>
        /// Answers cancel, the one answer the SDK's enum has, as the device driver does; the SDK
        /// manager ends a module with IXPSDKModule.ReleaseModule.
        /// </summary>
        enumSDKQueryDisconnectResult ISDKModule.QueryDestroyModule(string moduleID)
        {
            return enumSDKQueryDisconnectResult.kSDKCancel;
        }

        private void RunOnUIThread(MethodInvoker delAction)
        {
            if (IsHandleCreated && InvokeRequired)
                BeginInvoke(delAction);
            else
                delAction();
        }
        #endregion

        #region Writing values
        /// <summary>
        /// Gives a control that is no hosted module its SDK manager (and init string), so that it
        /// can write values; the module name and instance are not used here.
        /// </summary>
        public void Initialize(string strModuleName, int iModuleInstance, string strInitString, ISDKManager pSDKManager)
        {
            _strInitString = strInitString;
            _SDKManager = pSDKManager;
        }

        /// <summary>
        /// Writes objValue to the DD variable strParam of the menu strMenu: StartMenu,
        /// EnterMenuObject, ExecuteMenuObject with the value, ExitMenuObject, ExitMenu, each step
        /// after the SDK reports the one before it.
        /// </summary>
        public void WriteValue(enumSDKAccessType enAccessType, string strMenu, string strParam, object objValue)
        {
            try
            {
                if (_SDKManager == null)
                {
                    CLog.AddToErrorLog("No SDK manager to write " + strParam, _cstrModule + "WriteValue] : ");
                    return;
                }
                ISDKDDObjectID oMenuID = _SDKManager.GetObjectID(enAccessType, strMenu);
                ISDKDDObjectID oParamID = _SDKManager.GetObjectID(enAccessType, strParam);
                new CWriteValueSequence(_SDKManager.DDProcessing, oMenuID, oParamID, objValue).Start();
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), _cstrModule + "WriteValue] : ");
            }
        }
        #endregion

        #region Layout
        /// <summary>
        /// Width in pixels of an element part, from the control's current width: the text field
        /// takes three quarters and the unit the rest, the label the width after its indent, every
        /// other part the whole width.
        /// </summary>
        public int CalculateProportinateSize(CTRL enPart)
        {
            switch (enPart)
            {
                case CTRL.TEXT:
                    return iWidth * 3 / 4;
                case CTRL.UNIT:
                    return iWidth - iWidth * 3 / 4;
                case CTRL.LABEL:
                    return Math.Max(0, iWidth - _ciLabelIndent);
                default:
                    return iWidth;
            }
        }
        #endregion
    }
}
