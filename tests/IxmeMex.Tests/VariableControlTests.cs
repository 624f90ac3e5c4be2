using System;
using System.Linq;
using System.Windows.Forms;
using SDKTYPELIBLib;
using Xunit;

namespace IxmeMex.Tests
{
    /// <summary>
    /// Variables of a window as the SDK (played by FakeSdk) types them: CDataLayer builds the
    /// typed variable, the variable its control, and the control is laid out by 009 and fed by
    /// the variable's observers.
    /// </summary>
    public class VariableControlTests
    {
        /// <summary>
        /// The third column of an item row holds the item type as an int.
        /// </summary>
        private const int VARIABLE = (int)enumSDKDDMenuItemType.eSDKDDMI_VARIABLE;

        /// <summary>A window "process" with the given variables, selected into a panel as
        /// CApplicationGUI.AfterSelectItem does.</summary>
        private static Panel OpenWindow(FakeSdk oSdk, params string[] asVariables)
        {
            object[,] aItems = new object[asVariables.Length, 3];
            for (int i = 0; i < asVariables.Length; i++)
            {
                aItems[i, 0] = asVariables[i];
                aItems[i, 1] = 0;
                aItems[i, 2] = VARIABLE;
            }
            return OpenWindow(oSdk, aItems);
        }

        private static Panel OpenWindow(FakeSdk oSdk, object[,] aItems)
        {
            // This field is process-wide. It is cleared so the window does not start with the data
            // layer of an earlier test.
            CEData.ioDataLayer = null;
            CEMenu oRoot = new CEMenu(oSdk, "root_menu", enumSDKAccessType.SDKAccessServer, false);
            oRoot.oTempMasterCollection = new VelledexCollectionLayer.CKeyedList();
            oRoot.SetControl(new CETreeNode(oRoot));
            // The order matters: FakeSdk delivers only to callbacks already attached. The root's
            // items must arrive before any push to "process", so that the child exists and
            // observes before its own values are pushed.
            oSdk.Push("root_menu", enumSDKStdAttributeObserver.eSDKSALV_INVALID_MENU, true);
            oSdk.Push("root_menu", enumSDKStdAttributeObserver.eSDKSALV_STYLE, "MENU");
            oSdk.Push("root_menu", enumSDKStdAttributeObserver.eSDKSALV_ITEMS, new object[,] { { "process", 0, (int)enumSDKDDMenuItemType.eSDKDDMI_MENU } });
            oSdk.Push("process", enumSDKStdAttributeObserver.eSDKSALV_INVALID_MENU, true);
            oSdk.Push("process", enumSDKStdAttributeObserver.eSDKSALV_STYLE, "WINDOW");
            oSdk.Push("process", enumSDKStdAttributeObserver.eSDKSALV_LABEL, "Process");
            oSdk.Push("process", enumSDKStdAttributeObserver.eSDKObserverItems, aItems);

            // The cast throws InvalidCastException if the child made for "process" is not a
            // CEWindow.
            CEWindow oWindow = (CEWindow)oRoot.oMenuChildCollection.GetValue("process");
            // Gives 009 room to lay out the controls.
            Panel oPanel = new Panel { Size = new System.Drawing.Size(800, 600) };
            oWindow.SetControl(oPanel);
            CDataLayer.Instance().NextLevelMenuItems(oWindow.oMenuItem, oWindow);
            return oPanel;
        }

        /// <summary>
        /// Call only after OpenWindow has created the variable; an earlier push has no observer and
        /// is dropped.
        /// </summary>
        private static void Type(FakeSdk oSdk, string sName, enumSDKVariableType eType)
        {
            oSdk.Push(sName, enumSDKStdAttributeObserver.OBSERVER_VALIDITY, true);
            oSdk.Push(sName, enumSDKStdAttributeObserver.OBSERVER_TYPE, (int)eType);
        }

        /// <summary>Day 7, month 5, year 124 (2024) in the SDK's packed DATE form.</summary>
        private const uint DATE_2024_05_07 = (7u << 16) | (5u << 8) | 124u;

