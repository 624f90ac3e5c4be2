/*
 * Defines data-layer nodes that mirror SDK items for waveform graphs and windows, each driven by
 * attribute observers. Every node follows the same cycle. SetParameters sizes the ioSDKObservers
 * and iObserverHandle arrays and registers one observer per attribute slot, and SetObserverType
 * maps an attribute kind to that slot index. Update receives a changed value by slot index and
 * either stores it or hands it to the CDataLayer singleton, and Release clears the slots again.
 * Constructors copy access, manager, validity and related settings from a CEData source before
 * SetParameters runs. Updates that complete a node call OnAsyncResult, and CEWindow also uses
 * Global.blockedLabels and Global.isMenuDisplay to drop or show windows.
 */
using System;
using VelledexCollectionLayer;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Data;
using SDKTYPELIBLib;
using System.ComponentModel;
using System.Windows.Forms; 
using System.Windows;
using System.Xml.Serialization;
using UserInterfaceBase;
using SydaTec;
using SydaTec.DDSDK1Manager;
using Logger;
using IxmeMex.Controls;
using Common;
using RenderingEngine;

namespace IxmeMex
{
	#region Interface - IDataLayer
    /// <summary>
    /// Declared hidden from COM but with a fixed GUID; DisplayMenusInTreeView is its only member.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.Runtime.InteropServices.GuidAttribute("654A6617-696B-4ae3-9914-F1DE0867371B")]
    public interface IDataLayer
    {
        void DisplayMenusInTreeView();
    }
	#endregion

	#region Enums
    /// <summary>
    /// Severity of a tooltip icon, numbered from 0 for no icon up to 3 for an error.
    /// </summary>
    public enum ToolTipIconKind : int
    {
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
    }

    /// <summary>
    /// Kinds of menu node. CEWindow.Update turns the Style text into a member with Enum.Parse, so
    /// the text must match a member name or its numeric value. UNKNOWN marks a style not known yet
    /// and makes CEWindow observe the Style attribute.
    /// </summary>
    public enum enumMenuType : int
    {
        UNKNOWN = -1,
        MENU = 0,
        PAGE = 1,
        WINDOW = 2,
        DIALOG = 3,
        GROUP = 4,
        VARIABLE = 5,
        IMAGE = 6,
        CHART = 7,
        METHOD = 8,
        STATICTXT = 9,
        SEPERATOR = 10,
        GRID = 11,
        GRAPH = 12,
        UP_DOWN_MENU = 13,
    }
	#endregion

    #region Class - CEWaveForm
    /// <summary>
    /// Node for a waveform whose concrete kind is not known yet; it watches the class and
    /// waveform-type attributes, and once the type arrives it asks CDataLayer to build the matching
    /// waveform objects.
    /// </summary>
    public class CEWaveForm : CEData
    {
        /// <summary>
        /// Last waveform type reported by observer slot 1; it keeps its default value until that
        /// update arrives.
        /// </summary>
        public enumSDKDDWaveFormType eWaveFormType;

        /// <summary>
        /// Builds a node at the same level as oDataParent: the identifier and parent are taken from
        /// it instead of making it the parent, the style is forced to GRAPH and observers are
        /// registered at once.
        /// </summary>
        public CEWaveForm(CEData oDataParent)
        {
            sIdentifier = oDataParent.sIdentifier;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            oParent = oDataParent.oParent;
            ReadOnly = oDataParent.ReadOnly;
            eType = oDataParent.eType;
            bValidity = oDataParent.bValidity;
            eStyle = enumMenuType.GRAPH;
            oMenuChildCollection = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();
            SetParameters();
        }

        /// <summary>
        /// Builds a child of oDataParent under the given identifier. When bObserverExists is true,
        /// SetParameters is skipped, so this object creates no observer arrays of its own; eStyle
        /// is not set here.
        /// </summary>
        public CEWaveForm(CEData oDataParent, string sIdentifierValue, bool bObserverExists)
        {
            sIdentifier = sIdentifierValue;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            oParent = oDataParent;
            ReadOnly = oDataParent.ReadOnly;
            eType = oDataParent.eType;
            bValidity = oDataParent.bValidity;
            oMenuChildCollection = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();
            if (!bObserverExists)
            {
                SetParameters();
            }
        }

