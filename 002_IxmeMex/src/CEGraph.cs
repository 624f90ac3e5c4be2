/*
 * Represents a graph element: it observes up to nine attributes of one identifier and stores the
 * text values (label, help, height, width, length, cycle time) as strings. SetParameters registers
 * the observers in fixed slots, SetObserverType maps each observer kind back to its slot, and
 * Update switches on that slot, so the three must agree. Member and owner updates pass SDK object
 * references to CDataLayer.NextLevelObjectReference with the graph as their parent. Validity and
 * owner updates then raise OnAsyncResult. Release clears every slot and drops the member array.
 */
namespace IxmeMex
{
    using System;
    using VelledexCollectionLayer;
    using System.Reflection;
    using Common;
    using IxmeMex;
    using SDKTYPELIBLib;
    using static Logger.CLog;
    using System.Windows.Forms;

    /******************************CEGraph *************************************/
    public class CEGraph : CEData
    {
        #region Members
        public string sType;

        /// <summary>
        /// Height, cycle time, width and length are kept as the raw strings Update receives,
        /// without any parsing.
        /// </summary>
        public string sHeight;

        public string sCycleTime;

        public string sWidth;

        public string sLength;

        public string sMin;

        public string sMax;
        #endregion

        #region Constructor
        public CEGraph(CEData oDataParent, string sIdentifierValue)
        {
            // The identifier is passed in separately rather than copied from the node, and the
            // given node itself becomes the parent. Style is fixed to GRAPH and validity starts
            // true.
            sIdentifier = sIdentifierValue;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            eStyle = enumMenuType.GRAPH;
            oParent = oDataParent;
            bValidity = true;
            oMenuChildCollection = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();
            SetParameters();
        }
        #endregion

        #region Copy Constructor
        /// <summary>
        /// Copy Constructor
        /// Copies the data from the existing object to the new instance
        /// </summary>
        /// <param name="oCDataLayerOld"></param>
        public override void Copy(CEData oCDataLayerOld)
        {
            // Only style, label, validity and parent are copied; size, cycle time and member data
            // are not carried over.
            eStyle = oCDataLayerOld.eStyle;
            sLabel = oCDataLayerOld.sLabel;
            bValidity = oCDataLayerOld.bValidity;
            oParent = oCDataLayerOld.oParent;
        }
        #endregion

        public override void SetParameters()
        {
            // Slots are 0 label, 1 help, 2 height, 3 width, 4 length, 5 cycle time, 6 members, 7
            // validity and 8 owner, matching SetObserverType and Update.
            ioSDKObservers = new ISDKObserver[9];
            iObserverHandle = new int[9];
            // Help and label are observed only while they are empty or null, so slots 1 and 0 can
            // stay unset.
            if (sHelp == "" || sHelp == null)
            {
                SetObserver(
                    ref this.ioSDKObservers[1],
                    ref this.iObserverHandle[1],
                    enumSDKStdAttributeObserver.sdkObsrvHelpText
                );
            }
            if (sLabel == "" || sLabel == null)
            {
                SetObserver(
                    ref this.ioSDKObservers[0],
                    ref this.iObserverHandle[0],
                    enumSDKStdAttributeObserver.sdkObsrvLabel
                );
            }
            SetObserver(
                ref this.ioSDKObservers[7],
                ref this.iObserverHandle[7],
                enumSDKStdAttributeObserver.sdkObsrvValidity
            );
            SetObserver(
                ref this.ioSDKObservers[2],
                ref this.iObserverHandle[2],
                enumSDKStdAttributeObserver.sdkObsrvHeight
            );
            SetObserver(
                ref this.ioSDKObservers[3],
                ref this.iObserverHandle[3],
                enumSDKStdAttributeObserver.sdkObsrvWidth
            );
            SetObserver(
                ref this.ioSDKObservers[4],
                ref this.iObserverHandle[4],
                enumSDKStdAttributeObserver.sdkObsrvLength
            );
            SetObserver(
                ref this.ioSDKObservers[5],
                ref this.iObserverHandle[5],
                enumSDKStdAttributeObserver.sdkObsrvCycleTime
            );
            SetObserver(
                ref this.ioSDKObservers[6],
                ref this.iObserverHandle[6],
                enumSDKStdAttributeObserver.sdkObsrvMembers
            );
            SetObserver(
                ref this.ioSDKObservers[8],
                ref this.iObserverHandle[8],
                enumSDKStdAttributeObserver.sdkObsrvOwner
            );
        }

