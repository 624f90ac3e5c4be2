/*
 * These xUnit tests drive the device GUI end to end. Each test builds a CGuiWindow, which creates
 * or connects the VLX-TT100 instance, optionally writes the settings file, initialises the GUI
 * container and shows it in a window. The tests then steer the GUI by selecting tree nodes, by
 * reaching private fields and protected event handlers through reflection, and by waiting with
 * Pump. Results are checked against the driver's offline values, the simulated device and the SDK
 * manager's audit trail. Pump is the only wait primitive: it runs the GUI thread's messages in a
 * spin loop and fails the test after 20 seconds.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Text;
using System.Windows.Forms;
using CodeWrights.Communication.FFH1;
using CWGenericBase;
using DDFDTFrameWork;
using IxmeMex;
using IxmeMex.Controls;
using SydaTec.DDSDK1Manager;
using TestSupport;
using Xunit;
using Types = DeviceDriverAccess.Types;

// 002 and 003 keep process-wide state (CEData.ioDataLayer, Common.Global, the tree's node list)
// and their controls belong to the thread that made them: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EltaVel.Tests
{
    /// <summary>
    /// The device GUI as the frame opens it behind the licence check: the VLX-TT100's instance
    /// with its real driver over the DD-services stand-in, the GUI container asking the DTM's SDK
    /// manager for the GUI module on the transducer block's root menu, shown in a window.
    /// </summary>
    public class DeviceGuiTests
    {
        /// <summary>
        /// Holds one DTM, one GUI container and the window shown for them, for the length of one
        /// test. Dispose only closes the window.
        /// </summary>
        private sealed class CGuiWindow : IDisposable
        {
            internal readonly DDFDTFrameWorkMain Dtm = new DDFDTFrameWorkMain();
            internal readonly CWGUIContainer Container = new CWGUIContainer();
            internal readonly Form Window;
            /// <summary>
            /// Assigned only by the connected constructor and left null otherwise, so Device.Read
            /// works only in tests that pass true.
            /// </summary>
            internal readonly CWFFH1ObjectDictionary Device;

            /// <summary>Opens the GUI, the settings file (lines of DTM-GUI-Configuration.xml)
            /// written to the DTM's data folder first when given.</summary>
            internal CGuiWindow(params string[] asSettings)
                : this(false, asSettings)
            {
            }

            /// <summary>The same, the instance connected first to a simulated VLX-TT100 (Device)
            /// when bConnected.</summary>
            internal CGuiWindow(bool bConnected, params string[] asSettings)
            {
                // Connected: a new object dictionary is built from the DTM's description file,
                // kept in Device and connected through VLXTT100Instance. Otherwise the instance is
                // only created and its success asserted.
                if (bConnected)
                    VLXTT100Instance.Connect(Dtm, Device = new CWFFH1ObjectDictionary(VLXTT100Instance.DescriptionFile(Dtm)));
                else
                    Assert.True(Dtm.CreateInstance(VLXTT100Instance.DeviceTypeInfo(Dtm)));
                // The file is written before Container.Init. The settings test relies on this
                // order: it expects the blocked menu to be absent from the tree built during
                // initialisation.
                if (asSettings.Length > 0) File.WriteAllLines(SettingsFile, asSettings);
                Assert.True(Container.Init(Dtm, 2, "EltaVel.CApplicationGUI", "menu = root_menu"));
                Window = Container.ShowInWindow("Online Parameterize");
                // The constructor returns only once the tree has exactly one root with at least
                // one child, so every test starts with the menus loaded.
                Pump(() => Tree.Nodes.Count == 1 && Tree.Nodes[0].Nodes.Count > 0);
            }

            /// <summary>
            /// The path points into the DTM's data folder. The settings test deletes this file
            /// again in its cleanup.
            /// </summary>
            internal string SettingsFile { get { return Path.Combine(Dtm.DtmDataPath, "DTM-GUI-Configuration.xml"); } }
            internal CApplicationGUI Gui { get { return (CApplicationGUI)Container.Module; } }
            /// <summary>
            /// Tree and Panel read the private fields MenuTree and PanelCtrl through reflection on
            /// every access. A renamed field gives null from GetField and so a
            /// NullReferenceException.
            /// </summary>
            internal CETreeView Tree { get { return Field<CETreeView>(Gui, "MenuTree"); } }
            internal CEPanelCtrl Panel { get { return Field<CEPanelCtrl>(Gui, "PanelCtrl"); } }
            internal DeviceDriver.CDeviceDriver Driver { get { return (DeviceDriver.CDeviceDriver)Dtm.DeviceDriver; } }

            /// <summary>Selects the menu with that label in the tree, as a click does.</summary>
            internal void Select(string strLabel)
            {
                // Matches the root itself or exactly one of its direct children by text. Deeper
                // nodes are not searched, and Single throws when no child or several children
                // carry the label.
                Tree.SelectedNode = Tree.Nodes[0].Text == strLabel ? Tree.Nodes[0] : Tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == strLabel);
            }

            /// <summary>The control of the variable with that label in the work panel, once shown.</summary>
            internal T Control<T>(string strLabel) where T : Control
            {
                T oControl = null;
                // Searches the whole panel subtree in the order All yields it. It takes the first
                // control of type T whose direct child named VLabel shows the label. The
                // assignment inside the predicate hands the found control out of the lambda, and
                // Pump guarantees it is not null on return.
                Pump(() => (oControl = All(Panel).OfType<T>().FirstOrDefault(c => c.Controls.Find("VLabel", false).Any(l => l.Text == strLabel))) != null);
                return oControl;
            }

            /// <summary>The offline value of a DD variable in the driver, as text.</summary>
            internal string DriverValue(string strDDSName)
            {
                Types.tAttributeFlags enAttrFlags;
                Types.tParamFlags enParamFlags;
                // Resolves the DD name to its TLO id and then to the id of its value attribute. It
                // reads that attribute's offline value and ignores both flag outputs. The cast
                // assumes a single-value attribute.
                int iAttributeId = Driver.GetTLOAttributeId(Driver.GetTLOId(strDDSName), (short)Types.eAttributeIndex.kValue);
                return ((Types.IAttrValueSingleValueBase)Driver.TriggerObserve(iAttributeId, Types.eOnOfflineIdx.OFFLINE, out enAttrFlags, out enParamFlags)).GetValueString();
            }

            public void Dispose()
            {
                // Only the window is closed here. The DTM and the container are left as they are.
                Window.Close();
            }
        }

        private static T Field<T>(object o, string strName)
        {
            // Reads a private instance field by name. An unknown name makes GetField return null,
            // so the GetValue call throws.
            return (T)o.GetType().GetField(strName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control oParent)
        {
            // Yields in pre-order: each child, then all of its descendants, before the next
            // sibling. The parent itself is not included, and "first" in the searches means first
            // in this order.
            return oParent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>Runs the GUI thread's messages (the SDK's deliveries, timers) until the
        /// condition holds.</summary>
        private static void Pump(Func<bool> fnDone)
        {
            // SpinUntil calls the lambda repeatedly, and each call first processes pending
            // messages on this thread. Deliveries posted to the GUI thread are therefore handled
            // while waiting. After 20000 ms SpinUntil returns false and the assertion fails.
            Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return fnDone(); }, 20000));
        }

        private static string Text(Control oControl, string strName)
        {
            // Looks only at direct children with that name and throws when there is none or more
            // than one.
            return oControl.Controls.Find(strName, false).Single().Text;
        }

        /// <summary>Types into a field and presses a key there.</summary>
        private static void Type(TextBox oBox, string strText, char cKey)
        {
            oBox.Focus();
            oBox.Text = strText;
            // Text is set in one step, so no per-character key events occur. Only the single key
            // press is raised, by invoking the protected OnKeyPress. The tests pass '\r' to
            // confirm an entry as Enter would.
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oBox, new object[] { new KeyPressEventArgs(cKey) });
        }

        private static void Click(CApplicationGUI oGui, string strButton)
        {
            // Invokes ToolBar's protected OnButtonClick on the private tbMain toolbar with the
            // private button field of that name. This raises ButtonClick as a real click would.
            typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Field<ToolBar>(oGui, "tbMain"), new object[] { new ToolBarButtonClickEventArgs(Field<ToolBarButton>(oGui, strButton)) });
        }

        [Fact]
        public void HeaderShowsTheDeviceTypeAndTheTagAndIdOfTheDD_TreeShowsTheDDsMenus()
        {
            using (CGuiWindow oWindow = new CGuiWindow())
            {
                CApplicationGUI oGui = oWindow.Gui;
                // The device ID label serves as the sign that the header is filled. The other
                // three labels are checked right after without their own wait.
                Pump(() => oGui.lbDeviceIdValue.Text != string.Empty);

                Assert.Equal("Velledex", oGui.lbDeviceVendorValue.Text);
                Assert.Equal("VLX-TT100", oGui.lbDeviceNameValue.Text);
                Assert.Equal("TT-100", oGui.lbDeviceTagValue.Text);
                Assert.Equal("0012340001-VLX-0001", oGui.lbDeviceIdValue.Text);
                TreeNode oRoot = oWindow.Tree.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("VLX-TT100", oRoot.Text);
                // The root node carries the device type, and its children are the DD's menus in DD
                // order.
                Assert.Equal(new[] { "Process values", "Setup", "Diagnosis" }, oRoot.Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        }

        [Fact]
        public void HeaderKeepsTheFirstTagWhileTheTagChangesOnScreen()
        {
            using (CGuiWindow oWindow = new CGuiWindow())
            {
                oWindow.Select("Process values");
                Control oTag = oWindow.Control<CETextBoxCtrl>("Tag");
                // Waits until both header and text box show the initial tag, so the later write is
                // seen as a change and not as the first fill.
                Pump(() => oWindow.Gui.lbDeviceTagValue.Text == "TT-100" && Text(oTag, "VTextBox") == "TT-100");
                int iTag = oWindow.Driver.GetTLOAttributeId(oWindow.Driver.GetTLOId("tag"), (short)Types.eAttributeIndex.kValue);

                // The tag is changed through the driver's offline value, not through the GUI, so
                // only the GUI's own update path can bring it to the text box.
                oWindow.Driver.ValueMenuItemSetValue(iTag, Types.eOnOfflineIdx.OFFLINE, "PT-7", null);

                // Once the box shows the new tag the update has arrived, and only then are the
                // header and the global checked for the old one.
                Pump(() => Text(oTag, "VTextBox") == "PT-7");
                Assert.Equal("TT-100", oWindow.Gui.lbDeviceTagValue.Text);
                Assert.Equal("TT-100", Common.Global.DEVICETAG);
            }
        }

        [Fact]
        public void SelectedWindowLaysOutItsGroupsAndPagesWithLabelsValuesUnitsAndEnumerationTexts()
        {
            using (CGuiWindow oWindow = new CGuiWindow())
            {
                oWindow.Select("Process values");
                CETextBoxCtrl oTemperature = oWindow.Control<CETextBoxCtrl>("Temperature");
                CETextBoxCtrl oTag = oWindow.Control<CETextBoxCtrl>("Tag");
                // The tag's text serves as the sign that the panel's values are loaded.
                // Temperature's value and unit are then read without their own wait.
                Pump(() => Text(oTag, "VTextBox") == "TT-100");
                Assert.Equal(new[] { "21.50", "degC" }, new[] { Text(oTemperature, "VTextBox"), Text(oTemperature, "VUnit") });
                // 009 puts the second group under the first.
                GroupBox[] aGroups = oWindow.Panel.Controls.OfType<GroupBox>().ToArray();
                Assert.Equal(new[] { "Measurement", "Identification" }, aGroups.Select(g => g.Text));
                // The second group starts at or below the bottom edge of the first, so the two
                // never overlap.
                Assert.True(aGroups[1].Top >= aGroups[0].Bottom);

                oWindow.Select("Setup");
                CETextBoxCtrl oDamping = oWindow.Control<CETextBoxCtrl>("Damping");
                CEComboBoxCtrl oMode = oWindow.Control<CEComboBoxCtrl>("Mode");
                CECheckBoxCtrl oAlarms = oWindow.Control<CECheckBoxCtrl>("Alarms");
                // The mode combo showing its enumeration text is the wait condition for the Setup
                // panel.
                Pump(() => Text(oMode, "VComboBox") == "Auto");
                Assert.Equal(new[] { "Basic setup", "Maintenance" }, All(oWindow.Panel).OfType<TabPage>().Select(p => p.Text));
                Assert.Equal(new[] { "2.0", "s" }, new[] { Text(oDamping, "VTextBox"), Text(oDamping, "VUnit") });
                Assert.Equal(new[] { "Auto", "Manual", "Out of service" }, ((ComboBox)oMode.Controls.Find("VComboBox", false).Single()).Items.Cast<object>().Select(Convert.ToString));
                // Each bit of the enumeration is one check box, compared as "text:checked".
                Assert.Equal(new[] { "High alarm:True", "Low alarm:True", "Sensor fault:False" }, oAlarms.Controls.OfType<CheckBox>().Select(c => c.Text + ":" + c.Checked));
                // Damping, Mode and Alarms are stacked top to bottom without overlap.
                Assert.True(oDamping.Bottom <= oMode.Top && oMode.Bottom <= oAlarms.Top);
                // The float and the enumeration read their validity as an array, the bit
                // enumeration its response codes.
                Pump(() => oMode.oData.oErrorInformation != null && oDamping.oData.oErrorInformation != null && oAlarms.oData.oErrorInformation != null);
                // The float and the enumeration each get a one-element array holding true. For the
                // bit enumeration only the count of one entry is checked, not its value.
                Assert.Equal(new object[] { true }, oMode.oData.oErrorInformation);
                Assert.Equal(new object[] { true }, oDamping.oData.oErrorInformation);
                Assert.Single(oAlarms.oData.oErrorInformation);

                // A tab clicked builds its page: laid out with the left button down (Mono's X11
                // driver keeps the button state in MouseState).
                FieldInfo fiMouse = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("MouseState", BindingFlags.Static | BindingFlags.NonPublic);
                // The static field is set through reflection. The finally block resets it to None
                // so no later step sees a pressed button.
                fiMouse.SetValue(null, MouseButtons.Left);
                try
                {
                    // Selects the second tab by index, which makes the page build its controls.
                    All(oWindow.Panel).OfType<TabControl>().Single().SelectedIndex = 1;
                    // The return value is not used: the call only waits until the page shows the
                    // "Last calibration" control and fails if it never does.
                    oWindow.Control<CEDateTimeCtrl>("Last calibration");
                }
                finally
                {
                    fiMouse.SetValue(null, MouseButtons.None);
                }
            }
        }

        [Fact]
        public void ConfirmedEditIsWrittenToTheDriverWithAnAuditEntry_ARefusedOneIsNot()
        {
            using (CGuiWindow oWindow = new CGuiWindow())
            {
                oWindow.Select("Setup");
                TextBox oDamping = (TextBox)oWindow.Control<CETextBoxCtrl>("Damping").Controls.Find("VTextBox", false).Single();
                Pump(() => oDamping.Text == "2.0");
                // The SDK manager is fetched from the DTM's components under the container's
                // component name, to read its audit entries.
                DDSDKManager oManager = (DDSDKManager)oWindow.Dtm.Components.GetComponent(CWGUIContainer.SDKManagerComponentName);

                // "7" confirmed with Enter. The box then shows it formatted as "7.0", while the
                // driver holds "7".
                Type(oDamping, "7", '\r');

                Pump(() => oDamping.Text == "7.0");
                Assert.Equal("7", oWindow.DriverValue("DAMPING"));
                // Exactly one audit entry, with old value 2 and new value 7.
                SDKAuditTrailData oEntry = oManager.AuditTrailHelper.Entries.Single();
                Assert.Equal(new[] { "2", "7" }, new[] { oEntry.OldValue, oEntry.NewValue });

                // Out of the range 0..32 and not a number: marked, nothing written.
                foreach (string strRefused in new[] { "40", "fast" })
                {
                    Type(oDamping, strRefused, '\r');
                    // Each refusal is checked right after the key press without pumping, so the
                    // red mark is set synchronously.
                    Assert.Equal(System.Drawing.Color.Red, oDamping.BackColor);
                }
                // One round of message processing lets any queued work run before the driver and
                // the audit trail are checked for no change.
                Application.DoEvents();
                Assert.Equal("7", oWindow.DriverValue("DAMPING"));
                Assert.Single(oManager.AuditTrailHelper.Entries);
            }
        }

        [Fact]
        public void ValueTheDriverRefuses_IsReportedAsInvalidInputWithItsMessageAndNotAudited_ACallWithNoValueFailsAndLeavesNoAuditSequenceOpen()
        {
            using (CGuiWindow oWindow = new CGuiWindow())
            {
                // The SDK manager is reached through the GUI module's SDK interface, cast to
                // CBaseControl.
                SDKTYPELIBLib.ISDKManager oSdk = ((UserInterfaceBase.CBaseControl)oWindow.Gui.GetSDKModuleInterface()).SDKManager;
                SDKTYPELIBLib.ISDKDDObjectID oDamping = oSdk.GetObjectID(SDKTYPELIBLib.enumSDKAccessType.SDKACCESS_USER, "DAMPING");
                SDKAsyncStatus oStatus = new SDKAsyncStatus();

                // The same out-of-range value the GUI refuses is sent straight to DD processing.
                // The status is read right after the call returns.
                oSdk.DDProcessing.ExecuteMenuObject(oDamping, oDamping, "40", oStatus);

                Assert.Equal(SDKTYPELIBLib.enumSDKAsyncStatus.eSDKSAS_INVALID_INPUT, oStatus.Status);
                Assert.Equal("Value refused for DAMPING", oStatus.ErrorInformation);
                Assert.Equal("2", oWindow.DriverValue("DAMPING"));
                SDKAuditTrailEventHelper oAudit = ((DDSDKManager)oWindow.Dtm.Components.GetComponent(CWGUIContainer.SDKManagerComponentName)).AuditTrailHelper;
                Assert.Empty(oAudit.Entries);

                // No value: an error, and the sequence the call opened is closed before the next write.
                oSdk.DDProcessing.ExecuteMenuObject(oDamping, oDamping, null, oStatus = new SDKAsyncStatus());
                // The write of 7 is expected to produce an audit entry with sequence id 0, unlike
                // the method runs' entries, which are numbered 1 and 2.
                oSdk.DDProcessing.ExecuteMenuObject(oDamping, oDamping, "7", new SDKAsyncStatus());

                Assert.Equal(new object[] { SDKTYPELIBLib.enumSDKAsyncStatus.SDK_ASYNC_ERROR, "No value for DAMPING" }, new object[] { oStatus.Status, oStatus.ErrorInformation });
                SDKAuditTrailData oWrite = oAudit.Entries.Last();
                Assert.Equal(new object[] { 0, "7" }, new object[] { oWrite.SequenceId, oWrite.NewValue });
            }
        }

        /// <summary>The values a chart viewer's image shows, in order.</summary>
        private static string[] ChartValues(Control oChart)
        {
            // Takes the chart viewer's image map as a string, treating null as empty. Each title
            // attribute with three leading spaces gives the text up to the next space. For
            // example, title='   21.5 ' yields "21.5".
            return Regex.Matches(oChart.Controls.OfType<ChartDirector.WinChartViewer>().Single().ImageMap ?? string.Empty, "title='   ([^ ]*) '")
                .Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void DiagnosisShowsTheChartWithItsSourcesValueAndEachNewValueAtItsCycle_GraphGridImageDialogAndMethodButtonWhereTheDDPutsThem()
        {
            using (CGuiWindow oWindow = new CGuiWindow())
            {
                oWindow.Select("Diagnosis");
                CEStripChartCtrl oChart = null;
                // Takes the first visible strip chart in the panel and waits until its image shows
                // the source's current value, 21.5.
                Pump(() => (oChart = All(oWindow.Panel).OfType<CEStripChartCtrl>().FirstOrDefault(c => c.Visible)) != null && ChartValues(oChart).Contains("21.5"));
                // The DD's strip chart (width LARGE, height MEDIUM) samples at its cycle time; its
                // source's axis gives the scale.
                CEChartStrip oStrip = (CEChartStrip)oChart.oData.oParent.oParent;
                Assert.Equal(new[] { "1000", "sdkNSLarge", "sdkNSMedium" }, new[] { oStrip.sCycleTime, oStrip.sWidth, oStrip.sHeight });
                // The timer interval equals the strip's cycle time of 1000 ms.
                Assert.Equal(1000, oChart.stripChartTimer.Interval);
                CEAxis oAxis = (CEAxis)oChart.oData.oParent.oMenuChildCollection[0];
                Assert.Equal(new[] { "Temperature", "-50", "150", "degC" }, new[] { oAxis.sLabel, oAxis.sMinValue, oAxis.sMaxValue, oAxis.sConstUnit });
                int iValue = oWindow.Driver.GetTLOAttributeId(oWindow.Driver.GetTLOId("PRIMARY_VALUE"), (short)Types.eAttributeIndex.kValue);

                // The new offline value appears as the chart's last value on a later timer cycle.
                oWindow.Driver.ValueMenuItemSetValue(iValue, Types.eOnOfflineIdx.OFFLINE, "30.25", null);

                Pump(() => ChartValues(oChart).Last() == "30.25");

                // The graph's waveform, drawn once each point has its value (the control that drew
                // is on top); the grid's vectors; the image; the dialog with the points.
                CEGraph_XYCtrl oGraph = null;
                // Waits for a graph control whose image has values. Five values are expected, -50
                // to 150 in steps of 50.
                Pump(() => (oGraph = All(oWindow.Panel).OfType<CEGraph_XYCtrl>().FirstOrDefault()) != null && ChartValues(oGraph).Length > 0);
                Assert.Equal(new[] { "-50", "0", "50", "100", "150" }, ChartValues(oGraph));
                CEGridCtrl oGrid = null;
                Pump(() => (oGrid = All(oWindow.Panel).OfType<CEGridCtrl>().FirstOrDefault(c => c.Visible)) != null);
                // The grid's DataGrid is bound to a DataTable. Its columns are named after the
                // vectors, and its single row holds the values as strings.
                System.Data.DataTable oVectors = (System.Data.DataTable)oGrid.Controls.OfType<DataGrid>().Single().DataSource;
                Assert.Equal("Settings", oGrid.Controls.OfType<Label>().Single().Text);
                Assert.Equal(new[] { "Damping", "Zero offset", "Mode" }, oVectors.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(new object[] { "2", "0", "1" }, oVectors.Rows.Cast<System.Data.DataRow>().Single().ItemArray);
                CPictureBox oImage = All(oWindow.Panel).OfType<CPictureBox>().Single();
                Assert.Equal(new System.Drawing.Size(16, 16), oImage.Image.Size);
                CEButtonCtrl oDialogButton = All(oWindow.Panel).OfType<CEButtonCtrl>().Single(b => b.Text == "Characteristic points");
                Assert.Equal(new System.Drawing.Size(336, 40), oDialogButton.Size);
                // Vertical order from top to bottom: chart, graph, dialog button, grid, image.
                Assert.True(oChart.Bottom <= oGraph.Top && oGraph.Bottom <= oDialogButton.Top && oDialogButton.Bottom <= oGrid.Top && oGrid.Bottom <= oImage.Top);
                // The button and the grid follow the graph directly: its points take no room.
                Assert.InRange(oGrid.Top - oGraph.Bottom, oDialogButton.Height, oDialogButton.Height + 60);
                // The click opens the dialog, and the button's data returns the dialog form
                // through GetControl.
                oDialogButton.PerformClick();
                Form oDialog = (Form)oDialogButton.oData.GetControl();
                // Waits until ten text boxes in the dialog hold a value. The first two, in subtree
                // order, are shown with six decimals.
                Pump(() => All(oDialog).OfType<CETextBoxCtrl>().Count(c => Text(c, "VTextBox") != string.Empty) == 10);
                Assert.Equal("Characteristic points", oDialog.Text);
                Assert.Equal(new[] { "100.000000", "150.000000" }, All(oDialog).OfType<CETextBoxCtrl>().Take(2).Select(c => Text(c, "VTextBox")));
                // A point edited with the panel scrolled: its graph control draws at the graph's place.
                oWindow.Panel.AutoScrollPosition = new System.Drawing.Point(0, oGraph.Bottom);
                // Scrolling down by the graph's bottom edge moves the graph above the visible
                // area, which gives it a negative Top.
                Assert.True(oGraph.Top < 0);
                // The point labelled "Temperature 2" is set to 90 and confirmed with Enter.
                Type((TextBox)All(oDialog).OfType<CETextBoxCtrl>().Single(c => Text(c, "VLabel") == "Temperature 2").Controls.Find("VTextBox", false).Single(), "90", '\r');
                // A second graph control with values appears. Each drawn graph must sit at the
                // same location as the original, even though the panel is scrolled.
                Pump(() => All(oWindow.Panel).OfType<CEGraph_XYCtrl>().Count(g => ChartValues(g).Length > 0) == 2);
                Assert.All(All(oWindow.Panel).OfType<CEGraph_XYCtrl>().Where(g => ChartValues(g).Length > 0), g => Assert.Equal(oGraph.Location, g.Location));
                // A point given a fraction draws as well.
                Type((TextBox)All(oDialog).OfType<CETextBoxCtrl>().Single(c => Text(c, "VLabel") == "Temperature 3").Controls.Find("VTextBox", false).Single(), "45.5", '\r');
                // A third drawn graph appears after the fractional value.
                Pump(() => All(oWindow.Panel).OfType<CEGraph_XYCtrl>().Count(g => ChartValues(g).Length > 0) == 3);
                // The dialog is closed before the menu is switched.
                oDialog.Close();

                // The method button of the setup window follows its pages.
                oWindow.Select("Setup");
                CEButtonCtrl oMethod = null;
                // Only direct children of the panel are searched, so the button lies outside the
                // tab control.
                Pump(() => (oMethod = oWindow.Panel.Controls.OfType<CEButtonCtrl>().FirstOrDefault(b => b.Text == "Configure")) != null);
                // Screen coordinates make controls with different parents comparable. The button's
                // top must be at or below the lowest bottom edge of any text box in the tab
                // control.
                Assert.True(oMethod.PointToScreen(System.Drawing.Point.Empty).Y >= All(oWindow.Panel.Controls.OfType<TabControl>().Single()).OfType<CETextBoxCtrl>()
                    .Max(c => c.PointToScreen(new System.Drawing.Point(0, c.Height)).Y));
            }
        }

        [Fact]
        public void SettingsFileToolbarAndRefreshTimerActOnTheGui()
        {
            // A fixed log path, deleted before the run and again in the cleanup.
            string strLog = @"C:\DTM-GUI-Error.log";
            File.Delete(strLog);
            // The globals are reset to empty and -1 before the window reads the file, so the
            // values seen afterwards come from this file. The finally block restores them for the
            // other tests.
            Common.Global.blockedLabels = string.Empty;
            Common.Global.logEnableSts = Common.Global.writeInvalid = Common.Global.ddMenuOverride = -1;
            // No using block here: the finally block needs the window's SettingsFile path and
            // disposes the window last.
            CGuiWindow oWindow = new CGuiWindow("<Configuration>", "<BlockedParameters><Parameter>Diagnosis</Parameter></BlockedParameters>",
                "<LogSetting>1</LogSetting>", "<WriteSetting>0</WriteSetting>", "<DDMenuOverride>0</DDMenuOverride>", "</Configuration>");
            try
            {
                CApplicationGUI oGui = oWindow.Gui;
                TreeNode oRoot = oWindow.Tree.Nodes[0];
                // Two menus instead of three, because Diagnosis is blocked by the file.
                Pump(() => oRoot.Nodes.Count == 2);

                // The blocked window is not in the tree; logging is on (the manager logs the
                // attribute kinds it has no attribute for), write and menu override are read.
                Assert.Equal(new[] { "Process values", "Setup" }, oRoot.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // ReadAllLines throws if the log file was never created, so this also proves that
                // logging was switched on.
                Assert.NotEmpty(File.ReadAllLines(strLog));
                // Both settings are read from the file as 0, replacing the -1 set before.
                Assert.Equal(new[] { 0, 0 }, new[] { Common.Global.writeInvalid, Common.Global.ddMenuOverride });

                // Toolbar: the header (hidden at start) and the tree toggle.
                Control oHeader = Field<Control>(oGui, "PanelIdentification");
                // The header starts hidden, so one toggle shows it.
                Click(oGui, "tbnToggleHeader");
                Assert.True(oHeader.Visible);
                // Two tree toggles hide the tree and then show it again.
                Click(oGui, "tbnToggleTree");
                Assert.False(oWindow.Tree.Visible);
                Click(oGui, "tbnToggleTree");
                Assert.True(oWindow.Tree.Visible);

                // The refresh timer brings a disconnected device's root back on screen.
                Assert.True(oGui.refreshTimer.Enabled);
                oWindow.Select("Setup");
                oWindow.Control<CETextBoxCtrl>("Damping");
                // The disconnected device is named by the root's text and the status is set. On a
                // later tick the refresh timer selects the root, and the panel shows the root's
                // content with its Configure button.
                Common.Global.disConnectedDevice = oRoot.Text;
                Common.Global.currentStatus = "sdkCSDisconnected";
                Pump(() => oWindow.Tree.SelectedNode == oRoot);
                Pump(() => oWindow.Panel.Controls.OfType<CEButtonCtrl>().Any(b => b.Text == "Configure"));
            }
            finally
            {
                // Status globals are cleared first so the refresh timer stops reacting, then the
                // files are deleted and the window is closed.
                Common.Global.currentStatus = Common.Global.disConnectedDevice = null;
                File.Delete(oWindow.SettingsFile);
                File.Delete(strLog);
                Common.Global.blockedLabels = string.Empty;
                Common.Global.logEnableSts = Common.Global.writeInvalid = Common.Global.ddMenuOverride = -1;
                oWindow.Dispose();
            }
        }

        /// <summary>The method dialog once it is shown with that prompt.</summary>
        private static MethodGUI.MethodGUI ShownDialog(string strPrompt)
        {
            MethodGUI.MethodGUI oDialog = null;
            // Takes the newest visible method dialog among the open forms and waits until its
            // prompt label shows the given text. The same dialog instance serves every step of a
            // run.
            Pump(() => (oDialog = Application.OpenForms.OfType<MethodGUI.MethodGUI>().LastOrDefault(f => f.Visible)) != null
                && Field<Label>(oDialog, "labelPromptMessage").Text == strPrompt);
            return oDialog;
        }

        [Fact]
        public void MethodButtonRunsTheMethodInItsDialog_EnteredValueAndChoiceReachTheDevice_CancelAborts_EachRunIsAuditedAsOneSequence()
        {
            // The connected constructor is used, so Device is set for reading the simulated
            // device.
            using (CGuiWindow oWindow = new CGuiWindow(true))
            {
                // Polls until the driver reports its online initialisation as finished.
                Pump(() => oWindow.Driver.WaitForOnlineInitialisation(0));
                oWindow.Select("Setup");
                CEButtonCtrl oConfigure = null;
                Pump(() => (oConfigure = All(oWindow.Panel).OfType<CEButtonCtrl>().FirstOrDefault(b => b.Text == "Configure")) != null);

                oConfigure.PerformClick();
                MethodGUI.MethodGUI oDialog = ShownDialog("This method sets the descriptor and the mode.");
                Assert.Equal("Configure", oDialog.Text);
                // The same button is pressed for every step and in both runs.
                Button oNext = Field<Button>(oDialog, "buttonMethod");
                oNext.PerformClick();
                ShownDialog("Enter the descriptor");
                CETextBoxCtrl oField = null;
                // The descriptor field first shows the device's current value, "Tank 1".
                Pump(() => (oField = All(oDialog).OfType<CETextBoxCtrl>().FirstOrDefault(c => Text(c, "VLabel") == "Descriptor")) != null && Text(oField, "VTextBox") == "Tank 1");
                TextBox oBox = (TextBox)oField.Controls.Find("VTextBox", false).Single();
                // The text box fits inside its field's height.
                Assert.True(oField.Visible && oBox.Bottom <= oField.Height);
                // Longer than the descriptor's 16 characters: marked, not written.
                Type(oBox, "Storage tank number 2", '\r');
                Assert.Equal(System.Drawing.Color.Red, oBox.BackColor);
                Type(oBox, "Tank 2", '\r');
                // A valid entry clears the red mark back to white.
                Assert.Equal(System.Drawing.Color.White, oBox.BackColor);
                oNext.PerformClick();
                ShownDialog("Select the mode");
                ListBox oChoices = Field<ListBox>(oDialog, "listBoxChoices");
                // shown with the step's elements: only then does Next send the choice
                Pump(() => oChoices.Visible);
                Assert.Equal(new object[] { "Auto", "Manual" }, oChoices.Items.Cast<object>().ToArray());
                // Index 1 chooses "Manual".
                oChoices.SelectedIndex = 1;
                oNext.PerformClick();

                // The dialog hides when the method ends.
                Pump(() => !oDialog.Visible);
                byte[] abValue;
                // Reads straight from the simulated device's object dictionary. The descriptor
                // comes back padded with spaces to 16 characters.
                oWindow.Device.Read(513, 0, out abValue);
                Assert.Equal("Tank 2          ", Encoding.ASCII.GetString(abValue));
                oWindow.Device.Read(511, 0, out abValue);
                // After "Manual" was chosen, the mode entry holds the single byte 2.
                Assert.Equal(new byte[] { 2 }, abValue);
                CEComboBoxCtrl oMode = oWindow.Control<CEComboBoxCtrl>("Mode");
                // The GUI's mode combo shows the new value from the device.
                Pump(() => Text(oMode, "VComboBox") == "Manual");

                // Cancelled at the choice: the dialog closes, the mode chosen there is not stored.
                oConfigure.PerformClick();
                // Second run: the descriptor step is passed with Next without an edit, so it adds
                // no audit entry.
                ShownDialog("This method sets the descriptor and the mode.");
                oNext.PerformClick();
                ShownDialog("Enter the descriptor");
                oNext.PerformClick();
                ShownDialog("Select the mode");
                oChoices.SelectedIndex = 0;
                // "Auto" is chosen and the run is cancelled before Next sends the choice.
                Field<Button>(oDialog, "buttonCancel").PerformClick();
                Pump(() => !oDialog.Visible);
                oWindow.Device.Read(511, 0, out abValue);
                // The mode still reads 2. The audit check that follows renders each entry as its
                // sequence id plus either its Display text or "old -> new" when OldValue is set.
                // The cancelled run ends with an error and has no entry between its Start and End.
                Assert.Equal(new byte[] { 2 }, abValue);

                // The SDK manager's audit trail: each run is one sequence from its start to its
                // end, the value entered during the run inside it.
                Assert.Equal(new[] { "1 TB_VLX.0x30002\\TB_VLX.0x40001 Start", "1 Tank 1 -> Tank 2",
                    "1 TB_VLX.0x30002\\TB_VLX.0x40001 End (success)", "2 TB_VLX.0x30002\\TB_VLX.0x40001 Start", "2 TB_VLX.0x30002\\TB_VLX.0x40001 End (error)" },
                    ((DDSDKManager)oWindow.Dtm.Components.GetComponent("SDKManager")).AuditTrailHelper.Entries.Select(e => e.SequenceId + " " + (e.OldValue == null ? e.Display : e.OldValue + " -> " + e.NewValue)));
            }
        }
    }
}
