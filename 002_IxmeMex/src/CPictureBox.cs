/*
 * Displays an image element from the device in a stretched PictureBox that stays hidden until a
 * CEImage result arrives; the render engine then sizes and places it. The constructor links a
 * BaseAux bridge for conversion to CBaseControl, gives a CBaseAsync to the data object, subscribes
 * OnValueReceived, and records which mouse button was pressed in clickedButton. A tooltip manager
 * is disposed by a one-second timer tick, by Escape or when the control loses focus. Release
 * releases child controls, disposes the control of a CEWindow held as the first data child, and
 * releases the data.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenderingEngine;
using UserInterfaceBase;
using Logger;

namespace IxmeMex
{
    public partial class CPictureBox : System.Windows.Forms.PictureBox, IRelease
    {
        /// <summary>
        /// Bridge returned by the conversion to CBaseControl; its oPictureBox points back at this
        /// control.
        /// </summary>
        private BaseAux oBaseAux;
        public CEData oData = null;
        public UserInterfaceBase.CBaseAsync oBaseAsync = null;
        private System.ComponentModel.Container components = null;
        protected bool bRearranged = false;
        /// <summary>
        /// Limits CDataLayer.RefreshStaticCtrl to the first result received as the last child of a
        /// CEGroup.
        /// </summary>
        protected bool bVisited = false;
        public string clickedButton = string.Empty;
        private string sParent;
        /// <summary>
        /// Disposed on a timer tick, on Escape or on Leave; all three handlers share this shutdown
        /// path.
        /// </summary>
        private ToolTipManager VToolTipStatic;
        private ToolTipInfo toolTipInfo;
        private System.Windows.Forms.Timer ToolTipTimer;

        public string sParentIdentifier
        {
            get { return sParent; }
            set { sParent = value; }
        }

        public CPictureBox(CEData oEdata)
        {
            oBaseAux = new BaseAux();
            oBaseAux.oPictureBox = this;
            VToolTipStatic = new ToolTipManager();

            oBaseAsync = new CBaseAsync(this);
            oData = oEdata;
            // InitializeComponent reads oData to name and attach the control, so the assignment
            // must come first.
            oData.oBaseAsync = this.oBaseAsync;
            oBaseAsync._EventOnAsyncResult += new CBaseAsync.delOnAsyncResult(OnValueReceived);
            bRearranged = false;

            InitializeComponent();
            // oBaseAux.oPictureBox is this control, so the handler records presses on the picture
            // itself.
            oBaseAux.oPictureBox.MouseDown += new MouseEventHandler(this_MouseDown);
        }

        /// <summary>
        /// implicitily converts the control to CBaseControl
        /// </summary>
        /// <param name="oPicBox"></param>
        /// <returns></returns>
        public static implicit operator CBaseControl(CPictureBox oPicBox)
        {
            return oPicBox.oBaseAux;
        }

        /// <summary>
        /// Only left and right presses change clickedButton; other buttons leave the previous
        /// value.
        /// </summary>
        private void this_MouseDown(object sender, MouseEventArgs e)
        {
            // gets the event args to determine which button is being used 
            if (e.Button == MouseButtons.Left)
            {
                clickedButton = "Left";
            }
            if (e.Button == MouseButtons.Right)
            {
                clickedButton = "Right";
            }
        }

        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        
        private void InitializeComponent()
        {
            this.Hide();
            this.ToolTipTimer = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            this.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ToolTipTimer.Interval = 1000;
            this.ToolTipTimer.Tick += new EventHandler(OnTimer);
            this.Name = this.oData.sIdentifier;
            this.Click += new System.EventHandler(this.Image_Click);
            this.Leave += new System.EventHandler(this.OnLeave);
            this.KeyPress += new KeyPressEventHandler(OnKeyPress);
            Control oParentControl = this.oData.oParent.GetControl();
            if (this.oData.bValidity && oParentControl != null)
                oParentControl.Controls.Add(this);
            this.ResumeLayout(false);
        }

       
        private void OnKeyPress(Object sender, KeyPressEventArgs e)
        {
            // Escape closes the tooltip early and stops the one-second timer that would otherwise
            // close it.
            if (e.KeyChar == (char)Keys.Escape)
            {
                this.ToolTipTimer.Stop();
                VToolTipStatic.Dispose();
            }
        }

        private void OnTimer(Object sender, System.EventArgs e)
        {
            // Stopping on the first tick makes the timer a one-shot, so each start dismisses the
            // tooltip once after one second.
            this.ToolTipTimer.Stop();
            VToolTipStatic.Dispose();
        }

        private void OnLeave(Object sender, System.EventArgs e)
        {
            VToolTipStatic.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// To Receive the value from the  device and Update the UI
        /// </summary>
        /// <param name="oUpdatedObject"></param>
        /// <param name="bSuccess"></param>
        public virtual void OnValueReceived(Object oUpdatedObject, Boolean bSuccess)
        {
            try
            {
                // Only CEImage results are applied; other objects and failed results change
                // nothing visible.
                if (bSuccess && (oUpdatedObject != null))
                {
                    this.SuspendLayout();
                    if (oUpdatedObject is CEImage)
                    {
                        CEImage oMenuElement = (CEImage)oUpdatedObject;

                        Image oImage = oMenuElement.GetImage();
                        this.Image = oImage;
                        Control oParentControl = oData.oParent.GetControl();
                        // The render engine supplies this element's size and position within the
                        // parent's size, plus the parent's new size, which is applied at the end.
                        CRenderControls oRenderControl = new CRenderControls(oParentControl.Size);
                        RenderingEngine.CRenderObject oRenderObject = oRenderControl.InitCreateControls(this.oData);
                        if (oRenderObject != null)
                        {
                            this.Size = new System.Drawing.Size(oRenderObject.Size.Width, oRenderObject.Size.Height);

                            //Canvas Change--Start
                            /* When the resolution changes from 800X600 to 1024X768
                             * the images were overlapped. Hence the images were not visible properly.
                             * This happens because the actual size is not getting changed.
                             * Only the size of the picture box is getting changed.
                             * Adding a condition to compare the size of the image with the default size of the picturebox.
                             */
                            if (this.Image.Size.Height != this.Image.Size.Width && this.DefaultSize.Height > this.Image.Size.Height)
                            {
                                // Example: a 120 by 40 image with a default height above 40 is
                                // shown at 120 by 40, while a square image keeps the rendered
                                // size.
                                this.Size = new System.Drawing.Size(this.Image.Size.Width, this.Image.Size.Height);
                            }
                            //Canvas Change -- End

                            this.Location = new System.Drawing.Point(oRenderObject.Position.X, oRenderObject.Position.Y);
                            //Code Changes to fix the issue of Ambient and Leaving water temperature(Starts)
                            int indexOfImage = oData.oParent.oMenuChildCollection.IndexOf(oData.sIdentifier);
                            // When the preceding sibling's exact runtime type is CEChartGauge and
                            // it renders wider than the image, the image shifts right by a quarter
                            // of the width difference plus 10. Example: gauge 200 and image 80
                            // give diff 100 - 40 = 60 and a shift of 30 + 10 = 40, with integer
                            // division truncating odd widths.
                            if (indexOfImage != 0 && oData.oParent.oMenuChildCollection.Count > 1)
                            {
                                CEData prevCEDataObj = (CEData)oData.oParent.oMenuChildCollection[indexOfImage - 1];
                                string prevObjDataType = prevCEDataObj.GetType().ToString();
                                if (prevObjDataType == "IxmeMex.CEChartGauge")
                                {
                                    // The render sibling is taken from the same position as the
                                    // data sibling, so both child collections must list elements
                                    // in the same order.
                                    RenderingEngine.CRenderObject oPrevObjRender = (RenderingEngine.CRenderObject)oRenderObject.oParent.oMenuChildCollection[indexOfImage - 1];
                                    int prevObjectSizeWidth = oPrevObjRender.Size.Width;
                                    int imageObjectSizeWidth = oRenderObject.Size.Width;

                                    if (prevObjectSizeWidth > imageObjectSizeWidth)
                                    {
                                        int diff = (prevObjectSizeWidth / 2) - (imageObjectSizeWidth / 2);

                                        this.Location = new System.Drawing.Point(oRenderObject.Position.X + (diff / 2) + 10, oRenderObject.Position.Y);
                                    }
                                }
                            }
                            //Code Changes to fix the issue of Ambient and Leaving water temperature(Ends)
                            oParentControl.Size = new System.Drawing.Size(oRenderObject.oParent.Size.Width, oRenderObject.oParent.Size.Height);
                        }
                        // Set whenever a CEImage result is applied, even when the render engine
                        // returned nothing.
                        this.bRearranged = true;

                        #region WindowChange
                        if (oMenuElement.oParent is CEGroup)
                        {
                            int iChild = oMenuElement.oParent.oMenuChildCollection.IndexOf(oMenuElement.sIdentifier);
                            if (iChild == oMenuElement.oParent.oMenuChildCollection.Count - 1 && !bVisited)
                            {
                                CDataLayer.RefreshStaticCtrl(oMenuElement);
                                bVisited = true;
                            }
                        }
                        #endregion
                        this.Show();

                        // A hand cursor marks an image that has child elements; without children
                        // it shows the arrow.
                        if (oData.oMenuChildCollection.Count > 0)
                        {
                            this.Cursor = Cursors.Hand;
                        }
                        else
                        {
                            this.Cursor = Cursors.Arrow;
                        }
                        this.ResumeLayout(false);
                    }
                }
            }
            catch (System.Exception exc)
            {
                Logger.CLog.AddToErrorLog(exc.ToString(),
                                               "[CPictureBox -" + System.Reflection.
                                               MethodBase.
                                               GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// Releases the resources
        /// </summary>
        public void Release()
        {
            try
            {
                if (!IsDisposed)
                {
                    // Children and components are released through IRelease, not disposed; a child
                    // lacking it fails the cast, which is logged outside design mode.
                    ArrayList oControlList = new ArrayList(this.Controls);
                    if (this.components != null)
                        oControlList.AddRange(this.components.Components);
                    foreach (object oItem in oControlList)
                    {
                        try
                        {
                            ((IRelease)oItem).Release();
                        }
                        catch (System.Exception exc)
                        {
                            if (!this.DesignMode)
                                Logger.CLog.AddToErrorLog(exc.ToString(),
                                                         "[CPictureBox -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
                        }
                    }
                }
                if (oData != null)
                {
                    #region WindowChange
                    try
                    {
                        // The type-name comparison matches only CEWindow itself, not a subclass;
                        // an empty collection or any other failure here is swallowed so oData is
                        // still released.
                        if (oData.oMenuChildCollection[0] != null && oData.oMenuChildCollection[0].GetType().ToString() == "IxmeMex.CEWindow")
                            (oData.oMenuChildCollection[0] as CEWindow).GetControl().Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    #endregion
                    oData.Release();
                    oData = null;
                }
                oBaseAsync._EventOnAsyncResult -= new CBaseAsync.delOnAsyncResult(OnValueReceived);
                oBaseAsync = null;
            }
            catch (System.Exception exc)
            {
                Logger.CLog.AddToErrorLog(exc.ToString(),
                                               "[CPictureBox -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
    }
}