        public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
        {
            int iObserver;

            if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvLabel)
            {
                iObserver = 0;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvHelpText)
            {
                iObserver = 1;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvHeight)
            {
                iObserver = 2;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvWidth)
            {
                iObserver = 3;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvLength)
            {
                iObserver = 4;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvCycleTime)
            {
                iObserver = 5;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvMembers)
            {
                iObserver = 6;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvValidity)
            {
                iObserver = 7;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvOwner)
            {
                iObserver = 8;
            }
            else
            {
                // Any other kind yields -1, which no case in Update handles.
                iObserver = -1;
            }
            return iObserver;
        }

        public override void Release()
        {
            try
            {
                if (ioSDKObservers != null && iObserverHandle != null)
                {
                    // The bound 9 must match the array size in SetParameters; unset slots are
                    // passed to ClearObserver as well.
                    for (
                        int loop = 0;
                        loop < 9;
                        loop++
                    )
                    {
                        ClearObserver(ref ioSDKObservers[loop], ref iObserverHandle[loop]);
                    }
                }
                oMenuItem = null;
            }
            catch (Exception ex)
            {
                AddToErrorLog(
                    ex.ToString(),
                    "[CEGraph - " + MethodBase.GetCurrentMethod().Name + "] : "
                );
            }
        }

        public override void Update(int iObserver, Object oVarNewValue)
        {
            try
            {
                // A null value is ignored in every slot, so the field keeps its previous text.
                if (oVarNewValue != null)
                {
                    switch (iObserver)
                    {
                        case 0:
                            sLabel = Convert.ToString(oVarNewValue);
                            break;
                        case 1:
                            sHelp = Convert.ToString(oVarNewValue);
                            break;
                        case 2:
                            sHeight = Convert.ToString(oVarNewValue);
                            break;
                        case 3:
                            sWidth = Convert.ToString(oVarNewValue);
                            break;
                        case 4:
                            sLength = Convert.ToString(oVarNewValue);
                            break;
                        case 5:
                            sCycleTime = Convert.ToString(oVarNewValue);
                            break;
                        case 6:
                            // Each element must implement ISDKDDObjectReference. The first one
                            // that does not throws InvalidCastException, the catch logs it, and
                            // the remaining members are not passed on.
                            oMenuItem = (Array)oVarNewValue;
                            for (int loop = 0; loop < oMenuItem.GetLength(0); loop++)
                            {
                                oCDataLayer.NextLevelObjectReference(
                                    (ISDKDDObjectReference)oMenuItem.GetValue(loop),
                                    this
                                );
                            }

                            break;
                        case 7:
                            // Convert.ToBoolean accepts a bool, a number or a "True"/"False"
                            // string. Anything else throws into the catch, and OnAsyncResult is
                            // then skipped.
                            bValidity = Convert.ToBoolean(oVarNewValue);
                            OnAsyncResult(0, this, true);
                            break;
                        case 8:
                            // The owner arrives as a single reference rather than an array. It is
                            // resolved like a member before the result is raised.
                            oCDataLayer.NextLevelObjectReference(
                                (ISDKDDObjectReference)oVarNewValue,
                                this
                            );
                            OnAsyncResult(0, this, true);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the class and method name as prefix, and the update is
                // abandoned.
                AddToErrorLog(
                    ex.ToString(),
                    "[CEGraph - " + MethodBase.GetCurrentMethod().Name + "] : "
                );
            }
        }


    }
}
