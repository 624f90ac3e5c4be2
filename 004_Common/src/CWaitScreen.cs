/*
 * A borderless 200 by 60 form, centred on the screen and kept out of the taskbar, whose only
 * content is a "Please wait..." label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// The wait screen shown while a DD method runs (Global.objWaitScreen).
    /// </summary>
    public class CWaitScreen : Form
    {
        public CWaitScreen()
        {
            // The label is docked to fill the form and centred, so its text stays in the middle
            // whatever size the form is given.
            Label lblWait = new Label();
            lblWait.Text = "Please wait...";
            lblWait.Dock = DockStyle.Fill;
            lblWait.TextAlign = ContentAlignment.MiddleCenter;
            this.Controls.Add(lblWait);
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.Size = new Size(200, 60);
        }
    }
}
