/*
 * Mirrors one SDK-observed device variable, chosen by an identifier string, into the application
 * header and into shared globals. The constructor records the manager, access type and GUI,
 * attaches this object as callback to the variable's help-value and raw-value attribute observers
 * through SetParameters and SetObserver, and loads shared blocked-parameter and option settings
 * into Common.Global when they still hold their unset values. The SDK later calls Update with the
 * observer number given at attach time; Update stores the text, writes it to the tag or ID label,
 * and detaches that observer once a non-empty raw value is held.
 */
using System;
using System.Windows.Forms;

namespace EltaVel
{
    public class CUpdateHeader : SDKTYPELIBLib.ISDKObserverCallback
    {
        /// <summary>
        /// Observer number passed to Attach; SetObserverType sets it just before each attach, so it
        /// only holds the number of the most recent attempt.
        /// </summary>
        private int iVariableObserver = 0;
        public string sIdentifier, sLabel, sValue;
        /// <summary>
        /// Slot 0 holds the help-value observer and slot 1 the raw-value observer; these slots
        /// match the numbers SetObserverType hands to Attach, which lets Update pass its observer
        /// number straight to ClearIndividualObserver as an array index.
        /// </summary>
        public int[] iObserverHandle = null;
        public SDKTYPELIBLib.ISDKObserver[] ioSDKObservers = null;
        public SDKTYPELIBLib.ISDKManager ioISDKManager = null;
        private CApplicationGUI oApplicationGUI = null;
        public SDKTYPELIBLib.enumSDKAccessType eAccess;

        public CUpdateHeader(CApplicationGUI oCApplicationGUI, SDKTYPELIBLib.ISDKManager ioSDKManager, string sIdentifierValue, SDKTYPELIBLib.enumSDKAccessType eAccessType)
        {
            sIdentifier = sIdentifierValue;
            eAccess = eAccessType;
            oApplicationGUI = oCApplicationGUI;
            ioISDKManager = ioSDKManager;
            SetParameters();

            //Retreive blocked parameters when every device opened
            if (Common.Global.blockedLabels == string.Empty)
            {
                // Each setting is read only while it still holds its unset value (empty string for
                // labels, -1 for the flags), so the first header object created loads them from
                // the DD data path and later ones reuse the globals.
                Common.Global.blockedLabels = Common.BlockedParams.CreateInstance(ioISDKManager.DDInformation.DataPath).BlockParameters();
            }
            //Retreive status for logging button when every device opened
            if (Common.Global.logEnableSts == -1)
            {
                Common.Global.logEnableSts = Common.BlockedParams.CreateInstance(ioISDKManager.DDInformation.DataPath).LogEnable();
            }
            //Retreive status for WriteInvalid when every device opened
            if (Common.Global.writeInvalid == -1)
            {
                Common.Global.writeInvalid = Common.BlockedParams.CreateInstance(ioISDKManager.DDInformation.DataPath).WriteInvalid();
            }
            //Determine status of DD_Menu overriden var for BCode File
            if (Common.Global.ddMenuOverride == -1)
            {
                Common.Global.ddMenuOverride = Common.BlockedParams.CreateInstance(ioISDKManager.DDInformation.DataPath).DDMenuOverride();
            }

        }

