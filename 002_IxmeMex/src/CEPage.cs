/*
 * Represents a page of a menu. Its identifier, access and manager come from the object it is built
 * from, and it observes style, label and item list through three SDK slots. A window source whose
 * child is not itself a page becomes the parent, with style PAGE; any other source passes on its
 * own parent and style. Label and item updates coordinate through Global.activePageName: the first
 * page whose label arrives while none is active becomes the active page. Item lists reach the data
 * layer only for the active page, while the menu display is open, or for a page directly under
 * such a window. Release removes the tab at this page's index from each control under the parent
 * and clears the observers.
 */
using System;
using VelledexCollectionLayer;
using System.Reflection;
using System.Windows.Forms;

using Common;
using Logger;

using UserInterfaceBase;

using SDKTYPELIBLib;

namespace IxmeMex
{
    #region CEPage
    /// <summary>
    /// Page Class
    /// </summary>
    public class CEPage : CEData
    {
        #region Variable Declaration
        /// <summary>
        /// CETabpage oPages Label
        /// </summary>
        protected CETabPages oPages = null;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor function for page
        /// </summary>
        /// <param name="oDataParent"></param>
        /// <param name="bObserverExists"></param>
        public CEPage(CEData oDataParent, bool bObserverExists)
                     : base()
        {
            // The page takes the identifier of the object it is built from rather than having one
            // of its own.
            sIdentifier = oDataParent.sIdentifier;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            // For example, a CEWindow with bChaildIsPage false is adopted directly as the parent
            // and the style becomes PAGE. For any other source the page takes the source's parent
            // and style, so it sits beside the source.
            if ((oDataParent is CEWindow) && !((CEWindow)oDataParent).bChaildIsPage)
            {
                oParent = oDataParent;
                eStyle = enumMenuType.PAGE;
            }
            else
            {
                oParent = oDataParent.oParent;
                eStyle = oDataParent.eStyle;
            }
            ReadOnly = oDataParent.ReadOnly;
            eType = oDataParent.eType;
            bValidity = oDataParent.bValidity;
            
            // Each page owns its own child list and works with the shared data layer instance.
            oMenuChildCollection = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();

            
            
            // When bObserverExists is true, no observers are registered by this constructor.
            if (!bObserverExists)
            {
                SetParameters();
            }
        }
        #endregion
        /// <summary>
        /// Copies style, label, validity and parent. The tab-page control and observers are left
        /// unchanged.
        /// </summary>
        public override void Copy(CEData oCDataLayerOld)
        {
            this.eStyle = oCDataLayerOld.eStyle;
            this.sLabel = oCDataLayerOld.sLabel;
            this.bValidity = oCDataLayerOld.bValidity;
            this.oParent = oCDataLayerOld.oParent;

        }

        /// <summary>
        /// The function to provide access to the protected member oPages.
        /// </summary>
        /// <returns>oPages</returns>
        public override Control GetControl()
        {
            // Returns the tab-page control set through SetControl, or null before that and after
            // Release.
            return oPages;
        }

        /// <summary>
        /// The function to set the protected member oPages.
        /// </summary>
        /// <param name="oControl">Control</param>
        public void SetControl(CETabPages oControl)
        {
            oPages = oControl;
        }

        #region Parameters & Release & InterfaceFunction
        /// <summary>
        /// Function for Start observers to CEPage Variables
        /// </summary>
        public override void SetParameters()
        {

            // ISDKManager

            ioSDKObservers = new ISDKObserver[3];
            // Three slots: 0 for style, 1 for label, 2 for items, matching SetObserverType and
            // Update.
            iObserverHandle = new int[3];

            // Style and label are observed only while unknown, so those slots can stay empty and
            // only items are always observed.
            if (eStyle == enumMenuType.UNKNOWN)
            {
                SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0],
                    enumSDKStdAttributeObserver.eSDKSALV_STYLE);
            }

