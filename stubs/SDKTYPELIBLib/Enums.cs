// Stand-in for the COM interop assembly of the DD SDK type library (SDKTYPELIBLib): its enums.
// The repo's files spell one member several ways (different files, different naming families).
// Each enum has one member per meaning; the other spellings follow it as aliases with the same
// value, grouped under the member with a comment. Spellings whose meanings differ keep their own
// values, and values used as case labels in one switch differ.
using System;

namespace SDKTYPELIBLib
{
    /// <summary>How a DD object is accessed.</summary>
    public enum enumSDKAccessType
    {
        // Offline, on the user's data set. 008 switches a method between this and device access
        // (method access type 0).
        SDKACCESS_USER = 0,
        SDK_READ_ACCESS = SDKACCESS_USER,       // 008 MethodGUIBO: access type 0

        // Online, on the device. 008 (method access type non-zero); 011's proxy reads SDK_READ
        // elements from the online side.
        SDKACCESS_DEVICE = 1,
        SDK_WRITE_ACCESS = SDKACCESS_DEVICE,    // 008 MethodGUIBO: access type non-zero
        SDK_READ = SDKACCESS_DEVICE,            // 011 proxy: SDK_READ -> eOnline
        Write = SDKACCESS_DEVICE,               // 002 method dialog writes its choice results

        // Through the SDK server, which picks the side by the connection (003's GUI default).
        SDKAccessServer = 2,
    }

    /// <summary>State of an asynchronous SDK call. A new status (0) is ready.</summary>
    public enum enumSDKAsyncStatus
    {
        enReady = 0,

        enSending = 1,

        // Completed successfully (offline, or with no side given).
        eSDKSAS_COMPLETED = 2,
        enFinished = eSDKSAS_COMPLETED,                     // 011 SDKAsyncStatusContextInfo
        SDK_ASYNC_STATUS_COMPLETED = eSDKSAS_COMPLETED,     // 006 CFFCommunication
        SDK_ASYNC_OK_OFF = eSDKSAS_COMPLETED,               // 011 proxy

        // Completed successfully online (011's proxy treats it like SDK_ASYNC_OK_OFF).
        SDK_ASYNC_OK_ONLINE = 3,

        // Completed, but the value given was refused (002 CEMethods goes on as after completion).
        eSDKSAS_INVALID_INPUT = 4,

        enError = 5,
        SDK_ASYNC_ERROR = enError,                          // 011 proxy
    }

    /// <summary>State of the connection to the device. 002 compares
    /// <c>Common.Global.currentStatus</c> with these members' text.</summary>
    public enum enumSDKConnectionState
    {
        // Connected and ready for online access.
        SDK_CONNSTATE_READY = 0,
        SDK_CONNECTED = SDK_CONNSTATE_READY,        // 002 CEStripChartCtrl
        enum_SDK_ONLINE = SDK_CONNSTATE_READY,      // 002 CETextBoxCtrl

        // Connecting has started.
        STARTED = 1,

        // The current method has ended.
        END_CURRENT_METHOD = 2,
    }

    /// <summary>Answer of a module asked whether it may be destroyed.</summary>
    public enum enumSDKQueryDisconnectResult
    {
        kSDKCancel = 0,
    }

    /// <summary>Message box buttons (no members are used).</summary>
    public enum enumSDKMessageBoxButton
    {
    }

    /// <summary>Message box types (no members are used).</summary>
    public enum enumSDKMessageBoxTypes
    {
    }

    /// <summary>Message box button groups (no members are used).</summary>
    public enum enumSDKMessageBoxButtonGroup
    {
    }

    /// <summary>Status of an observed object (only converted from the observed value).</summary>
    public enum enumSDKObserverStatusType
    {
    }

    /// <summary>Chart kinds (002 CDataLayer picks the chart wrapper by them).</summary>
    public enum enumSDKDDChartType
    {
        eSDKDDChartGauge = 0,
        eSDKDDChartHorizontalBar = 1,
        eSDKDDChartScope = 2,
        eSDKDDChartStrip = 3,
        eSDKDDChartSweep = 4,
        eSDKDDChartVerticalBar = 5,
    }

    /// <summary>Waveform kinds (002 CDataLayer builds the XY waveform).</summary>
    public enum enumSDKDDWaveFormType
    {
        eSDKDDWaveFormXY = 0,
    }

