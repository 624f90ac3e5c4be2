/*
 * Mirrors a strip chart item from an existing CEData node and tracks its label, help, height,
 * width, length, cycle time, child list and validity through SDK attribute observers. Construction
 * copies the node's settings and calls SetParameters, which registers the eight observer slots in
 * index order. SetObserverType turns each attribute into an N_TYPE code, and Update writes the new
 * value into the matching field. Child references are passed to the shared data layer, but no
 * update here raises OnAsyncResult. Errors in Release and Update go to the trace output, not to an
 * error log.
 */
using SDKTYPELIBLib;
using System;
using VelledexCollectionLayer;
namespace IxmeMex
{
    public class CEChartStrip : CEData
    {
        #region Public Methods
        /// <summary>
        /// Values are kept as the raw strings the SDK sends. Height, width and length come from
        /// Print2, Print1 and Print3, and cycle time comes from ObservateObjectExt.
        /// </summary>
        public string sType;
        public string sHeight;
        public string sCycleTime;
        public string sWidth;
        public string sLength;
        /// <summary>
        /// The new object takes oDataParent's parent as its own, so it sits at the same level as
        /// oDataParent. bValidity starts true until the SDK reports validity.
        /// </summary>
        public CEChartStrip(CEData oDataParent)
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
            // Called after the manager and data layer fields are assigned, so observers are
            // registered with those fields already set.
            SetParameters();
        }
        public override void SetParameters()
        {
            // Each slot index stands for one attribute: 0 label, 1 help, 2 to 4 the Print values,
            // 5 cycle time, 6 child list, 7 validity.
            ioSDKObservers = new SDKTYPELIBLib.ISDKObserver[8];
            iObserverHandle = new int[8];
            // Label and help are watched only while empty or null. A slot that is skipped keeps a
            // null observer and a zero handle.
            if (sLabel == "" || sLabel == null)
            {
                this.SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Label);
            }
            if (sHelp == "" || sHelp == null)
            {
                this.SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Help);
            }
            this.SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Print2);
            this.SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Print1);
            this.SetObserver(ref ioSDKObservers[4], ref iObserverHandle[4], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Print3);
            this.SetObserver(ref ioSDKObservers[5], ref iObserverHandle[5], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_ObservateObjectExt);
            this.SetObserver(ref ioSDKObservers[6], ref iObserverHandle[6], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_ContainsList);
            this.SetObserver(ref ioSDKObservers[7], ref iObserverHandle[7], enumSDKStdAttributeObserver.eSDKStdAttributeObserver_Validity);
        }
        /// <summary>
        /// Gives Update its switch key. For example, Print3 returns N_TYPE_PRINT3, which Update
        /// writes into sLength. An unobserved attribute returns -1.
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
                // Arrays exist only once SetParameters has run. Unregistered label or help slots
                // still reach ClearObserver with their default values.
                if (ioSDKObservers != null && iObserverHandle != null)
                {
                    for (int i = 0; i < ioSDKObservers.Length; i++)
                    {
                        ClearObserver(ref ioSDKObservers[i], ref iObserverHandle[i]);
                    }
                }
                // Releases the child reference array kept from the last ContainsList update.
                oMenuItem = null;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
            // Outside the try, so base cleanup still runs after a traced exception.
            base.Release();
        }
        public override void Update(int iObserver, object oVarNewValue)
        {
            try
            {
                // There is no null check. A null value makes the string fields empty and validity
                // false, because Convert maps null that way. A null child list throws when its
                // length is read, and that exception is only traced.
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
                            // A non-array value or a non-reference element throws on the cast.
                            // Elements before the failure have already been passed on; later ones
                            // are skipped.
                            oMenuItem = (System.Array)oVarNewValue;
                            int i;
                            for (i = 0; i < oMenuItem.GetLength(0); i++)
                            {
                                // The shared data layer resolves each child with this strip as its
                                // parent.
                                oCDataLayer.NextLevelObjectReference((ISDKDDObjectReference)oMenuItem.GetValue(i), this);
                            }
                        } break;
                    case (int)N_TYPE.N_TYPE_VALIDITY:
                        // Accepts bool, numbers (nonzero is true) or "True"/"False" text. The
                        // change is stored without any notification.
                        bValidity = Convert.ToBoolean(oVarNewValue);
                        break;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }
    }
    #endregion
}