        /// <summary>
        /// (7 &lt;&lt; 16) | (5 &lt;&lt; 8) | 124 = 458752 + 1280 + 124 = 460156.
        /// </summary>
        [Fact]
        public void DateVariableShowsItsPackedDateAndEachUpdate()
        {
            FakeSdk oSdk = new FakeSdk();
            Panel oPanel = OpenWindow(oSdk, "made");
            Type(oSdk, "made", enumSDKVariableType.SDKVTYPE_DATE);
            oSdk.Push("made", enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_LABEL, "Made on");
            oSdk.Push("made", enumSDKStdAttributeObserver.enumSDKStdAttributeObserverDATE, DATE_2024_05_07);
            CEDateTimeCtrl oMade = oPanel.Controls.OfType<CEDateTimeCtrl>().Single();
            // Shown as month/day/year.
            Assert.Equal("05/07/2024", oMade.Value);
            Assert.Equal("Made on", oMade.Label);

            // Adding 1 << 16 raises only the day byte, 7 to 8.
            oSdk.Push("made", enumSDKStdAttributeObserver.enumSDKStdAttributeObserverDATE, DATE_2024_05_07 + (1u << 16));

            Assert.Equal("05/08/2024", oMade.Value);
        }
    
        /// <summary>A chart "levels" of the given type in the window with one source "tank1" (scale
        /// 0..100) showing the float variable "level1".</summary>
        private static Panel OpenChart(FakeSdk oSdk, enumSDKDDChartType eChartType)
        {
            Panel oPanel = OpenWindow(oSdk, new object[,] { { "levels", 0, (int)enumSDKDDMenuItemType.eSDKDDMI_CHART } });
            // Each object is described after the object that refers to it: levels, then tank1,
            // then scale1, then level1. That way its observers exist before its values arrive.
            oSdk.Push("levels", enumSDKStdAttributeObserver.eSSCHTYPE, (int)eChartType);
            oSdk.Push("levels", enumSDKStdAttributeObserver.eSSDDCHLABEL, "Tank levels");
            oSdk.Push("levels", enumSDKStdAttributeObserver.eSSDDCHMENUITEM,
                      new object[] { new SydaTec.DDSDK1Manager.SDKDDObjectReference("tank1", enumSDKObjectType.sdkOTSource) });
            oSdk.Push("tank1", enumSDKStdAttributeObserver.eSDKSALV_LABEL, "Tank 1");
            oSdk.Push("tank1", enumSDKStdAttributeObserver.eSDKSALV_LINECOLOR, "255");
            oSdk.Push("tank1", enumSDKStdAttributeObserver.eSDKSALV_REFERENCE,
                      new SydaTec.DDSDK1Manager.SDKDDObjectReference("scale1", enumSDKObjectType.sdkOTAxis));
            oSdk.Push("scale1", enumSDKStdAttributeObserver.eSSADOXMIN, 0);
            oSdk.Push("scale1", enumSDKStdAttributeObserver.eSSADOXMAX, 100);
            oSdk.Push("tank1", enumSDKStdAttributeObserver.eSDKSALV_LIST,
                      new object[] { new SydaTec.DDSDK1Manager.SDKDDObjectReference("level1", enumSDKObjectType.sdkOTVariable) });
            Type(oSdk, "level1", enumSDKVariableType.SDKVTYPE_FLOAT);
            return oPanel;
        }

        [Fact]
        public void BarChartRendersItsValueThroughTheChartStandIn()
        {
            FakeSdk oSdk = new FakeSdk();
            Panel oPanel = OpenChart(oSdk, enumSDKDDChartType.eSDKDDChartHorizontalBar);

            // The source label "Tank 1" and this value together make the image map text checked
            // below.
            oSdk.Push("level1", enumSDKStdAttributeObserver.OBSERVER_ITEMVALUE, 42.5);

            Control oChart = oPanel.Controls.OfType<IxmeMex.Controls.CE_hBarChartCtrl>().Single();
            ChartDirector.WinChartViewer oViewer = oChart.Controls.OfType<ChartDirector.WinChartViewer>().Single();
            Assert.NotNull(oViewer.Image);
            Assert.Contains("Tank 1: 42.5", oViewer.ImageMap);
        }

