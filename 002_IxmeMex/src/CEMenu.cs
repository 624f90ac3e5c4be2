/*
 * Represents a menu node from the SDK manager. It subscribes to up to five attribute observers,
 * and each value the SDK pushes back reaches Update with a slot number that selects validity,
 * style, label, child items or status. SetParameters registers observers in fixed array slots, and
 * SetObserverType maps an attribute kind back to the same slot number, so those two methods and
 * the switch in Update must stay in step. A style change asks the shared data layer to build menu
 * objects for this node. An item list containing at least one sub-menu is handed to the data layer
 * to build the next level. Release detaches the observers, empties the temporary collection and,
 * for a blocked label, takes the tree node out of its parent.
 */
using System;
using VelledexCollectionLayer;
using System.Reflection;
using System.Windows.Forms;

using Common;
using Logger;


using UserInterfaceBase;

using SDKTYPELIBLib;

namespace IxmeMex
{
    #region CEMenu
    /// <summary>
    /// Class wrapping the IDD NativeType Menu
    /// </summary>
    public class CEMenu : CEData
    {
        #region Variable Declaration
        /// <summary>
        /// KeyedList to hold the temporary list
        /// </summary>
        public CKeyedList oTempMasterCollection = null;
        /// <summary>
        /// Tree node showing this menu, set through the CETreeNode overload of SetControl. Release
        /// removes it from its parent's node list when the label is blocked.
        /// </summary>
        public CETreeNode oTreeNode = null;
        /// <summary>
        /// Control returned by GetControl and set by SetControl. Release sets it to null once the
        /// menu has a parent.
        /// </summary>
        protected Control oControl = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor function for menu
        /// </summary>
        /// <param name="ioSDKManager"></param>
        /// <param name="sIdentifierValue"></param>
        /// <param name="eAccessType"></param>
        /// <param name="bObserverExists"></param>
        public CEMenu(ISDKManager ioSDKManager, string sIdentifierValue,
                    enumSDKAccessType eAccessType, bool bObserverExists)
                    : base()
        {
            // Top-level constructor that takes manager and access type directly. Style starts as
            // UNKNOWN, so SetParameters, when it runs, also subscribes to the style attribute.
            sIdentifier = sIdentifierValue;
            eAccess = eAccessType;
            eStyle = enumMenuType.UNKNOWN;
            ioISDKManager = ioSDKManager;
            // Each menu owns its own child list, while CDataLayer.Instance() returns the data
            // layer that the menu and page classes here all call into.
            oMenuChildCollection = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();
            // When bObserverExists is true, this constructor registers no SDK observers at all.
            if (!bObserverExists)
            {
                SetParameters();
            }
        }

        /// <summary>
        /// Constructor function for menu
        /// </summary>
        /// <param name="oDataParent"></param>
        /// <param name="sIdentifierValue"></param>
        /// <param name="bObserverExists"></param>
        public CEMenu(CEData oDataParent, string sIdentifierValue, bool bObserverExists)
                         : base()
        {
            // Child constructor: access, manager, read-only flag and type are inherited, and the
            // given object becomes oParent, which lets Release run its cleanup for this menu.
            sIdentifier = sIdentifierValue;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            oParent = oDataParent;
            ReadOnly = oDataParent.ReadOnly;
            eType = oDataParent.eType;

            // With existing observers the parent's style is reused. Otherwise UNKNOWN makes
            // SetParameters subscribe to the style attribute.
            if (bObserverExists)
            {
                eStyle = oDataParent.eStyle;
            }
            else
            {
                eStyle = enumMenuType.UNKNOWN;
            }

            oMenuChildCollection = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();
            if (!bObserverExists)
            {
                SetParameters();
            }
        }
        #endregion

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
        /// Stores only the tree node. GetControl still returns oControl, so this overload does not
        /// change what GetControl gives back.
        /// </summary>
        public void SetControl(CETreeNode oTreeNodeValue)
        {
            oTreeNode = oTreeNodeValue;
        }
        /// <summary>
        /// Copies style, label, validity and parent from another object. Identifier, access,
        /// observers and controls stay as they are.
        /// </summary>
        public override void Copy(CEData oDataOld)
        {
            this.eStyle = oDataOld.eStyle;
            this.sLabel = oDataOld.sLabel;
            this.bValidity = oDataOld.bValidity;
            this.oParent = oDataOld.oParent; ;
        }

