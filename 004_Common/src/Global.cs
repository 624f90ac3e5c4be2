/*
 * Static fields hold state that different GUI parts read and write directly, with no accessor
 * methods around them: device header strings, settings, connection status, flags and names for the
 * active page, menus, alerts and methods, the wait screen form, and image text. Every field is
 * public and none is readonly, so any part can replace a value that another part reads. Initial
 * values come only from the field initializers shown here.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Process-wide state shared by the GUI parts: settings read from DTM-GUI-Configuration.xml,
    /// the device header values, the state of the active page and dialogs, and the images of the
    /// chart tool buttons.
    /// </summary>
    public static class Global
    {
        #region Device header
        /// <summary>
        /// The three header strings start as null, unlike activePageName and blockedLabels, which
        /// start empty.
        /// </summary>
        public static string DEVICENAME;
        public static string DEVICETAG;
        public static string DEVICEID;
        #endregion

        #region Settings from DTM-GUI-Configuration.xml (-1 and empty: not read yet)
        public static string blockedLabels = string.Empty;
        public static int logEnableSts = -1;
        public static int writeInvalid = -1;
        public static int ddMenuOverride = -1;
        #endregion

        #region Connection
        public static string currentStatus;
        public static string currentProtocol;
        public static string disConnectedDevice;
        #endregion

        #region Pages, dialogs and methods
        public static string activeAlertsTimeStamp;
        public static bool activeAlertChild;
        public static string activePageName = string.Empty;
        public static bool bIsPageClicked;
        public static bool tabPageCtrlReceived;
        public static bool isMenuDisplay;
        public static bool isMenuDisplayOpened;
        public static string menuDisplayTitle;
        /// <summary>
        /// A single ArrayList created with the class; anything that clears or fills it changes what
        /// every other reader of optionLabels sees.
        /// </summary>
        public static ArrayList optionLabels = new ArrayList();
        public static object MethodButtonData;
        public static bool thirdLevelGroupFound;
        public static bool alertPopupClicked;
        public static bool bMethodRunningStatus;
        public static bool waitScreenOpened;
        /// <summary>
        /// Built by the static initializer, so the first access to any Global member constructs
        /// this form. The same instance stays in place unless a caller assigns a different one.
        /// </summary>
        public static Form objWaitScreen = new CWaitScreen();
        #endregion

        #region Images (base64; blank placeholders)
        /// <summary>
        /// Image data is kept only as base64 text in strings. Nothing in Global decodes it, so
        /// turning it into an image is the job of whichever code reads these fields.
        /// </summary>
        public static string IconBase64 = "iVBORw0KGgoAAAANSUhEUgAAACAAAAAgCAYAAABzenr0AAAAGklEQVR42u3BAQEAAACCIP+vbkhAAQAAAO8GECAAAcm1w7EAAAAASUVORK5CYII=";
        public static string panningInit = "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAEklEQVR42mNgGAWjYBSMAggAAAQQAAGvRYgsAAAAAElFTkSuQmCC";
        public static string partialPanInit = "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAEklEQVR42mNgGAWjYBSMAggAAAQQAAGvRYgsAAAAAElFTkSuQmCC";
        public static string zoomInInit = "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAEklEQVR42mNgGAWjYBSMAggAAAQQAAGvRYgsAAAAAElFTkSuQmCC";
        public static string zoomOutInit = "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAEklEQVR42mNgGAWjYBSMAggAAAQQAAGvRYgsAAAAAElFTkSuQmCC";
        public static string resetU = "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAEklEQVR42mNgGAWjYBSMAggAAAQQAAGvRYgsAAAAAElFTkSuQmCC";
        public static string panningClick = "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAEklEQVR42mNgGAWjYBSMAggAAAQQAAGvRYgsAAAAAElFTkSuQmCC";
        public static string partialPanClick = "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAEklEQVR42mNgGAWjYBSMAggAAAQQAAGvRYgsAAAAAElFTkSuQmCC";
        public static string zoomOutClick = "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAEklEQVR42mNgGAWjYBSMAggAAAQQAAGvRYgsAAAAAElFTkSuQmCC";
        public static string zoonInClick = "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAEklEQVR42mNgGAWjYBSMAggAAAQQAAGvRYgsAAAAAElFTkSuQmCC";
        #endregion
    }
}
