/*
 * Represents an executable method entry in a menu. It observes label, validity, help and status
 * through four SDK observer slots and, unless its parent is an image, owns a button control.
 * DDMethodCalling runs the method as a chain of asynchronous SDK calls: start menu, enter menu
 * object, execute menu object, exit menu object and exit menu. Each step's status handler starts
 * the next step only on a completed or invalid-input status. The menu and element object IDs
 * travel through every step in the OwnerData array of each CAsyncStatus. The execution and exit
 * steps set a MethodStatus registry value to "false". Release clears the observers and, for a
 * blocked label, asks the parent to drop this child.
 */
using System;
using VelledexCollectionLayer;
using System.Reflection;
using System.Windows.Forms;

using Common;
using Logger;
using Microsoft.Win32;
using UserInterfaceBase;

using SDKTYPELIBLib;

namespace IxmeMex
{
    #region CEMethods
    /// <summary>
    /// CEMethods for Menu Selection and Execution
    /// </summary>
    public class CEMethods : CEData
    {

        #region Variable Declaration
        /// <summary>
        /// Button control created in the constructor unless the parent is a CEImage. In that case
        /// it is null until SetControl is called, and it becomes null again after Release.
        /// </summary>
        protected Control oControl = null;
        public bool isWindow = true;

        protected bool IsGoNextLevel = true;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor function for CEMethods
        /// </summary>
        /// <param name="oDataParent"></param>
        /// <param name="sIdentifierValue"></param>
        public CEMethods(CEData oDataParent,
                          string sIdentifierValue)
            : base()
        {
            // Style is always METHOD. The identifier comes from the caller, while access and
            // manager come from the parent.
            sIdentifier = sIdentifierValue;
            eAccess = oDataParent.eAccess;
            oParent = oDataParent;
            eStyle = enumMenuType.METHOD;
            ioISDKManager = oDataParent.ioISDKManager;

            oMenuChildCollection = new CKeyedList();
            

            // Under an image parent no button is created, so GetControl returns null until
            // SetControl supplies a control.
            if (!(oParent is CEImage))
            {
                oControl = new CEButtonCtrl(this);
            }

            // Observers are always registered here; the menu and page constructors allow this step
            // to be skipped.
            SetParameters();
        }
        #endregion

        #region Parameters & Release & InterfaceFunction


