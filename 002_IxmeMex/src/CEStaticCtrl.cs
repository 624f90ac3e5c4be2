/*
 * Shows a device-supplied text element as a WinForms label that stays hidden until its first
 * successful asynchronous result arrives. The constructor pairs the label with a CEStaticAux
 * bridge so it can be handed out as a CBaseControl. It gives its CBaseAsync to the CEData object,
 * subscribes OnValueReceived to that object's result event, and attaches the label to the parent
 * element's control. OnValueReceived sets the trimmed text, picks a layout path depending on
 * whether GetDDType finds an overview, configure or service tools ancestor, and then shows the
 * label. Release disposes child controls, releases the data and removes the event subscription.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using RenderingEngine;
using UserInterfaceBase;
using Logger;

namespace IxmeMex
{
    /// <summary>
    /// This is an internal class to aid the wrapper class
    /// to get into the ClassEven.The client shouldnt bother about this class
    /// </summary>
    internal class CEStaticAux : CBaseControl
    {
        /// <summary>
        /// Derives from CBaseControl on behalf of CEStaticCtrl, whose single base class is already
        /// Label; this back-reference, set by the CEStaticCtrl constructor, lets the two convert
        /// into each other, and an aux whose field was never set converts to null.
        /// </summary>
        internal CEStaticCtrl oStaticCtrl;

        internal CEStaticAux() { }

        /// <summary>
        /// Turns the bridge back into its owning label, so code holding a CBaseControl can recover
        /// the CEStaticCtrl.
        /// </summary>
        public static implicit operator CEStaticCtrl(CEStaticAux oStaticAux)
        {
            return oStaticAux.oStaticCtrl;
        }
    }

    /// <summary>
    /// To Display the StaticCtrol Values
    /// </summary>
    public class CEStaticCtrl : System.Windows.Forms.Label, IRelease
    {
        /// <summary>
        /// One bridge per control, created in the constructor and returned by the implicit
        /// conversion to CBaseControl, so every conversion of the same label yields the same
        /// object.
        /// </summary>
        private CEStaticAux oStaticAux;
        protected CEData oData = null;
        public CBaseAsync oBaseAsync = null;
        /// <summary>
        /// Set after the first layout pass for elements outside the overview, configure and service
        /// tools menus, so later results for them only update text and visibility.
        /// </summary>
        protected bool bRearranged = false;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Makes CDataLayer.RefreshStaticCtrl run at most once per control, on the first result for
        /// the last child of a CEGroup.
        /// </summary>
        protected bool bVisited = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="oEdata"></param>
        public CEStaticCtrl(CEData oEdata)
        {
            // The bridge and oData must be set before InitializeComponent, which reads
            // oData.sIdentifier and oData.oParent to name and attach the label.
            oStaticAux = new CEStaticAux();
            oStaticAux.oStaticCtrl = this;
            oData = oEdata;

            oBaseAsync = new CBaseAsync(this);
            oData.oBaseAsync = oBaseAsync;
            // Device results for this element arrive through this subscription; Release removes it
            // again.
            oBaseAsync._EventOnAsyncResult += new CBaseAsync.delOnAsyncResult(OnValueReceived);
            bRearranged = false;
            // Hides the label and adds it to the parent element's control when that control
            // exists; it becomes visible only in OnValueReceived.
            InitializeComponent();
        }

       
        /// <summary>
        /// implicitily converts the control to CBaseControl
        /// </summary>
        /// <param name="oStaticCtrl"></param>
        /// <returns></returns>
        public static implicit operator CBaseControl(CEStaticCtrl oStaticCtrl)
        {
            return oStaticCtrl.oStaticAux;
        }

        /// <summary>
        /// Release the resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; data and async subscriptions are
            // dropped in Release.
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
        /// Initialize the CEStaticCtrl
        /// </summary>
        private void InitializeComponent()
        {
            this.Hide();
            this.SuspendLayout();
            this.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.Name = this.oData.sIdentifier;
            Control oParentControl = this.oData.oParent.GetControl();
            if (oParentControl != null)
                oParentControl.Controls.Add(this);

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Checks whether the element lies below the overview, configure or service tools menu
        /// </summary>
        /// <param name="objCEData"></param>
        /// <returns></returns>
        public bool GetDDType(CEData objCEData)
        {
            // Walks up from the element's parent through each ancestor until it reaches the node
            // whose identifier is root_menu, returning true if any ancestor's label, compared
            // case-insensitively, is overview, configure or service tools. The element's own label
            // is not tested, and for an element that is itself root_menu the loop never runs and
            // the result is false.
            bool bIsDDType = false;
            try
            {
                while (objCEData.sIdentifier != "root_menu")
                {
                    objCEData = objCEData.oParent;
                    if (objCEData.sLabel.ToLower() == "overview" ||
                        objCEData.sLabel.ToLower() == "configure" ||
                        objCEData.sLabel.ToLower() == "service tools")
                    {
                        bIsDDType = true;
                    }
                }
                return bIsDDType;
            }
            catch (System.Exception)
            {
                // If the parent chain ends before root_menu, dereferencing the null parent throws
                // and the flag gathered so far is returned.
                return bIsDDType;
            }
        }

        /// <summary>
        /// To receive the Value for the CEStaticText element from the device
        /// </summary>
        /// <param name="oUpdatedObject"></param>
        /// <param name="bSuccess"></param>
        public virtual void OnValueReceived(Object oUpdatedObject, Boolean bSuccess)
        {
            try
            {
                // A failed or empty result leaves the label unchanged, still hidden if nothing has
                // arrived yet.
                if (bSuccess && (oUpdatedObject != null))
                {
                    this.SuspendLayout();
                    // The cast throws for anything but a CEStaticText; the catch below logs it.
                    CEStaticText oMenuElement = (CEStaticText)oUpdatedObject;

                    this.SuspendLayout();
					//Added fortrim the starting newline and space for proper rendering.
                    this.Text = oMenuElement.sLabel.Trim().Trim(new Char[] { '\n' });
                    // Elements under the overview, configure or service tools menus are laid out
                    // on every result; all others only once, guarded by bRearranged.
                    if (GetDDType(oMenuElement))
                    {
                        Control oParentControl = oData.oParent.GetControl();

                        // Render-engine layout applies only when there is no column layout; with
                        // one, or without a parent control, the label is placed beside an earlier
                        // group instead.
                        if (oParentControl != null && (!oMenuElement.bColLayoutFound))
                        {
                            // The render engine computes this element's size and position within
                            // the parent's current size, plus the size the parent itself must
                            // take, which is applied to the parent control.
                            CRenderControls oRenderControl = new CRenderControls(oParentControl.Size);
                            RenderingEngine.CRenderObject oRenderObject = oRenderControl.InitCreateControls(oData);
                            if (oRenderObject != null)
                            {
                                
                                this.Size = new System.Drawing.Size(oRenderObject.Size.Width, oRenderObject.Size.Height);
                                this.Location = new System.Drawing.Point(oRenderObject.Position.X, oRenderObject.Position.Y);
                                oParentControl.Size = new System.Drawing.Size(oRenderObject.oParent.Size.Width, oRenderObject.oParent.Size.Height);
                            }
                        }
                        else
                        {
                            int iChild = oMenuElement.oParent.oMenuChildCollection.IndexOf(oMenuElement.sKey);
                            // Elements among the first two children are not placed here. Throws if the
                            // entry found there is not a CEGroup; the catch only logs it.
                            if (iChild >= 2)
                            {
                                CEData oPrevData = (CEData)oMenuElement.oParent.oMenuChildCollection[iChild - 2];
                                Control groupCtrl = ((CEGroup)oPrevData).GetControl();
                                // Example: the group is widened to 500, so the label lands at x
                                // 510 on the group's row, 247 wide and at its existing height.
                                groupCtrl.Size = new System.Drawing.Size(500, groupCtrl.Size.Height);
                                this.Location = new System.Drawing.Point(groupCtrl.Size.Width + 10, groupCtrl.Location.Y);
                                this.Size = new System.Drawing.Size(247, this.Size.Height);
                            }
                        }
                    }
                    else if (!this.bRearranged)
                    {
                        Control oParentControl = this.oData.oParent.GetControl();
                        if (oParentControl != null)
                        {
                            CRenderControls oRenderControl = new CRenderControls(oParentControl.Size);
                            RenderingEngine.CRenderObject oRenderObject = oRenderControl.InitCreateControls(this.oData);
                            if (oRenderObject != null)
                            {
                                this.Size = new System.Drawing.Size(oRenderObject.Size.Width, oRenderObject.Size.Height);
                                this.Location = new System.Drawing.Point(oRenderObject.Position.X, oRenderObject.Position.Y);
                                oParentControl.Size = new System.Drawing.Size(oRenderObject.oParent.Size.Width, oRenderObject.oParent.Size.Height);
                            }
                        }
                        // Set even when there is no parent control, so a missing parent is not
                        // retried on later results.
                        this.bRearranged = true;
                    }

                    this.Show();
                    // Adding the label to the CEVariable's control moves it out of the parent it
                    // joined in InitializeComponent, since a WinForms control has only one parent
                    // at a time.
                    if ((oMenuElement.oParent != null) && (oMenuElement.oParent is CEVariable))
                    {
                        ((CEVariable)oMenuElement.oParent).oControl.Controls.Add(this);
                    }

                    //Added for Window Change 
                    if (oMenuElement.oParent is CEGroup)
                    {
                        // IndexOf uses sKey here; only the last child of a CEGroup calls
                        // CDataLayer.RefreshStaticCtrl, and only on its first result.
                        int iChild = oMenuElement.oParent.oMenuChildCollection.IndexOf(oMenuElement.sKey);
                        if (iChild == oMenuElement.oParent.oMenuChildCollection.Count - 1 && !bVisited)
                        {
                            CDataLayer.RefreshStaticCtrl(oMenuElement);
                            bVisited = true;
                        }
                    }
                    this.ResumeLayout(false);
                }
            }
            catch (System.Exception exc)
            {
                // Every exception from processing a result is logged with the method name and not
                // rethrown.
                Logger.CLog.AddToErrorLog(exc.ToString(),
                                               "[CEStaticCtrl -" + System.Reflection.
                                               MethodBase.
                                               GetCurrentMethod().Name + "] : ");
            }
        }


        /// <summary>
        /// Relase the resources
        /// </summary>
        public void Release()
        {
            // The child list is copied before disposing, because disposing a child removes it from
            // Controls while that collection would otherwise be under enumeration.
            try
            {
                if (!IsDisposed)
                {
                    ArrayList oControlList = new ArrayList(this.Controls);
                    if (this.components != null)
                        oControlList.AddRange(this.components.Components);
                    foreach (Control oControl in oControlList)
                    {
                        oControl.Dispose();
                    }
                }
                // oData and oBaseAsync are nulled after release, so a second call skips these
                // steps.
                if (oData != null)
                {
                    oData.Release();
                    oData = null;
                }
                if (oBaseAsync != null)
                {
                    // A new delegate for the same instance method and target compares equal, so
                    // this removes the subscription made in the constructor.
                    oBaseAsync._EventOnAsyncResult -= new CBaseAsync.delOnAsyncResult(OnValueReceived);
                    oBaseAsync = null;
                }
            }
            catch (System.Exception exc)
            {
                Logger.CLog.AddToErrorLog(exc.ToString(),
                                               "[CEStaticCtrl -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
    }
}