    /// <summary>Kind of a menu item in a menu's item list (column 2 of a menu's item array; 002
    /// CDataLayer creates the element by it).</summary>
    public enum enumSDKDDMenuItemType
    {
        eSDKDDMI_MENU = 0,
        eSDKDDMI_VARIABLE = 1,
        eSDKDDMI_METHOD = 2,
        eSDKDDMI_IMAGE = 3,
        eSDKDDMI_CHART = 4,
        eSDKDDMI_GRAPH = 5,
        eSDKDDMI_GRID = 6,
        eSDKDDMI_STATICTEXT = 7,
        eSDKDDMI_ROWBREAK = 8,
        eSDKDDMI_COLUMNBREAK = 9,
        eSDKDDMI_SEPARATOR = 10,
    }

    /// <summary>Qualifiers of a menu item (held as a field; tested with
    /// <see cref="enumSDKDDItemQualifierFlags"/>).</summary>
    public enum enumSDKDDMenuItemQualifiers
    {
    }

    /// <summary>Qualifier bits of a menu item.</summary>
    [Flags]
    public enum enumSDKDDItemQualifierFlags
    {
        READ_ONLY = 0x1,
        IMMEDIATE = 0x2,
        NO_LABEL = 0x4,
        NO_UNIT = 0x8,
    }

    /// <summary>Read/write handling of a variable.</summary>
    [Flags]
    public enum enumSDKHandlingFlags
    {
        // Read only.
        READ = 0x1,
        HANDLING_READ_ONLY = READ,
        enumSDKHandlingReadOnly = READ,

        // Write only.
        WRITE = 0x2,
        HANDLING_WRITE_ONLY = WRITE,
        enumSDKHandlingWriteOnly = WRITE,
        eSDKHandlingWrite = WRITE,

        // Read and write.
        READ_WRITE = READ | WRITE,
        HANDLING_READ_WRITE = READ_WRITE,
        enumSDKHandlingReadAndWrite = READ_WRITE,
        eSDKHandlingReadWrite = READ_WRITE,
    }

    /// <summary>Data type of a variable. 002 switches on the SDKVTYPE_ spellings (CRenderControls)
    /// and on the enumSDK spellings (CETextBoxCtrl), so each family's members differ.</summary>
    public enum enumSDKVariableType
    {
        SDKVTYPE_NONE = 0,

        SDKVTYPE_FLOAT = 1,
        enumSDKFloat = SDKVTYPE_FLOAT,
        SDKVTYPE_DOUBLE = 2,
        enumSDKDouble = SDKVTYPE_DOUBLE,
        SDKVTYPE_SEG_FLOAT = 3,

        SDKVTYPE_INTEGER8 = 4,
        enumSDKInt8 = SDKVTYPE_INTEGER8,
        SDKVTYPE_INTEGER16 = 5,
        enumSDKInt16 = SDKVTYPE_INTEGER16,
        SDKVTYPE_INTEGER32 = 6,
        enumSDKInt32 = SDKVTYPE_INTEGER32,
        SDKVTYPE_INTEGER64 = 7,
        enumSDKInt64 = SDKVTYPE_INTEGER64,
        SDKVTYPE_UINTEGER8 = 8,
        enumSDKUInt8 = SDKVTYPE_UINTEGER8,
        SDKVTYPE_UINTEGER16 = 9,
        enumSDKUInt16 = SDKVTYPE_UINTEGER16,
        SDKVTYPE_UINTEGER32 = 10,
        enumSDKUInt32 = SDKVTYPE_UINTEGER32,
        SDKVTYPE_UINTEGER64 = 11,

        SDKVTYPE_BOOLEAN = 12,
        enumSDKBoolean = SDKVTYPE_BOOLEAN,

        // Enumerations.
        SDKVTYPE_ENUM_U8 = 13,
        SDKVTYPE_ENUM_U16 = 14,
        SDKVTYPE_ENUM_U32 = 15,
        SDKVTYPE_ENUM_BIT = 16,
        enumSDKBitEnum = SDKVTYPE_ENUM_BIT,

        // Bit enumerations by size.
        SDKVTYPE_BITENUM8 = 17,
        SDKVTYPE_BITENUM16 = 18,
        SDKVTYPE_BITENUM32 = 19,
        SDKVTYPE_BITENUM64 = 20,

        // Dates and times (002 CEVariableDateTime decodes each).
        SDKVTYPE_DATE = 21,
        enumSDKDate = SDKVTYPE_DATE,
        enumSDKVariableTypeDATE = SDKVTYPE_DATE,
        SDKVTYPE_TIME = 22,
        enumSDKVariableTypeTIME = SDKVTYPE_TIME,
        SDKVTYPE_TIME_VALUE = 23,
        enumSDKVariableTypeTIME_VALUE = SDKVTYPE_TIME_VALUE,
        SDKVTYPE_DDTIME = 24,                               // date and time
        enumSDKVariableTypeDATETIME = SDKVTYPE_DDTIME,
        enumSDKVariableTypeDURATION = 25,

