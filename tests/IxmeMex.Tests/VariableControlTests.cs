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
        /// The value for the third column of an items row, marking the entry as a variable.
        /// </summary>
        private const int VARIABLE = (int)enumSDKDDMenuItemType.eSDKDDMI_VARIABLE;

        /// <summary>A window "process" with the given variables, selected into a panel as
        /// CApplicationGUI.AfterSelectItem does.</summary>
        private static Panel OpenWindow(FakeSdk oSdk, params string[] asVariables)
        {
            // Every variable becomes an items row { name, 0, VARIABLE } in the order given.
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
            // ioDataLayer is static; clearing it keeps a TreeGui left by another test from being
            // called.
            CEData.ioDataLayer = null;
            CEMenu oRoot = new CEMenu(oSdk, "root_menu", enumSDKAccessType.SDKAccessServer, false);
            // A fresh list per window, so entries from earlier tests don't carry over.
            oRoot.oTempMasterCollection = new VelledexCollectionLayer.CKeyedList();
            oRoot.SetControl(new CETreeNode(oRoot));
            // The root is made valid, a menu, and given "process" as its one child; "process" is
            // then made a valid window with a label and its items.
            oSdk.Push("root_menu", enumSDKStdAttributeObserver.eSDKSALV_INVALID_MENU, true);
            oSdk.Push("root_menu", enumSDKStdAttributeObserver.eSDKSALV_STYLE, "MENU");
            oSdk.Push("root_menu", enumSDKStdAttributeObserver.eSDKSALV_ITEMS, new object[,] { { "process", 0, (int)enumSDKDDMenuItemType.eSDKDDMI_MENU } });
            oSdk.Push("process", enumSDKStdAttributeObserver.eSDKSALV_INVALID_MENU, true);
            oSdk.Push("process", enumSDKStdAttributeObserver.eSDKSALV_STYLE, "WINDOW");
            oSdk.Push("process", enumSDKStdAttributeObserver.eSDKSALV_LABEL, "Process");
            oSdk.Push("process", enumSDKStdAttributeObserver.eSDKObserverItems, aItems);

            // The cast relies on the "WINDOW" style having made the child a CEWindow.
            CEWindow oWindow = (CEWindow)oRoot.oMenuChildCollection.GetValue("process");
            Panel oPanel = new Panel { Size = new System.Drawing.Size(800, 600) };
            oWindow.SetControl(oPanel);
            // Giving the window its panel first and then calling NextLevelMenuItems is the
            // selection order that builds the controls in that panel.
            CDataLayer.Instance().NextLevelMenuItems(oWindow.oMenuItem, oWindow);
            return oPanel;
        }

        /// <summary>
        /// Validity is pushed before the type; values are pushed by the callers only after both.
        /// </summary>
        private static void Type(FakeSdk oSdk, string sName, enumSDKVariableType eType)
        {
            oSdk.Push(sName, enumSDKStdAttributeObserver.OBSERVER_VALIDITY, true);
            oSdk.Push(sName, enumSDKStdAttributeObserver.OBSERVER_TYPE, (int)eType);
        }

        /// <summary>Day 7, month 5, year 124 (2024) in the SDK's packed DATE form.</summary>
        private const uint DATE_2024_05_07 = (7u << 16) | (5u << 8) | 124u;

        [Fact]
        public void DateVariableShowsItsPackedDateAndEachUpdate()
        {
            FakeSdk oSdk = new FakeSdk();
            Panel oPanel = OpenWindow(oSdk, "made");
            Type(oSdk, "made", enumSDKVariableType.SDKVTYPE_DATE);
            oSdk.Push("made", enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_LABEL, "Made on");
            oSdk.Push("made", enumSDKStdAttributeObserver.enumSDKStdAttributeObserverDATE, DATE_2024_05_07);
            CEDateTimeCtrl oMade = oPanel.Controls.OfType<CEDateTimeCtrl>().Single();
            // Month 5, day 7 and year 2024 come out as "05/07/2024", month first.
            Assert.Equal("05/07/2024", oMade.Value);
            Assert.Equal("Made on", oMade.Label);

            // Adding 1u << 16 raises the day byte from 7 to 8 and leaves the month and year, so
            // the control must show 05/08/2024.
            oSdk.Push("made", enumSDKStdAttributeObserver.enumSDKStdAttributeObserverDATE, DATE_2024_05_07 + (1u << 16));

            Assert.Equal("05/08/2024", oMade.Value);
        }
    
        /// <summary>Charts "levels1", "levels2".. of the given type in the window; chart i has the
        /// sources "tank{i}{j}" (label "Tank {i}{j}", each with its scale 0..100), each showing the
        /// float variable "level{i}{j}".</summary>
        private static Panel OpenCharts(FakeSdk oSdk, enumSDKDDChartType eChartType, int iCharts, int iSources)
        {
            // The chart rows are { "levels1".., 0, CHART }, numbered from 1.
            object[,] aCharts = new object[iCharts, 3];
            for (int i = 0; i < iCharts; i++)
            {
                aCharts[i, 0] = "levels" + (i + 1);
                aCharts[i, 1] = 0;
                aCharts[i, 2] = (int)enumSDKDDMenuItemType.eSDKDDMI_CHART;
            }
            Panel oPanel = OpenWindow(oSdk, aCharts);
            for (int i = 1; i <= iCharts; i++)
            {
                // Each chart gets its type, its label "Tank levels i" and its sources as
                // source-typed references "tank{i}{j}".
                oSdk.Push("levels" + i, enumSDKStdAttributeObserver.eSSCHTYPE, (int)eChartType);
                oSdk.Push("levels" + i, enumSDKStdAttributeObserver.eSSDDCHLABEL, "Tank levels " + i);
                oSdk.Push("levels" + i, enumSDKStdAttributeObserver.eSSDDCHMENUITEM, Enumerable.Range(1, iSources)
                    .Select(j => (object)new SydaTec.DDSDK1Manager.SDKDDObjectReference("tank" + i + j, enumSDKObjectType.sdkOTSource)).ToArray());
                for (int j = 1; j <= iSources; j++)
                {
                    // The digits are joined, so i = 2 and j = 1 give "21", and the names become
                    // tank21, scale21 and level21; with counts below 10 each pair gives distinct
                    // names.
                    string sSource = "" + i + j;
                    oSdk.Push("tank" + sSource, enumSDKStdAttributeObserver.eSDKSALV_LABEL, "Tank " + sSource);
                    oSdk.Push("tank" + sSource, enumSDKStdAttributeObserver.eSDKSALV_LINECOLOR, "255");
                    // The source points at its axis "scale{ij}", whose minimum and maximum are
                    // then pushed as 0 and 100.
                    oSdk.Push("tank" + sSource, enumSDKStdAttributeObserver.eSDKSALV_REFERENCE,
                              new SydaTec.DDSDK1Manager.SDKDDObjectReference("scale" + sSource, enumSDKObjectType.sdkOTAxis));
                    oSdk.Push("scale" + sSource, enumSDKStdAttributeObserver.eSSADOXMIN, 0);
                    oSdk.Push("scale" + sSource, enumSDKStdAttributeObserver.eSSADOXMAX, 100);
                    // The source's list holds the one variable it shows, typed as a float right
                    // after.
                    oSdk.Push("tank" + sSource, enumSDKStdAttributeObserver.eSDKSALV_LIST,
                              new object[] { new SydaTec.DDSDK1Manager.SDKDDObjectReference("level" + sSource, enumSDKObjectType.sdkOTVariable) });
                    Type(oSdk, "level" + sSource, enumSDKVariableType.SDKVTYPE_FLOAT);
                }
            }
            return oPanel;
        }

        /// <summary>Two charts of a kind on one screen, each of two sources: each source's
        /// variable has its own control, the chart's controls pool its sources' readings, and
        /// each chart draws its own (a strip chart at its second sample).</summary>
        [Theory]
        [InlineData(enumSDKDDChartType.eSDKDDChartHorizontalBar)]
        [InlineData(enumSDKDDChartType.eSDKDDChartVerticalBar)]
        [InlineData(enumSDKDDChartType.eSDKDDChartStrip)]
        public void ChartsRenderTheirOwnSourcesValuesThroughTheChartStandIn(enumSDKDDChartType eChartType)
        {
            FakeSdk oSdk = new FakeSdk();
            using (Panel oPanel = OpenCharts(oSdk, eChartType, 2, 2))
            {
                // Every value is distinct, so each chart's image map can be told apart by the
                // values it contains.
                oSdk.Push("level11", enumSDKStdAttributeObserver.OBSERVER_ITEMVALUE, 42.5);
                oSdk.Push("level12", enumSDKStdAttributeObserver.OBSERVER_ITEMVALUE, 17.5);
                oSdk.Push("level21", enumSDKStdAttributeObserver.OBSERVER_ITEMVALUE, 60.5);
                oSdk.Push("level22", enumSDKStdAttributeObserver.OBSERVER_ITEMVALUE, 80.5);
                // Strip charts draw from timer samples; the tick handler is called directly twice
                // instead of waiting on the timer.
                foreach (IxmeMex.Controls.CEStripChartCtrl oStrip in oPanel.Controls.OfType<IxmeMex.Controls.CEStripChartCtrl>())
                {
                    oStrip.stripChartTimer_Tick(null, EventArgs.Empty);
                    oStrip.stripChartTimer_Tick(null, EventArgs.Empty);
                }

                // For each control in the panel, its single WinChartViewer child if it has one; a
                // missing image map counts as empty text.
                string[] asMaps = oPanel.Controls.Cast<Control>().Select(c => c.Controls.OfType<ChartDirector.WinChartViewer>().SingleOrDefault())
                    .Where(v => v != null).Select(v => v.ImageMap ?? string.Empty).ToArray();
                // One map must carry chart 1's readings 42.5 and 17.5 without chart 2's 60.5, and
                // another chart 2's without chart 1's.
                Assert.Contains(asMaps, m => m.Contains("42.5 '") && m.Contains("17.5 '") && !m.Contains("60.5 '"));
                Assert.Contains(asMaps, m => m.Contains("60.5 '") && m.Contains("80.5 '") && !m.Contains("42.5 '"));
                // Only the horizontal bar chart is checked for the source label next to its value.
                if (eChartType == enumSDKDDChartType.eSDKDDChartHorizontalBar)
                {
                    Assert.Contains(asMaps, m => m.Contains("Tank 11: 42.5"));
                }
            }
        }

        [Fact]
        public void IndexAndBitEnumVariablesKeepEveryUpdate()
        {
            FakeSdk oSdk = new FakeSdk();
            Panel oPanel = OpenWindow(oSdk, "step", "flags");
            Type(oSdk, "step", enumSDKVariableType.SDKVTYPE_INDEX);
            Type(oSdk, "flags", enumSDKVariableType.SDKVTYPE_BITENUM8);
            // Items are { key, label } rows with ulong keys; here each key equals its position.
            oSdk.Push("step", enumSDKStdAttributeObserver.ENUM_OBS_ITEMS, new object[,] { { 0UL, "A" }, { 1UL, "B" }, { 2UL, "C" } });
            oSdk.Push("step", enumSDKStdAttributeObserver.BASIC_OBS_RAW_VALUE, 1);
            // Two updates are pushed; the later value 2 must be the one shown, so the combo ends
            // at index 2.
            oSdk.Push("step", enumSDKStdAttributeObserver.BASIC_OBS_RAW_VALUE, 2);
            // Items without a help column.
            oSdk.Push("flags", enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_ENUM, new object[,] { { 1UL, "High" }, { 2UL, "Low" } });
            oSdk.Push("flags", enumSDKStdAttributeObserver.enumSDKStdAttributeObserverVALUE, 2UL);

            Assert.Equal(2, oPanel.Controls.OfType<CEComboBoxIndexCtrl>().Single().SelectedIndex);
            // The bit-enum control gets one check box per item, labelled in item order.
            Assert.Equal(new[] { "High", "Low" },
                         oPanel.Controls.OfType<CECheckBoxCtrl>().Single().Controls.OfType<CheckBox>().Select(c => c.Text));

            // Item keys that are not their positions: the value is the key of the item selected.
            oSdk.Push("step", enumSDKStdAttributeObserver.ENUM_OBS_ITEMS, new object[,] { { 1UL, "A" }, { 2UL, "B" }, { 5UL, "C" } });
            oSdk.Push("step", enumSDKStdAttributeObserver.BASIC_OBS_RAW_VALUE, 2);
            Assert.Equal(1, oPanel.Controls.OfType<CEComboBoxIndexCtrl>().Single().SelectedIndex);
        }

        /// <summary>A grid vector (column) of variables as the SDK hands it.</summary>
        private class GridVector : ISDKDDGridVector
        {
            /// <summary>
            /// The variable names of the column; GetItem wraps each as a variable reference, and
            /// Count is their number.
            /// </summary>
            public string[] asItems;
            public int Count { get { return asItems.Length; } }
            public object GetItem(int index) { return new SydaTec.DDSDK1Manager.SDKDDObjectReference(asItems[index], enumSDKObjectType.sdkOTVariable); }
            /// <summary>
            /// The reference that names the column.
            /// </summary>
            public ISDKDDObjectReference Description { get; set; }
        }

        [Fact]
        public void GridShowsEachVectorsCellsWhenALaterVectorIsLonger()
        {
            FakeSdk oSdk = new FakeSdk();
            Panel oPanel = OpenWindow(oSdk, new object[,] { { "settings", 0, (int)enumSDKDDMenuItemType.eSDKDDMI_GRID } });
            // The first vector holds one variable and the second two, so the later vector is the
            // longer.
            oSdk.Push("settings", enumSDKStdAttributeObserver.sdkObsrvVectors, new object[]
            {
                new GridVector { asItems = new[] { "damping" }, Description = new SydaTec.DDSDK1Manager.SDKDDObjectReference("GRID_Damping", enumSDKObjectType.sdkOTVariable) },
                new GridVector { asItems = new[] { "low", "high" }, Description = new SydaTec.DDSDK1Manager.SDKDDObjectReference("GRID_Limits", enumSDKObjectType.sdkOTVariable) },
            });
            // Each variable is a read-write float whose checked value is its name's length:
            // damping 7, low 3, high 4.
            foreach (string sName in new[] { "damping", "low", "high" })
            {
                Type(oSdk, sName, enumSDKVariableType.SDKVTYPE_FLOAT);
                oSdk.Push(sName, enumSDKStdAttributeObserver.BASIC_OBS_CHECKED_VALUE, sName.Length);
                oSdk.Push(sName, enumSDKStdAttributeObserver.BASIC_OBS_HANDLING, (int)enumSDKHandlingFlags.READ_WRITE);
            }

            System.Data.DataTable oTable = oPanel.Controls.OfType<IxmeMex.Controls.CEGridCtrl>().First().dtGridData;
            // Row 0 holds damping's 7 under "Damping" and low's 3 under "Limits"; row 1 holds
            // high's 4 under "Limits".
            Assert.Equal(new[] { "7", "3", "4" }, new[] { oTable.Rows[0]["Damping"], oTable.Rows[0]["Limits"], oTable.Rows[1]["Limits"] }.Select(o => o.ToString()));
        }

        [Fact]
        public void CollapsingATreeNodeReportsThatNode()
        {
            FakeSdk oSdk = new FakeSdk();
            CETreeView oTree = new CETreeView { Size = new System.Drawing.Size(200, 200) };
            CEMenu oRoot = new CEMenu(oSdk, "root_menu", enumSDKAccessType.SDKAccessServer, false);
            oRoot.sLabel = "Device";
            CETreeNode oNode = new CETreeNode(oRoot);
            // A child node lets the root's node expand and collapse.
            oNode.Nodes.Add("child");
            oTree.Nodes.Add(oNode);
            // Creating the control gives the tree its handle, so the node can expand and its
            // Bounds is laid out.
            oTree.CreateControl();
            oNode.Expand();
            CEData oReported = null;
            oTree.AfterNodeSelect += (s, e) => oReported = e.oData;

            // The mouse-down lands 2 pixels inside the node's bounds and is raised through the
            // protected OnMouseDown by reflection.
            System.Drawing.Rectangle rNode = oNode.Bounds;
            typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(oTree, new object[] { new MouseEventArgs(MouseButtons.Left, 1, rNode.X + 2, rNode.Y + 2, 0) });
            oNode.Collapse();

            // The collapse must report the root's data and leave the static tnSelectedNode on that
            // node.
            Assert.Same(oRoot, oReported);
            Assert.Same(oNode, CETreeView.tnSelectedNode);
        }
    }
}
