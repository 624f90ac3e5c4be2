// Part of the stand-in for CWGenericBase (outside code: the CodeWrights DTM framework): the GUI
// container a DTM names for its functions (ProgId CWGUICONTAINER.iDTMGUIContainer). It asks the
// DTM's "SDKManager" component for the SDK module of the function, hosts the module's control and
// shows it in a window; closing the window destroys the module.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SDKTYPELIBLib;

namespace CWGenericBase
{
    [ComVisible(true)]
    [ProgId("CWGUICONTAINER.iDTMGUIContainer")]
    [Guid("2C64BCAE-AC10-4f0f-B5BA-719A7AC93ABF")]
    public class CWGUIContainer : UserControl
    {
        /// <summary>Name of the DTM component that creates the SDK modules.</summary>
        public const string SDKManagerComponentName = "SDKManager";

        private CWBaseDTM _DTM;
        private ISDKManager _SDKManager;
        private int _iFunctionId;

        /// <summary>Instance id of the hosted module (as the SDK manager gave it).</summary>
        public string ModuleInstanceId { get; private set; }

        /// <summary>The hosted module (its control), or null.</summary>
        public object Module { get; private set; }

        /// <summary>The ProgId an attribute gives a type (null if it has none).</summary>
        public static string ProgIdOf(Type tType)
        {
            object[] aoAttributes = tType.GetCustomAttributes(typeof(ProgIdAttribute), false);
            return aoAttributes.Length > 0 ? ((ProgIdAttribute)aoAttributes[0]).Value : null;
        }

        /// <summary>
        /// Requests the module strModuleId with its init string from the DTM's SDK manager and
        /// hosts its control. False (and the reason in the DTM's error events) when it fails.
        /// </summary>
        public bool Init(CWBaseDTM pDTM, int iFunctionId, string strModuleId, string strInitString)
        {
            _DTM = pDTM;
            _iFunctionId = iFunctionId;
            _SDKManager = pDTM.Components.GetComponent(SDKManagerComponentName) as ISDKManager;
            if (_SDKManager == null)
            {
                pDTM.Events.OnErrorMessage("The DTM has no SDK manager.");
                return false;
            }
            ContainerAsyncStatus uStatus = new ContainerAsyncStatus();
            uStatus.WorkerData = strInitString;
            _SDKManager.RequestModule(strModuleId, uStatus);
            Control oControl = uStatus.Result as Control;
            if (uStatus.Status == enumSDKAsyncStatus.enError || oControl == null)
            {
                pDTM.Events.OnErrorMessage("Module '" + strModuleId + "' could not be created: " + uStatus.ErrorInformation);
                return false;
            }
            Module = oControl;
            ModuleInstanceId = uStatus.OwnerData as string;
            oControl.Dock = DockStyle.Fill;
            Controls.Add(oControl);
            pDTM.ActiveX.OnActiveXChanged(true, iFunctionId, ModuleInstanceId);
            return true;
        }

        /// <summary>Shows the container in a window of its own; closing it ends the module.</summary>
        public Form ShowInWindow(string strTitle)
        {
            Form frmWindow = new Form();
            frmWindow.Text = strTitle;
            frmWindow.Size = new System.Drawing.Size(900, 650);
            Dock = DockStyle.Fill;
            frmWindow.Controls.Add(this);
            frmWindow.FormClosed += (s, e) => Close();
            frmWindow.Show();
            return frmWindow;
        }

        /// <summary>Destroys the hosted module.</summary>
        public void Close()
        {
            if (Module == null) return;
            Controls.Clear();
            _SDKManager.DestroyModule(ModuleInstanceId);
            _DTM.ActiveX.OnActiveXChanged(false, _iFunctionId, ModuleInstanceId);
            Module = null;
        }

        /// <summary>The status object of a module request.</summary>
        private class ContainerAsyncStatus : ISDKAsyncStatus
        {
            public object WorkerData { get; set; }
            public object Result { get; set; }
            public object OwnerData { get; set; }
            public string ErrorInformation { get; set; }
            public enumSDKAsyncStatus Status { get; set; }
        }
    }
}