        SDKVTYPE_INDEX = 26,

        // Strings.
        SDKVTYPE_ASCII = 27,
        enumSDKString = SDKVTYPE_ASCII,
        SDKVTYPE_STRING_60 = 28,
        SDKVTYPE_STRING_80 = 29,
        SDKVTYPE_PASSWORD = 30,
        enumSDKPassword = SDKVTYPE_PASSWORD,
        SDKVTYPE_EUC = 31,
        enumSDKEuc = SDKVTYPE_EUC,
        enumSDKEuc2 = 32,
        enumSDKEucString = 33,
        enumSDKUnicodeString = 34,
        enumSDKAnsiString = 35,
        enumSDKAnsiStringMix = 36,
        SDKVTYPE_PACKED_ASCII = 47,                         // 002 CDataLayer: CEVariablePackedAscii

        // Other SDK types (002 CETextBoxCtrl only).
        enumSDKAlarm = 37,
        enumSDKIntUnit = 38,
        enumSDKAccessRights = 39,
        enumSDKAddress160 = 40,
        enumSDKBlob = 41,
        enumSDKDDItem = 42,
        enumSDKLangCode = 43,
        enumSDKMenuTemplate = 44,
        enumSDKSignInInfo = 45,
        enumSDKValuePairs = 46,
    }

    /// <summary>
    /// The standard attributes of a DD object that can be observed. The files use one naming family
    /// each (eSDKSALV_, eSDKObserver, sdkObsrv, OBSERVER_, BASIC_OBS_/ENUM_OBS_/FLOAT_OBS_,
    /// STD_ATTR_OBSERVER_, eSDKStdAttributeObserver_, enumSDKStdAttributeObserver, eSS, SDK...VALUE);
    /// every spelling of one attribute has that attribute's value, so each class's
    /// SetObserverType chain still sees distinct values.
    /// </summary>
    public enum enumSDKStdAttributeObserver
    {
        // Label.
        eSDKSALV_LABEL = 0,
        eSDKObserverLabel = eSDKSALV_LABEL,
        sdkObsrvLabel = eSDKSALV_LABEL,
        OBSERVER_LABEL = eSDKSALV_LABEL,
        BASIC_OBS_LABEL = eSDKSALV_LABEL,
        STD_ATTR_OBSERVER_LABEL = eSDKSALV_LABEL,
        eSDKStdAttributeObserver_Label = eSDKSALV_LABEL,
        enumSDKStdAttributeObserverINFO_LABEL = eSDKSALV_LABEL,
        eSSADLABEL = eSDKSALV_LABEL,                         // axis
        eSSDDCHLABEL = eSDKSALV_LABEL,                       // chart

        // Help text.
        eSDKSALV_HELP = 1,
        eSDKObserverHelp = eSDKSALV_HELP,
        sdkObsrvHelpText = eSDKSALV_HELP,
        BASIC_OBS_HELP = eSDKSALV_HELP,
        STD_ATTR_OBSERVER_HELP = eSDKSALV_HELP,
        eSDKStdAttributeObserver_Help = eSDKSALV_HELP,
        enumSDKStdAttributeObserverINFO_HELP = eSDKSALV_HELP,
        SDKStdAttributeObserverHelpValue = eSDKSALV_HELP,   // 003 CUpdateHeader
        eSSDDCHHELP = eSDKSALV_HELP,                        // chart
        eSSADDLABEL = eSDKSALV_HELP,                        // axis: CEAxis stores it as sHelp

        // Style of a menu (menu, window, dialog, page, group, ...).
        eSDKSALV_STYLE = 2,
        eSDKObserverStyle = eSDKSALV_STYLE,
        sdkObsrvStyle = eSDKSALV_STYLE,

        // Menu item list of a menu.
        eSDKSALV_ITEMS = 3,
        sdkObsrvMenuItemList = eSDKSALV_ITEMS,
        eSDKObserverItems = eSDKSALV_ITEMS,

        // Member list of a chart, graph or grid.
        sdkObsrvMembers = 4,
        eSDKStdAttributeObserver_ContainsList = sdkObsrvMembers,    // chart (gauge, strip, bars)
        eSSDDCHMENUITEM = sdkObsrvMembers,                          // chart (hBar)

        eSDKSALV_INVALID_MENU = 5,

