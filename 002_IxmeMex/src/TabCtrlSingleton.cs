/*
 * Tab control that fills its parent and holds the sibling CETabPages; Release passes the call on
 * to each page without disposing it.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using RenderingEngine;
using UserInterfaceBase;
using Logger;

namespace IxmeMex
{
    public class TabCtrlSingleton : System.Windows.Forms.TabControl, IRelease
    {
        public bool bRearranged = false;

        public TabCtrlSingleton()
        {
            bRearranged = false;
            InitializeComponent();
        }
        /// <summary>
        /// Docking to Fill makes the tab control follow its parent's client area during layout.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ResumeLayout(false);
        }

        public void Release()
        {
            try
            {
                if (!IsDisposed)
                {
                    // Pages are copied into a list first, so changes to Controls during release do
                    // not affect the loop; a page without IRelease fails the cast, is logged
                    // outside design mode, and the remaining pages are still released.
                    ArrayList oControlList = new ArrayList(this.Controls);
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
                                                         "[TabCtrlSingleton -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");

                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                Logger.CLog.AddToErrorLog(exc.ToString(),
                                              "[TabCtrlSingleton -" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : ");

            }

        }

    }
}
