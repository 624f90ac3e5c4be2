using System;
using System.Reflection;
using System.Windows.Forms;

using Common;
using Logger;
using RenderingEngine;
using SDKTYPELIBLib;

namespace IxmeMex
{
    #region CDataLayer
    /// <summary>
    /// The factory the data objects call when the SDK reports an item's style, type or children:
    /// it creates the wrapper that matches, hangs it under its parent and builds its control in the
    /// parent's control. One instance per process.
    /// </summary>
    public class CDataLayer
    {
        #region Variable Declaration
        private static CDataLayer oInstance = null;
        private static readonly object oLock = new object();
        /// <summary>Width of the data column in percent of the available width.</summary>
        public static float maxWidth = 100;
        /// <summary>Width in percent that the data column gains on a large display (dRatio 100 and over).</summary>
        public static float minWidth = 0;
        #endregion

        #region Constructors
        private CDataLayer()
        {
        }

        /// <summary>
        /// Gives the one instance, creating it on first use.
        /// </summary>
        public static CDataLayer Instance()
        {
            lock (oLock)
            {
                if (oInstance == null)
                {
                    oInstance = new CDataLayer();
                }
                return oInstance;
            }
        }
        #endregion

        #region Menus
        /// <summary>
        /// Materialises a menu object once its style is known. The root menu of the GUI goes into
        /// the module's master collection and the tree is shown; a style of a sub-item replaces the
        /// generic menu under its parent by the wrapper of that style.
        /// </summary>
        public void CreateMenuObjects(CEData oData)
        {
            try
            {
                if (oData == null)
                {
                    return;
                }
                if (oData.oParent == null)
                {
                    CreateRootMenu(oData);
                    return;
                }
                // Only a generic menu is turned into another wrapper; a page, group, window or
                // dialog whose style is reported again stays as it is.
                if (!(oData is CEMenu))
                {
                    return;
                }
                CEData oParentData = oData.oParent;
                CETreeNode oParentNode = GetTreeNode(oParentData);
                switch (oData.eStyle)
                {
                    case enumMenuType.MENU:
                        if (oParentNode != null)
                        {
                            AddTreeNode((CEMenu)oData, oParentNode);
                        }
                        break;
                    case enumMenuType.WINDOW:
                        {
                            // A window in the tree waits for its selection before it builds its
                            // items; any other window opens from a button.
                            CEWindow oWindow = new CEWindow(oData, false);
                            oWindow.sLabel = oData.sLabel;
                            ReplaceChild(oData, oWindow);
                            if (oParentNode != null)
                            {
                                CETreeNode oNode = new CETreeNode(oWindow);
                                oWindow.SetControl(oNode);
                                oParentNode.AddChilds(oNode);
                            }
                            else if (!(oParentData is CEImage))
                            {
                                new CEButtonCtrl(oWindow);
                            }
                            break;
                        }
                    case enumMenuType.DIALOG:
                        {
                            CEDialog oDialog = new CEDialog(oData, false);
                            oDialog.sLabel = oData.sLabel;
                            ReplaceChild(oData, oDialog);
                            // Under an image the picture itself opens the dialog.
                            if (!(oParentData is CEImage))
                            {
                                new CEButtonCtrl(oDialog);
                            }
                            break;
                        }
                    case enumMenuType.PAGE:
                        {
                            CEPage oPage = new CEPage(oData, false);
                            oPage.sLabel = oData.sLabel;
                            ReplaceChild(oData, oPage);
                            oPage.SetControl(new CETabPages(oPage));
                            break;
                        }
                    case enumMenuType.GROUP:
                        {
                            CEGroup oGroup = new CEGroup(oData, false);
                            oGroup.sLabel = oData.sLabel;
                            ReplaceChild(oData, oGroup);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CDataLayer - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// The root menu of the GUI (it carries the master collection) is stored under its
        /// identifier and the tree is shown; a root menu built for a method's menu display opens
        /// as a dialog window.
        /// </summary>
        private void CreateRootMenu(CEData oData)
        {
            CEMenu oRoot = oData as CEMenu;
            if (oRoot == null)
            {
                return;
            }
            if (oRoot.oTempMasterCollection != null)
            {
                oRoot.oTempMasterCollection.AddIfNew(oRoot.sIdentifier, oRoot);
                if (CEData.ioDataLayer != null)
                {
                    CEData.ioDataLayer.DisplayMenusInTreeView();
                }
            }
            else if (Global.isMenuDisplay)
            {
                CEData oShown;
                if (oRoot.eStyle == enumMenuType.DIALOG)
                {
                    oShown = new CEDialog(oRoot, false);
                }
                else
                {
                    oShown = new CEWindow(oRoot, true);
                }
                oShown.sLabel = oRoot.sLabel;
                ReplaceChild(oRoot, oShown);
                OpenWindow(oShown, false);
            }
        }

        /// <summary>
        /// Opens a window or dialog in its own form and builds its items there.
        /// </summary>
        public void OpenWindow(CEData oData, bool bModal)
        {
            CEDialogCtrl oDialogCtrl = new CEDialogCtrl(oData, bModal);
            if (oData is CEDialog)
            {
                ((CEDialog)oData).SetControl(oDialogCtrl);
            }
            else if (oData is CEWindow)
            {
                ((CEWindow)oData).SetControl(oDialogCtrl);
            }
            if (oData.oMenuItem != null)
            {
                NextLevelMenuItems(oData.oMenuItem, oData);
            }
        }

        /// <summary>
        /// Creates the child elements of a menu item list under oParentData. Each row holds the
        /// item's name (column 0), its qualifiers (column 1) and its kind (column 2). The children's
        /// constructors build their controls in the parent's control.
        /// </summary>
        public void NextLevelMenuItems(Array oItems, CEData oParentData)
        {
            try
            {
                if (oItems == null || oParentData == null || oItems.Rank != 2)
                {
                    return;
                }
                // A window or dialog builds its items only once it is on screen (selected in the
                // tree or opened in its own form).
                if ((oParentData is CEDialog || oParentData is CEWindow) && oParentData.GetControl() == null)
                {
                    return;
                }
                for (int iRow = 0; iRow < oItems.GetLength(0); iRow++)
                {
                    try
                    {
                        string sName = Convert.ToString(oItems.GetValue(iRow, 0));
                        object oQualifiers = oItems.GetLength(1) > 2 ? oItems.GetValue(iRow, 1) : null;
                        enumSDKDDMenuItemType eItemType = (enumSDKDDMenuItemType)Enum.ToObject(
                            typeof(enumSDKDDMenuItemType), oItems.GetValue(iRow, 2));
                        CreateMenuItem(eItemType, sName, oQualifiers, oParentData, iRow);
                    }
                    catch (Exception ex)
                    {
                        CLog.AddToErrorLog(ex.ToString(), "[CDataLayer - " + MethodBase.GetCurrentMethod().Name + "] : ");
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CDataLayer - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// Creates one menu element by its item kind and registers it with its parent.
        /// </summary>
        private void CreateMenuItem(enumSDKDDMenuItemType eItemType, string sName, object oQualifiers,
                                    CEData oParentData, int iRow)
        {
            string sKey = sName;
            // A menu that is not on screen only builds its sub-menus (for the tree); its other
            // items are built when it is selected.
            if (eItemType != enumSDKDDMenuItemType.eSDKDDMI_MENU && oParentData is CEMenu && oParentData.GetControl() == null)
            {
                return;
            }
            // The same text or break may stand more than once in a list, so its key carries the row.
            if (eItemType == enumSDKDDMenuItemType.eSDKDDMI_STATICTEXT)
            {
                sKey = sName + "$" + iRow;
            }
            else if (eItemType == enumSDKDDMenuItemType.eSDKDDMI_ROWBREAK || eItemType == enumSDKDDMenuItemType.eSDKDDMI_SEPARATOR)
            {
                sKey = Default.ROWBREAK + "$" + iRow;
            }
            else if (eItemType == enumSDKDDMenuItemType.eSDKDDMI_COLUMNBREAK)
            {
                sKey = Default.COLUMNBREAK + "$" + iRow;
            }
            // An item that is already there keeps its object (and its control).
            if (oParentData.oMenuChildCollection != null && oParentData.oMenuChildCollection.ContainsKey(sKey))
            {
                return;
            }
            CEData oChild = null;
            switch (eItemType)
            {
                case enumSDKDDMenuItemType.eSDKDDMI_MENU:
                    {
                        // Reserve the place first: the style may come back before the constructor
                        // returns, and the wrapper of that style then takes this place.
                        oParentData.AddChild(sKey, null);
                        oChild = new CEMenu(oParentData, sName, false);
                        if (oParentData.oMenuChildCollection.GetValue(sKey) == null)
                        {
                            oParentData.ModifyChild(sKey, oChild);
                        }
                        return;
                    }
                case enumSDKDDMenuItemType.eSDKDDMI_VARIABLE:
                    {
                        oParentData.AddChild(sKey, null);
                        CEVariable oVariable = new CEVariable(oParentData, sName);
                        if (oQualifiers != null)
                        {
                            oVariable.eSDKDDMenuItemQualifiers = (enumSDKDDMenuItemQualifiers)Enum.ToObject(
                                typeof(enumSDKDDMenuItemQualifiers), Convert.ToInt32(oQualifiers));
                        }
                        if (oParentData.oMenuChildCollection.GetValue(sKey) == null)
                        {
                            oParentData.ModifyChild(sKey, oVariable);
                        }
                        return;
                    }
                case enumSDKDDMenuItemType.eSDKDDMI_METHOD:
                    oChild = new CEMethods(oParentData, sName);
                    break;
                case enumSDKDDMenuItemType.eSDKDDMI_IMAGE:
                    oChild = new CEImage(oParentData, sName);
                    break;
                case enumSDKDDMenuItemType.eSDKDDMI_CHART:
                    oChild = new CEChart(oParentData, sName);
                    break;
                case enumSDKDDMenuItemType.eSDKDDMI_GRAPH:
                    oChild = new CEGraph(oParentData, sName);
                    break;
                case enumSDKDDMenuItemType.eSDKDDMI_GRID:
                    oChild = new CEGrid(oParentData, sName);
                    break;
                case enumSDKDDMenuItemType.eSDKDDMI_STATICTEXT:
                    oChild = new CEStaticText(oParentData, sName, sKey);
                    break;
                case enumSDKDDMenuItemType.eSDKDDMI_ROWBREAK:
                case enumSDKDDMenuItemType.eSDKDDMI_SEPARATOR:
                    oChild = new CESeparator(oParentData, sKey, Default.ROWBREAK);
                    break;
                case enumSDKDDMenuItemType.eSDKDDMI_COLUMNBREAK:
                    oChild = new CESeparator(oParentData, sKey, Default.COLUMNBREAK);
                    break;
            }
            if (oChild != null)
            {
                oParentData.AddChild(sKey, oChild);
            }
        }

        /// <summary>
        /// Puts oNew in the place oOld holds in its parent's child list (or adds it there) and
        /// detaches oOld from the SDK.
        /// </summary>
        private static void ReplaceChild(CEData oOld, CEData oNew)
        {
            CEData oParentData = oNew.oParent;
            if (oParentData != null)
            {
                if (!oParentData.ModifyChild(oOld.sIdentifier, oNew))
                {
                    oParentData.AddChild(oNew.sIdentifier, oNew);
                }
            }
            // The generic object has handed its item over; its observers go.
            if (oOld.ioSDKObservers != null && oOld.iObserverHandle != null)
            {
                for (int i = 0; i < oOld.ioSDKObservers.Length; i++)
                {
                    oOld.ClearIndividualObserver(i);
                }
            }
        }

        /// <summary>
        /// The tree node of a menu shown in the tree, or null.
        /// </summary>
        private static CETreeNode GetTreeNode(CEData oData)
        {
            if (oData is CEMenu)
            {
                return ((CEMenu)oData).oTreeNode;
            }
            return null;
        }

        /// <summary>
        /// Gives a sub-menu its tree node under its parent's node.
        /// </summary>
        private static void AddTreeNode(CEMenu oMenu, CETreeNode oParentNode)
        {
            if (oMenu.oTreeNode == null)
            {
                CETreeNode oNode = new CETreeNode(oMenu);
                oMenu.SetControl(oNode);
            }
            oParentNode.AddChilds(oMenu.oTreeNode);
        }
        #endregion

        #region Object references
        /// <summary>
        /// Creates the object a reference names (a member of a chart, source, graph, grid or
        /// waveform, or an image's link) under oParentData, by the reference's kind.
        /// </summary>
        public void NextLevelObjectReference(ISDKDDObjectReference oReference, CEData oParentData)
        {
            try
            {
                if (oReference == null || oParentData == null)
                {
                    return;
                }
                string sName = oReference.Name;
                string sType = Convert.ToString(oReference.Type);
                if (oParentData.oMenuChildCollection != null && oParentData.oMenuChildCollection.ContainsKey(sName))
                {
                    return;
                }
                CEData oChild = null;
                switch (sType)
                {
                    case "sdkOTVariable":
                        if (oParentData is CEWaveForm_XY)
                        {
                            oChild = new CEVariableWaveForm_XY(oParentData, sName);
                        }
                        else
                        {
                            oParentData.AddChild(sName, null);
                            oChild = new CEVariable(oParentData, sName);
                            if (oParentData.oMenuChildCollection.GetValue(sName) != null)
                            {
                                return;
                            }
                            oParentData.ModifyChild(sName, oChild);
                            return;
                        }
                        break;
                    case "sdkOTSource":
                        oChild = new CESource(oParentData, sName, false);
                        break;
                    case "sdkOTAxis":
                        oChild = new CEAxis(oParentData, sName, false);
                        break;
                    case "sdkOTWaveForm":
                        oChild = new CEWaveForm(oParentData, sName, false);
                        break;
                    case "sdkOTMethod":
                        oChild = new CEMethods(oParentData, sName);
                        break;
                    case "sdkOTMenu":
                        oChild = new CEMenu(oParentData, sName, false);
                        break;
                    case "sdkOTChart":
                        oChild = new CEChart(oParentData, sName);
                        break;
                    case "sdkOTGraph":
                        oChild = new CEGraph(oParentData, sName);
                        break;
                    case "sdkOTImage":
                        oChild = new CEImage(oParentData, sName);
                        break;
                }
                if (oChild != null)
                {
                    oParentData.AddChild(sName, oChild);
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CDataLayer - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// Replaces a chart by the wrapper of its chart type.
        /// </summary>
        public void CreateChartObjects(enumSDKDDChartType eChartType, CEData oChart)
        {
            try
            {
                CEData oNew = null;
                switch (eChartType)
                {
                    case enumSDKDDChartType.eSDKDDChartGauge:
                        oNew = new CEChartGauge(oChart);
                        break;
                    case enumSDKDDChartType.eSDKDDChartStrip:
                    case enumSDKDDChartType.eSDKDDChartSweep:
                    case enumSDKDDChartType.eSDKDDChartScope:
                        oNew = new CEChartStrip(oChart);
                        break;
                    case enumSDKDDChartType.eSDKDDChartVerticalBar:
                        oNew = new CEChart_vBar(oChart);
                        break;
                    case enumSDKDDChartType.eSDKDDChartHorizontalBar:
                        oNew = new CEChart_hBar(oChart);
                        break;
                }
                if (oNew != null)
                {
                    ReplaceChild(oChart, oNew);
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CDataLayer - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// Replaces a waveform by the wrapper of its waveform type.
        /// </summary>
        public void CreateWaveFormObjects(enumSDKDDWaveFormType eWaveFormType, CEData oWaveForm)
        {
            try
            {
                if (eWaveFormType == enumSDKDDWaveFormType.eSDKDDWaveFormXY)
                {
                    // Built under the graph as the generic waveform was, with no style, as a
                    // chart's sources are: the graph's one control draws it, so its points stretch
                    // no layout cell (the one-argument form would lay it out as a graph).
                    ReplaceChild(oWaveForm, new CEWaveForm_XY(oWaveForm.oParent, oWaveForm.sIdentifier, false));
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CDataLayer - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// Replaces a generic variable by the class of its reported type; that class builds the
        /// control (text box, combo box, check or list box, date/time, chart or grid cell).
        /// </summary>
        public void CreateVariableObjects(enumSDKVariableType eVariableType, CEData oVariable)
        {
            try
            {
                // A variable without parent only carries a control for its children.
                if (oVariable == null || oVariable.oParent == null)
                {
                    return;
                }
                CEData oParentData = oVariable.oParent;
                CEData oNew = null;
                if (oParentData is CEGrid)
                {
                    oNew = new CEVariableGrid(oParentData, oVariable.sIdentifier);
                }
                else if (oParentData is CESource && oParentData.oParent is CEChartGauge)
                {
                    oNew = new CEVariableChart(oParentData, oVariable.sIdentifier);
                }
                else if (oParentData is CESource && oParentData.oParent is CEChartStrip)
                {
                    oNew = new CEVariableStripChart(oParentData, oVariable.sIdentifier);
                }
                else if (oParentData is CESource && oParentData.oParent is CEChart_hBar)
                {
                    oNew = new CEVariable_hBarChart(oParentData, oVariable.sIdentifier);
                }
                else if (oParentData is CESource && oParentData.oParent is CEChart_vBar)
                {
                    oNew = new CEVariable_vBarChart(oParentData, oVariable.sIdentifier);
                }
                else
                {
                    switch (eVariableType)
                    {
                        case enumSDKVariableType.SDKVTYPE_FLOAT:
                        case enumSDKVariableType.SDKVTYPE_DOUBLE:
                        case enumSDKVariableType.SDKVTYPE_SEG_FLOAT:
                            oNew = new CEVariableFloats(oVariable);
                            break;
                        case enumSDKVariableType.SDKVTYPE_INTEGER8:
                        case enumSDKVariableType.SDKVTYPE_INTEGER16:
                        case enumSDKVariableType.SDKVTYPE_INTEGER32:
                        case enumSDKVariableType.SDKVTYPE_INTEGER64:
                        case enumSDKVariableType.SDKVTYPE_UINTEGER8:
                        case enumSDKVariableType.SDKVTYPE_UINTEGER16:
                        case enumSDKVariableType.SDKVTYPE_UINTEGER32:
                        case enumSDKVariableType.SDKVTYPE_UINTEGER64:
                        case enumSDKVariableType.SDKVTYPE_BOOLEAN:
                            oNew = new CEVariableIntegers(oVariable);
                            break;
                        case enumSDKVariableType.SDKVTYPE_ENUM_U8:
                        case enumSDKVariableType.SDKVTYPE_ENUM_U16:
                        case enumSDKVariableType.SDKVTYPE_ENUM_U32:
                        case enumSDKVariableType.SDKVTYPE_ENUM_BIT:
                            oNew = new CEVariableEnums(oVariable);
                            break;
                        case enumSDKVariableType.SDKVTYPE_BITENUM8:
                        case enumSDKVariableType.SDKVTYPE_BITENUM16:
                        case enumSDKVariableType.SDKVTYPE_BITENUM32:
                        case enumSDKVariableType.SDKVTYPE_BITENUM64:
                            oNew = new CEVariableBitEnum(oVariable);
                            break;
                        case enumSDKVariableType.SDKVTYPE_DATE:
                        case enumSDKVariableType.SDKVTYPE_TIME:
                        case enumSDKVariableType.SDKVTYPE_TIME_VALUE:
                        case enumSDKVariableType.SDKVTYPE_DDTIME:
                        case enumSDKVariableType.enumSDKVariableTypeDURATION:
                            oNew = new CEVariableDateTime(oVariable);
                            break;
                        case enumSDKVariableType.SDKVTYPE_INDEX:
                            oNew = new CEVariableIndex(oVariable);
                            break;
                        case enumSDKVariableType.SDKVTYPE_ASCII:
                            oNew = new CEVariableAscii(oVariable);
                            break;
                        case enumSDKVariableType.SDKVTYPE_PACKED_ASCII:
                            oNew = new CEVariablePackedAscii(oVariable);
                            break;
                        case enumSDKVariableType.SDKVTYPE_STRING_60:
                        case enumSDKVariableType.SDKVTYPE_STRING_80:
                        case enumSDKVariableType.SDKVTYPE_PASSWORD:
                        case enumSDKVariableType.SDKVTYPE_EUC:
                        case enumSDKVariableType.enumSDKEuc2:
                        case enumSDKVariableType.enumSDKEucString:
                        case enumSDKVariableType.enumSDKUnicodeString:
                        case enumSDKVariableType.enumSDKAnsiString:
                        case enumSDKVariableType.enumSDKAnsiStringMix:
                            oNew = new CEVariableStrings(oVariable);
                            break;
                    }
                }
                if (oNew != null)
                {
                    ReplaceChild(oVariable, oNew);
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CDataLayer - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        #endregion

        #region Refresh
        /// <summary>
        /// Called by the last child of a group once it has reported: lays the group's static texts
        /// out again now that every sibling has its place.
        /// </summary>
        public static void RefreshStaticCtrl(CEData oLastChild)
        {
            try
            {
                CEData oGroup = oLastChild.oParent;
                Control oGroupCtrl = oGroup == null ? null : oGroup.GetControl();
                if (oGroupCtrl == null || oGroup.oMenuChildCollection == null)
                {
                    return;
                }
                for (int i = 0; i < oGroup.oMenuChildCollection.Count; i++)
                {
                    CEStaticText oStatic = oGroup.oMenuChildCollection[i] as CEStaticText;
                    if (oStatic == null || oStatic.GetControl() == null)
                    {
                        continue;
                    }
                    CRenderObject oLayout = new CRenderControls(oGroupCtrl.Size).InitCreateControls(oStatic);
                    if (oLayout != null)
                    {
                        oStatic.GetControl().Size = new System.Drawing.Size(oLayout.Size.Width, oLayout.Size.Height);
                        oStatic.GetControl().Location = new System.Drawing.Point(oLayout.Position.X, oLayout.Position.Y);
                    }
                }
                oGroupCtrl.Invalidate();
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CDataLayer - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        #endregion
    }
    #endregion
}