        // Status of the object.
        eSDKSALV_OBJECT_STATUS = 6,
        sdkObsrvStatus = eSDKSALV_OBJECT_STATUS,

        eSDKSALV_REFERENCE = 7,
        eSDKSALV_LIST = 8,

        eSDKSALV_EMPHASIS = 9,
        eSDKObserverEmphasis = eSDKSALV_EMPHASIS,
        eSDKSALV_LINECOLOR = 10,
        eSDKObserverLineColor = eSDKSALV_LINECOLOR,
        eSDKSALV_LINETYPE = 11,
        eSDKObserverLineType = eSDKSALV_LINETYPE,

        // Value of a variable.
        eSDKObserverValue = 12,
        SDKSTDATTR_VALUE = eSDKObserverValue,                    // 008 MethodGUI
        SDK_STD_ATTRIBUTE_OBSERVER_VALUE = eSDKObserverValue,    // 008 MethodGUIBO
        STD_ATTR_OBSERVER_VALUE = eSDKObserverValue,
        STD_ATTR_OBSERVER_RAW_VALUE = eSDKObserverValue,
        BASIC_OBS_RAW_VALUE = eSDKObserverValue,
        SDKStdAttributeObserverRawValue = eSDKObserverValue,     // 003 CUpdateHeader
        OBSERVER_ITEMVALUE = eSDKObserverValue,
        enumSDKStdAttributeObserverVALUE = eSDKObserverValue,
        enumSDKStdAttributeObserverDATE = eSDKObserverValue,     // value of a date/time variable
        Observer_Labels = eSDKObserverValue,                     // 010: value of a label-module variable

        // Value after the SDK's validity check.
        FLOAT_OBS_VALID_VALUE = 13,
        BASIC_OBS_CHECKED_VALUE = FLOAT_OBS_VALID_VALUE,

        // Unit.
        eSDKObserverUnit = 14,
        OBSERVER_UNIT = eSDKObserverUnit,
        BASIC_OBS_UNIT = eSDKObserverUnit,
        STD_ATTR_OBSERVER_UNIT = eSDKObserverUnit,
        enumSDKStdAttributeObserverUNIT = eSDKObserverUnit,
        eSSADCONSTUNIT = eSDKObserverUnit,                       // axis

        // Handling (enumSDKHandlingFlags).
        eSDKObserverHandling = 15,
        OBSERVER_HANDLING = eSDKObserverHandling,
        BASIC_OBS_HANDLING = eSDKObserverHandling,
        STD_ATTR_OBSERVER_HANDLING = eSDKObserverHandling,
        enumSDKStdAttributeObserverHANDLING = eSDKObserverHandling,

        // Validity.
        eSDKObserverValidity = 16,
        sdkObsrvValidity = eSDKObserverValidity,
        OBSERVER_VALIDITY = eSDKObserverValidity,
        OBSERVER_DDVALIDITY = eSDKObserverValidity,
        STD_ATTR_OBSERVER_VALIDITY = eSDKObserverValidity,
        eSDKStdAttributeObserver_Validity = eSDKObserverValidity,
        eSSDDCHACCVALID = eSDKObserverValidity,                  // chart
        // Validity as 002's typed variables (enumeration, float, index, grid) read it: an array.
        BASIC_OBS_VALIDITY = 48,

        eSDKObserverErrorInformation = 17,
        OBSERVER_ERRORLEVEL = 18,
        enumSDKStdAttributeObserverRESPONSE_CODES = 19,

        // Display and edit formats.
        eSDKObserverDisplayFormat = 20,
        FLOAT_OBS_DISPLAY_FORMAT = eSDKObserverDisplayFormat,
        STD_ATTR_OBSERVER_DISPLAY_FORMAT = eSDKObserverDisplayFormat,
        FLOAT_OBS_EDIT_FORMAT = 21,
        STD_ATTR_OBSERVER_EDIT_FORMAT = FLOAT_OBS_EDIT_FORMAT,

        // Items of an enumeration.
        ENUM_OBS_ITEMS = 22,
        STD_ATTR_OBSERVER_ITEMS = ENUM_OBS_ITEMS,
        enumSDKStdAttributeObserverINFO_ENUM = ENUM_OBS_ITEMS,
        ENUM_VALID_OBS_INDEX = 23,

        // Range (minimum and maximum values).
        BASIC_OBS_RANGE = 24,
        enumSDKStdAttributeObserverMIN_MAX = BASIC_OBS_RANGE,
        STD_ATTR_OBSERVER_MAX_VALUE = 25,