            if (sLabel == string.Empty || sLabel == null)
            {
                SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1],
                    enumSDKStdAttributeObserver.eSDKSALV_LABEL);
            }

            SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2],
                enumSDKStdAttributeObserver.eSDKSALV_ITEMS);
        }

        /// <summary>
        /// Function to know the Observer type
        /// </summary>
        /// <returns></returns>
        public override int SetObserverType(
                        enumSDKStdAttributeObserver eObserverType)
        {
            // Maps an attribute kind to its slot number, or -1 for any attribute a page does not
            // observe.
            int iObserverType;

            if (eObserverType ==
                    enumSDKStdAttributeObserver.eSDKSALV_STYLE)
            {
                iObserverType = 0;
            }
            else if (eObserverType ==
                     enumSDKStdAttributeObserver.eSDKSALV_LABEL)
            {
                iObserverType = 1;
            }
            else if (eObserverType ==
                     enumSDKStdAttributeObserver.eSDKSALV_ITEMS)
            {
                iObserverType = 2;
            }
            else
            {
                iObserverType = -1;
            }


            return (iObserverType);
        }

        /// <summary>
        /// Function for Release for Page object 
        /// </summary>
        public override void Release()
        {
            try
            {
                // Cleanup, including the tab removal, runs only when the page has a parent.
                if (oParent != null)
                {
                    if (ioSDKObservers != null && iObserverHandle != null)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            ClearObserver(ref ioSDKObservers[i],
                                          ref iObserverHandle[i]);
                        }
                    }

                    
                    if (oPages.Parent != null)
                    {
                        try
                        {
                            // The page's position in its own parent control is used as the index
                            // to remove in every control under this page's parent; for example,
                            // position 2 removes the third tab from each. Each control is then
                            // switched back to its first tab, and per-control failures are ignored
                            // so the loop goes on.
                            int iCurrentPageIndex = oPages.Parent.Controls.IndexOf(oPages);
                            for (int i = 0; i < this.oParent.GetControl().Controls.Count; i++)
                            {
                                try
                                {

                                    this.oParent.GetControl().Controls[i].Controls.RemoveAt(iCurrentPageIndex);
                                     (this.oParent.GetControl().Controls[i] as TabCtrlSingleton).SelectedIndex = 0;//Make Menu Structure page on display
                                }
                                catch (Exception ex) { }
                            }
                           
                        }
                        catch (Exception ex) {
                        }
                    }
                    // The control reference is dropped whether or not a tab was removed.
                    oPages = null;
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEPage - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }

            // The base release runs even when the local cleanup threw and was logged.
            base.Release();
        }

        /// <summary>
        /// Because SetParameters again skips style and label once known, a restart normally
        /// resubscribes only to the item list plus whatever is still unknown.
        /// </summary>
        public void ReStartObservers()
        {
            // The old observers are cleared first, so the page is not subscribed twice.
            for (int i = 0; ioSDKObservers != null && i < ioSDKObservers.Length; i++)
            {
                ClearIndividualObserver(i);
            }
            SetParameters();
        }

        public void ReleaseIndividualPage(int showIndexNumber)
        {
            
        }

        /// <summary>
        /// Function to upadte new values of CEPage
        /// </summary>
        public override void Update(int iObserver, object oVarNewValue)
        {
            try
            {
                if (oVarNewValue != null)
                {
                    /* ISDKManager ISDKObserver Methods*/
                    switch (iObserver)
                    {
                        case 0:

                            // An empty style becomes UNKNOWN. Other text must name an enumMenuType
                            // value, or Enum.Parse throws, the error is logged and
                            // CreateMenuObjects is not called.
                            if (Convert.ToString(oVarNewValue) != String.Empty)
                            {
                                eStyle = (enumMenuType)Enum.Parse(
                                        typeof(enumMenuType),
                                        Convert.ToString(oVarNewValue));
                            }
                            else
                            {
                                eStyle = enumMenuType.UNKNOWN;
                                
                            }

                            // The data layer builds objects for this page after its style has been
                            // updated.
                            oCDataLayer.CreateMenuObjects(this);
                            break;

                        case 1:
                            // The label is not trimmed here, so the blocked-list check compares
                            // the raw text between colons.
                            sLabel = Convert.ToString(oVarNewValue);

                            if (Global.blockedLabels.IndexOf(":" + this.sLabel + ":", 0) >= 0)
                            {
                                this.bValidity = false;
                                this.Release();
                            }
                            else
                            {
                                // The first page to receive a label while no page is active
                                // becomes the active page, and the alerts timestamp is set to the
                                // current local time in a fixed day-date-time format.
                                if (Global.activePageName == String.Empty)
                                {
                                    Global.activePageName = sLabel;
                                    Global.activeAlertsTimeStamp = DateTime.Now.ToString("ddd d MMM yyyy HH:mm:ss");
                                }
                                OnAsyncResult(0, this, true);
                            }

                            break;
                        case 2:
                            // Items are stored in every case, but nothing is built while no page
                            // is active.
                            oMenuItem = (Array)oVarNewValue;
                            if (Global.activePageName != String.Empty)
                            {
                                // Handle only the current Active Page values...
                                if (Global.activePageName == sLabel)
                                {
                                    if (oCDataLayer != null)
                                    {
                                        oCDataLayer.NextLevelMenuItems(oMenuItem, this);
                                    }
                                }
                                else if (Global.isMenuDisplay && Global.isMenuDisplayOpened)
                                {
                                    if (oCDataLayer != null)
                                    {
                                        oCDataLayer.NextLevelMenuItems(oMenuItem, this);
                                    }
                                }
                                else if ((oParent is CEWindow) && !((CEWindow)oParent).bChaildIsPage)
                                {
                                    if (oCDataLayer != null)
                                    {
                                        oCDataLayer.NextLevelMenuItems(oMenuItem, this);
                                        // For case of favourite page
                                        OnAsyncResult(0, this, true);
                                    }
                                }
                            }

                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEPage - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        #endregion
    }
        #endregion
}
