/*
 * Wraps a gauge chart item built from an existing CEData node and keeps its label, help, size,
 * cycle time, child list and validity in step with the SDK through attribute observers. The
 * constructor copies the node's identity and settings, then calls SetParameters to fill eight
 * fixed observer slots. SetObserverType turns each observed attribute into an N_TYPE code, and
 * Update uses that code to store the incoming value in the matching field. Child-list and validity
 * updates also raise OnAsyncResult. Release clears every slot before running the base cleanup.
 */
using Logger;
using SDKTYPELIBLib;
using System;
using VelledexCollectionLayer;
namespace IxmeMex
{
    /// <summary>
    /// Holds the gauge attributes as the raw strings the SDK delivers; nothing here parses them
    /// into numbers.
    /// </summary>
    public class CEChartGauge : CEData
    {
        #region Public Methods
        public string sType;
        /// <summary>
        /// Height, width and length come from Print2, Print1 and Print3, so the Print numbers do
        /// not follow field order.
        /// </summary>
        public string sHeight;
        /// <summary>
        /// Filled from the ObservateObjectExt attribute, not from a Print attribute.
        /// </summary>
        public string sCycleTime;
        public string sWidth;
        public string sLength;
        public string sMin;
        public string sMax;
        /// <summary>
        /// oParent is taken from oDataParent's own parent, so the new object sits beside
        /// oDataParent rather than beneath it. bValidity starts true until the Validity observer
        /// reports a value.
        /// </summary>
        public CEChartGauge(CEData oDataParent)
        {
            sIdentifier = oDataParent.sIdentifier;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            oParent = oDataParent.oParent;
            ReadOnly = oDataParent.ReadOnly;
            eType = oDataParent.eType;
            bValidity = true;
            eStyle = oDataParent.eStyle;
            oMenuChildCollection = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();
            // Runs last, so the SDK manager and data layer assigned above are already set when
            // observers are registered.
            SetParameters();
        }
        public override void SetParameters()
        {
            // Slot layout is fixed: 0 label, 1 help, 2 Print2, 3 Print1, 4 Print3, 5
            // ObservateObjectExt, 6 ContainsList, 7 Validity. Release walks all eight.
            ioSDKObservers = new SDKTYPELIBLib.ISDKObserver[8];
            iObserverHandle = new int[8];
            // Help and label are observed only when no value is present yet. Otherwise their slots
            // keep a null observer and a zero handle.
            if (sHelp == "" || sHelp == null)
            {
                this.SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Help);
            }
            if (sLabel == "" || sLabel == null)
            {
                this.SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Label);
            }
            this.SetObserver(ref ioSDKObservers[7], ref iObserverHandle[7], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Validity);
            this.SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Print2);
            this.SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Print1);
            this.SetObserver(ref ioSDKObservers[4], ref iObserverHandle[4], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Print3);
            this.SetObserver(ref ioSDKObservers[5], ref iObserverHandle[5], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_ObservateObjectExt);
            this.SetObserver(ref ioSDKObservers[6], ref iObserverHandle[6], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_ContainsList);
        }
        /// <summary>
        /// Maps the SDK attribute kind to the code Update switches on. For example, Print1 gives
        /// N_TYPE_PRINT1, which Update stores in sWidth. Any attribute outside the eight observed
        /// ones yields -1.
        /// </summary>
        public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
        {
            int iReturn;
            if (eObserverType == enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Label)
                iReturn = (int)N_TYPE.N_TYPE_LABEL;
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Help)
                iReturn = (int)N_TYPE.N_TYPE_HELP;
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Print2)
                iReturn = (int)N_TYPE.N_TYPE_PRINT2;
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Print1)
                iReturn = (int)N_TYPE.N_TYPE_PRINT1;
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Print3)
                iReturn = (int)N_TYPE.N_TYPE_PRINT3;
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKStdAttributeObserver_ObservateObjectExt)
                iReturn = (int)N_TYPE.N_TYPE_OBSERVATEOBJECTEXT;
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKStdAttributeObserver_ContainsList)
                iReturn = (int)N_TYPE.N_TYPE_CONTAINSLIST;
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Validity)
                iReturn = (int)N_TYPE.N_TYPE_VALIDITY;
            else
                iReturn = -1;
            return iReturn;
        }
        public override void Release()
        {
            try
            {
                // The arrays are null if SetParameters never ran. Label or help slots left
                // unfilled are still passed to ClearObserver with their null observer and zero
                // handle.
                if (ioSDKObservers != null && iObserverHandle != null)
                {
                    for (int i = 0; i < ioSDKObservers.Length; i++)
                    {
                        ClearObserver(ref ioSDKObservers[i], ref iObserverHandle[i]);
                    }
                }
                // Drops the child reference array kept from the last ContainsList update.
                oMenuItem = null;
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[CEChartGauge - " + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
            }
            // Sits outside the try, so the base cleanup runs even when clearing an observer
            // throws.
            base.Release();
        }
        public override void Update(int iObserver, object oVarNewValue)
        {
            try
            {
                // A null value is ignored: the previous field value stays and no OnAsyncResult is
                // raised.
                if (oVarNewValue != null)
                {
                    switch (iObserver)
                    {
                        case (int)N_TYPE.N_TYPE_LABEL:
                            sLabel = Convert.ToString(oVarNewValue);
                            break;
                        case (int)N_TYPE.N_TYPE_HELP:
                            sHelp = Convert.ToString(oVarNewValue);
                            break;
                        case (int)N_TYPE.N_TYPE_PRINT2:
                            sHeight = Convert.ToString(oVarNewValue);
                            break;
                        case (int)N_TYPE.N_TYPE_PRINT1:
                            sWidth = Convert.ToString(oVarNewValue);
                            break;
                        case (int)N_TYPE.N_TYPE_PRINT3:
                            sLength = Convert.ToString(oVarNewValue);
                            break;
                        case (int)N_TYPE.N_TYPE_OBSERVATEOBJECTEXT:
                            sCycleTime = Convert.ToString(oVarNewValue);
                            break;
                        case (int)N_TYPE.N_TYPE_CONTAINSLIST:
                            {
                                // The value must be an array of object references. Otherwise a
                                // cast throws, the catch below logs it, elements after the failing
                                // one are skipped and OnAsyncResult is not raised.
                                oMenuItem = (System.Array)oVarNewValue;
                                int i;
                                for (i = 0; i < oMenuItem.GetLength(0); i++)
                                {
                                    // The shared data layer resolves each child reference with
                                    // this object given as its parent.
                                    oCDataLayer.NextLevelObjectReference((ISDKDDObjectReference)oMenuItem.GetValue(i), this);
                                }
                                // Signals only after all children have been handed to the data
                                // layer.
                                OnAsyncResult(0, this, true);
                                break;
                            }
                        case (int)N_TYPE.N_TYPE_VALIDITY:
                            // Convert.ToBoolean takes a bool, a number (nonzero is true) or the
                            // strings "True"/"False"; any other value throws and is logged.
                            bValidity = Convert.ToBoolean(oVarNewValue);
                            // Raised on every validity update, whether the new value is true or
                            // false.
                            OnAsyncResult(0, this, true);
                            break;
                    }
                }
            }
            catch (Exception Ex)
            {
                // The method name comes from reflection, so the log prefix reads "[CEChartGauge -
                // Update] : ".
                CLog.AddToErrorLog(Ex.ToString(), "[CEChartGauge - " + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
            }
        }
    }
    #endregion
}