        /// <summary>
        /// Function for Start observers to CEMethods Variables
        /// </summary>
        public override void SetParameters()
        {

            // ISDKManager
            ioSDKObservers = new ISDKObserver[5];
            // Only slots 0 to 3 are filled, and Release clears exactly those four. The numbering
            // must match SetObserverType and the cases in Update.
            iObserverHandle = new int[5];
            SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], enumSDKStdAttributeObserver.eSDKSALV_LABEL);
            SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.eSDKSALV_INVALID_MENU);
            SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], enumSDKStdAttributeObserver.eSDKSALV_HELP);
            SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3],
                        enumSDKStdAttributeObserver.eSDKSALV_OBJECT_STATUS);

        }

        /// <summary>
        /// Function to get Control
        /// </summary>
        /// <returns></returns>
        public override Control GetControl()
        {
            return oControl;
        }

        /// <summary>
        /// Function to set Control
        /// </summary>
        /// <returns></returns>
        public void SetControl(Control ctrl)
        {
            oControl = ctrl;
        }

        /// <summary>
        /// Function to know the Observer type
        /// </summary>
        /// <returns></returns>
        public override int SetObserverType(
                        enumSDKStdAttributeObserver eObserverType)
        {
            // Slot order differs from CEMenu: label is 0 and invalid-menu is 1. Any unobserved
            // attribute gives -1.
            int iObserverType;

            if (eObserverType ==
                    enumSDKStdAttributeObserver.eSDKSALV_LABEL)
            {
                iObserverType = 0;
            }
            else if (eObserverType ==
                    enumSDKStdAttributeObserver.eSDKSALV_INVALID_MENU)
            {
                iObserverType = 1;
            }
            else if (eObserverType ==
                    enumSDKStdAttributeObserver.eSDKSALV_HELP)
            {
                iObserverType = 2;
            }
            else if (eObserverType ==
                    enumSDKStdAttributeObserver.eSDKSALV_OBJECT_STATUS)
            {
                iObserverType = 3;
            }
            else
            {
                iObserverType = -1;
            }

            return (iObserverType);
        }

        /// <summary>
        /// Function for Release for CEMethods object 
        /// </summary>
        public override void Release()
        {
            try
            {
                // Unlike CEMenu, observers are cleared even when there is no parent.
                if (ioSDKObservers != null && iObserverHandle != null)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        ClearObserver(ref ioSDKObservers[i],
                                        ref iObserverHandle[i]);
                    }
                }

                try
                {
                    // A blocked label makes the parent remove this child by identifier. Failures
                    // here, such as a null parent, are swallowed.
                    if (Global.blockedLabels.IndexOf(":" + this.sLabel + ":", 0) >= 0)
                    {
                        this.oParent.RemoveChild(this.sIdentifier);
                    }
                }
                catch (Exception ex) { }
                oControl = null;
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEMethods - " + MethodBase.GetCurrentMethod().Name + "] : ");                
            }
            // The base release runs after the local cleanup, even if that cleanup threw and was
            // logged.
            base.Release();
        }

        /// <summary>
        /// First link of the method run: resolves both names to object IDs and starts the menu.
        /// Everything after that continues in OnStartMenuStatusChanged. If resolving or starting
        /// throws, the error is logged and the chain never begins.
        /// </summary>
        public void DDMethodCalling(string sObjectMenuName, string sObjectElementName)
        {
            try
            {
                ISDKDDObjectID ioObjectMenuID = ioISDKManager.GetObjectID(eAccess, sObjectMenuName);
                ISDKDDObjectID ioObjectElementID = ioISDKManager.GetObjectID(eAccess, sObjectElementName);
                
                CAsyncStatus oAsyncStatus = new CAsyncStatus(0,null);
                oAsyncStatus.StatusChanged += new EventHandler(OnStartMenuStatusChanged);
                // Index 0 is the menu ID and index 1 the element ID, and every later handler reads
                // them in that order.
                oAsyncStatus.OwnerData = new object[2] { ioObjectMenuID, ioObjectElementID };
                ioISDKManager.DDProcessing.StartMenu(ioObjectMenuID, oAsyncStatus);
            }
            catch (Exception ex) {

                CLog.AddToErrorLog(ex.ToString(), "[CEMethods - " + MethodBase.GetCurrentMethod().Name + "] : ");               
            }

        }

        /// <summary>
        /// Reacts only to a completed or invalid-input status by entering the menu object. Any
        /// other status ends the handler without starting the next step.
        /// </summary>
        public void OnStartMenuStatusChanged(object sender, EventArgs e)
        {
            
                try
                {
                    CAsyncStatus asyncStatus = sender as CAsyncStatus;
                    switch (asyncStatus.Status)
                    {
                        case enumSDKAsyncStatus.eSDKSAS_COMPLETED:
                        case enumSDKAsyncStatus.eSDKSAS_INVALID_INPUT:
                            // A sender that is not a CAsyncStatus makes asyncStatus null, and the
                            // resulting exception is logged.
                            ISDKDDObjectID ioObjectMenuID = (ISDKDDObjectID)((object[])asyncStatus.OwnerData)[0];
                            ISDKDDObjectID ioObjectElementID = (ISDKDDObjectID)((object[])asyncStatus.OwnerData)[1];
                            CAsyncStatus oAsyncStatus = new CAsyncStatus(0,null);
                            oAsyncStatus.StatusChanged += new EventHandler(OnStatusEnterMenuChanged);
                            // The same OwnerData array is passed on, so the two IDs stay paired
                            // throughout the chain.
                            oAsyncStatus.OwnerData = asyncStatus.OwnerData;
                            ioISDKManager.DDProcessing.EnterMenuObject(ioObjectMenuID, ioObjectElementID, oAsyncStatus);
                            break;
                    }
                }
                catch (Exception ex) 
                {
                    CLog.AddToErrorLog(ex.ToString(), "[CEMethods - " + MethodBase.GetCurrentMethod().Name + "] : ");                    
                }
           
        }

        /// <summary>
        /// Second step: once the menu object has been entered, it is executed with a null argument,
        /// and the chain moves to OnStatusExitMenuChanged.
        /// </summary>
        private void OnStatusEnterMenuChanged(object sender, EventArgs e)
        {
            try
            {
                CAsyncStatus asyncStatus = sender as CAsyncStatus;
                switch (asyncStatus.Status)
                {
                    case enumSDKAsyncStatus.eSDKSAS_COMPLETED:
                    case enumSDKAsyncStatus.eSDKSAS_INVALID_INPUT:
                        ISDKDDObjectID ioObjectMenuID = (ISDKDDObjectID)((object[])asyncStatus.OwnerData)[0];
                        ISDKDDObjectID ioObjectElementID = (ISDKDDObjectID)((object[])asyncStatus.OwnerData)[1];
                        CAsyncStatus oAsyncStatus = new CAsyncStatus(0,null);
                        oAsyncStatus.StatusChanged += new EventHandler(OnStatusExitMenuChanged);
                        oAsyncStatus.OwnerData = asyncStatus.OwnerData;
                       
                        ioISDKManager.DDProcessing.ExecuteMenuObject(ioObjectMenuID,
                               ioObjectElementID, null, oAsyncStatus);
                        break;
                }
            }
            catch (Exception ex) 
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEMethods - " + MethodBase.GetCurrentMethod().Name + "] : ");                
            }
        }

        /// <summary>
        /// Third step: once execution reports back, MethodStatus is reset and the menu object is
        /// exited.
        /// </summary>
        private void OnStatusExitMenuChanged(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    // This registry write comes before the status check, so it runs for every
                    // status event. Any failure, for example a missing key (where OpenSubKey
                    // returns null) or no write access, is ignored.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\\Velledex Process Management\\EltaVelFF\", true);
                    key.SetValue("MethodStatus", "false");
                }
                catch (Exception ex)
                { 
                }
                CAsyncStatus asyncStatus = sender as CAsyncStatus;
                switch (asyncStatus.Status)
                {
                    case enumSDKAsyncStatus.eSDKSAS_COMPLETED:
                    case enumSDKAsyncStatus.eSDKSAS_INVALID_INPUT:
                        ISDKDDObjectID ioObjectMenuID = (ISDKDDObjectID)((object[])asyncStatus.OwnerData)[0];
                        ISDKDDObjectID ioObjectElementID = (ISDKDDObjectID)((object[])asyncStatus.OwnerData)[1];
                        CAsyncStatus oAsyncStatus = new CAsyncStatus(0,null);
                        oAsyncStatus.StatusChanged += new EventHandler(OnStatusExitMenu);
                        oAsyncStatus.OwnerData = asyncStatus.OwnerData;
                        ioISDKManager.DDProcessing.ExitMenuObject(ioObjectMenuID, ioObjectElementID, oAsyncStatus);
                        break;
                }
            }
            catch (Exception ex) 
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEMethods - " + MethodBase.GetCurrentMethod().Name + "] : ");                
            }
        }

        /// <summary>
        /// Last step: exits the menu. This call gets no StatusChanged handler, so nothing further
        /// is chained.
        /// </summary>
        private void OnStatusExitMenu(object sender, EventArgs e)
        {
            try
            {
                CAsyncStatus asyncStatus = sender as CAsyncStatus;
                switch (asyncStatus.Status)
                {
                    case enumSDKAsyncStatus.eSDKSAS_COMPLETED:
                    case enumSDKAsyncStatus.eSDKSAS_INVALID_INPUT:
                        ISDKDDObjectID ioObjectMenuID = (ISDKDDObjectID)((object[])asyncStatus.OwnerData)[0];
                        ISDKDDObjectID ioObjectElementID = (ISDKDDObjectID)((object[])asyncStatus.OwnerData)[1];
                        CAsyncStatus oAsyncStatus = new CAsyncStatus(0,null);
                        oAsyncStatus.OwnerData = asyncStatus.OwnerData;
                        // ExitMenu takes only the menu ID; the element ID is carried along but not
                        // used here.
                        ioISDKManager.DDProcessing.ExitMenu(ioObjectMenuID, oAsyncStatus);

                        break;
                }
                try
                {
                    // MethodStatus is reset once more after the switch, again for every status
                    // event and with failures ignored.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\\Velledex Process Management\\EltaVelFF\", true);
                    key.SetValue("MethodStatus", "false");
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex) 
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEMethods - " + MethodBase.GetCurrentMethod().Name + "] : ");                
            }
        }


        /// <summary>
        /// Function to upadte new values of CEMethods
        /// </summary>
        public override void Update(int iObserver, object oVarNewValue)
        {
            try
            {
                // Null values are ignored, so a field is never cleared by a null.
                if (oVarNewValue != null)
                {
                    /* ISDKManager ISDKObserver Methods*/
                    switch (iObserver)
                    {
                        case 0:
                            // The label is stored untrimmed, unlike in CEMenu, and OnAsyncResult
                            // reports the change.
                            sLabel = Convert.ToString(oVarNewValue);
                            OnAsyncResult(0, this, true);
                            break;
                        case 1:
                            // The blocked-list check uses whichever label is stored when the
                            // validity value arrives. A blocked label forces validity to false and
                            // raises no OnAsyncResult. Otherwise the SDK value is taken and the
                            // result is raised.
                            if (Global.blockedLabels.IndexOf(":" + this.sLabel + ":", 0) >= 0)
                            {
                                this.bValidity = false;
                            }
                            else
                            {
                                this.bValidity = Convert.ToBoolean(oVarNewValue);
                                OnAsyncResult(0, this, true);
                            }
                            break;
                        case 2:
                            // Slot 2 keeps the help text; nothing else happens on this change.
                            sHelp = Convert.ToString(oVarNewValue);
                            break;
                        case 3:
                            // Slot 3 converts the raw value to the observer status enum.
                            eStatus = (enumSDKObserverStatusType)Enum.ToObject(typeof(enumSDKObserverStatusType), oVarNewValue);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEMethods - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }

        }

        #endregion
    }
    #endregion
}
