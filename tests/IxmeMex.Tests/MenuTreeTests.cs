/*
 * These tests drive the menu tree through FakeSdk, which pushes attribute values by object name. A
 * root CEMenu is started with a TreeGui set as the static CEData.ioDataLayer. Pushing a menu's
 * validity, style, label and items makes its children appear in oMenuChildCollection. A window is
 * then selected into a panel and CDataLayer.Instance().NextLevelMenuItems builds its controls.
 * Only after that are the variable's attributes pushed and its field looked up. The tests check
 * edit keys on a field, the rebuild of a window's controls after its panel was cleared, and the
 * modal method menu dialog.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SDKTYPELIBLib;
using VelledexCollectionLayer;
using Xunit;

namespace IxmeMex.Tests
{
    /// <summary>
    /// The menu tree as 003 starts it: a root CEMenu that the SDK (played by FakeSdk) gives its
    /// validity, style, label and items, with CDataLayer building the tree and the screens.
    /// </summary>
    public class MenuTreeTests
    {
        /// <summary>Does what CApplicationGUI.DisplayMenusInTreeView does: shows the root's node
        /// and selects it, which puts the root's screen into the work panel.</summary>
        private class TreeGui : IDataLayer
        {
            public readonly TreeView oTree = new TreeView();
            public readonly Panel oPanel = new Panel();
            /// <summary>
            /// The root is looked up here under "root_menu"; StartRoot hands this same list to the
            /// root as its oTempMasterCollection.
            /// </summary>
            public readonly CKeyedList oMaster = new CKeyedList();
            /// <summary>
            /// Counts calls to DisplayMenusInTreeView, so a test can tell how often the code under
            /// test asked for the tree.
            /// </summary>
            public int iShown;

            public void DisplayMenusInTreeView()
            {
                iShown++;
                CEMenu oRoot = (CEMenu)oMaster.GetValue("root_menu");
                // Clearing before adding keeps a repeated call from leaving the root's node in the
                // tree twice.
                oTree.Nodes.Clear();
                oTree.Nodes.Add(oRoot.oTreeNode);
                // Handing the panel to the root is what selecting the node does: the root's screen
                // is put into the work panel.
                oRoot.SetControl(oPanel);
            }
        }

        /// <summary>
        /// The value for the third column of an items row, marking the entry as a menu.
        /// </summary>
        private const enumSDKDDMenuItemType MENU = enumSDKDDMenuItemType.eSDKDDMI_MENU;

        /// <summary>Starts the root menu as 003 CEltaVel.OnInitialized does.</summary>
        private static CEMenu StartRoot(FakeSdk oSdk, TreeGui oGui)
        {
            // ioDataLayer is static and shared by every test, so each start sets it again to reach
            // this test's TreeGui.
            CEData.ioDataLayer = oGui;
            CEMenu oMenu = new CEMenu(oSdk, "root_menu", enumSDKAccessType.SDKAccessServer, false);
            oMenu.oTempMasterCollection = oGui.oMaster;
            oMenu.sLabel = "Device";
            oMenu.eStyle = enumMenuType.UP_DOWN_MENU;
            // The root gets its tree node before any attribute is pushed; DisplayMenusInTreeView
            // later adds the root's oTreeNode to the tree.
            oMenu.SetControl(new CETreeNode(oMenu));
            return oMenu;
        }

        /// <summary>Reports a menu (or window) valid, of a style, with a label.</summary>
        private static void Report(FakeSdk oSdk, string sName, string sStyle, string sLabel)
        {
            // The validity is pushed first, then the style, then the label.
            oSdk.Push(sName, enumSDKStdAttributeObserver.eSDKSALV_INVALID_MENU, true);
            oSdk.Push(sName, enumSDKStdAttributeObserver.eSDKSALV_STYLE, sStyle);
            oSdk.Push(sName, enumSDKStdAttributeObserver.eSDKSALV_LABEL, sLabel);
        }

        /// <summary>A root menu with a window "process" holding the given items, the window
        /// selected into a panel as CApplicationGUI.AfterSelectItem does.</summary>
        private static Panel OpenWindow(FakeSdk oSdk, object[,] aWindowItems)
        {
            // A sized panel gives the window's controls room to lay out.
            Panel oPanel = new Panel { Size = new System.Drawing.Size(800, 600) };
            OpenWindow(oSdk, aWindowItems, oPanel);
            return oPanel;
        }

        private static CEWindow OpenWindow(FakeSdk oSdk, object[,] aWindowItems, Panel oPanel)
        {
            // Each window gets a fresh TreeGui, so no nodes or counts carry over from an earlier
            // call.
            CEMenu oRoot = StartRoot(oSdk, new TreeGui());
            Report(oSdk, "root_menu", "MENU", "Device");
            // Each items row is { name, 0, item type }; here the root has the one child "process".
            oSdk.Push("root_menu", enumSDKStdAttributeObserver.eSDKSALV_ITEMS, new object[,] { { "process", 0, (int)MENU } });
            Report(oSdk, "process", "WINDOW", "Process");
            oSdk.Push("process", enumSDKStdAttributeObserver.eSDKObserverItems, aWindowItems);

            // The cast relies on the pushed "WINDOW" style having made the child a CEWindow.
            CEWindow oWindow = (CEWindow)oRoot.oMenuChildCollection.GetValue("process");
            oWindow.SetControl(oPanel);
            // Giving the window its panel first and then calling NextLevelMenuItems is the
            // selection order that builds the window's controls in that panel.
            CDataLayer.Instance().NextLevelMenuItems(oWindow.oMenuItem, oWindow);
            return oWindow;
        }

        /// <summary>A variable "temp" of the given type in the window, typed and given a value
        /// through the given attribute; gives the text box of its field.</summary>
        private static TextBox OpenField(FakeSdk oSdk, enumSDKVariableType eType, enumSDKStdAttributeObserver eValue, object oValue)
        {
            Panel oPanel = OpenWindow(oSdk, new object[,] { { "temp", 0, (int)enumSDKDDMenuItemType.eSDKDDMI_VARIABLE } });
            oSdk.Push("temp", enumSDKStdAttributeObserver.OBSERVER_VALIDITY, true);
            oSdk.Push("temp", enumSDKStdAttributeObserver.OBSERVER_TYPE, (int)eType);
            oSdk.Push("temp", eValue, oValue);
            // Single fails unless exactly one text box control and one inner TextBox were built.
            CETextBoxCtrl oField = oPanel.Controls.OfType<CETextBoxCtrl>().Single();
            return oField.Controls.OfType<TextBox>().Single();
        }

        private static TextBox OpenFloatField(FakeSdk oSdk)
        {
            return OpenField(oSdk, enumSDKVariableType.SDKVTYPE_FLOAT, enumSDKStdAttributeObserver.BASIC_OBS_RAW_VALUE, 12.5);
        }

        /// <summary>
        /// Sets the text first, then raises KeyPress through the protected OnKeyPress by
        /// reflection, so the key reaches the box without a real keyboard.
        /// </summary>
        private static void Type(TextBox oBox, string sText, char cKey)
        {
            oBox.Text = sText;
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(oBox, new object[] { new KeyPressEventArgs(cKey) });
        }

        [Fact]
        public void ACancelledOrOutOfRangeEditIsNotWritten()
        {
            FakeSdk oSdk = new FakeSdk();
            TextBox oBox = OpenFloatField(oSdk);

            // Escape cancels the edit: nothing is written, and the box shows 12.5 again, not the
            // typed 17.
            Type(oBox, "17", (char)27);

            Assert.Empty(oSdk.Calls);
            Assert.Equal(12.5, double.Parse(oBox.Text));

            // A fresh FakeSdk starts with an empty Calls list, so the second case is checked on
            // its own.
            oSdk = new FakeSdk();
            oBox = OpenField(oSdk, enumSDKVariableType.SDKVTYPE_INTEGER32, enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_VALUE, 7);
            // Pushing the items { 0, 100 } for temp: with these, 150 is refused and 50 is written.
            oSdk.Push("temp", enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_ITEMS, new object[] { 0, 100 });
            Type(oBox, "150", '\r');
            Assert.Empty(oSdk.Calls);
            Type(oBox, "50", '\r');
            // The entry reads as element temp and value 50; GuiSdk.Writes turns entries of this
            // form into "temp=50".
            Assert.Contains("ExecuteMenuObject temp temp 50", oSdk.Calls);
        }

        [Fact]
        public void ReselectedWindowRebuildsItsStaticText()
        {
            FakeSdk oSdk = new FakeSdk();
            // A CEPanelCtrl is used because the test needs its Clear.
            CEPanelCtrl oPanel = new CEPanelCtrl { Size = new System.Drawing.Size(800, 600) };
            CEWindow oWindow = OpenWindow(oSdk, new object[,] { { "note", 0, (int)enumSDKDDMenuItemType.eSDKDDMI_STATICTEXT } }, oPanel);
            Assert.Single(oPanel.Controls.OfType<CEStaticCtrl>());

            // After the clear the same window is selected into the same panel again; Single then
            // shows the static text is rebuilt once, neither lost nor doubled.
            oPanel.Clear();   // another node selected (CApplicationGUI.AfterSelectItem)
            oWindow.SetControl(oPanel);
            CDataLayer.Instance().NextLevelMenuItems(oWindow.oMenuItem, oWindow);

            Assert.Single(oPanel.Controls.OfType<CEStaticCtrl>());
        }

        [Fact]
        public void AMethodMenuShownModallyTakesTheMenuTitle_ItsCloseWritesTheAbort()
        {
            FakeSdk oSdk = new FakeSdk();
            CEDialog oDialog = new CEDialog(new CEMenu(oSdk, "method_menu", enumSDKAccessType.SDKAccessServer, false), false);
            oDialog.sLabel = "Method menu";
            // These global flags are static state shared by all tests, so the finally block resets
            // them.
            Common.Global.isMenuDisplay = true;
            Common.Global.isMenuDisplayOpened = false;
            Common.Global.menuDisplayTitle = "Choose a step";
            string sShownTitle = null;
            // A Forms timer ticks on this thread's message loop, which runs while the modal dialog
            // is shown, so it can find and close the dialog.
            Timer oClose = new Timer { Interval = 100 };
            oClose.Tick += (s, e) =>
            {
                Form oShown = Application.OpenForms.OfType<CEDialogCtrl>().FirstOrDefault(f => f.Visible);
                // Until the dialog is visible the tick does nothing and waits for the next one.
                if (oShown != null)
                {
                    // Stopping first keeps a later tick from clicking cancel a second time.
                    oClose.Stop();
                    sShownTitle = oShown.Text;
                    ((Button)oShown.Controls.Find("btnCancel", true).Single()).PerformClick();
                }
            };
            try
            {
                oClose.Start();
                // The test relies on this call returning only after the dialog has closed, since
                // the timer's results are asserted right after.
                new CEDialogCtrl(oDialog, true).Dispose();

                Assert.Equal("Choose a step", sShownTitle);
                // The cancel click writes 2 to the abort element of the method GUI add-on menu.
                Assert.Contains("ExecuteMenuObject __DDC_ADDONS.0.__DDC__METHODGUI_MENU __DDC_ADDONS.0.__DDC__METHODGUI_BUTTONBARABORT_ENUM 2", oSdk.Calls);
            }
            finally
            {
                oClose.Dispose();
                Common.Global.isMenuDisplay = false;
                Common.Global.isMenuDisplayOpened = false;
            }
        }
    }
}
