/*
 * Represents a chart source. It holds emphasis, line colour and line type alongside the inherited
 * label, help and validity, and eight SDK observer slots feed them through Update. Values that
 * arrive for the list or reference slots are passed to the data layer one object reference at a
 * time to build the level below this source, and OnAsyncResult is raised afterwards. The first
 * constructor treats the given object as a sibling, copying its identifier and parent and fixing
 * the style to CHART; the second makes it the parent. SetParameters, SetObserverType and the
 * switch in Update all use the same slot numbering.
 */
using System;
using VelledexCollectionLayer;
using System.Reflection;
using System.Windows.Forms;

using Common;
using Logger;

using RenderingEngine;
using UserInterfaceBase;

using SDKTYPELIBLib;

namespace IxmeMex
{
    #region CESource
    /// <summary>
    /// Wrapping the IDD NativeType Source
    /// </summary>
    public class CESource : CEData
    {
        #region Variable Declaration

        /// <summary>
        /// Emphasis flag from slot 0, converted to bool.
        /// </summary>
        public bool bEmphasis;
        /// <summary>
        /// Line colour from slot 3, stored as text.
        /// </summary>
        public string sLineColor;
        /// <summary>
        /// Line type object from slot 4, kept private to this class.
        /// </summary>
        private ISDKDDLineType ioLineType;
        public string sYAxis;

        #endregion

        #region Constructors

        /// <summary>
        /// Function creates a new instance of CESource.
        /// </summary>
        /// <param name="oDataParent">Parent object of the type CEData</param>
        public CESource(CEData oDataParent)
            : base()
        {

            // Identifier and parent are copied from the given object instead of making it the
            // parent, so the source sits beside it. Observers are always registered by this
            // constructor.
            sIdentifier = oDataParent.sIdentifier;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            oParent = oDataParent.oParent;
            ReadOnly = oDataParent.ReadOnly;
            eType = oDataParent.eType;
            bValidity = oDataParent.bValidity;
            eStyle = enumMenuType.CHART;

            oMenuChildCollection = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();
            SetParameters();
        }

        /// <summary>
        /// Function creates a new instance of CESource.
        /// </summary>
        public CESource(CEData oDataParent, string sIdentifierValue,
                        bool bObserverExists)
            : base()
        {
            // Here the given object becomes the parent, and the style is not set by this
            // constructor.
            sIdentifier = sIdentifierValue;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            oParent = oDataParent;
            ReadOnly = oDataParent.ReadOnly;
            eType = oDataParent.eType;
            bValidity = oDataParent.bValidity;

            oMenuChildCollection = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();
            // When bObserverExists is true, no observers are registered here.
            if (!bObserverExists)
            {
                SetParameters();
            }
        }

        #endregion

        /// <summary>
        /// The function copies style, label, validity and parent from oCDataLayerOld.
        /// </summary>
        /// <param name="oCDataLayerOld">Source object</param>
        public override void Copy(CEData oCDataLayerOld)
        {
            // Copies style, label, validity and parent from another object. The chart fields and
            // observers are not copied.
            this.eStyle = oCDataLayerOld.eStyle;
            this.sLabel = oCDataLayerOld.sLabel;
            this.bValidity = oCDataLayerOld.bValidity;
            this.oParent = oCDataLayerOld.oParent; ;

        }

        #region Parameters & Release & InterfaceFunction
        /// <summary>
        /// Function for Start observers to CESource Variables
        /// </summary>
        public override void SetParameters()
        {

            // The order of registration below differs from the slot order. What matters is that
            // each slot number matches SetObserverType and the case in Update.
            ioSDKObservers = new ISDKObserver[8];
            iObserverHandle = new int[8];
            SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0],
                enumSDKStdAttributeObserver.eSDKSALV_EMPHASIS);

            SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1],
                enumSDKStdAttributeObserver.eSDKSALV_HELP);

            // The label is observed only while unknown, so slot 2 may stay empty; every other slot
            // is always registered.
            if (sLabel == "" || sLabel == null)
            {
                SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2],
                    enumSDKStdAttributeObserver.eSDKSALV_LABEL);
            }
            SetObserver(ref ioSDKObservers[7], ref iObserverHandle[7],
                enumSDKStdAttributeObserver.eSDKSALV_REFERENCE);
            SetObserver(ref ioSDKObservers[6], ref iObserverHandle[6],
                enumSDKStdAttributeObserver.eSDKSALV_INVALID_MENU);
            SetObserver(ref ioSDKObservers[5], ref iObserverHandle[5],
                enumSDKStdAttributeObserver.eSDKSALV_LIST);
            SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3],
                enumSDKStdAttributeObserver.eSDKSALV_LINECOLOR);
            SetObserver(ref ioSDKObservers[4], ref iObserverHandle[4],
                enumSDKStdAttributeObserver.eSDKSALV_LINETYPE);

        }

        /// <summary>
        /// Function to know the Observer type
        /// </summary>
        /// <returns></returns>
        public override int SetObserverType(
                        enumSDKStdAttributeObserver eObserverType)
        {
            // Maps each of the eight observed attributes to its slot number, and any other
            // attribute to -1.
            int iObserverType;

            if (eObserverType ==
                    enumSDKStdAttributeObserver.eSDKSALV_EMPHASIS)
            {
                iObserverType = 0;
            }
            else if (eObserverType ==
                     enumSDKStdAttributeObserver.eSDKSALV_HELP)
            {
                iObserverType = 1;
            }
            else if (eObserverType ==
                     enumSDKStdAttributeObserver.eSDKSALV_LABEL)
            {
                iObserverType = 2;
            }
            else if (eObserverType ==
                     enumSDKStdAttributeObserver.eSDKSALV_LINECOLOR)
            {
                iObserverType = 3;
            }
            else if (eObserverType ==
                     enumSDKStdAttributeObserver.eSDKSALV_LINETYPE)
            {
                iObserverType = 4;
            }
            else if (eObserverType ==
                     enumSDKStdAttributeObserver.eSDKSALV_LIST)
            {
                iObserverType = 5;
            }
            else if (eObserverType ==
                     enumSDKStdAttributeObserver.eSDKSALV_INVALID_MENU)
            {
                iObserverType = 6;
            }
            else if (eObserverType ==
                     enumSDKStdAttributeObserver.eSDKSALV_REFERENCE)
            {
                iObserverType = 7;
            }
            else
            {
                iObserverType = -1;
            }


            return (iObserverType);
        }

        /// <summary>
        /// Function for Release for CESource object 
        /// </summary>
        public override void Release()
        {
            try
            {
                // All eight slots are cleared, with no parent required, unlike menu and page.
                if (ioSDKObservers != null && iObserverHandle != null)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        ClearObserver(ref ioSDKObservers[i],
                                      ref iObserverHandle[i]);
                    }
                }

                // The stored item list is dropped so it is not kept after release.
                oMenuItem = null;
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CESource - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
            // The base release runs even if clearing the observers threw and was logged.
            base.Release();
        }

        /// <summary>
        /// Function to upadte new values of CESource
        /// </summary>
        public override void Update(int iObserver, object oVarNewValue)
        {
            try
            {
                if (oVarNewValue != null)
                {
                    /* ISDKManager ISDKObserver Methods*/
                    switch (iObserver)
                    {
                        case 0:
                            bEmphasis = Convert.ToBoolean(oVarNewValue);
                            break;
                        case 1:
                            sHelp = Convert.ToString(oVarNewValue);
                            break;
                        case 2:
                            sLabel = Convert.ToString(oVarNewValue);
                            break;
                        case 3:
                            sLineColor = Convert.ToString(oVarNewValue);
                            break;
                        case 4:
                            // This is a direct cast, so a value of any other type throws and the
                            // error is logged.
                            ioLineType = (ISDKDDLineType)oVarNewValue;
                            break;
                        case 5:
                            // Each element is cast to an object reference and passed to the data
                            // layer in order. A failing cast stops the loop, is logged and skips
                            // OnAsyncResult.
                            oMenuItem = (Array)oVarNewValue;
                            for (int iCount = 0; iCount < oMenuItem.GetLength(0);
                                    iCount++)
                            {
                                oCDataLayer.NextLevelObjectReference(
                                    (ISDKDDObjectReference)
                                    oMenuItem.GetValue(iCount), this);
                            }
                            OnAsyncResult(0, this,true);
                            break;
                        case 6:
                            // Slot 6, the invalid-menu attribute, sets validity directly, with no
                            // blocked-label check.
                            bValidity = Convert.ToBoolean(oVarNewValue);
                            break;
                        case 7:
                            // A single reference is handled like a one-element list, with the
                            // result raised afterwards.
                            oCDataLayer.NextLevelObjectReference(
                                (ISDKDDObjectReference)oVarNewValue, this);
                            OnAsyncResult(0, this,true);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from any slot are logged and not rethrown to the SDK caller.
                CLog.AddToErrorLog(ex.ToString(), "[CESource - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        #endregion
    }
    #endregion
}