        /// <summary>
        /// Takes style, label, validity and parent from an earlier node, leaving identifier, access
        /// and observers unchanged.
        /// </summary>
        public override void Copy(CEData oCDataLayerOld)
        {
            eStyle = oCDataLayerOld.eStyle;
            sLabel = oCDataLayerOld.sLabel;
            bValidity = oCDataLayerOld.bValidity;
            oParent = oCDataLayerOld.oParent;
        }

        /// <summary>
        /// Slot 0 watches the class attribute and slot 1 the waveform type, matching the indices
        /// SetObserverType returns.
        /// </summary>
        public override void SetParameters()
        {
            ioSDKObservers = new ISDKObserver[2];
            iObserverHandle = new int[2];
            SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], enumSDKStdAttributeObserver.eSDKObserverClass);
            SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.eSDKObserverWaveFormType);
        }

        /// <summary>
        /// Class maps to 0, waveform type to 1, and any other kind to -1.
        /// </summary>
        public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
        {
            int iIndex;
            if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverClass)
            {
                iIndex = 0;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverWaveFormType)
            {
                iIndex = 1;
            }
            else
            {
                iIndex = -1;
            }
            return iIndex;
        }

        /// <summary>
        /// Clears both observer slots; the loop bound of 2 must match the array size set in
        /// SetParameters. Errors are logged, not rethrown.
        /// </summary>
        public override void Release()
        {
            try
            {
                if (ioSDKObservers != null && iObserverHandle != null)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        ClearObserver(ref ioSDKObservers[i], ref iObserverHandle[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEWaveForm - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// Null values are ignored. Only slot 1 acts: Enum.ToObject turns the boxed integral value
        /// into enumSDKDDWaveFormType, then CDataLayer builds objects for that type. A class update
        /// in slot 0 falls through the switch with no effect.
        /// </summary>
        public override void Update(int iObserver, object oVarNewValue)
        {
            try
            {
                if (oVarNewValue != null)
                {
                    switch (iObserver)
                    {
                        case 1:
                            eWaveFormType = (enumSDKDDWaveFormType)Enum.ToObject(typeof(enumSDKDDWaveFormType), oVarNewValue);
                            oCDataLayer.CreateWaveFormObjects(eWaveFormType, this);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEWaveForm - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
    }
    #endregion

	#region Class - CEWaveForm_XY
    /// <summary>
    /// Node for an XY waveform: it watches nine attributes, follows the object references in key
    /// points, axes and waveform data through CDataLayer, and keeps the X and Y value lists.
    /// </summary>
    public class CEWaveForm_XY : CEData
    {
        public bool bEmphasis;
        public string sLineColor;
        private ISDKDDLineType ioLineType;
        public string sYAxis;
        /// <summary>
        /// Filled only when the waveform data update (slot 8) arrives; null before that.
        /// </summary>
        public SDKSingleValueList xValueList = null;
        public SDKSingleValueList yValueList = null;
        public static bool bGraphCreated = false;

        /// <summary>
        /// Same-level node, like CEWaveForm's first constructor: identifier and parent come from
        /// oDataParent, the style is GRAPH and observers start at once.
        /// </summary>
        public CEWaveForm_XY(CEData oDataParent)
        {
            sIdentifier = oDataParent.sIdentifier;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            oParent = oDataParent.oParent;
            ReadOnly = oDataParent.ReadOnly;
            eType = oDataParent.eType;
            bValidity = oDataParent.bValidity;
            eStyle = enumMenuType.GRAPH;
            oMenuChildCollection = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();
            SetParameters();
        }

        /// <summary>
        /// Child of oDataParent under the given identifier; observers are registered only when
        /// bObserverExists is false.
        /// </summary>
        public CEWaveForm_XY(CEData oDataParent, string sIdentifierValue, bool bObserverExists)
        {
            sIdentifier = sIdentifierValue;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            oParent = oDataParent;
            ReadOnly = oDataParent.ReadOnly;
            eType = oDataParent.eType;
            bValidity = oDataParent.bValidity;
            oMenuChildCollection = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();
            if (!bObserverExists)
            {
                SetParameters();
            }
        }

        public override void Copy(CEData oCDataLayerOld)
        {
            eStyle = oCDataLayerOld.eStyle;
            sLabel = oCDataLayerOld.sLabel;
            bValidity = oCDataLayerOld.bValidity;
            oParent = oCDataLayerOld.oParent;
        }

        /// <summary>
        /// Allocates nine slots. The label slot 2 is registered only while no label is known, so it
        /// stays empty otherwise. Registration runs 0,1,2,6,5,3,4,7,8, but each attribute still
        /// goes into the slot SetObserverType gives it, so the indices in Update stay valid.
        /// </summary>
        public override void SetParameters()
        {
            ioSDKObservers = new ISDKObserver[9];
            iObserverHandle = new int[9];
            SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], enumSDKStdAttributeObserver.eSDKObserverEmphasis);
            SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.eSDKObserverHelp);
            if (string.IsNullOrEmpty(sLabel))
            {
                SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], enumSDKStdAttributeObserver.eSDKObserverLabel);
            }
            SetObserver(ref ioSDKObservers[6], ref iObserverHandle[6], enumSDKStdAttributeObserver.eSDKObserverYAxis);
            SetObserver(ref ioSDKObservers[5], ref iObserverHandle[5], enumSDKStdAttributeObserver.eSDKObserverKeyPoints);
            SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3], enumSDKStdAttributeObserver.eSDKObserverLineColor);
            SetObserver(ref ioSDKObservers[4], ref iObserverHandle[4], enumSDKStdAttributeObserver.eSDKObserverLineType);
            SetObserver(ref ioSDKObservers[7], ref iObserverHandle[7], enumSDKStdAttributeObserver.eSDKObserverXAxis);
            SetObserver(ref ioSDKObservers[8], ref iObserverHandle[8], enumSDKStdAttributeObserver.eSDKObserverWaveFormData);
        }

        /// <summary>
        /// Slot map for the nine XY attributes; it must stay in step with SetParameters and with
        /// the cases in Update. Unlisted kinds return -1.
        /// </summary>
        public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
        {
            int iIndex;
            if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverEmphasis)
            {
                iIndex = 0;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverHelp)
            {
                iIndex = 1;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverLabel)
            {
                iIndex = 2;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverLineColor)
            {
                iIndex = 3;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverLineType)
            {
                iIndex = 4;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverKeyPoints)
            {
                iIndex = 5;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverYAxis)
            {
                iIndex = 6;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverXAxis)
            {
                iIndex = 7;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverWaveFormData)
            {
                iIndex = 8;
            }
            else
            {
                iIndex = -1;
            }
            return iIndex;
        }

        /// <summary>
        /// Clears all nine slots and drops the key point array. base.Release runs after the catch,
        /// so base cleanup happens even if clearing throws.
        /// </summary>
        public override void Release()
        {
            try
            {
                if (ioSDKObservers != null && iObserverHandle != null)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        ClearObserver(ref ioSDKObservers[i], ref iObserverHandle[i]);
                    }
                }
                oMenuItem = null;
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEWaveForm_XY - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
            base.Release();
        }

        /// <summary>
        /// Null values are ignored. Slots 0-4 store emphasis, help, label, line color and line
        /// type, while slots 5-8 carry SDK object references that CDataLayer resolves with this
        /// node as owner. A failed cast throws and is logged, and the rest of that case is skipped.
        /// </summary>
        public override void Update(int iObserver, object oVarNewValue)
        {
            try
            {
                if (oVarNewValue != null)
                {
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
                            ioLineType = (ISDKDDLineType)oVarNewValue;
                            break;
                        case 5:
                            // Key points arrive as an array; every element is cast to
                            // ISDKDDObjectReference and followed, so a zero-length array follows
                            // nothing.
                            oMenuItem = (Array)oVarNewValue;
                            for (int i = 0; i < oMenuItem.GetLength(0); i++)
                            {
                                oCDataLayer.NextLevelObjectReference((ISDKDDObjectReference)oMenuItem.GetValue(i), this);
                            }
                            break;
                        case 6:
                        // The Y axis (6) and X axis (7) each arrive as a single reference and
                        // share one path.
                        case 7:
                            oCDataLayer.NextLevelObjectReference((ISDKDDObjectReference)oVarNewValue, this);
                            break;
                        case 8:
                            // The data holds an X list and a Y list. All X items are followed
                            // before any Y item, and OnAsyncResult reports the node only after
                            // both loops; for example, 3 X and 3 Y values give six lookups, then
                            // one report.
                            SDKDDWaveFormXYData oWaveData = (SDKDDWaveFormXYData)oVarNewValue;
                            xValueList = (SDKSingleValueList)oWaveData.XValues;
                            yValueList = (SDKSingleValueList)oWaveData.YValues;
                            for (int i = 0; i < xValueList.Count; i++)
                            {
                                oCDataLayer.NextLevelObjectReference((ISDKDDObjectReference)xValueList.GetItem(i), this);
                            }
                            for (int i = 0; i < yValueList.Count; i++)
                            {
                                oCDataLayer.NextLevelObjectReference((ISDKDDObjectReference)yValueList.GetItem(i), this);
                            }
                            OnAsyncResult(0, this, true);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEWaveForm_XY - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
    }
	#endregion

	#region Class - CEVariableWaveForm_XY
    /// <summary>
    /// Chart variable shown by a CEGraph_XYCtrl. It watches eight attributes describing a value
    /// (help, label, unit, value, format, handling, validity, error information) and reports when
    /// the value or the error information changes.
    /// </summary>
    public class CEVariableWaveForm_XY : CEData
    {
        public string sUnit;
        public enumSDKHandlingFlags eHandling;
        /// <summary>
        /// Created in the constructor and set to null in Release, so GetControl returns null after
        /// release.
        /// </summary>
        protected CEGraph_XYCtrl oCEGraph_XYCtrl = null;

        /// <summary>
        /// Makes oDataParent the parent, sets the style to CHART and registers observers before
        /// creating the graph control. The control gets the parent's identifier, not this node's.
        /// No child collection is created.
        /// </summary>
        public CEVariableWaveForm_XY(CEData oDataParent, string sIdentifierValue)
        {
            sIdentifier = sIdentifierValue;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            oParent = oDataParent;
            bValidity = oDataParent.bValidity;
            eStyle = enumMenuType.CHART;
            oCDataLayer = CDataLayer.Instance();
            SetParameters();
            oCEGraph_XYCtrl = new CEGraph_XYCtrl(this, oDataParent.sIdentifier);
        }

        public override Control GetControl()
        {
            return oCEGraph_XYCtrl;
        }

        /// <summary>
        /// Help and label are observed only while still empty; the other six attributes always are,
        /// each in the slot SetObserverType gives it.
        /// </summary>
        public override void SetParameters()
        {
            ioSDKObservers = new ISDKObserver[8];
            iObserverHandle = new int[8];
            if (string.IsNullOrEmpty(sHelp))
            {
                SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], enumSDKStdAttributeObserver.eSDKObserverHelp);
            }
            if (string.IsNullOrEmpty(sLabel))
            {
                SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.eSDKObserverLabel);
            }
            SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], enumSDKStdAttributeObserver.eSDKObserverUnit);
            SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3], enumSDKStdAttributeObserver.eSDKObserverValue);
            SetObserver(ref ioSDKObservers[4], ref iObserverHandle[4], enumSDKStdAttributeObserver.eSDKObserverDisplayFormat);
            SetObserver(ref ioSDKObservers[5], ref iObserverHandle[5], enumSDKStdAttributeObserver.eSDKObserverHandling);
            SetObserver(ref ioSDKObservers[6], ref iObserverHandle[6], enumSDKStdAttributeObserver.eSDKObserverValidity);
            SetObserver(ref ioSDKObservers[7], ref iObserverHandle[7], enumSDKStdAttributeObserver.eSDKObserverErrorInformation);
        }

        /// <summary>
        /// Slot map for the eight value attributes, kept in step with SetParameters and Update;
        /// unlisted kinds return -1.
        /// </summary>
        public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
        {
            int iIndex;
            if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverHelp)
            {
                iIndex = 0;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverLabel)
            {
                iIndex = 1;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverUnit)
            {
                iIndex = 2;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverValue)
            {
                iIndex = 3;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverDisplayFormat)
            {
                iIndex = 4;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverHandling)
            {
                iIndex = 5;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverValidity)
            {
                iIndex = 6;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverErrorInformation)
            {
                iIndex = 7;
            }
            else
            {
                iIndex = -1;
            }
            return iIndex;
        }

        /// <summary>
        /// Clears all eight slots and drops the graph control reference, then runs base.Release
        /// whether or not clearing threw.
        /// </summary>
        public override void Release()
        {
            try
            {
                if (ioSDKObservers != null && iObserverHandle != null)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        ClearObserver(ref ioSDKObservers[i], ref iObserverHandle[i]);
                    }
                }
                oCEGraph_XYCtrl = null;
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEVariableWaveForm_XY - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
            base.Release();
        }

        /// <summary>
        /// Unlike the other nodes there is no null guard. Convert.ToString(null) gives an empty
        /// string and Convert.ToBoolean(null) gives false, while a null handling value makes
        /// Enum.ToObject throw, which is logged. Display format (slot 4) has no case, so its
        /// updates are dropped.
        /// </summary>
        public override void Update(int iObserver, object oVarNewValue)
        {
            try
            {
                switch (iObserver)
                {
                    case 0:
                        sHelp = Convert.ToString(oVarNewValue);
                        break;
                    case 1:
                        sLabel = Convert.ToString(oVarNewValue);
                        break;
                    case 2:
                        sUnit = Convert.ToString(oVarNewValue);
                        break;
                    case 3:
                        // The value is kept as trimmed text, and the node is reported so its
                        // display can refresh.
                        sValue = Convert.ToString(oVarNewValue).Trim();
                        OnAsyncResult(0, this, true);
                        break;
                    case 5:
                        eHandling = (enumSDKHandlingFlags)Enum.ToObject(typeof(enumSDKHandlingFlags), oVarNewValue);
                        // Only read-write or write handling makes the node writable; any other
                        // flag value sets ReadOnly.
                        if (eHandling == enumSDKHandlingFlags.eSDKHandlingReadWrite || eHandling == enumSDKHandlingFlags.eSDKHandlingWrite)
                        {
                            ReadOnly = false;
                        }
                        else
                        {
                            ReadOnly = true;
                        }
                        break;
                    case 6:
                        bValidity = Convert.ToBoolean(oVarNewValue);
                        break;
                    case 7:
                        // Error information must be an object array; any other type makes the cast
                        // throw, and the report is skipped.
                        oErrorInformation = (object[])oVarNewValue;
                        OnAsyncResult(0, this, true);
                        break;
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEVariableWaveForm_XY - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
    }
	#endregion

	#region Class - CEWindow
    /// <summary>
    /// Menu node for a window or page. It reads its style, label and item list from observers, asks
    /// CDataLayer to build menu objects and descend into items, and holds the control and tree node
    /// shown for it.
    /// </summary>
    public class CEWindow : CEData
    {
        protected Control oControl = null;
        public CETreeNode oTreeNode = null;
        public bool isWindow = true;
        protected bool IsGoNextLevel = true;
        public bool bDD4Window = false;
        public bool bChaildIsPage = true;
        /// <summary>The window's content shows a splitter (see splitter) between its panes.</summary>
        public bool bUseSplitter = false;
        /// <summary>Width in pixels of the category container left of the splitter.</summary>
        public float dVeCategoriesContainerWidth = 0;
        /// <summary>Width in pixels of the device area that holds the window.</summary>
        public float dDeviceWidth = 0;
        /// <summary>Width of the window relative to the device area, in percent.</summary>
        public float dWinRelativeWidth = 0;
        /// <summary>Window layout (split view, content); null for a plain window.</summary>
        public CWindObject oWindObject = null;
        /// <summary>The splitter between the panes when bUseSplitter is set.</summary>
        public Splitter splitter = null;

        /// <summary>
        /// Copies identity, parent and style from oDataParent, so the node takes oDataParent's
        /// place rather than becoming its child. IsGoNext decides whether item updates descend a
        /// level when menu display is off.
        /// </summary>
        public CEWindow(CEData oDataParent, bool IsGoNext)
        {
            IsGoNextLevel = IsGoNext;
            sIdentifier = oDataParent.sIdentifier;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            oParent = oDataParent.oParent;
            ReadOnly = oDataParent.ReadOnly;
            eType = oDataParent.eType;
            bValidity = oDataParent.bValidity;
            eStyle = oDataParent.eStyle;
            oMenuChildCollection = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();
            SetParameters();
        }

        public override Control GetControl()
        {
            return oControl;
        }

        /// <summary>
        /// Stores the control that GetControl returns.
        /// </summary>
        public void SetControl(Control ctrl)
        {
            oControl = ctrl;
        }

        /// <summary>
        /// This overload stores the tree node, which Release removes from the tree when the label
        /// is blocked.
        /// </summary>
        public void SetControl(CETreeNode oTreeNodeValue)
        {
            oTreeNode = oTreeNodeValue;
        }

        public override void Copy(CEData oCDataLayerOld)
        {
            eStyle = oCDataLayerOld.eStyle;
            sLabel = oCDataLayerOld.sLabel;
            bValidity = oCDataLayerOld.bValidity;
            oParent = oCDataLayerOld.oParent;
        }

        /// <summary>
        /// Style is observed only while still UNKNOWN, since the constructor copies it from the
        /// source, and the label only while empty; items are always observed.
        /// </summary>
        public override void SetParameters()
        {
            ioSDKObservers = new ISDKObserver[3];
            iObserverHandle = new int[3];
            if (eStyle == enumMenuType.UNKNOWN)
            {
                SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], enumSDKStdAttributeObserver.eSDKObserverStyle);
            }
            if (string.IsNullOrEmpty(sLabel))
            {
                SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.eSDKObserverLabel);
            }
            SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], enumSDKStdAttributeObserver.eSDKObserverItems);
        }

        public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
        {
            int iIndex;
            if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverStyle)
            {
                iIndex = 0;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverLabel)
            {
                iIndex = 1;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.eSDKObserverItems)
            {
                iIndex = 2;
            }
            else
            {
                iIndex = -1;
            }
            return iIndex;
        }

        /// <summary>
        /// Does nothing unless the node has a parent. It stops the three observers, and if the
        /// label is blocked it detaches the node: from a CEGroup parent by identifier, otherwise by
        /// removing the tree node from its parent node. Errors while detaching, such as a missing
        /// tree node, are swallowed, and then the control and tree node references are dropped.
        /// </summary>
        public override void Release()
        {
            try
            {
                if (oParent != null)
                {
                    if (ioSDKObservers != null && iObserverHandle != null)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            ClearObserver(ref ioSDKObservers[i], ref iObserverHandle[i]);
                        }
                    }
                    // The colons delimit whole labels, so a label Foo matches :Foo: but not
                    // :FooBar:.
                    if (Global.blockedLabels.IndexOf(":" + sLabel + ":", 0) >= 0)
                    {
                        if (oParent is CEGroup)
                        {
                            try
                            {
                                oParent.RemoveChild(sIdentifier);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            try
                            {
                                oTreeNode.Parent.Nodes.Remove(oTreeNode);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    oControl = null;
                    oTreeNode = null;
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEWindow - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// Null values are ignored; each case matches a slot from SetObserverType.
        /// </summary>
        public override void Update(int iObserver, object oVarNewValue)
        {
            try
            {
                if (oVarNewValue != null)
                {
                    switch (iObserver)
                    {
                        case 0:
                            if (Convert.ToString(oVarNewValue) != string.Empty)
                            {
                                // Enum.Parse accepts a member name such as PAGE or a numeric
                                // string such as 1. Text that matches neither throws and is
                                // logged, and CreateMenuObjects is then not called.
                                eStyle = (enumMenuType)Enum.Parse(typeof(enumMenuType), Convert.ToString(oVarNewValue));
                            }
                            else
                            {
                                eStyle = enumMenuType.UNKNOWN;
                            }
                            // Called after every style update, including UNKNOWN, so CDataLayer
                            // decides from eStyle what to build.
                            oCDataLayer.CreateMenuObjects(this);
                            break;
                        case 1:
                            sLabel = Convert.ToString(oVarNewValue).Trim();
                            // A blocked label marks the node invalid and releases it at once,
                            // detaching it from its parent; otherwise the node is reported only
                            // when menu display is off.
                            if (Global.blockedLabels.IndexOf(":" + sLabel + ":", 0) >= 0)
                            {
                                bValidity = false;
                                Release();
                            }
                            else if (!Global.isMenuDisplay)
                            {
                                OnAsyncResult(0, this, true);
                            }
                            break;
                        case 2:
                            oMenuItem = (Array)oVarNewValue;
                            // Items are stored on every update but followed only when this node
                            // was built to descend or menu display is on.
                            if (IsGoNextLevel || Global.isMenuDisplay)
                            {
                                oCDataLayer.NextLevelMenuItems(oMenuItem, this);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEWindow - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
    }
	#endregion
}
