/*
 * A COM-visible WinForms user control that hosts a device interface: an identification header, a
 * toolbar, a menu tree on the left, a scrolling content panel, and a bottom bar with a timestamp
 * and a Refresh button. The constructor creates CEltaVel and passes it this control. CEltaVel then
 * calls DisplayMenusInTreeView to fill the tree from its master collection. Selecting a node
 * builds that node's window or menu into PanelCtrl and passes the node's menu item to the
 * data-layer singleton. Two one-second timers poll shared Global state for connection status, the
 * Alerts page and the wait screen. Disposal releases child controls and components that implement
 * IRelease, and clears the static node list once no counted instance is left.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;

using Microsoft.Win32;

using CWBASEINTERFACESLib;
using SDKTYPELIBLib;

using UserInterfaceBase;

using IxmeMex;
using VelledexCollectionLayer;
using Common;
namespace EltaVel
{
    /// <summary>
    /// The fixed Guid and ProgId are the identity under which COM clients create this control, so
    /// changing either one breaks existing registrations.
    /// </summary>
    [ComVisible(true), 
    Guid("77CBB5E0-DE34-40f1-A681-E37BEB83F1C9"),
    ProgId("EltaVel.CApplicationGUI")]



    public class CApplicationGUI : System.Windows.Forms.UserControl,
        IDataLayer,
        IRelease,
        ISDKModuleProvider
    {
        //lock(this.objErrLog) always
        public Logger.CLog objErrLog = null;

        //Define local classes
        public CEltaVel oEltaVel = null;
        public System.Windows.Forms.PictureBox pbDevice;
        public System.Windows.Forms.PictureBox pbCompanyLog;

        //Local Members
        public System.Windows.Forms.Label lbDeviceTag;
        public System.Windows.Forms.Label lbDeviceId;
        public System.Windows.Forms.Label lbDeviceName;
        public System.Windows.Forms.Label lbDeviceVendor;
        public System.Windows.Forms.Label lbDeviceTagValue;
        public System.Windows.Forms.Label lbDeviceIdValue;
        public System.Windows.Forms.Label lbDeviceNameValue;
        public System.Windows.Forms.Label lbDeviceVendorValue;

        //Local Variables
        public CEData oEDataMenu = null;
        /// <summary>
        /// Set once the root node has been reselected after a disconnect, so refreshTimer_Tick does
        /// that only once per disconnection; the connected status resets it.
        /// </summary>
        public bool isdisConnectRendered = false;

        private System.Windows.Forms.ToolBar tbMain;
        private System.Windows.Forms.ToolBarButton tbnToggleTree;
        private System.Windows.Forms.ToolBarButton tbnToggleHeader;
        private System.Windows.Forms.ToolBarButton tbnSeparator;
        private System.Windows.Forms.ToolBarButton tbnHelp;
        private CETreeView MenuTree;

        private CEPanelCtrl PanelIdentification;
        private CEPanelCtrl PanelActionArea;

        private CEPanelCtrl PanelCtrlArea;
        private CEPanelCtrl PanelCtrl;

        private System.Windows.Forms.ImageList ilMain;

        private CEPanelCtrl PanelAppArea;
        private Button btnRefresh;
        private Label lblTimeStamp;
        private System.Windows.Forms.Panel PanelButtons;

        private System.Windows.Forms.Splitter SplitIdentApp;
        private System.Windows.Forms.Splitter SplitAppAction;
        private System.Windows.Forms.Splitter SplitCtrl;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList imageList_Protocol;
        /// <summary>
        /// Enabled at creation, unlike refreshTimer, which starts only after the menus have been
        /// displayed.
        /// </summary>
        private System.Windows.Forms.Timer MethodStatusTimer;
        public  System.Windows.Forms.Timer refreshTimer;
        /// <summary>
        /// Static, so all instances share one list: each constructor assigns a new list, and
        /// DisplayMenusInTreeView clears and refills it.
        /// </summary>
        public static CKeyedList oMasterNodeCollection = null;
        /// <summary>
        /// Number of constructed instances not yet disposed; Interlocked keeps the count correct if
        /// instances are created or disposed on different threads.
        /// </summary>
        private static int liveInstanceCount = 0;
        /// <summary>
        /// Ensures that each instance decrements liveInstanceCount at most once, even if Dispose
        /// runs more than once.
        /// </summary>
        private bool isInstanceCounted = false;

        /// <summary>
        /// Builds the layout and loads the images and image lists by name from this class's
        /// resources. Docked controls are laid out in reverse of the order they are added, so
        /// PanelIdentification takes the top first, then its splitter, then PanelActionArea the
        /// bottom, and PanelAppArea fills what is left.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CApplicationGUI));
            this.pbDevice = new System.Windows.Forms.PictureBox();
            this.pbCompanyLog = new System.Windows.Forms.PictureBox();
            this.lbDeviceTag = new System.Windows.Forms.Label();
            this.lbDeviceId = new System.Windows.Forms.Label();
            this.lbDeviceName = new System.Windows.Forms.Label();
            this.lbDeviceVendor = new System.Windows.Forms.Label();
            this.lbDeviceTagValue = new System.Windows.Forms.Label();
            this.lbDeviceIdValue = new System.Windows.Forms.Label();
            this.lbDeviceNameValue = new System.Windows.Forms.Label();
            this.lbDeviceVendorValue = new System.Windows.Forms.Label();
            this.SplitIdentApp = new System.Windows.Forms.Splitter();
            this.SplitAppAction = new System.Windows.Forms.Splitter();
            this.SplitCtrl = new System.Windows.Forms.Splitter();
            this.PanelActionArea = new IxmeMex.CEPanelCtrl();
            this.PanelButtons = new System.Windows.Forms.Panel();
            this.lblTimeStamp = new System.Windows.Forms.Label();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.PanelAppArea = new IxmeMex.CEPanelCtrl();
            this.PanelCtrlArea = new IxmeMex.CEPanelCtrl();
            this.PanelCtrl = new IxmeMex.CEPanelCtrl();
            this.MenuTree = new IxmeMex.CETreeView();
            this.tbMain = new System.Windows.Forms.ToolBar();
            this.tbnToggleTree = new System.Windows.Forms.ToolBarButton();
            this.tbnToggleHeader = new System.Windows.Forms.ToolBarButton();
            this.tbnSeparator = new System.Windows.Forms.ToolBarButton();
            this.tbnHelp = new System.Windows.Forms.ToolBarButton();
            this.ilMain = new System.Windows.Forms.ImageList(this.components);
            this.PanelIdentification = new IxmeMex.CEPanelCtrl();
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            this.imageList_Protocol = new System.Windows.Forms.ImageList(this.components);
            this.MethodStatusTimer = new System.Windows.Forms.Timer(this.components);
            this.PanelActionArea.SuspendLayout();
            this.PanelButtons.SuspendLayout();
            this.PanelAppArea.SuspendLayout();
            this.PanelCtrlArea.SuspendLayout();
            this.PanelIdentification.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbDevice
            // 
            this.pbDevice.Image = ((System.Drawing.Image)(resources.GetObject("pbDevice.Image")));
            this.pbDevice.Location = new System.Drawing.Point(720, 4);
            this.pbDevice.Name = "pbDevice";
            this.pbDevice.Size = new System.Drawing.Size(168, 92);
            this.pbDevice.TabIndex = 15;
            this.pbDevice.TabStop = false;
            // 
            // pbCompanyLog
            // 
            this.pbCompanyLog.Image = ((System.Drawing.Image)(resources.GetObject("pbCompanyLog.Image")));
            this.pbCompanyLog.Location = new System.Drawing.Point(8, 12);
            this.pbCompanyLog.Name = "pbCompanyLog";
            this.pbCompanyLog.Size = new System.Drawing.Size(142, 82);
            this.pbCompanyLog.TabIndex = 14;
            this.pbCompanyLog.TabStop = false;
            // 
            // lbDeviceTag
            // 
            this.lbDeviceTag.BackColor = System.Drawing.Color.Transparent;
            this.lbDeviceTag.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbDeviceTag.Location = new System.Drawing.Point(416, 52);
            this.lbDeviceTag.Name = "lbDeviceTag";
            this.lbDeviceTag.Size = new System.Drawing.Size(72, 24);
            this.lbDeviceTag.TabIndex = 19;
            this.lbDeviceTag.Text = "Device Tag :";
            this.lbDeviceTag.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbDeviceId
            // 
            this.lbDeviceId.BackColor = System.Drawing.Color.Transparent;
            this.lbDeviceId.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbDeviceId.Location = new System.Drawing.Point(416, 20);
            this.lbDeviceId.Name = "lbDeviceId";
            this.lbDeviceId.Size = new System.Drawing.Size(72, 24);
            this.lbDeviceId.TabIndex = 18;
            this.lbDeviceId.Text = "Device ID :";
            this.lbDeviceId.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbDeviceName
            // 
            this.lbDeviceName.BackColor = System.Drawing.Color.Transparent;
            this.lbDeviceName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbDeviceName.Location = new System.Drawing.Point(168, 52);
            this.lbDeviceName.Name = "lbDeviceName";
            this.lbDeviceName.Size = new System.Drawing.Size(88, 24);
            this.lbDeviceName.TabIndex = 17;
            this.lbDeviceName.Text = "Device Name : ";
            this.lbDeviceName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbDeviceVendor
            // 
            this.lbDeviceVendor.BackColor = System.Drawing.Color.Transparent;
            this.lbDeviceVendor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbDeviceVendor.Location = new System.Drawing.Point(168, 20);
            this.lbDeviceVendor.Name = "lbDeviceVendor";
            this.lbDeviceVendor.Size = new System.Drawing.Size(88, 24);
            this.lbDeviceVendor.TabIndex = 16;
            this.lbDeviceVendor.Text = "Device Vendor :";
            this.lbDeviceVendor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbDeviceTagValue
            // 
            this.lbDeviceTagValue.Location = new System.Drawing.Point(488, 52);
            this.lbDeviceTagValue.Name = "lbDeviceTagValue";
            this.lbDeviceTagValue.Size = new System.Drawing.Size(232, 24);
            this.lbDeviceTagValue.TabIndex = 13;
            this.lbDeviceTagValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbDeviceIdValue
            // 
            this.lbDeviceIdValue.Location = new System.Drawing.Point(488, 20);
            this.lbDeviceIdValue.Name = "lbDeviceIdValue";
            this.lbDeviceIdValue.Size = new System.Drawing.Size(224, 24);
            this.lbDeviceIdValue.TabIndex = 12;
            this.lbDeviceIdValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbDeviceNameValue
            // 
            this.lbDeviceNameValue.Location = new System.Drawing.Point(264, 52);
            this.lbDeviceNameValue.Name = "lbDeviceNameValue";
            this.lbDeviceNameValue.Size = new System.Drawing.Size(144, 24);
            this.lbDeviceNameValue.TabIndex = 11;
            this.lbDeviceNameValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbDeviceVendorValue
            // 
            this.lbDeviceVendorValue.Location = new System.Drawing.Point(264, 20);
            this.lbDeviceVendorValue.Name = "lbDeviceVendorValue";
            this.lbDeviceVendorValue.Size = new System.Drawing.Size(144, 24);
            this.lbDeviceVendorValue.TabIndex = 10;
            this.lbDeviceVendorValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SplitIdentApp
            // 
            this.SplitIdentApp.Dock = System.Windows.Forms.DockStyle.Top;
            this.SplitIdentApp.Location = new System.Drawing.Point(0, 96);
            this.SplitIdentApp.Name = "SplitIdentApp";
            this.SplitIdentApp.Size = new System.Drawing.Size(936, 3);
            this.SplitIdentApp.TabIndex = 2;
            this.SplitIdentApp.TabStop = false;
            // 
            // SplitAppAction
            // 
            this.SplitAppAction.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.SplitAppAction.Location = new System.Drawing.Point(0, 669);
            this.SplitAppAction.Name = "SplitAppAction";
            this.SplitAppAction.Size = new System.Drawing.Size(936, 3);
            this.SplitAppAction.TabIndex = 4;
            this.SplitAppAction.TabStop = false;
            this.SplitAppAction.Visible = false;
            // 
            // SplitCtrl
            // 
            this.SplitCtrl.Location = new System.Drawing.Point(160, 0);
            this.SplitCtrl.Name = "SplitCtrl";
            this.SplitCtrl.Size = new System.Drawing.Size(3, 540);
            this.SplitCtrl.TabIndex = 11;
            this.SplitCtrl.TabStop = false;
            // 
            // PanelActionArea
            // 
            this.PanelActionArea.Controls.Add(this.PanelButtons);
            this.PanelActionArea.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.PanelActionArea.Location = new System.Drawing.Point(0, 672);
            this.PanelActionArea.Name = "PanelActionArea";
            this.PanelActionArea.Size = new System.Drawing.Size(936, 40);
            this.PanelActionArea.TabIndex = 3;
            // 
            // PanelButtons
            // 
            this.PanelButtons.Controls.Add(this.lblTimeStamp);
            this.PanelButtons.Controls.Add(this.btnRefresh);
            this.PanelButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this.PanelButtons.Location = new System.Drawing.Point(288, 0);
            this.PanelButtons.Name = "PanelButtons";
            this.PanelButtons.Size = new System.Drawing.Size(648, 40);
            this.PanelButtons.TabIndex = 1;
            // 
            // lblTimeStamp
            // 
            this.lblTimeStamp.AutoSize = true;
            this.lblTimeStamp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblTimeStamp.Location = new System.Drawing.Point(184, 12);
            this.lblTimeStamp.Name = "lblTimeStamp";
            this.lblTimeStamp.Size = new System.Drawing.Size(0, 16);
            this.lblTimeStamp.TabIndex = 1;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(566, 9);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.TabIndex = 0;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.Visible = false;
            this.btnRefresh.Click += new EventHandler(btnRefresh_Click);
            // 
            // PanelAppArea
            // 
            this.PanelAppArea.Controls.Add(this.PanelCtrlArea);
            this.PanelAppArea.Controls.Add(this.tbMain);
            this.PanelAppArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelAppArea.Location = new System.Drawing.Point(0, 99);
            this.PanelAppArea.Name = "PanelAppArea";
            this.PanelAppArea.Size = new System.Drawing.Size(936, 570);
            this.PanelAppArea.TabIndex = 5;
            // 
            // PanelCtrlArea
            // 
            this.PanelCtrlArea.Controls.Add(this.PanelCtrl);
            this.PanelCtrlArea.Controls.Add(this.SplitCtrl);
            this.PanelCtrlArea.Controls.Add(this.MenuTree);
            this.PanelCtrlArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelCtrlArea.Location = new System.Drawing.Point(0, 30);
            this.PanelCtrlArea.Name = "PanelCtrlArea";
            this.PanelCtrlArea.Size = new System.Drawing.Size(936, 540);
            this.PanelCtrlArea.TabIndex = 11;
            // 
            // PanelCtrl
            // 
            this.PanelCtrl.AutoScroll = true;
            this.PanelCtrl.BackColor = System.Drawing.SystemColors.Control;
            this.PanelCtrl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.PanelCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelCtrl.Location = new System.Drawing.Point(163, 0);
            this.PanelCtrl.Name = "PanelCtrl";
            this.PanelCtrl.Size = new System.Drawing.Size(773, 540);
            this.PanelCtrl.TabIndex = 0;
            // 
            // MenuTree
            // 
            this.MenuTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.MenuTree.Dock = System.Windows.Forms.DockStyle.Left;
            this.MenuTree.ImageIndex = -1;
            this.MenuTree.Location = new System.Drawing.Point(0, 0);
            this.MenuTree.Name = "MenuTree";
            this.MenuTree.SelectedImageIndex = -1;
            this.MenuTree.Size = new System.Drawing.Size(160, 540);
            this.MenuTree.TabIndex = 10;
            this.MenuTree.AfterNodeSelect += new IxmeMex.CETreeView.ItemSelectEventHandler(this.AfterSelectItem);
            // 
            // tbMain
            // 
            this.tbMain.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tbMain.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbnToggleTree,
            this.tbnToggleHeader,
            this.tbnSeparator,
            this.tbnHelp});
            this.tbMain.DropDownArrows = true;
            this.tbMain.ImageList = this.ilMain;
            this.tbMain.Location = new System.Drawing.Point(0, 0);
            this.tbMain.Name = "tbMain";
            this.tbMain.ShowToolTips = true;
            this.tbMain.Size = new System.Drawing.Size(936, 30);
            this.tbMain.TabIndex = 9;
            this.tbMain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbMain_ButtonClick);
            // 
            // tbnToggleTree
            // 
            this.tbnToggleTree.ImageIndex = 0;
            this.tbnToggleTree.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this.tbnToggleTree.ToolTipText = "Toggle Menu Tree Visibility";
            // 
            // tbnToggleHeader
            // 
            this.tbnToggleHeader.ImageIndex = 1;
            this.tbnToggleHeader.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this.tbnToggleHeader.ToolTipText = "Toggle Header Visibility";
            // 
            // tbnSeparator
            // 
            this.tbnSeparator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tbnHelp
            // 
            this.tbnHelp.ImageIndex = 2;
            this.tbnHelp.ToolTipText = "Help";
            // 
            // ilMain
            // 
            this.ilMain.ImageSize = new System.Drawing.Size(16, 16);
            this.ilMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilMain.ImageStream")));
            this.ilMain.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // PanelIdentification
            // 
            this.PanelIdentification.BackColor = System.Drawing.SystemColors.Window;
            this.PanelIdentification.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.PanelIdentification.Controls.Add(this.lbDeviceTag);
            this.PanelIdentification.Controls.Add(this.lbDeviceId);
            this.PanelIdentification.Controls.Add(this.lbDeviceName);
            this.PanelIdentification.Controls.Add(this.lbDeviceVendor);
            this.PanelIdentification.Controls.Add(this.pbDevice);
            this.PanelIdentification.Controls.Add(this.pbCompanyLog);
            this.PanelIdentification.Controls.Add(this.lbDeviceTagValue);
            this.PanelIdentification.Controls.Add(this.lbDeviceIdValue);
            this.PanelIdentification.Controls.Add(this.lbDeviceNameValue);
            this.PanelIdentification.Controls.Add(this.lbDeviceVendorValue);
            this.PanelIdentification.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelIdentification.Location = new System.Drawing.Point(0, 0);
            this.PanelIdentification.Name = "PanelIdentification";
            this.PanelIdentification.Size = new System.Drawing.Size(936, 96);
            this.PanelIdentification.TabIndex = 6;
            this.PanelIdentification.Visible = false;
            // 
            // refreshTimer
            // 
            this.refreshTimer.Interval = 1000;
            this.refreshTimer.Tick += new EventHandler(refreshTimer_Tick);
            // 
            // imageList_Protocol
            // 
            this.imageList_Protocol.ImageSize = new System.Drawing.Size(175, 60);
            this.imageList_Protocol.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Protocol.ImageStream")));
            this.imageList_Protocol.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // MethodStatusTimer
            // 
            this.MethodStatusTimer.Enabled = true;
            this.MethodStatusTimer.Interval = 1000;
            this.MethodStatusTimer.Tick += new System.EventHandler(this.MethodStatusTimer_Tick);
            // 
            // CApplicationGUI
            // 
            this.Controls.Add(this.PanelAppArea);
            this.Controls.Add(this.SplitAppAction);
            this.Controls.Add(this.PanelActionArea);
            this.Controls.Add(this.SplitIdentApp);
            this.Controls.Add(this.PanelIdentification);
            this.Name = "CApplicationGUI";
            this.Size = new System.Drawing.Size(936, 712);
            this.PanelActionArea.ResumeLayout(false);
            this.PanelButtons.ResumeLayout(false);
            this.PanelAppArea.ResumeLayout(false);
            this.PanelCtrlArea.ResumeLayout(false);
            this.PanelIdentification.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public CApplicationGUI()
        {
            InitializeComponent();
            // The error log goes to a fixed path at the root of drive C.
            objErrLog = new Logger.CLog(@"C:\DTM-GUI-Error.log");
            // InitializeComponent has already run, so the controls exist when CEltaVel receives
            // this instance.
            oEltaVel = new CEltaVel(this);
            oMasterNodeCollection = new CKeyedList();
            // The increment happens before the flag is set, so a later Dispose decrements only a
            // count that was actually raised.
            Interlocked.Increment(ref liveInstanceCount);
            isInstanceCounted = true;

        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                // Release is called while IsDisposed is still false, so its guard lets the child
                // release run.
                Release();
                if (components != null) 
                {
                    components.Dispose();
                    // The node list is static and shared by every instance, so it is cleared only
                    // when the last live panel is disposed.
                    if (isInstanceCounted)
                    {
                        isInstanceCounted = false;
                        // A result of zero means no other counted instance is alive, so the shared
                        // list can be emptied and dropped.
                        if (Interlocked.Decrement(ref liveInstanceCount) == 0)
                        {
                            oMasterNodeCollection.Clear();
                            oMasterNodeCollection = null;
                        }
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns null when oEltaVel is null; otherwise returns whatever CEltaVel supplies.
        /// </summary>
        public object GetSDKModuleInterface()
        {
            object oRtValue = null;
            if(oEltaVel != null)
            {
                oRtValue = oEltaVel.GetSDKModuleInterface();
            }
            return oRtValue;
        }

        //DisplayMenusInTreeView
        //Function called by oEltaVel that will display the menus in the
        //tree view contained in the CApplicationGUI.
        //Parameters:
        //Returns:
        public void DisplayMenusInTreeView()
        {
            // Any exception is logged with this method's name and swallowed, so the caller is
            // never told the tree failed to build.
            try
            {
                //Change color to Green  (light blue) when using HART protocol
                // Only HART swaps the device image; other protocols keep the image from the
                // designer resources.
                if (Common.Global.currentProtocol == "HART")
                {
                    // Only image index 1 of imageList_Protocol is used here.
                    pbDevice.Image = imageList_Protocol.Images[1];
                }

                //Declare locals
                CEMenu oCEMenu = null;
                this.SuspendLayout();

                // Clear tree
                MenuTree.Nodes.Clear();
                // The shared node list is emptied together with the tree, so a second display does
                // not keep entries from the first.
                oMasterNodeCollection.Clear();

                //Get toplevel menu
                oCEMenu = (CEMenu)oEltaVel.oMasterCollection.GetValue(oEltaVel.sMenuName);

                // Save top-level menu
                CApplicationGUI.oMasterNodeCollection.AddIfNew(oCEMenu.sLabel,
                    oCEMenu.sIdentifier);

                // Add first menu in menu list
                MenuTree.Nodes.Add(oCEMenu.oTreeNode);

                // Select first menu
                if(MenuTree.Nodes.Count >0)
                {
                    // The refresh timer is started only when a root node exists, because
                    // refreshTimer_Tick reads Nodes[0] and SelectedNode.
                    MenuTree.SelectedNode = MenuTree.Nodes[0];
                    MenuTree.Focus();
                    MenuTree.ExpandAll();

                    //Start refresh timer
                    refreshTimer.Start();
                }
                this.ResumeLayout(false);

            }
            catch(System.Exception expDTM)
            {
                Logger.CLog.AddToErrorLog(expDTM.ToString(), "[CApplicationGUI -" +
                                          System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        //tbMain_ButtonClick
        //Method to handle events on the toolbar
        //Parameters:
        //Returns:
        private void tbMain_ButtonClick(object sender,
            System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Both buttons are toggle-style and flip visibility; any other button leaves the
            // layout unchanged.
            if(e.Button == tbnToggleTree)
            {
                MenuTree.Visible = !MenuTree.Visible;
            }
            else if(e.Button == tbnToggleHeader)
            {
                PanelIdentification.Visible = !PanelIdentification.Visible;
            }
        }

        //ContorlPanelResized
        //Event handler for when the control panel is resized
        //Parameters:
        //  (object) sender
        //  (EventArgs) e
        //Returns:
        private void ContorlPanelResized(object sender,
            System.EventArgs e)
       {
            // Resize the tab control on a change in size of the panel
            foreach(System.Windows.Forms.Control oCControl in PanelCtrl.Controls)
            {
                // The match is on the simple type name, so any class named CETabCtrl matches
                // whatever its namespace, and a subclass with another name does not.
                if(oCControl.GetType().Name == "CETabCtrl")
                {
                    // Resize the control
                    oCControl.Size = new System.Drawing.Size(PanelCtrl.Size.Width ,
                        PanelCtrl.Size.Height );

                    // Recalculate main ui area
                    oCControl.PerformLayout();
                }
            }
        }


        //AfterSelectItem
        //Event handler for when an item in the tree control is selected
        //Parameters:
        //  (object) sender
        //  (ItemSelectEventArgs) e
        //Returns:
        private void AfterSelectItem(object sender,
            CETreeView.ItemSelectEventArgs e)
        {
            try
            {
                // Exceptions are logged and swallowed, as in DisplayMenusInTreeView.
                this.SuspendLayout();

                // Find the menu item of the selected node
                CDataLayer oCApp = CDataLayer.Instance();

                // Clear UI area between menu changes
                oEltaVel.oCApplicationGUI.PanelCtrl.Clear();

                // A node with no data leaves the panel empty, because it was already cleared
                // above.
                if (e.oData != null)
                {

                    // If it is a Window, Frame, or Dialog, 
                    // assign the work control on the data object
                    if (e.oData is CEWindow)
                    {
                        // Create UI in designated area
                        ((CEWindow)e.oData).SetControl(oEltaVel.oCApplicationGUI.PanelCtrl);
                    }

                    // If data object is a menu...
                    if (e.oData is CEMenu)
                    {
                        // Create UI in designated area
                        ((CEMenu)e.oData).SetControl(oEltaVel.oCApplicationGUI.PanelCtrl);
                    }

                    // Perform any items, and menues that are dependent on the menu item
                    if (e.oData.oMenuItem != null)
                    {
                        // After the UI is placed, the data-layer singleton receives both the menu
                        // item and its owning data object.
                        oCApp.NextLevelMenuItems(e.oData.oMenuItem, e.oData);
                    }
                }

                this.ResumeLayout(false);

            }
            catch (System.Exception ex)
            {
                Logger.CLog.AddToErrorLog(ex.ToString(), "[CApplicationGUI -" +
                                                       System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }



        //Release
        //Method to release this class its UI and hosted componenets
        //from memory
        //Parameters:
        //Returns:
        public void Release()
        {
            //Can't release twice and don't want to release unless
            //the object is being disposed.
            if (this.IsDisposed == false )
            {
                //Temporary storage. add the child controls and components to
                //an array list to be released.
                ArrayList oControlsToBeReleased = new ArrayList(this.Controls);

                //Add the components to be released.
                if (components != null)
                {
                    // Components such as the timers and image lists are gathered too, but only
                    // objects that implement IRelease are released.
                    oControlsToBeReleased.AddRange(this.components.Components);
                }

                //This object has been disposed we need to dispose it
                //i.e. make sure each control and component belonging to it
                //is properly disposed.
                foreach (object oControl in oControlsToBeReleased)
                {
                    // Each release is wrapped on its own, so one failing control does not stop the
                    // rest; the failure is logged only outside design mode.
                    if (oControl is UserInterfaceBase.IRelease)
                    {
                        try
                        {
                            ((UserInterfaceBase.IRelease)oControl).Release();

                        }
                        catch (System.Exception e_xcp)
                        {
                            //If this is an embedded control then we can't report it because
                            //the host hasn't provided us with an interface to the log file.
                            if (!this.DesignMode)
                            {
                                //Write to the log file.
                                Logger.CLog.AddToErrorLog(e_xcp.ToString(), "[CApplicationGUI -" +
                                    System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");

                            }
                        }
                    }

                }
             }

        }
        //refreshTimer_Tick
        //Event to when refresh timer ticks
        //Parameters:
        //Returns:
        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Global.currentStatus is compared as a string against the SDK's connection status
                // names.
                switch (Common.Global.currentStatus)
                {
                    case "sdkCSDisconnected":
                        // Once the disconnected root has been reselected, later ticks do nothing
                        // more until the status changes.
                        if (isdisConnectRendered)
                        {
                            break;
                        }
                        // TreeNode.ToString returns "TreeNode: " followed by the node's text. For
                        // example, when Global.disConnectedDevice is "X", the test passes only if
                        // the root's text is exactly "X".
                        if ("TreeNode: " + Global.disConnectedDevice == MenuTree.Nodes[0].ToString())
                        {
                            MenuTree.SelectedNode = MenuTree.Nodes[0];
                            isdisConnectRendered = true;
                            break;
                        }
                        break;
                    case "sdkCSConnected":
                        // Reconnecting clears the flag, so the next disconnection is handled
                        // again.
                        isdisConnectRendered = false;
                        break;
                    default:
                        break;
                }
                // The && stops after the text test, so Parent is read only for nodes named Alerts.
                // A null SelectedNode or Parent throws, and the empty catch skips the label update
                // for that tick.
                if ((MenuTree.SelectedNode.Text == "Alerts") && (MenuTree.SelectedNode.Parent.Text == "Service Tools"))
                {
                    // The timestamp is whatever was last stored in Global.activeAlertsTimeStamp;
                    // this tick does not change it.
                    lblTimeStamp.Text = "Active Alerts as of: " + Global.activeAlertsTimeStamp;
                    btnRefresh.Visible = true;
                }
                else
                {
                    lblTimeStamp.Text = "";
                    btnRefresh.Visible = false;
                }
           }
            catch (Exception)
            {
           }

        }

        //btnRefresh_Click
        //Event to when refresh button is clicked
        //Parameters:
        //Returns:
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                // Moving the selection to the parent takes the tree off the Alerts node, so the
                // next refreshTimer tick clears the label and hides this button.
                if (MenuTree.SelectedNode.Text == "Alerts")
                {
                    lblTimeStamp.Text = "";
                    MenuTree.SelectedNode = MenuTree.SelectedNode.Parent;
                }
            }
            catch (Exception)
            {
            }
        }
        //MethodStatusTimer_Tick
        //Event to make wait screen topmost until hart method is complete
        //Parameters:
        //Returns:
        private void MethodStatusTimer_Tick(object sender, EventArgs e)
        {
            // The flag is checked every second, and TopMost is set again so the wait screen stays
            // above other windows. Global.objWaitScreen must be non-null whenever
            // Global.waitScreenOpened is true, since this handler has no catch.
            if (Common.Global.waitScreenOpened)
            {
                Common.Global.objWaitScreen.TopMost = true;               
            }
        }
    }
}