        [Fact]
        public void IndexAndBitEnumVariablesKeepEveryUpdate()
        {
            FakeSdk oSdk = new FakeSdk();
            Panel oPanel = OpenWindow(oSdk, "step", "flags");
            Type(oSdk, "step", enumSDKVariableType.SDKVTYPE_INDEX);
            Type(oSdk, "flags", enumSDKVariableType.SDKVTYPE_BITENUM8);
            oSdk.Push("step", enumSDKStdAttributeObserver.ENUM_OBS_ITEMS, new object[,] { { 0UL, "A" }, { 1UL, "B" }, { 2UL, "C" } });
            // Two updates in a row; the later value 2 must be the one shown.
            oSdk.Push("step", enumSDKStdAttributeObserver.BASIC_OBS_RAW_VALUE, 1);
            oSdk.Push("step", enumSDKStdAttributeObserver.BASIC_OBS_RAW_VALUE, 2);
            // Items without a help column.
            oSdk.Push("flags", enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_ENUM, new object[,] { { 1UL, "High" }, { 2UL, "Low" } });
            // Only the item labels are checked for flags.
            oSdk.Push("flags", enumSDKStdAttributeObserver.enumSDKStdAttributeObserverVALUE, 2UL);

            // Keys 0, 1 and 2 equal their positions, so raw value 2 selects index 2.
            Assert.Equal(2, oPanel.Controls.OfType<CEComboBoxIndexCtrl>().Single().SelectedIndex);
            Assert.Equal(new[] { "High", "Low" },
                         oPanel.Controls.OfType<CECheckBoxCtrl>().Single().Controls.OfType<CheckBox>().Select(c => c.Text));

            // Item keys that are not their positions: the value is the key of the item selected.
            oSdk.Push("step", enumSDKStdAttributeObserver.ENUM_OBS_ITEMS, new object[,] { { 1UL, "A" }, { 2UL, "B" }, { 5UL, "C" } });
            // Raw value 2 is the key of "B", which is at position 1.
            oSdk.Push("step", enumSDKStdAttributeObserver.BASIC_OBS_RAW_VALUE, 2);
            Assert.Equal(1, oPanel.Controls.OfType<CEComboBoxIndexCtrl>().Single().SelectedIndex);
        }

        [Fact]
        public void CollapsingATreeNodeReportsThatNode()
        {
            FakeSdk oSdk = new FakeSdk();
            CETreeView oTree = new CETreeView { Size = new System.Drawing.Size(200, 200) };
            CEMenu oRoot = new CEMenu(oSdk, "root_menu", enumSDKAccessType.SDKAccessServer, false);
            oRoot.sLabel = "Device";
            CETreeNode oNode = new CETreeNode(oRoot);
            oNode.Nodes.Add("child");
            oTree.Nodes.Add(oNode);
            // Creates the handle so the node has real Bounds and Expand takes effect.
            oTree.CreateControl();
            oNode.Expand();
            CEData oReported = null;
            // Subscribed after Expand, so only the click and the collapse can set oReported.
            oTree.AfterNodeSelect += (s, e) => oReported = e.oData;

            System.Drawing.Rectangle rNode = oNode.Bounds;
            // OnMouseDown is protected, so it is called through reflection. The point lies 2 px
            // inside the node so the click hits it.
            typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(oTree, new object[] { new MouseEventArgs(MouseButtons.Left, 1, rNode.X + 2, rNode.Y + 2, 0) });
            oNode.Collapse();

            Assert.Same(oRoot, oReported);
            // tnSelectedNode is static, one of the process-wide states that keep these tests
            // serial.
            Assert.Same(oNode, CETreeView.tnSelectedNode);
        }
    }
}
