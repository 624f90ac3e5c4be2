/*
 * Shows one date or time variable as read-only text that the device's answers fill in. The
 * constructor hooks OnValueReceived to the CBaseAsync it hands to the data object, so each async
 * result updates the label, text and help. The first successful result also asks CRenderControls
 * for the control's place and size, and only then is the control shown. Release, which Dispose
 * calls, frees the children, tooltip and data and unhooks the callback.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Logger;
using RenderingEngine;
using UserInterfaceBase;

namespace IxmeMex
{
    /// <summary>
    /// Control of a date, time, time value or duration variable (CEVariableDateTime): a label and a
    /// read-only box with the decoded text. It is laid out by the rendering engine on its first
    /// value and shown then.
    /// </summary>
    public class CEDateTimeCtrl : CBaseControl, IRelease
    {
        #region Member Variables
        public CEData oData = null;
        public CBaseAsync oBaseAsync = null;
        /// <summary>
        /// Set after the first successful value so that layout runs only once; later values only
        /// update the text.
        /// </summary>
        protected bool bRearranged = false;
        private string sParent;
        private Label VLabel;
        private TextBox VTextBox;
        private ToolTipManager VToolTip;
        private System.ComponentModel.Container components = null;
        #endregion

        #region Constructor
        /// <summary>
        /// oData must have a parent; the control joins the parent's control while hidden.
        /// </summary>
        public CEDateTimeCtrl(CEData oEdata, string sParentMenu)
        {
            VToolTip = new ToolTipManager();
            oBaseAsync = new CBaseAsync(this);
            oData = oEdata;
            sParentIdentifier = sParentMenu;
            // The data object reports its results through this CBaseAsync, which raises
            // OnValueReceived.
            oData.oBaseAsync = oBaseAsync;
            oBaseAsync._EventOnAsyncResult += new CBaseAsync.delOnAsyncResult(OnValueReceived);
            bRearranged = false;
            // Must come after oData is set, because InitializeComponent reads its identifier,
            // validity and parent.
            InitializeComponent();
        }
        #endregion

        #region Properties
        public string sParentIdentifier
        {
            get { return sParent; }
            set { sParent = value; }
        }

        public string Label
        {
            get { return VLabel.Text; }
            set { VLabel.Text = value; }
        }

        public string Value
        {
            get { return VTextBox.Text; }
            set { VTextBox.Text = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds the label above the read-only box and joins the hidden control to the parent's
        /// control only when the data is valid and the parent has a control.
        /// </summary>
        private void InitializeComponent()
        {
            this.Hide();
            this.SuspendLayout();
            this.VLabel = new Label();
            this.VLabel.Location = new Point(0, 0);
            this.VLabel.Name = "VLabel";
            this.VLabel.Size = new Size(200, 14);
            this.VLabel.TextAlign = ContentAlignment.MiddleLeft;

            this.VTextBox = new TextBox();
            this.VTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            this.VTextBox.Location = new Point(0, 18);
            this.VTextBox.Name = "VDateTime";
            this.VTextBox.Size = new Size(200, 20);
            this.VTextBox.ReadOnly = true;
            this.VTextBox.BackColor = SystemColors.Control;
            this.VTextBox.TextAlign = HorizontalAlignment.Right;

            this.Controls.Add(this.VTextBox);
            this.Controls.Add(this.VLabel);
            this.Name = oData.sIdentifier;
            this.Size = new Size(200, 40);

            Control oParentCtrl = oData.oParent != null ? oData.oParent.GetControl() : null;
            if (oData.bValidity && oParentCtrl != null)
            {
                oParentCtrl.Controls.Add(this);
            }
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Shows label, decoded value and help of the variable; the first value places the control
        /// where the rendering engine puts it and resizes the parent to the laid-out area.
        /// </summary>
        public void OnValueReceived(object oUpdatedObject, bool bSuccess)
        {
            try
            {
                // A failed or empty result leaves the control as it is, so it stays hidden if no
                // value has come yet.
                if (bSuccess && oUpdatedObject != null)
                {
                    this.SuspendLayout();
                    CEData oReceivedData = (CEData)oUpdatedObject;
                    // A null label or value keeps the previous text, and empty help adds no
                    // tooltip.
                    if (oReceivedData.sLabel != null)
                    {
                        this.Label = oReceivedData.sLabel;
                    }
                    if (oReceivedData.sValue != null)
                    {
                        this.Value = oReceivedData.sValue;
                    }
                    if (!string.IsNullOrEmpty(oReceivedData.sHelp))
                    {
                        VToolTip.SetToolTip(VLabel, oReceivedData.sHelp, this.Label, ToolTipIconKind.Info);
                    }
                    if (!bRearranged)
                    {
                        Control oParentCtrl = oData.oParent.GetControl();
                        if (oParentCtrl != null)
                        {
                            // The renderer lays out oData within the parent's current size and
                            // returns this control's box and the parent's new size.
                            CRenderControls oRender = new CRenderControls(oParentCtrl.Size);
                            CRenderObject oLayout = oRender.InitCreateControls(oData);
                            if (oLayout != null)
                            {
                                this.Size = new Size(oLayout.Size.Width, oLayout.Size.Height);
                                this.Location = new Point(oLayout.Position.X, oLayout.Position.Y);
                                oParentCtrl.Size = new Size(oLayout.oParent.Size.Width, oLayout.oParent.Size.Height);
                            }
                        }
                        // Set even when no layout came back, so layout is tried only once.
                        bRearranged = true;
                    }
                    // Showing waits until here so that the control never appears before its first
                    // value.
                    this.Show();
                    this.ResumeLayout(false);
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEDateTimeCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// Frees the child controls and the data, and stops further value callbacks.
        /// </summary>
        public void Release()
        {
            try
            {
                if (!this.IsDisposed)
                {
                    // Copied first because disposing a child removes it from Controls, which would
                    // change the collection while it is being walked.
                    ArrayList oChildren = new ArrayList(this.Controls);
                    foreach (Control oChild in oChildren)
                    {
                        oChild.Dispose();
                    }
                }
                if (VToolTip != null)
                {
                    VToolTip.Dispose();
                    VToolTip = null;
                }
                if (oData != null)
                {
                    // The data object is released too, so it must not be used after Release.
                    oData.Release();
                    oData = null;
                }
                if (oBaseAsync != null)
                {
                    // Unhooking keeps any later async result from reaching this control.
                    oBaseAsync._EventOnAsyncResult -= new CBaseAsync.delOnAsyncResult(OnValueReceived);
                    oBaseAsync = null;
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEDateTimeCtrl -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Release runs only on an explicit Dispose, not from a finalizer.
                Release();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