        #region Methods
        //Registering attributes to observe
        public void SetParameters()
        {
            // Handles start at 0 and stay so if an attach fails; the null observer check in
            // ClearObserver then keeps such a slot from being detached.
            ioSDKObservers = new SDKTYPELIBLib.ISDKObserver[2];
            iObserverHandle = new int[2];
            SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], SDKTYPELIBLib.enumSDKStdAttributeObserver.SDKStdAttributeObserverHelpValue);
            SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], SDKTYPELIBLib.enumSDKStdAttributeObserver.SDKStdAttributeObserverRawValue);
        }

        //Setting attribute to Observer type
        public int SetObserverType(SDKTYPELIBLib.enumSDKStdAttributeObserver eObserverType)
        {
            // Help value maps to 0, raw value to 1, and any other type to -1.
            int iValue;
            if (eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.SDKStdAttributeObserverHelpValue)
            {
                iValue = 0;
            }
            else if (eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.SDKStdAttributeObserverRawValue)
            {
                iValue = 1;
            }
            else
            {
                iValue = -1;
            }
            return iValue;
        }

        //Registering and enabling attributes to SDK for Observation.
        public bool SetObserver(ref SDKTYPELIBLib.ISDKObserver ioSdkAttributeObserver, ref int iHandleObserver, SDKTYPELIBLib.enumSDKStdAttributeObserver eObserverType)
        {
            bool bReturnValue = true;
            SDKTYPELIBLib.ISDKObjectObserver ObjectObserver = null;
            iVariableObserver = SetObserverType(eObserverType);
            try
            {
                // Each lookup can yield null; the chain stops at the first null and returns false,
                // and any exception from the SDK is swallowed into the same false result.
                SDKTYPELIBLib.ISDKDDObjectID oDDObjectId = ioISDKManager.GetObjectID(eAccess, sIdentifier);
                if (oDDObjectId != null)
                {
                    ObjectObserver = ioISDKManager.GetObjectObserver(oDDObjectId);
                    if (ObjectObserver != null)
                    {
                        ioSdkAttributeObserver = ObjectObserver.GetStdAttributeObserver(eObserverType);
                        if (ioSdkAttributeObserver != null)
                        {
                            // The number given to Attach is what the SDK passes back as iObserver
                            // in Update; Enable is called after Attach so delivery starts only
                            // once the handle is known.
                            iHandleObserver = ioSdkAttributeObserver.Attach(iVariableObserver, this);
                            ioSdkAttributeObserver.Enable(iHandleObserver);
                        }
                        else
                        {
                            bReturnValue = false;
                        }
                    }
                    else
                    {
                        bReturnValue = false;
                    }

                }
                else
                {
                    bReturnValue = false;
                }
            }
            catch
            {
                bReturnValue = false;
            }
            return bReturnValue;

        }

        //Clearing all obsver types (Rawvalue and Helpvalue)
        public void ClearObserver(ref SDKTYPELIBLib.ISDKObserver ioSdkAttributeObserver, ref int iObserverHandle)
        {
            try
            {
                // The ref parameters are reset to null and -1 after detaching, so calling again
                // for the same slot does nothing.
                if (ioSdkAttributeObserver != null && iObserverHandle > -1)
                {
                    ioSdkAttributeObserver.Disable(iObserverHandle);
                    ioSdkAttributeObserver.Detach(iObserverHandle);
                    ioSdkAttributeObserver = null;
                    iObserverHandle = -1;
                }
            }
            catch (Exception ex)
            {
                Logger.CLog.AddToErrorLog(ex.ToString(), "[CUpdateHeader -"+System.Reflection.MethodBase.GetCurrentMethod().Name+"] : ");
            }
        }

        //Clearing all observed attributes
        public void ClearIndividualObserver(int iObserverIndex)
        {
            try
            {
                // An index outside 0 to 1 throws here and is only logged.
                ClearObserver(ref ioSDKObservers[iObserverIndex], ref iObserverHandle[iObserverIndex]);
            }
            catch (Exception ex)
            {
                Logger.CLog.AddToErrorLog(ex.ToString(), "[CUpdateHeader -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
       }

        //In Dispose
        public void Dispose()
        {
        }
        #endregion

        #region Implementation of SDKTYPELIBLib.ISDKObserverCallback
        //Updating and validating data with SDK data.
        public void Update(int iObserver, object oVarNewValue)
        {
            try
            {
                // Help-value updates (0) go to sLabel and raw-value updates (1) to sValue,
                // trimmed; any other number changes neither.
                switch (iObserver)
                {
                    case 0:
                        {
                            sLabel = Convert.ToString(oVarNewValue);
                            break;
                        }
                    case 1:
                        {
                            sValue = Convert.ToString(oVarNewValue).Trim();
                            break;
                        }
                }
                //Updating Device Tag and ID
                if (sIdentifier == "tag")
                {
                    oApplicationGUI.lbDeviceTagValue.Text = sValue;
                    Common.Global.DEVICETAG = sValue;
                }
                // The label and global are written from sValue on every callback, including
                // help-value ones, so they show whatever raw value is stored at that moment.
                if (sIdentifier == "dynamic_variables[0].DIGITAL_VALUE")
                {
                    oApplicationGUI.lbDeviceIdValue.Text = sValue;
                    Common.Global.DEVICEID = sValue;
                }

                // Once a non-empty raw value is held, the observer that triggered this callback is
                // disabled and detached; for example a raw value " T1 " arriving as observer 1 is
                // stored as "T1" and clears slot 1, and a later help-value callback then clears
                // slot 0 as well.
                if ((sValue != String.Empty) && (sValue != null))
                    ClearIndividualObserver(iObserver);
            }
            catch (Exception ex)
            {
                Logger.CLog.AddToErrorLog(ex.ToString(), "[CUpdateHeader -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        #endregion
    }
}
