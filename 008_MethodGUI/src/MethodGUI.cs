/*
 * Shows a device method's dialog step (prompt text, a choice list, an optional edit field, and
 * Next/Cancel buttons) and sends the user's answers back to the device model. Initialize registers
 * one observer per addon variable, and each one is tagged with a METHODGUI index. Every change
 * reported through OnUpdate is queued as an SDKUpdateJob, and ExecuteCall later switches on that
 * index to update the form. Next, Cancel, Enter and Escape write results and button presses
 * through MethodGUIBO.ExecuteValue to the method menu variable. Initialize must run before any
 * update arrives, and Release drops the managers afterwards.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using SDKTYPELIBLib;
using UserInterfaceBase;
using CodeWrights.JobManager;
using IxmeMex;

using Common;
using Logger;

#endregion

namespace MethodGUI
{
    /// <summary>
    /// Form that receives updates from both SDK observers and label-module observers; both callback
    /// routes end in the same job queue and the same ExecuteCall switch.
    /// </summary>
    public class MethodGUI : System.Windows.Forms.Form, IXPObserverCallback, IXPLabelModuleObserverCallback
    {
        #region Constant Variables

        /// <summary>
        /// Wrap width in pixels used to measure prompt text; it matches the designer width of
        /// labelPromptMessage.
        /// </summary>
        private const int LABLEWIDTH = 528;

        /// <summary>
        /// Value written to the Next or Cancel button variable to report that the button was
        /// pressed.
        /// </summary>
        private const int DIALOG_VALUE_PRESSED = 2;

        #endregion
        
        #region Variable Declarations

        /// <summary>
        /// Access type for choice-result writes and for the CEMenu and CEVariable objects built
        /// here; GUI_METHOD_ACCESS_TYPE switches it between user and device.
        /// </summary>
        private enumSDKAccessType m_enCurrentAccessType = enumSDKAccessType.SDKACCESS_USER;
        private ISydaTecManager _ComponentManager;
        private Object m_objLastUpdate = null;
        private MethodGUIBO _BO;
        /// <summary>
        /// Variable name for the edit field, trimmed of trailing spaces; EnableDisableControls
        /// reads it when bit 8 of the visible-elements mask is set.
        /// </summary>
        private string m_strCurrentEditVariable = null;
        /// <summary>
        /// Delegate wrapping ExecuteCall; it is handed to every queued SDKUpdateJob so the job
        /// manager can run the update later.
        /// </summary>
        delAsyncJobExecute _JobExecuter;
        /// <summary>
        /// Created in Initialize, so OnUpdate fails with a null reference if an update arrives
        /// before Initialize or after Release.
        /// </summary>
        clsJobManager     _JobManager;
        /// <summary>
        /// Holds the device tag from the PD_TAG observer; it is stored only and is not shown as the
        /// window title.
        /// </summary>
        public string     sDeviceTag;

        /// <summary>
        /// Value of the update currently being handled by ExecuteCall; each new job overwrites it.
        /// </summary>
        protected Object updateValue = null;
        /// <summary>
        /// Last value reported for the multi-choice result variable; okDialog sends it back when
        /// bit 32 is set.
        /// </summary>
        private Object m_objMultiChoicesResult = null;
        private string sPromptLabel = String.Empty;
        /// <summary>
        /// Raw string from the latest GUI_CHOICES update; the visible-elements handler splits it
        /// again to build the option labels.
        /// </summary>
        string methodString = String.Empty;
        private ISDKManager _SDKManager;
        /// <summary>
        /// Visible-elements bitmask from the last GUI_VISIBLEDIALOGELEMENTS update. Bit 1 shows the
        /// list, 8 the edit field, 16 the Next button, and 32 makes okDialog send the multi-choice
        /// result.
        /// </summary>
        private int _VisibleItems = 0;
        private System.Windows.Forms.Label labelPromptMessage;
        private System.Windows.Forms.ListBox listBoxChoices;
        private System.Windows.Forms.Button buttonMethod;
        private System.Windows.Forms.Button buttonCancel;
                
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Panel PanelLeft;
        private System.Windows.Forms.Panel PanelMain;
        private System.Windows.Forms.Panel PanelButton;
        private System.Windows.Forms.Splitter SplitBottom;
        private System.Windows.Forms.Splitter SplitLeft;
        private System.Windows.Forms.Panel PanelLabel;
        private System.Windows.Forms.Splitter SplitTop;
        private System.Windows.Forms.Panel PanelValue;
        #endregion

        #region Constructors & Dispose
        /// <summary>
        /// The icon name must match a resource embedded in this assembly, or building the Icon
        /// fails and the form cannot be constructed.
        /// </summary>
        public MethodGUI()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            SetFormIcon("MethodGUI.Customized.ico");
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only managed designer components are disposed here; the editors in PanelValue are
            // released separately through ClearPanelValue and Release.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Public way to close the current step: it presses Cancel when that button is visible,
        /// otherwise Next when that one is visible, and does nothing when neither is shown.
        /// </summary>
        public void AbortDialog()
        {
            if ( buttonCancel.Visible )
            {
                abortDialog();
            }
            else if ( buttonMethod.Visible )
            {
                okDialog();
            }
        }

        /// <summary>
        /// Handler that activates the form and brings it in front of other windows whenever its
        /// visibility changes.
        /// </summary>
        public void OnVisibleChanged(object obj, System.EventArgs args)
        {
            this.Activate();
            this.BringToFront();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Releases and disposes every editor hosted in PanelValue, plus designer components, that
        /// implements IRelease; other controls such as the list box stay in place.
        /// </summary>
        private void ClearPanelValue()
        {
            if(this.PanelValue != null)
            {
                // Copies the references first, because disposing a control removes it from
                // PanelValue.Controls, and that would disturb the enumeration.
                ArrayList collControls = new ArrayList(PanelValue.Controls);
                if (components != null)
                    collControls.AddRange(components.Components);

                foreach (object oControl in collControls)
                {
                    try
                    {
                        // An item that implements IRelease but is not a Control throws at the cast
                        // after Release has run; the catch logs it and the loop goes on with the
                        // next item.
                        if (oControl is IRelease)
                        {
                            ((IRelease)oControl).Release();
                            ((Control)oControl).Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged only at run time, and one failing item does not stop
                        // the others from being released.
                        if (DesignMode == false)

                            CLog.AddToErrorLog(ex.ToString(),
                                               "[Release -" +
                                               MethodBase.GetCurrentMethod().Name +
                                               "] : ");
                    }
                }
            }
        }

        /// <summary>
        /// Stores the managers, builds the job queue, then subscribes this form to each dialog
        /// variable with user access on its value attribute. The index passed with each observer is
        /// what ExecuteCall receives back as the job's Variable.
        /// </summary>
        public void Initialize(ISydaTecManager pComponentManager, ISDKManager pManager, MethodGUIBO pBO)
        {
            _ComponentManager = pComponentManager;
            _SDKManager = pManager;
            _BO = pBO;
            _JobManager = new clsJobManager(false, -1, GetType(), "MethodGUI");
            _JobExecuter = new delAsyncJobExecute(ExecuteCall);

            // The device tag variable maps to GUI_CAPTION, which only fills sDeviceTag.
            pComponentManager.AddComponent("PDTAG", 
                                           new CSingleObserver(enumSDKAccessType.SDKACCESS_USER, 
                                                               "__DDC_ADDONS.0.PD_TAG", 
                                                               this, 
                                                               (int)METHODGUI.GUI_CAPTION,
                                                               enumSDKStdAttributeObserver.SDKSTDATTR_VALUE));


            // Method name updates become the form's title text.
            pComponentManager.AddComponent("GUI01",
                                            new CSingleObserver(enumSDKAccessType.SDKACCESS_USER,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_METHODNAME",
                                                                this,
                                                                (int)METHODGUI.GUI_METHOD_NAME,
                                                                enumSDKStdAttributeObserver.SDKSTDATTR_VALUE));

            pComponentManager.AddComponent("GUI02",
                                            new CSingleObserver(enumSDKAccessType.SDKACCESS_USER,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_METHODSTATUS_ENUM",
                                                                this,
                                                                (int)METHODGUI.GUI_METHOD_STATUS_ENUM,
                                                                enumSDKStdAttributeObserver.SDKSTDATTR_VALUE));
            
            // The access-mode variable decides which access type later writes and editors use.
            pComponentManager.AddComponent("GUI03",
                                                    new CSingleObserver(enumSDKAccessType.SDKACCESS_USER,
                                                                        "__DDC_ADDONS.0.__DDC__METHODGUI_METHOD_ACCESSMODE_ENUM",
                                                                        this,
                                                                        (int)METHODGUI.GUI_METHOD_ACCESS_TYPE,
                                                                        enumSDKStdAttributeObserver.SDKSTDATTR_VALUE));


            pComponentManager.AddComponent("GUI04",
                                            new CSingleObserver(enumSDKAccessType.SDKACCESS_USER,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_BUTTONBARABORT_ENUM",
                                                                this,
                                                                (int)METHODGUI.GUI_BUTTONBARABORT_ENUM,
                                                                enumSDKStdAttributeObserver.SDKSTDATTR_VALUE));

            // The visible-elements mask drives which controls are shown and what okDialog sends.
            pComponentManager.AddComponent("GUI05",
                                            new CSingleObserver(enumSDKAccessType.SDKACCESS_USER,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_VISIBLEDIALOGELEMENTS",
                                                                this,
                                                                (int)METHODGUI.GUI_VISIBLEDIALOGELEMENTS,
                                                                enumSDKStdAttributeObserver.SDKSTDATTR_VALUE));

            // The choices string fills the list box and is kept in methodString for menu parsing.
            pComponentManager.AddComponent("GUI06",
                                            new CSingleObserver(enumSDKAccessType.SDKACCESS_USER,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_CHOICES",
                                                                this,
                                                                (int)METHODGUI.GUI_CHOICES,
                                                                enumSDKStdAttributeObserver.SDKSTDATTR_VALUE));

            // The single-choice result variable is registered under EXEC_CLOCAL_CHAR, whose case
            // in ExecuteCall does nothing, so updates to it cause no change.
            pComponentManager.AddComponent("GUI13",
                                            new CSingleObserver(enumSDKAccessType.SDKACCESS_USER,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_CHOICESRESULT",
                                                                this,
                                                                (int)METHODGUI.EXEC_CLOCAL_CHAR,
                                                                enumSDKStdAttributeObserver.SDKSTDATTR_VALUE));

            // Prompt updates resize the label and its panel to fit the wrapped text.
            pComponentManager.AddComponent("GUI07",
                                            new CSingleObserver(enumSDKAccessType.SDKACCESS_USER,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_PROMPTMESSAGE",
                                                                this,
                                                                (int)METHODGUI.GUI_PROMPTMESSAGE,
                                                                enumSDKStdAttributeObserver.SDKSTDATTR_VALUE));

            pComponentManager.AddComponent("GUI08",
                                            new CSingleObserver(enumSDKAccessType.SDKACCESS_USER,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_ICON_ENUM",
                                                                this,
                                                                (int)METHODGUI.GUI_ICON_ENUM,
                                                                enumSDKStdAttributeObserver.SDKSTDATTR_VALUE));

            // The edit-field variable name is stored for the editor built when bit 8 is set.
            pComponentManager.AddComponent("GUI09",
                                            new CSingleObserver(enumSDKAccessType.SDKACCESS_USER,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_EDITFIELD_VARNAME",
                                                                this,
                                                                (int)METHODGUI.GUI_EDITFIELD_VARNAME,
                                                                enumSDKStdAttributeObserver.SDKSTDATTR_VALUE));


            // This button enum enables or disables Next.
            pComponentManager.AddComponent("GUI10",
                                            new CSingleObserver(enumSDKAccessType.SDKACCESS_USER,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_DIALOGBUTTON1_ENUM",
                                                                this,
                                                                (int)METHODGUI.GUI_DIALOGBUTTON1_ENUM,
                                                                enumSDKStdAttributeObserver.SDKSTDATTR_VALUE));
            // A multi-choice update only moves focus to Next when that button is visible.
            pComponentManager.AddComponent("GUI11",
                                            new CSingleObserver(enumSDKAccessType.SDKACCESS_USER,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_MULTI_CHOICES",
                                                                this,
                                                                (int)METHODGUI.GUI_MULTI_CHOICES,
                                                                enumSDKStdAttributeObserver.SDKSTDATTR_VALUE));
            // The multi-choice result is cached so okDialog can write it back.
            pComponentManager.AddComponent("GUI12",
                                            new CSingleObserver(enumSDKAccessType.SDKACCESS_USER,
                                                                "__DDC_ADDONS.0.__DDC__METHODGUI_MULTI_CHOICESRESULT",
                                                                this,
                                                                (int)METHODGUI.GUI_MULTI_CHOICESRESULT,
                                                                enumSDKStdAttributeObserver.SDKSTDATTR_VALUE));

        }

        /// <summary>
        /// Handles one queued update. Only SDKUpdateJob is recognised, any exception is logged
        /// instead of rethrown, and the method returns true in every case.
        /// </summary>
        private bool ExecuteCall(clsAsyncJob Job, bool bSynchronous)
        {
            try
            {
                SDKUpdateJob oUpdateJob = Job as SDKUpdateJob;
                if (oUpdateJob != null)
                {
                    // Kept in a field for use by the cases below.
                    updateValue = oUpdateJob.UpdateValue;
                    // Indices with no matching case, such as the other EXEC_ values, fall through
                    // without any effect.
                    switch ((METHODGUI)oUpdateJob.Variable)
                    {
                        case METHODGUI.GUI_CAPTION:
                            // Convert.ToString turns a null value into an empty string, so a
                            // missing tag clears sDeviceTag and does not throw.
                            sDeviceTag = Convert.ToString(oUpdateJob.UpdateValue);
                            break;

                        case METHODGUI.GUI_METHOD_NAME:
                            // A null value throws at ToString; the outer catch logs it and leaves
                            // the title unchanged.
                            this.Text = this.updateValue.ToString();
                            if (this.buttonMethod.Visible)
                                buttonMethod.Focus();
                            break;

                        case METHODGUI.GUI_METHOD_STATUS_ENUM:
                            // Of all the statuses, only OVLD_CHAIN_TIMEOUT triggers any action.
                            switch (Convert.ToInt32((updateValue)))
                            {
                                case (int)enumDDC_METHOD_STATUS.DDC_METHOD_STATUS_NON_RUNNING:
                                    break;
                                case (int)enumDDC_METHOD_STATUS.DDC_METHOD_STATUS_RUNNING:
                                    break;
                                case (int)enumDDC_METHOD_STATUS.DDC_METHOD_STATUS_FINISHING:
                                    break;
                                case (int)enumDDC_METHOD_STATUS.DDC_METHOD_STATUS_ABORTED:
                                    break;
                                case (int)enumDDC_METHOD_STATUS.DDC_METHOD_STATUS_FAILED:
                                    break;
                                case (int)enumDDC_METHOD_STATUS.DDC_METHOD_STATUS_RESOLVING_ERROR:
                                    break;
                                case (int)enumDDC_METHOD_STATUS.DDC_METHOD_STATUS_ENUM_MAX:
                                    break;
                                case (int)enumDDC_METHOD_STATUS.DDC_METHOD_STATUS_OVLD_CHAIN_TIMEOUT:
                                    // When private dialogs are enabled, the user must confirm with
                                    // Next; otherwise the step is confirmed at once, as if Next
                                    // had been pressed.
                                    if (((ISDKUserInteraction)_SDKManager).PrivateDialogEnabled())
                                    {
                                        buttonMethod.Focus();
                                    }
                                    else
                                    {
                                        okDialog();
                                    }
                                    break;
                            }
                            break;

                        case METHODGUI.GUI_METHOD_ACCESS_TYPE:
                            // Any nonzero value selects device access and zero selects user
                            // access. A value above 255 makes ToByte throw, which is logged, and
                            // the access type then stays as it was.
                            if (Convert.ToByte(updateValue) != (byte)0)
                            {
                                m_enCurrentAccessType = enumSDKAccessType.SDKACCESS_DEVICE;
                            }
                            else
                            {
                                m_enCurrentAccessType = enumSDKAccessType.SDKACCESS_USER;
                            }
                            break;

                        case METHODGUI.GUI_BUTTONBARABORT_ENUM:
                            // Cancel is disabled only when the value equals the QUIT icon; every
                            // other value enables it.
                            if (Convert.ToInt32(updateValue) == (Int32)enumDDC_NAMUR_ICON.DDC_NAMUR_ICON_QUIT)
                                buttonCancel.Enabled = false;
                            else
                                buttonCancel.Enabled = true;
                            break;
                            
                        case METHODGUI.GUI_VISIBLEDIALOGELEMENTS:
                            // Convert.ToString with base 2 drops leading zeros, so a length of 7
                            // starting with "1" means a value from 64 to 127. For example, 65
                            // gives "1000001" and takes the menu path, while 17 gives "10001" and
                            // does not.
                            string strVisibleBits = Convert.ToString(Convert.ToInt32(updateValue), 2);
                            if (strVisibleBits.Length == 7 && strVisibleBits.StartsWith("1"))
                            {
                                string strMenu = methodString;
                                Global.isMenuDisplay = true;
                                Global.optionLabels.Clear();
                                int pos = 0;
                                // Each piece ending in ';' becomes an option label, and the piece
                                // after the last ';' is left in strMenu. For example, "A;B;C"
                                // gives labels A and B and leaves "C". The test is > 0, so a ';'
                                // at index 0 ends the split.
                                while ((pos = strMenu.IndexOf(';')) > 0)
                                {
                                    string strTempMenu = strMenu.Substring(0, pos);
                                    strMenu = strMenu.Substring(pos + 1);
                                    Global.optionLabels.Add(strTempMenu);
                                }
                                // The text left after the last ';' is passed to CEMenu with the
                                // current access type.
                                CEMenu MenuListItems = new CEMenu(this._SDKManager, strMenu, this.m_enCurrentAccessType, false);

                            }
                            // Runs for every mask, whether or not the menu path was taken, so
                            // visibility and _VisibleItems always follow the latest value.
                            EnableDisableControls(Convert.ToInt32(updateValue));
                            if (this.buttonMethod.Visible)
                                buttonMethod.Focus();
                            break;

                        case METHODGUI.GUI_CHOICES:
                            string strChoices = updateValue as string;
                            methodString = strChoices;
                            int iChoicePos = 0;
                            // Counts added pieces starting from -1, so after the first ';' piece
                            // it is 0; the ':' branch uses it to require at least one earlier
                            // piece.
                            int count = -1;

                            // The list is cleared even for a null or empty string, so such an
                            // update leaves no choices.
                            listBoxChoices.Items.Clear();
                            if (strChoices != null && strChoices != "")
                            {
                                // For example, "Yes;No;Maybe" adds Yes and No (count 1) and leaves
                                // "Maybe"; with no ':' that is added too, and Yes is selected. A
                                // string such as ";A" stops at once and is added whole as one
                                // item.
                                while ((iChoicePos = strChoices.IndexOf(';')) > 0)
                                {
                                    string strTemp = strChoices.Substring(0, iChoicePos);
                                    strChoices = strChoices.Substring(iChoicePos + 1);
                                    listBoxChoices.Items.Add(strTemp);
                                    count++;
                                }
                                // A remainder containing ':' is added only when at least one ';'
                                // piece came before it. That step also hides this form and passes
                                // the remainder to CEMenu. A remainder without ':' is added with
                                // trailing spaces trimmed, and the first item is then selected.
                                if (strChoices.IndexOf(':') > -1)
                                {
                                    if (count > -1)
                                    {
                                        listBoxChoices.Items.Add(strChoices);
                                        this.Hide();
                                        count++;
                                        CEMenu MenuListItems = new CEMenu(this._SDKManager, strChoices, this.m_enCurrentAccessType, false);
                                    }
                                }
                                else
                                {
                                    listBoxChoices.Items.Add(strChoices.TrimEnd(' '));
                                    // Pre-selecting the first item means okDialog sends 1 if the
                                    // user just presses Next.
                                    listBoxChoices.SelectedIndex = 0;
                                }
                            }
                            if (this.buttonMethod.Visible)
                                buttonMethod.Focus();
                            break;

                        case METHODGUI.GUI_MULTI_CHOICES:
                            if (this.buttonMethod.Visible)
                                buttonMethod.Focus();
                            break;

                        case METHODGUI.GUI_MULTI_CHOICESRESULT:
                            m_objMultiChoicesResult = updateValue;
                            if (this.buttonMethod.Visible)
                                buttonMethod.Focus();
                            break;

                        case METHODGUI.GUI_PROMPTMESSAGE:
                            // Trailing spaces are trimmed, then runs of spaces are collapsed by
                            // repeated passes: a four-space gap becomes two spaces, then one.
                            sPromptLabel = this.updateValue.ToString().TrimEnd(' ');
                            if (sPromptLabel.Length > 0)
                            {
                                while (sPromptLabel.IndexOf("  ") != -1)
                                {
                                    sPromptLabel = sPromptLabel.Replace("  ", " ");
                                }
                            }
                            // A prompt starting with this text is replaced by a fixed error
                            // message before it is measured.
                            if (sPromptLabel.StartsWith("Unknown Response Code"))
                            {
                                sPromptLabel = "Device Error: Parameter Check";
                            }

                            // Determine the size needed to contain all the text
                            Size sizeLabel = CalculateStaticText(LABLEWIDTH, sPromptLabel);
                            // The label gets 5 extra pixels of width, and the panel is made 20
                            // pixels taller than the text so the label, placed 10 pixels down,
                            // fits inside it.
                            this.labelPromptMessage.Size = new Size(sizeLabel.Width + 5, sizeLabel.Height);
                            this.labelPromptMessage.Text = sPromptLabel;
                            PanelLabel.Size = new Size(this.PanelLabel.Width, sizeLabel.Height + 20);

                            if (this.buttonMethod.Visible)
                                buttonMethod.Focus();
                            break;

                        case METHODGUI.GUI_ICON_ENUM:
                            break;

                        case METHODGUI.GUI_EDITFIELD_VARNAME:
                            // A null name clears the edit variable, so a later bit-8 mask builds
                            // the child editor from null.
                            if (updateValue == null)
                                m_strCurrentEditVariable = null;
                            else
                                m_strCurrentEditVariable = updateValue.ToString().TrimEnd(' ');
                            break;

                        case METHODGUI.GUI_DIALOGBUTTON1_ENUM:


                            // Next is disabled only for the DISABLED button value; every other
                            // value enables it.
                            if (Convert.ToInt32(updateValue) != (int)enumDDC_NAMUR_BUTTON_VALUE.DDC_NAMUR_BUTTON_VALUE_DISABLED)
                            {
                                buttonMethod.Enabled = true;
                            }
                            else
                            {
                                buttonMethod.Enabled = false;
                            }
                            break;

                        case METHODGUI.EXEC_CLOCAL_CHAR:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(),
                                   "[MethodGUI -" +
                                   MethodBase.GetCurrentMethod().Name +
                                   "] : ");
            }

            return(true);
        }

        /// <summary>
        /// Reports a Cancel press through the menu variable, always with user access and whatever
        /// the current access type is.
        /// </summary>
        private void abortDialog()
        {
            this._BO.ExecuteValue(enumSDKAccessType.SDKACCESS_USER,
                                    "__DDC_ADDONS.0.__DDC__METHODGUI_MENU",
                                    "__DDC_ADDONS.0.__DDC__METHODGUI_BUTTONBARABORT_ENUM",
                                    DIALOG_VALUE_PRESSED);
        }

        /// <summary>
        /// Sends the answer for the current step in a fixed order: the choice index when bit 1 is
        /// set, the multi-choice result when bit 32 is set, and the Next press last.
        /// </summary>
        private void okDialog()
        {
            // The list index is sent one-based: a selected third item (index 2) sends 3, and no
            // selection (index -1) sends 0.
            if ((this._VisibleItems & 1) > 0)
            {
                this._BO.ExecuteValue(this.m_enCurrentAccessType,
                                             "__DDC_ADDONS.0.__DDC__METHODGUI_MENU",
                                             "__DDC_ADDONS.0.__DDC__METHODGUI_CHOICESRESULT",
                                             (listBoxChoices.SelectedIndex + 1));
            }
            // Bit 32 sends the last value reported for the multi-choice result variable.
            if ((this._VisibleItems & 32) > 0)
            {
                this._BO.ExecuteValue(this.m_enCurrentAccessType,
                                      "__DDC_ADDONS.0.__DDC__METHODGUI_MENU",
                                      "__DDC_ADDONS.0.__DDC__METHODGUI_MULTI_CHOICESRESULT",
                                      m_objMultiChoicesResult);
            }
            // The button press always uses user access, while the result writes above use
            // m_enCurrentAccessType.
            this._BO.ExecuteValue(enumSDKAccessType.SDKACCESS_USER,
                                 "__DDC_ADDONS.0.__DDC__METHODGUI_MENU",
                                 "__DDC_ADDONS.0.__DDC__METHODGUI_DIALOGBUTTON1_ENUM",
                                 DIALOG_VALUE_PRESSED);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Cancel button click; same path as Escape in the list and as AbortDialog when Cancel is
        /// visible.
        /// </summary>
        private void buttonAbort_Click(object sender, System.EventArgs e)
        {
            abortDialog();
        }
        /// <summary>
        /// Next button click; same path as Enter in the list.
        /// </summary>
        private void buttonMethod_Click(object sender, System.EventArgs e)
        {
            okDialog();
        }

        #endregion

        #region Interface methods

        /// <summary>
        /// Observer callback: the update is queued rather than handled here, and ExecuteCall
        /// applies it later from the job's variable, attribute and value.
        /// </summary>
        public void OnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, Object newValue)
        {
            _JobManager.QueueJob(new SDKUpdateJob(iVariable, enObserver, newValue, 0, "UpdateJob", _JobExecuter));
        }

        /// <summary>
        /// Label-module updates go into the same queue, so their indices are read against the same
        /// METHODGUI switch.
        /// </summary>
        void IXPLabelModuleObserverCallback.OnUpdate(int iVariable, enumLabelModuleObserverType enObserver, System.Object newValue)
        {
            _JobManager.QueueJob(new SDKUpdateJob(iVariable, enObserver, newValue, 0, "UpdateJob", _JobExecuter));
        }

        #endregion

        #region Control support   

        /// <summary>
        /// Sets the window icon from an embedded resource, whose name must include the resource's
        /// namespace prefix.
        /// </summary>
        private void SetFormIcon(string strEmbeddedResource)
        {
            Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(strEmbeddedResource);
            this.Icon = new Icon(stream);
        }

        private void SetIcon(PictureBox pictureBox, string strEmbeddedResource)
        {
            Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(strEmbeddedResource);

            pictureBox.Image = Image.FromStream(stream);
        }


        #endregion

        #region Helper Methods

        private bool validateText(Object objValue)
        {
            bool bIsValid = true;

            try
            {
                // Attempt to change data type of text to last update value
                System.Convert.ChangeType(objValue, m_objLastUpdate.GetType());
            }
            catch
            {
                // change failed - data not valid
                bIsValid = false;
            }

            // If lastupdate value is float or double, validate against 
            // 'IEEE: +INFINITE' and 'IEEE: -INFINITE' strings - if so, data valid
            if ((m_objLastUpdate is float | m_objLastUpdate is double) &&
                (String.Compare((string)objValue, "IEEE: +INFINITE") == 0 |
                 String.Compare((string)objValue, "IEEE: -INFINITE") == 0))
            {
                bIsValid = true;
            }

            return (bIsValid);
        }

       #endregion

        #region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.labelPromptMessage = new System.Windows.Forms.Label();
            this.buttonMethod = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.listBoxChoices = new System.Windows.Forms.ListBox();
            this.PanelLeft = new System.Windows.Forms.Panel();
            this.PanelMain = new System.Windows.Forms.Panel();
            this.PanelValue = new System.Windows.Forms.Panel();
            this.SplitTop = new System.Windows.Forms.Splitter();
            this.PanelLabel = new System.Windows.Forms.Panel();
            this.SplitLeft = new System.Windows.Forms.Splitter();
            this.PanelButton = new System.Windows.Forms.Panel();
            this.SplitBottom = new System.Windows.Forms.Splitter();
            this.PanelMain.SuspendLayout();
            this.PanelValue.SuspendLayout();
            this.PanelLabel.SuspendLayout();
            this.PanelButton.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelPromptMessage
            // 
            this.labelPromptMessage.Location = new System.Drawing.Point(0, 10);
            this.labelPromptMessage.Name = "labelPromptMessage";
            this.labelPromptMessage.Size = new System.Drawing.Size(528, 16);
            this.labelPromptMessage.TabIndex = 5;
            this.labelPromptMessage.Text = "labelPromptMessage";
            // 
            // buttonMethod
            // 
            this.buttonMethod.Location = new System.Drawing.Point(360, 8);
            this.buttonMethod.Name = "buttonMethod";
            this.buttonMethod.Size = new System.Drawing.Size(80, 24);
            this.buttonMethod.TabIndex = 7;
            this.buttonMethod.Text = "&Next";
            this.buttonMethod.Click += new System.EventHandler(this.buttonMethod_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(448, 8);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 24);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonAbort_Click);
            // 
            // listBoxChoices
            // 
            this.listBoxChoices.HorizontalScrollbar = true;
            this.listBoxChoices.Location = new System.Drawing.Point(0, 0);
            this.listBoxChoices.Name = "listBoxChoices";
            this.listBoxChoices.Size = new System.Drawing.Size(240, 108);
            this.listBoxChoices.TabIndex = 6;
            this.listBoxChoices.KeyDown += new System.Windows.Forms.KeyEventHandler(this.control_KeyDown);
            // 
            // PanelLeft
            // 
            this.PanelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.PanelLeft.Location = new System.Drawing.Point(0, 0);
            this.PanelLeft.Name = "PanelLeft";
            this.PanelLeft.Size = new System.Drawing.Size(16, 238);
            this.PanelLeft.TabIndex = 5;
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.PanelValue);
            this.PanelMain.Controls.Add(this.SplitTop);
            this.PanelMain.Controls.Add(this.PanelLabel);
            this.PanelMain.Controls.Add(this.SplitLeft);
            this.PanelMain.Controls.Add(this.PanelLeft);
            this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelMain.Location = new System.Drawing.Point(0, 0);
            this.PanelMain.Name = "PanelMain";
            this.PanelMain.Size = new System.Drawing.Size(560, 238);
            this.PanelMain.TabIndex = 7;
            // 
            // PanelValue
            // 
            this.PanelValue.Controls.Add(this.listBoxChoices);
            this.PanelValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelValue.Location = new System.Drawing.Point(19, 35);
            this.PanelValue.Name = "PanelValue";
            this.PanelValue.Size = new System.Drawing.Size(541, 203);
            this.PanelValue.TabIndex = 11;
            // 
            // SplitTop
            // 
            this.SplitTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.SplitTop.Location = new System.Drawing.Point(19, 32);
            this.SplitTop.Name = "SplitTop";
            this.SplitTop.Size = new System.Drawing.Size(541, 3);
            this.SplitTop.TabIndex = 10;
            this.SplitTop.TabStop = false;
            this.SplitTop.Visible = false;
            // 
            // PanelLabel
            // 
            this.PanelLabel.Controls.Add(this.labelPromptMessage);
            this.PanelLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelLabel.Location = new System.Drawing.Point(19, 0);
            this.PanelLabel.Name = "PanelLabel";
            this.PanelLabel.Size = new System.Drawing.Size(541, 32);
            this.PanelLabel.TabIndex = 9;
            // 
            // SplitLeft
            // 
            this.SplitLeft.Location = new System.Drawing.Point(16, 0);
            this.SplitLeft.Name = "SplitLeft";
            this.SplitLeft.Size = new System.Drawing.Size(3, 238);
            this.SplitLeft.TabIndex = 8;
            this.SplitLeft.TabStop = false;
            this.SplitLeft.Visible = false;
            // 
            // PanelButton
            // 
            this.PanelButton.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.PanelButton.Controls.Add(this.buttonCancel);
            this.PanelButton.Controls.Add(this.buttonMethod);
            this.PanelButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.PanelButton.Location = new System.Drawing.Point(0, 238);
            this.PanelButton.Name = "PanelButton";
            this.PanelButton.Size = new System.Drawing.Size(560, 40);
            this.PanelButton.TabIndex = 4;
            // 
            // SplitBottom
            // 
            this.SplitBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.SplitBottom.Location = new System.Drawing.Point(0, 235);
            this.SplitBottom.Name = "SplitBottom";
            this.SplitBottom.Size = new System.Drawing.Size(560, 3);
            this.SplitBottom.TabIndex = 8;
            this.SplitBottom.TabStop = false;
            this.SplitBottom.Visible = false;
            // 
            // MethodGUI
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(560, 278);
            this.ControlBox = false;
            this.Controls.Add(this.SplitBottom);
            this.Controls.Add(this.PanelMain);
            this.Controls.Add(this.PanelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.IsMdiContainer = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MethodGUI";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.PanelMain.ResumeLayout(false);
            this.PanelValue.ResumeLayout(false);
            this.PanelLabel.ResumeLayout(false);
            this.PanelButton.ResumeLayout(false);
            this.ResumeLayout(false);
		}
		#endregion
        /// <summary>
        /// Calculates the bounds for a multi line label control.
        /// </summary>
        /// <returns></returns>
        static public Size CalculateStaticText(int iWidth, string sStaticText)
        {
            // Measures on a 1x1 bitmap's Graphics, so no visible control is needed; the text wraps
            // at iWidth in 8.25 pt Microsoft Sans Serif, and a prompt wider than 528 pixels
            // returns a taller size.
            Graphics graphics = System.Drawing.Graphics.FromImage(new Bitmap(1, 1));
            SizeF sizeF = graphics.MeasureString(sStaticText, new System.Drawing.Font("Microsoft Sans Serif", 8.25f), iWidth);
            // Rounds to whole pixels so the result can size controls directly.
            return System.Drawing.Size.Round(sizeF);
        }
        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            bool bRetVal = true;
            // Alt+F4 is reported as handled without reaching the base class, so the form cannot be
            // closed that way; with ControlBox off, the dialog ends only through Next or Cancel.
            if (keyData != (Keys.Alt | Keys.F4))
                bRetVal = base.ProcessDialogKey(keyData);
            return (bRetVal);
        }

        /// <summary>
        /// Enter and Escape in the list answer the step directly, without checking whether Next or
        /// Cancel is visible or enabled.
        /// </summary>
        private void control_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                okDialog();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                abortDialog();
            }

        }        

        /// <summary>
        /// Releases the hosted editors and drops the managers and queue; after this, OnUpdate,
        /// okDialog and abortDialog would all hit null references.
        /// </summary>
        public void Release()
        {
            try
            {
                this.ClearPanelValue();
                this._ComponentManager = null;
                this._SDKManager = null;
                this._BO = null;
                _JobManager = null;
                _JobExecuter = null;
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(),
                                   "[EnableDisableControls -" +
                                   System.Reflection.MethodBase.GetCurrentMethod().Name +
                                   "] : ");
            }
        }
        /// <summary>
        /// Enable and Disable controls base on variable value
        /// </summary>
        /// <param name="iNewValue">Variable value</param>
        private void EnableDisableControls(int iNewValue)
        {
            // A nonzero mask hides the shared wait screen; a zero mask shows it only while a
            // method is marked as running.
            if (iNewValue != 0)
            {
                Global.objWaitScreen.Hide();
                Global.waitScreenOpened = false;
            }
            //When we are about to show to dialog to 768HD, we close the waiting for connection dialog. 
            else if (Global.bMethodRunningStatus)
            {
                Global.objWaitScreen.Show();
                Global.waitScreenOpened = true;
            }
            // Stored before any other change so okDialog uses the mask that is now on screen.
            _VisibleItems = iNewValue;

            //List Menu
            if ((iNewValue & 1) > 0)
            {
                this.listBoxChoices.Visible = true;
            }
            else
            {
                this.listBoxChoices.Visible = false;
            }

            //Message Area
            this.labelPromptMessage.Visible = true;

            //Next Button
            if ((iNewValue & 16) > 0)
            {
                    this.buttonMethod.Visible = true;
            }
            else
            {
                this.buttonMethod.Visible = false;
            }

            // With bit 16 clear and the menu flag set by the visible-elements handler, the form is
            // hidden but Next is left visible. For example, mask 65 has bit 16 clear, so once 65
            // has set the menu flag the form hides.
            if ((iNewValue & 16) == 0)
            {
                if (Global.isMenuDisplay == true)
                {
                    this.Hide();
                    this.buttonMethod.Visible = true;
                }
                else
                {
                    this.buttonMethod.Visible = false;
                }
            }
            // Bit 8 rebuilds the edit field: old editors are released, a menu root is created with
            // PanelValue as its host, and a child editor for m_strCurrentEditVariable is added.
            // Without bit 8 the panel is only cleared.
            if ((iNewValue & 8) > 0)
            {
                ClearPanelValue();
                CEVariable menu = new CEVariable(this._SDKManager, m_enCurrentAccessType, "__DDC_ADDONS.0.__DDC__METHODGUI_MENU");
                menu.oControl = this.PanelValue;
                CEVariable multiVar = new CEVariable(menu, m_strCurrentEditVariable);
                menu.AddChild(multiVar.sIdentifier, multiVar);
            }
            else
                ClearPanelValue();
        }
        #region Enums
        /// <summary>
        /// Enumeration for Variable structure contained in the ADDON
        /// </summary>
        /// 
        private enum METHODGUI
        {
            /// <summary>
            /// Parse name of connected process device
            /// </summary>
            GUI_CAPTION = 0,

            /// <summary>
            /// Paramter method string. First part of the  PARAM data string
            /// </summary>
            GUI_METHOD_NAME,

            /// <summary>
            /// Method return status
            /// </summary>
            GUI_METHOD_STATUS_ENUM,

            /// <summary>
            /// 0 = DDC
            /// 1 = LHHD
            /// </summary>
            GUI_METHOD_ACCESS_TYPE,

            /// <summary>
            /// Button bar abort setting
            /// </summary>
            GUI_BUTTONBARABORT_ENUM,

            /// <summary>
            /// Visible elements of user interactive dialog bar
            /// </summary>
            GUI_VISIBLEDIALOGELEMENTS,


            /// <summary>
            /// Option Menu String for user selection
            /// </summary>
            GUI_CHOICES,

            /// <summary>
            /// Multi Option Menu String for user selection
            /// </summary>
            GUI_MULTI_CHOICES,

            /// <summary>
            /// Numbers follow declaration order from GUI_CAPTION = 0, so this member is 8; each
            /// index goes out through Initialize and comes back as the job's Variable.
            /// </summary>
            GUI_MULTI_CHOICESRESULT,


            /// <summary>
            /// User Prompt String
            /// </summary>
            GUI_PROMPTMESSAGE,

            /// <summary>
            /// Image displayed in dialog
            /// </summary>
            GUI_ICON_ENUM,

            /// <summary>
            /// Variable Value Editor/Display field
            /// </summary>
            GUI_EDITFIELD_VARNAME,

            /// <summary>
            /// Disable button for continuous mode dialog
            /// </summary>
            GUI_DIALOGBUTTON1_ENUM,

            /// <summary>
            /// Value 13, used as the observer index for the single-choice result variable; its case
            /// in ExecuteCall takes no action.
            /// </summary>
            EXEC_CLOCAL_CHAR,

            EXEC_CLOCAL_SINT2,

            EXEC_CLOCAL_SINT4,

            EXEC_CLOCAL_UINT2,

            EXEC_CLOCAL_UINT4,

            EXEC_CLOCAL_FLOAT,

            EXEC_CLOCAL_DOUBLE,

            EXEC_METHOD_LABEL,

            EXEC_CHOICES,

            EXEC_PROMPT_MESSAGE,

            EXEC_INPUTLABEL
        }
        #endregion
    }
}
