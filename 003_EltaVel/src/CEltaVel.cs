using System;
using System.Windows.Forms;
using UserInterfaceBase;
using VelledexCollectionLayer;

namespace EltaVel
{
    public class CEltaVel : CBaseControl
    {
        #region Objects or Variables
        //Menu name taken from the init string
        public string sMenuName;

        //SDK interface.
        public SDKTYPELIBLib.ISDKManager ioSDKManager = null;

        //Collection to store all IxmeMex elements
        public CKeyedList oMasterCollection = null;

        //User Interface
        public CApplicationGUI oCApplicationGUI = null;

        //Instance of Programing Errors Log
        public Logger.CLog objErrLog = null;

        //SDK access type
        public SDKTYPELIBLib.enumSDKAccessType eAccessType = SDKTYPELIBLib.enumSDKAccessType.SDKAccessServer;
        #endregion

        #region Constructor
        //Default Constructor
        public CEltaVel(CApplicationGUI oApplicationGUI)
        {
            this.oCApplicationGUI = oApplicationGUI;
            oMasterCollection = new CKeyedList();
        }
        #endregion

        #region Methods

        //Parse the incoming Menu Name to a string.
        private void ParseInitString(string sInitString)
        {
            // Split on the first '=' only, so the menu name may itself contain '='; e.g. "menu =
            // root=a" gives "root=a". The init string must contain '=', or indexing [1] throws.
            string[] parameters = new string[2];
            parameters = sInitString.Split(new char[] { '=' }, 2);
            sMenuName = parameters[1].Trim();
        }

        //At Start Up
        protected override void OnInitialized()
        {
            // Cached here because the release step clears this field while the base property stays
            // as it is.
            ioSDKManager = SDKManager;

            ParseInitString(InitString);

            if (oCApplicationGUI != null)
            {
                /*Reading Manufacturar and Device name attributes from SDK and saving as public variables 
                 to access in all CApplicationGUI classes */
                oCApplicationGUI.lbDeviceVendorValue.Text = (ioSDKManager.DDInformation as SDKTYPELIBLib.ISDKDDInformation3).Manufacturer;
                // DEVICENAME is set only inside this branch, yet the menu label below reads it
                // whether or not the GUI exists.
                Common.Global.DEVICENAME = (ioSDKManager.DDInformation as SDKTYPELIBLib.ISDKDDInformation3).DtmDescription;
                oCApplicationGUI.lbDeviceNameValue.Text = Common.Global.DEVICENAME;

                //Observing Tag and ID values to update in device header
                new CUpdateHeader(oCApplicationGUI, ioSDKManager, "tag", eAccessType);
                // Each header instance watches one identifier and stops observing once its value
                // arrives, so the two must stay separate.
                new CUpdateHeader(oCApplicationGUI, ioSDKManager, "dynamic_variables[0].DIGITAL_VALUE", eAccessType);
            }

            // The data layer is assigned before the menu is built, so it is in place by the time
            // the menu is constructed.
            IxmeMex.CEData.ioDataLayer = oCApplicationGUI;
            IxmeMex.CEMenu oMenu = new IxmeMex.CEMenu(ioSDKManager, sMenuName, eAccessType,false);
            // The menu collects its elements into the master collection, which is cleared on
            // release.
            oMenu.oTempMasterCollection = oMasterCollection;
            oMenu.sLabel = Common.Global.DEVICENAME;
            oMenu.eStyle = IxmeMex.enumMenuType.UP_DOWN_MENU;

            IxmeMex.CETreeNode treenode = new IxmeMex.CETreeNode(oMenu);
            // The node is built from the menu, then handed back to it, so the menu and its tree
            // control refer to each other.
            oMenu.SetControl(treenode);
        }

        //At Dispose
        protected override void Dispose(bool disposing)
        {
            // Release runs only on an explicit dispose, not from the finalizer path, because it
            // touches other managed objects.
            if (disposing)
                OnRelease();
            base.Dispose(disposing);
        }

        //At Release
        protected override void OnRelease()
        {
            // One try block covers every step: if Release throws, the collection and SDK reference
            // are left as they are and the error is only logged.
            try
            {
                ((IRelease)oCApplicationGUI).Release();
                oMasterCollection.Clear();
                oMasterCollection = null;
                ioSDKManager = null;
            }
            catch (Exception ex)
            {
                Logger.CLog.AddToErrorLog(ex.ToString(), "[CEmersoDTM - " + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        #endregion
    }
}
