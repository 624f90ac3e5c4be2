using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CWBASEINTERFACESLib;
using EltaVel;
using GuiTests;
using IxmeMex;
using SDKTYPELIBLib;
using UserInterfaceBase;
using Xunit;

namespace EltaVel.Tests
{
    public class CApplicationGUITests
    {
        private const string Root = "root_menu";

        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>
        /// Hosts a GUI in a shown form and hands its module the SDK manager and init string, as
        /// the SDK manager does when it requests the module.
        /// </summary>
        private static CApplicationGUI StartGui(GuiSdk oSdk, out Form oHost)
        {
            oHost = new Form { Size = new System.Drawing.Size(1000, 800) };
            CApplicationGUI oGui = new CApplicationGUI { Dock = DockStyle.Fill };
            oHost.Controls.Add(oGui);
            oHost.Show();
            object oModule = ((ISDKModuleProvider)oGui).GetSDKModuleInterface();
            ((IXPSDKModule)oModule).InitializeModule(oSdk, "menu = " + Root, null);
            return oGui;
        }

        [Fact]
        public void HeaderTreeAndWorkPanelFollowTheSdk()
        {
            GuiSdk oSdk = new GuiSdk { Vendor = "Acme", Device = "Flow 3000" };
            Form oHost;
            CApplicationGUI oGui = StartGui(oSdk, out oHost);
            Assert.Equal("Acme", oGui.lbDeviceVendorValue.Text);
            Assert.Equal("Flow 3000", oGui.lbDeviceNameValue.Text);

            oSdk.Push("tag", enumSDKStdAttributeObserver.SDKStdAttributeObserverRawValue, "FT-101 ");
            oSdk.Push("dynamic_variables[0].DIGITAL_VALUE", enumSDKStdAttributeObserver.SDKStdAttributeObserverRawValue, "4711");
            Assert.Equal("FT-101", oGui.lbDeviceTagValue.Text);
            Assert.Equal("4711", oGui.lbDeviceIdValue.Text);

            // The root menu reports its label, items and style; the style shows it in the tree.
            object[,] aItems = { { "pv", 0, (int)enumSDKDDMenuItemType.eSDKDDMI_VARIABLE } };
            oSdk.Push(Root, enumSDKStdAttributeObserver.eSDKSALV_LABEL, "Device Root");
            oSdk.Push(Root, enumSDKStdAttributeObserver.eSDKSALV_ITEMS, aItems);
            oSdk.Push(Root, enumSDKStdAttributeObserver.eSDKSALV_STYLE, "MENU");
            CETreeView oTree = Field<CETreeView>(oGui, "MenuTree");
            Assert.Single(oTree.Nodes);
            Assert.Equal("Device Root", oTree.Nodes[0].Text);
            Assert.Same(oTree.Nodes[0], oTree.SelectedNode);

            // The selected menu's variable builds its control in the work panel once typed.
            CEPanelCtrl oPanel = Field<CEPanelCtrl>(oGui, "PanelCtrl");
            oSdk.Push("pv", enumSDKStdAttributeObserver.OBSERVER_VALIDITY, true);
            oSdk.Push("pv", enumSDKStdAttributeObserver.OBSERVER_TYPE, (int)enumSDKVariableType.SDKVTYPE_FLOAT);
            Assert.Contains(oPanel.Controls.Cast<Control>(), c => c is CETextBoxCtrl);
            oHost.Dispose();
        }

        [Fact]
        public void HeaderFieldKeepsItsFirstNonEmptyValue()
        {
            GuiSdk oSdk = new GuiSdk();
            Form oHost;
            CApplicationGUI oGui = StartGui(oSdk, out oHost);
            enumSDKStdAttributeObserver eRaw = enumSDKStdAttributeObserver.SDKStdAttributeObserverRawValue;

            oSdk.Push("tag", eRaw, "  ");
            oSdk.Push("tag", eRaw, "PT-7");
            oSdk.Push("tag", eRaw, "PT-8");
            Assert.Equal("PT-7", oGui.lbDeviceTagValue.Text);
            Assert.Equal("PT-7", Common.Global.DEVICETAG);
            oHost.Dispose();
        }

        [Fact]
        public void ToolbarTogglesTreeAndHeader()
        {
            Form oHost;
            CApplicationGUI oGui = StartGui(new GuiSdk(), out oHost);
            ToolBar oToolBar = Field<ToolBar>(oGui, "tbMain");
            Control oTree = Field<Control>(oGui, "MenuTree");
            Control oHeader = Field<Control>(oGui, "PanelIdentification");
            MethodInfo miClick = typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.Instance | BindingFlags.NonPublic);
            bool bHeader = oHeader.Visible;

            miClick.Invoke(oToolBar, new object[] { new ToolBarButtonClickEventArgs(Field<ToolBarButton>(oGui, "tbnToggleTree")) });
            Assert.False(oTree.Visible);
            Assert.Equal(bHeader, oHeader.Visible);
            miClick.Invoke(oToolBar, new object[] { new ToolBarButtonClickEventArgs(Field<ToolBarButton>(oGui, "tbnToggleHeader")) });
            Assert.Equal(!bHeader, oHeader.Visible);
            miClick.Invoke(oToolBar, new object[] { new ToolBarButtonClickEventArgs(Field<ToolBarButton>(oGui, "tbnToggleTree")) });
            Assert.True(oTree.Visible);
            oHost.Dispose();
        }
    }
}