        // Type of a variable, chart or waveform.
        OBSERVER_TYPE = 26,
        eSSCHTYPE = OBSERVER_TYPE,                               // chart
        eSDKObserverWaveFormType = OBSERVER_TYPE,                // waveform
        eSDKObserverClass = 27,

        // Size and update period of charts, graphs and grids.
        sdkObsrvWidth = 28,
        eSDKStdAttributeObserver_Print1 = sdkObsrvWidth,         // the charts read it as width
        eSSDDCHRECWIDTH = sdkObsrvWidth,
        sdkObsrvHeight = 29,
        eSDKStdAttributeObserver_Print2 = sdkObsrvHeight,        // ... as height
        eSSDDCHRECHEIGHT = sdkObsrvHeight,
        sdkObsrvLength = 30,
        eSDKStdAttributeObserver_Print3 = sdkObsrvLength,        // ... as length
        eSSDDCHRECHLENGTH = sdkObsrvLength,
        sdkObsrvCycleTime = 31,
        eSDKStdAttributeObserver_ObservateObjectExt = sdkObsrvCycleTime,   // ... as cycle time
        eSSDDCHCYCLETIMEW = sdkObsrvCycleTime,

        // Axes.
        eSSADOXMIN = 32,
        eSSADOXMAX = 33,
        eSSADSCALING = 34,

        // Charts.
        eSSCHERECORDTEMP = 35,
        enumSDKStdAttributeObserverCHART_HISTORICAL_INFO = 36,

        // Waveforms and graphs.
        eSDKObserverKeyPoints = 37,
        eSDKObserverXAxis = 38,
        eSDKObserverYAxis = 39,
        eSDKObserverWaveFormData = 40,
        sdkObsrvOwner = 41,

        // Grids and images.
        sdkObsrvVectors = 42,
        sdkObsrvImageData = 43,
        sdkObsrvLink = 44,
        sdkObsrvDataQuality = 45,
    }

    /// <summary>Further attributes of a DD item; 002 casts them to
    /// <see cref="enumSDKStdAttributeObserver"/>, so each has the value of its meaning there.</summary>
    public enum enumSDKDDItemStdAttributeObserver
    {
        OBSERVER_HELP = enumSDKStdAttributeObserver.eSDKSALV_HELP,
        OBSERVER_ACCESSC = 46,                                   // access control
    }

    /// <summary>Extended attributes of a DD item (cast as above).</summary>
    public enum enumSDKDDItemExStdAttributeObserver
    {
        OBSERVER_ITEM_ERROR_INFO = enumSDKStdAttributeObserver.eSDKObserverErrorInformation,
    }

    /// <summary>Attributes of an ASCII variable (cast as above).</summary>
    public enum enumSDKAsciiAttributeObserver
    {
        OBSERVER_VAL_LEGALCHARS = 47,                            // legal characters
    }

    /// <summary>Status of a running DD method (008 switches on these values).</summary>
    public enum enumDDC_METHOD_STATUS
    {
        DDC_METHOD_STATUS_NON_RUNNING = 0,
        DDC_METHOD_STATUS_RUNNING = 1,
        DDC_METHOD_STATUS_FINISHING = 2,
        DDC_METHOD_STATUS_ABORTED = 3,
        DDC_METHOD_STATUS_FAILED = 4,
        DDC_METHOD_STATUS_RESOLVING_ERROR = 5,
        DDC_METHOD_STATUS_ENUM_MAX = 6,
        DDC_METHOD_STATUS_OVLD_CHAIN_TIMEOUT = 7,
    }

    /// <summary>NAMUR icon of a method dialog.</summary>
    public enum enumDDC_NAMUR_ICON
    {
        DDC_NAMUR_ICON_QUIT = 0,
    }

    /// <summary>NAMUR button value of a method dialog.</summary>
    public enum enumDDC_NAMUR_BUTTON_VALUE
    {
        DDC_NAMUR_BUTTON_VALUE_DISABLED = 0,
    }

    /// <summary>Kind of a referenced DD object; 002 compares its text (sdkOTVariable, ...).</summary>
    public enum enumSDKObjectType
    {
        sdkOTUnknown = 0,
        sdkOTVariable = 1,
        sdkOTMenu = 2,
        sdkOTMethod = 3,
        sdkOTStaticText = 4,
        sdkOTSource = 5,
        sdkOTAxis = 6,
        sdkOTWaveForm = 7,
        sdkOTChart = 8,
        sdkOTGraph = 9,
        sdkOTImage = 10,
        sdkOTList = 11,
    }
}