        #region Parameters & Release & InterfaceFunction
        /// <summary>
        /// Function for Start observers to CEMenu Variables
        /// </summary>
        public override void SetParameters()
        {

            // ISDKManager
            ioSDKObservers = new ISDKObserver[5];
            // Five slots, one per attribute. The index used for each attribute must equal what
            // SetObserverType returns for it and the matching case in Update.
            iObserverHandle = new int[5];
            SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], enumSDKStdAttributeObserver.eSDKSALV_INVALID_MENU);
            // Style and label are observed only while not yet known, so slots 1 and 2 can stay
            // empty. For example, a menu whose label was set by Copy before SetParameters runs
            // never subscribes to label changes.
            if (eStyle == enumMenuType.UNKNOWN)
            {
                SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.eSDKSALV_STYLE);
            }
            if (sLabel == "" || sLabel == null)
            {
                SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], enumSDKStdAttributeObserver.eSDKSALV_LABEL);
            }
            // Item list and object status are always observed, whatever is already known.
            SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3],
                            enumSDKStdAttributeObserver.eSDKSALV_ITEMS);
            SetObserver(ref ioSDKObservers[4], ref iObserverHandle[4],
                enumSDKStdAttributeObserver.eSDKSALV_OBJECT_STATUS);
        }

        /// <summary>
        /// Function to know the Observer type
        /// </summary>
        /// <returns></returns>
        public override int SetObserverType(
                        enumSDKStdAttributeObserver eObserverType)
        {
            // Maps an attribute kind to the slot index used by SetParameters and Update. Any
            // attribute not observed by a menu gives -1.
            int iObserverType;

            if (eObserverType == enumSDKStdAttributeObserver.eSDKSALV_INVALID_MENU)
            {
                iObserverType = 0;
            }
            else if (eObserverType ==
                     enumSDKStdAttributeObserver.eSDKSALV_STYLE)
            {
                iObserverType = 1;
            }
            else if (eObserverType ==
                     enumSDKStdAttributeObserver.eSDKSALV_LABEL)
            {
                iObserverType = 2;
            }
            else if (eObserverType ==
                     enumSDKStdAttributeObserver.eSDKSALV_ITEMS)
            {
                iObserverType = 3;
            }
            else if (eObserverType ==
                     enumSDKStdAttributeObserver.eSDKSALV_OBJECT_STATUS)
            {
                iObserverType = 4;
            }
            else
            {
                iObserverType = -1;
            }


            return (iObserverType);
        }

        /// <summary>
        /// Function for Release for CEMenu object 
        /// </summary>
        public override void Release()
        {
            try
            {
                // All cleanup is skipped when oParent is null, so observers, collection and
                // control then stay in place.
                if (oParent != null)
                {
                    if (ioSDKObservers != null && iObserverHandle != null)
                    {
                        // All five slots go to ClearObserver, including slots 1 and 2 that
                        // SetParameters may have left unset.
                        for (int i = 0; i < 5; i++)
                        {
                            ClearObserver(ref ioSDKObservers[i],
                                          ref iObserverHandle[i]);
                        }
                    }

                    if (oTempMasterCollection != null && oTempMasterCollection.Count > -1)
                    {
                        oTempMasterCollection.Clear();
                    }
                    try
                    {
                        // The label is looked up in Global.blockedLabels wrapped in colons; for
                        // example, label "Setup" matches when the list contains ":Setup:". Any
                        // exception while removing the node, such as a missing node or parent, is
                        // ignored so the remaining cleanup still runs.
                        if (Global.blockedLabels.IndexOf(":" + this.sLabel + ":", 0) >= 0)
                        {
                            this.oTreeNode.Parent.Nodes.Remove(this.oTreeNode);
                        }
                    }
                    catch (Exception ex) { }

                    oTempMasterCollection = null;
                    oControl = null;
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEMenu - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }

        }

        /// <summary>
        /// Function to upadte new values of CEMenu
        /// </summary>
        public override void Update(int iObserver, object oVarNewValue)
        {
            try
            {

                // Null values are ignored, so a null from the SDK never resets a field.
                if (oVarNewValue != null)
                {
                    /* ISDKManager ISDKObserver Methods*/
                    switch (iObserver)
                    {
                        // Slot 0, the invalid-menu attribute, feeds bValidity directly.
                        case 0:
                            bValidity = Convert.ToBoolean(oVarNewValue);
                            break;
                        case 1:
                            // An empty style string maps to UNKNOWN. Any other text must match an
                            // enumMenuType name, or Enum.Parse throws; the error is then logged,
                            // the style stays as it was and CreateMenuObjects is not called.
                            if (Convert.ToString(oVarNewValue) != String.Empty)
                            {
                                eStyle = (enumMenuType)Enum.Parse(
                                        typeof(enumMenuType),
                                        Convert.ToString(oVarNewValue));
                            }
                            else
                            {
                                eStyle = enumMenuType.UNKNOWN;
                            }

                            // The style is assigned first so the data layer builds menu objects
                            // with the new style.
                            oCDataLayer.CreateMenuObjects(this);
                            break;
                        case 2:
                            // The label is trimmed before the blocked-list check, so " Setup "
                            // still matches ":Setup:". A blocked label marks the menu invalid and
                            // releases it, and OnAsyncResult is raised in both cases.
                            sLabel = Convert.ToString(oVarNewValue).Trim();
                            if (Global.blockedLabels.IndexOf(":" + this.sLabel + ":", 0) >= 0)
                            {
                                this.bValidity = false;
                                this.Release();
                            }
                            OnAsyncResult(0, this, true);
                            break;
                        case 3:
                            // Set when the item list contains at least one sub-menu entry.
                            bool isTreeSubmenu = false;
                            // Items arrive as a two-dimensional array, where column 2 of each row
                            // holds the item type as a number converted to enumSDKDDMenuItemType.
                            oMenuItem = (Array)oVarNewValue;
                            // The scan stops at the first sub-menu entry. Only then does the whole
                            // list go to the data layer, so a list of plain items builds no next
                            // level.
                            for (int iCount = 0; iCount < oMenuItem.GetLength(0); iCount++)
                            {
                                enumSDKDDMenuItemType eItemType = (enumSDKDDMenuItemType)Enum.ToObject(typeof(enumSDKDDMenuItemType), oMenuItem.GetValue(iCount, 2));
                                if (eItemType == enumSDKDDMenuItemType.eSDKDDMI_MENU)
                                {
                                    isTreeSubmenu = true;
                                    break;
                                }
                            }
                            if (isTreeSubmenu == true)
                            {
                                oCDataLayer.NextLevelMenuItems(oMenuItem, this);
                            }
                            break;
                        case 4:
                            // Slot 4 converts the raw value to the observer status enum, whose
                            // values come from the SDK library.
                            eStatus = (enumSDKObserverStatusType)Enum.ToObject(
                                typeof(enumSDKObserverStatusType), oVarNewValue);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from conversion or data-layer calls are logged and not rethrown, so the
                // SDK callback never receives them.
                CLog.AddToErrorLog(ex.ToString(), "[CEMenu - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }

        }

        #endregion
    }
    #endregion
}
