/*
 * Adds native Win32 tool tips to Windows Forms controls as a designer extender component, in two
 * kinds. Hover tips share one tooltips_class32 window owned by the component. Static tips each get
 * their own window and are shown next to their control at a chosen anchor, following it as it
 * moves or resizes. SetToolTip and SetStaticToolTip record controls in hashtables, but a native
 * tool is only added once the control, the resolved top-level control and the tip window all have
 * handles; HandleCreated events, MouseMove retries and the top-level control's HandleCreated drive
 * that step. Style settings are baked in when a window is created, so changing them on a live
 * window destroys and rebuilds every window and re-adds every tool, while a forwarding
 * NativeWindow routes the windows' messages back here.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Logger;
using Common;

namespace IxmeMex
{
    /// <summary>
    /// The ProvideProperty attribute, together with the public GetToolTip and SetToolTip(Control,
    /// ToolTipInfo) pair, lets the Windows Forms designer show a ToolTip property on every
    /// component CanExtend accepts.
    /// </summary>
    [ProvideProperty("ToolTip", typeof(Control)), ToolboxItemFilter("System.Windows.Forms"), ToolboxItemFilter("VelledexControls")]
    public sealed class ToolTipManager : Component, IExtenderProvider
    {
        #region Variables

        /// <summary>
        /// Seed for the automatic delay (index 0 of delayTimes); the constructor derives the other
        /// three delays from it.
        /// </summary>
        private const int DEFAULT_DELAY = 300;
        /// <summary>
        /// Adds the balloon style bit in CreateParams and, when false, makes AdjustPosition_static
        /// shift static tips off the control's edge by AUTOPOP_RATIO pixels.
        /// </summary>
        private bool _bIsBalloon;
        /// <summary>
        /// Adds the no-prefix style bit in CreateParams.
        /// </summary>
        private bool _bNoPrefix;
        /// <summary>
        /// Maximum tip width; any negative value means the system's maximum track width, as worked
        /// out in GetToolTipMaxWidth.
        /// </summary>
        private int _iMaxWidth;
        /// <summary>
        /// In the shown code this is used only as the pixel offset for non-balloon static tips in
        /// AdjustPosition_static.
        /// </summary>
        private const int AUTOPOP_RATIO = 10;
        /// <summary>
        /// Mirrors the native active state; it is pushed when a window is created and by the Active
        /// setter.
        /// </summary>
        private bool active;
        /// <summary>
        /// True when the last delay set was the automatic one (index 0); SetDelayTime switches it,
        /// and CreateHandle uses it to choose which delays to push.
        /// </summary>
        private bool auto;
        /// <summary>
        /// Controls whose hover tool has been added to the shared window; CreateRegion skips any
        /// control already listed, so this table must be cleared whenever the native window is
        /// rebuilt.
        /// </summary>
        private Hashtable created;
        /// <summary>
        /// Counterpart of created for static tips, each registered on its own window.
        /// </summary>
        private Hashtable created_static;
        /// <summary>
        /// Indexed 0 automatic, 1 reshow, 2 auto-pop, 3 initial, matching both the index passed to
        /// the native delay messages and the public delay properties.
        /// </summary>
        private int[] delayTimes;
        /// <summary>
        /// Last screen point sent for each shown static tip; the presence of a key is also what
        /// Hide_static and LocationChanged_static treat as the tip being shown.
        /// </summary>
        private Hashtable displayed_static;
        /// <summary>
        /// Default for MaxWidth; with it the width falls back to
        /// SystemInformation.MaxWindowTrackSize.Width.
        /// </summary>
        public const int InfiniteToolTipMaxWidth = -1;
        /// <summary>
        /// A zero handle passed as the insert-after argument of SetWindowPos when each tip window
        /// is placed.
        /// </summary>
        public static HandleRef HWND_TOP;
        private const int RESHOW_RATIO = 5;
        private bool showAlways;
        /// <summary>
        /// Assigned by the static constructor to the wide or ANSI message id.
        /// </summary>
        public static readonly int TTM_ADDTOOL;
        public static readonly int TTM_DELTOOL;
        public static readonly int TTM_SETTITLE;
        public static readonly int TTM_SETTOOLINFO;
        /// <summary>
        /// Control to ToolTipInfo map for hover tips; its keys, together with those of
        /// tools_static, are scanned to find the top-level control.
        /// </summary>
        private Hashtable tools;
        /// <summary>
        /// Control to ToolTipInfo map for static tips.
        /// </summary>
        private Hashtable tools_static;
        /// <summary>
        /// Control to ToolTipStaticPosition map, added to and removed from together with
        /// tools_static.
        /// </summary>
        private Hashtable tools_static_pos;
        /// <summary>
        /// Control to its own ToolTipNativeWindow for static tips; an entry can exist without a
        /// live handle, and CreateHandle_static then reuses it.
        /// </summary>
        private Hashtable tools_static_window;
        /// <summary>
        /// Cache for the TopLevelControl property; while it is non-null the getter returns it
        /// without rescanning.
        /// </summary>
        private Control topLevelControl;
        /// <summary>
        /// The single native window shared by every hover tip; Handle creates its handle lazily,
        /// and the object is kept and reused after DestroyHandle.
        /// </summary>
        private ToolTipNativeWindow window;
        /// <summary>
        /// Sent to each window right after it is created, which is why changing it rebuilds live
        /// windows.
        /// </summary>
        private Color bgcolor = Color.FromKnownColor(KnownColor.Info);

        #endregion

        /// <summary>
        /// Packs two 16-bit values into one int, low word in bits 0-15 and high word in bits 16-31;
        /// low is masked to 16 bits, so a negative x keeps only its 16-bit two's complement.
        /// Example: low 100, high 200 gives 200 &lt;&lt; 16 = 13107200, OR 100 = 13107300.
        /// </summary>
        public static int MAKELONG(int low, int high)
        {
            int num = high << 0x10;
            num |= low & 0xffff;
            return num;
        }

        /// <summary>
        /// Seeds the automatic delay with 300 ms and derives the rest, so before any handle exists
        /// the delays read 300 automatic, 60 reshow, 3000 auto-pop and 300 initial. No native
        /// window is created here; that waits until the top-level control has a handle.
        /// </summary>
        public ToolTipManager()
        {
            this.tools = new Hashtable();
            this.created = new Hashtable();
            this.tools_static = new Hashtable();
            this.tools_static_pos = new Hashtable();
            this.tools_static_window = new Hashtable();
            this.created_static = new Hashtable();
            this.displayed_static = new Hashtable();
            this.window = new ToolTipNativeWindow(this);
            this.topLevelControl = null;
            this.showAlways = false;
            this.active = true;
            this.auto = true;
            this.delayTimes = new int[4];
            this.delayTimes[0] = DEFAULT_DELAY;
            // Must run after delayTimes[0] is set, because it derives indexes 1 to 3 from that
            // value.
            this.AdjustBaseFromAuto();
            _bIsBalloon = true;
            _bNoPrefix = true;
            _iMaxWidth = InfiniteToolTipMaxWidth;
        }

        /// <summary>
        /// Message ids of the native tool-tip control (commctrl.h): the wide forms where strings
        /// are marshalled with two bytes a character, the ANSI forms otherwise.
        /// </summary>
        static ToolTipManager()
        {
            bool bWide = Marshal.SystemDefaultCharSize != 1;
            TTM_ADDTOOL = bWide ? 0x432 : 0x404;
            TTM_DELTOOL = bWide ? 0x433 : 0x405;
            TTM_SETTOOLINFO = bWide ? 0x436 : 0x409;
            TTM_SETTITLE = bWide ? 0x421 : 0x420;
            HWND_TOP = new HandleRef(null, IntPtr.Zero);
        }

        /// <summary>
        /// Adds itself to the designer-generated container, so disposing the container reaches
        /// Dispose(bool).
        /// </summary>
        public ToolTipManager(IContainer cont) : this()
        {
            cont.Add(this);
        }

        /// <summary>
        /// Derives the other delays from the automatic one when no native window can report them:
        /// reshow is a fifth, auto-pop is ten times, initial is equal. Example: 500 gives 100, 5000
        /// and 500; integer division makes an automatic delay of 3 give a reshow of 0.
        /// </summary>
        private void AdjustBaseFromAuto()
        {
            this.delayTimes[1] = this.delayTimes[0] / 5;
            this.delayTimes[2] = this.delayTimes[0] * 10;
            this.delayTimes[3] = this.delayTimes[0];
        }
        //Function to Calculate Position
        private void AdjustPosition_static(Control ctrl)
        {
            // Computes the screen anchor for a static tip from its stored position and sends it,
            // packed with MAKELONG, to that control's own tip window. The client rectangle is
            // converted to screen coordinates first; without balloon style the point is pushed 10
            // pixels away from the control. Example: a screen rectangle with Left 100, Top 50 and
            // Width 80 at TopMiddle gives (140, 50), or (140, 40) without balloon style.
            try
            {
                ToolTipStaticPosition position =
                    (ToolTipStaticPosition)this.tools_static_pos[ctrl];
                Rectangle clientRectangle = ctrl.ClientRectangle;
                clientRectangle = ctrl.RectangleToScreen(clientRectangle);
                int x = 0;
                int y = 0;
                int offsetForNonBalloon = AUTOPOP_RATIO;

                // BottomLeft has no case of its own and, like any unknown value, takes the default
                // branch: left edge, bottom edge.
                switch (position)
                {
                    case ToolTipStaticPosition.TopLeft:
                        x = clientRectangle.Left;
                        y = clientRectangle.Top;
                        if (!_bIsBalloon)
                        {
                            x = x + offsetForNonBalloon;
                            y = y - offsetForNonBalloon;
                        }
                        break;
                    case ToolTipStaticPosition.TopMiddle:
                        x = clientRectangle.Left + (clientRectangle.Width / 2);
                        y = clientRectangle.Top;
                        if (!_bIsBalloon)
                        {
                            y = y - offsetForNonBalloon;
                        }
                        break;
                    case ToolTipStaticPosition.TopRight:
                        x = clientRectangle.Left + clientRectangle.Width;
                        y = clientRectangle.Top;
                        if (!_bIsBalloon)
                        {
                            x = x - offsetForNonBalloon;
                            y = y - offsetForNonBalloon;
                        }
                        break;
                    case ToolTipStaticPosition.LeftMiddle:
                        x = clientRectangle.Left;
                        y = clientRectangle.Top + (clientRectangle.Height / 2);
                        if (!_bIsBalloon)
                        {
                            x = x - offsetForNonBalloon;
                        }
                        break;
                    case ToolTipStaticPosition.RightMiddle:
                        x = clientRectangle.Left + clientRectangle.Width;
                        y = clientRectangle.Top + (clientRectangle.Height / 2);
                        if (!_bIsBalloon)
                        {
                            x = x + offsetForNonBalloon;
                        }
                        break;
                    case ToolTipStaticPosition.BottomMiddle:
                        x = clientRectangle.Left + (clientRectangle.Width / 2);
                        y = clientRectangle.Top + clientRectangle.Height;
                        if (!_bIsBalloon)
                        {
                            y = y + offsetForNonBalloon;
                        }
                        break;
                    case ToolTipStaticPosition.BottomRight:
                        x = clientRectangle.Left + clientRectangle.Width;
                        y = clientRectangle.Top + clientRectangle.Height;
                        if (!_bIsBalloon)
                        {
                            x = x - offsetForNonBalloon;
                            y = y + offsetForNonBalloon;
                        }
                        break;

                    default:
                        x = clientRectangle.Left;
                        y = clientRectangle.Top + clientRectangle.Height;
                        if (!_bIsBalloon)
                        {
                            x = x + offsetForNonBalloon;
                            y = y + offsetForNonBalloon;
                        }
                        break;
                }

                Point newPoint = new Point(x, y);
                // Starting oldPoint one pixel off newPoint means a control with no recorded point
                // always counts as moved, so its first position is always sent.
                Point oldPoint = new Point(x + 1, y);
                if (this.displayed_static.ContainsKey(ctrl))
                {
                    object item = this.displayed_static[ctrl];
                    if (item != null) oldPoint = (Point)item;
                }

                // Identical points are skipped because one change can raise up to four of the
                // hooked events (Move, Resize, LocationChanged, SizeChanged), and each calls this
                // method.
                if (oldPoint != newPoint)
                {
                    SendMessage(new HandleRef(this, this.GetHandle_static(ctrl)),
                        0x412, 0, ToolTipManager.MAKELONG(x, y));
                    // Recording the point also marks the tip as shown, which enables
                    // LocationChanged_static and Hide_static for this control.
                    this.displayed_static[ctrl] = newPoint;
                }
            }
            catch (Exception Ex)
            {
                // As in every method here, errors are logged and swallowed, so a failure part-way
                // leaves the tables partly updated instead of reaching the caller.
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// Only Control instances receive the extender property; other components are refused.
        /// </summary>
        public bool CanExtend(object target)
        {
            if (!(target is Control))
            {
                return false;
            }
            if (target is ToolTipManager)
            {
                return false;
            }
            return true;
        }

        private void ClearTopLevelControlEvents()
        {
            // Unhooks the three handlers the TopLevelControl getter attached; removing a delegate
            // that is not subscribed does nothing, so this is harmless after an earlier clear.
            try
            {
                if (this.topLevelControl != null)
                {
                    this.topLevelControl.ParentChanged -=
                        new EventHandler(this.OnTopLevelPropertyChanged);
                    this.topLevelControl.HandleCreated -=
                        new EventHandler(this.TopLevelCreated);
                    this.topLevelControl.HandleDestroyed -=
                        new EventHandler(this.TopLevelDestroyed);
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        private void CreateAllRegions()
        {
            // Re-adds every registered hover tool to the shared window and every static tool to
            // its own window, after the windows have been (re)created. Keys are copied to arrays
            // first so the loops do not enumerate the hashtables while the calls inside them run.
            try
            {
                Control[] array = new Control[tools.Keys.Count];
                tools.Keys.CopyTo(array, 0);
                int num = 0;
                while (num < array.Length)
                {
                    CreateRegion(array[num]);
                    num++;
                }

                Control[] array_static = new Control[tools_static.Keys.Count];
                this.tools_static.Keys.CopyTo(array_static, 0);
                for (int i = 0; i < array_static.Length; i++)
                {
                    CreateRegion_static(array_static[i]);
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        private void CreateHandle()
        {
            // Creates the shared window only once; CreateParams parents it to
            // TopLevelControl.Handle, so the top-level control must be resolvable, or the
            // exception is logged and the handle stays zero. After creation the window is placed,
            // given its width and colour, gets its delays and finally its active state.
            try
            {
                if (!this.GetHandleCreated())
                {
                    INITCOMMONCONTROLSEX iccs = new INITCOMMONCONTROLSEX();
                    iccs.dwICC = 8;
                    // InitCommonControlsEx is called before creation so the common-controls window
                    // class named in CreateParams is available.
                    ToolTipManager.InitCommonControlsEx(iccs);

                    this.window.CreateHandle(this.CreateParams);

                    ToolTipManager.SetWindowPos(new HandleRef(this, this.Handle),
                        ToolTipManager.HWND_TOP, 0, 0, 0, 0, 0x13);

                    //set maximum width of tootip to TTM_SETMAXWIDTH
                    SendMessage(new HandleRef(this, this.Handle), 0x418, 0, this.GetToolTipMaxWidth());

                    //set background color of tooltip
                    SendMessage(new HandleRef(this, this.Handle), 0x413, ColorTranslator.ToWin32(this.bgcolor), new System.IntPtr(0));

                    // In automatic mode only the automatic delay is pushed, and the other three
                    // are read back so the cache matches the window. Otherwise each explicit delay
                    // of at least 1 is pushed, and entries of 0 leave the window's own value.
                    if (this.auto)
                    {
                        this.SetDelayTime(0, this.delayTimes[0]);
                        this.delayTimes[2] = this.GetDelayTime(2);
                        this.delayTimes[3] = this.GetDelayTime(3);
                        this.delayTimes[1] = this.GetDelayTime(1);
                    }
                    else
                    {
                        for (int i = 1; i < this.delayTimes.Length; i++)
                        {
                            if (this.delayTimes[i] >= 1)
                            {
                                this.SetDelayTime(i, this.delayTimes[i]);
                            }
                        }
                    }

                    // Applied last, so a window created after Active was changed still starts in
                    // that state.
                    SendMessage(new HandleRef(this, this.Handle),
                        0x401, this.active ? 1 : 0, 0);
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        private void CreateHandle_static(Control ctrl)
        {
            // Same setup as CreateHandle, but for one static-tip control's own window and without
            // delays; a ToolTipNativeWindow already in tools_static_window is reused rather than
            // replaced.
            try
            {
                if (!this.GetHandleCreated_static(ctrl))
                {
                    INITCOMMONCONTROLSEX iccs = new INITCOMMONCONTROLSEX();
                    iccs.dwICC = 8;
                    ToolTipManager.InitCommonControlsEx(iccs);
                    ToolTipNativeWindow window =
                        this.tools_static_window[ctrl] as ToolTipNativeWindow;
                    if (window == null)
                    {
                        window = new ToolTipNativeWindow(this);
                        this.tools_static_window[ctrl] = window;
                    }

                    window.CreateHandle(this.CreateParams);

                    // The handle was just created, so GetHandle_static here only looks it up and
                    // does not create again.
                    ToolTipManager.SetWindowPos(new HandleRef(this,
                        this.GetHandle_static(ctrl)),
                        ToolTipManager.HWND_TOP, 0, 0, 0, 0, 0x13);

                    SendMessage(new HandleRef(this, this.GetHandle_static(ctrl)), 0x418, 0, this.GetToolTipMaxWidth());

                    SendMessage(new HandleRef(this, this.GetHandle_static(ctrl)),
                        0x401, this.active ? 1 : 0, 0);

                    SendMessage(new HandleRef(this, this.GetHandle_static(ctrl)), 0x413, ColorTranslator.ToWin32(this.bgcolor), new System.IntPtr(0));
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        private void CreateHandleAll_static()
        {
            // Creates the windows of all static tips; it runs next to CreateHandle whenever the
            // top-level control gets or regains its handle.
            try
            {
                Control[] array = new Control[tools_static.Keys.Count];
                this.tools_static.Keys.CopyTo(array, 0);
                if ((array != null) && (array.Length > 0))
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        this.CreateHandle_static(array[i]);
                    }
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        //Function to for each tips
        private void CreateRegion(Control ctl)
        {
            // Adds a hover tool for ctl only when it is not yet in created, has a non-empty tip,
            // ctl and the top-level control both have handles, and the component is not in design
            // mode. A zero result from the add message becomes an exception that the catch logs,
            // so the control stays out of created and can be retried later.
            try
            {
                ToolTipInfo toolTip = this.GetToolTip(ctl);
                bool bHasTip = !toolTip.IsEmpty;
                // The shared window itself is not part of this check; the Handle property creates
                // it on demand during the send.
                bool bHandlesCreated = ((ctl.IsHandleCreated &&
                    (this.TopLevelControl != null)) &&
                    this.TopLevelControl.IsHandleCreated);
                if (!this.created.ContainsKey(ctl))
                {
                    if (bHasTip)
                    {
                        if (bHandlesCreated && !base.DesignMode)
                        {
                            if (((int)(IntPtr)SendMessage(new HandleRef(this, this.Handle),
                                ToolTipManager.TTM_ADDTOOL, 0, this.GetTOOLINFO(ctl, toolTip.Text))) == 0)
                            {
                                throw new InvalidOperationException("Failed to add tooltip to the control: " + ctl.Name);
                            }
                            // The title belongs to the shared window, so it shows the last
                            // registered control's caption until MouseEnter resets it for the
                            // control under the mouse.
                            this.SetToolTipCaption(toolTip);
                            this.created[ctl] = ctl;
                        }
                    }
                }
                // The mouse handlers are attached whether or not the add succeeded: MouseEnter
                // keeps the shared title in step, and MouseMove retries registration.
                if (ctl.IsHandleCreated)
                {
                    ctl.MouseEnter += new EventHandler(this.MouseEnter);
                    if (this.topLevelControl == null)
                    {
                        // Removing the handler before adding it keeps at most one MouseMove
                        // subscription when CreateRegion runs repeatedly.
                        ctl.MouseMove -= new MouseEventHandler(this.MouseMove);
                        ctl.MouseMove += new MouseEventHandler(this.MouseMove);
                    }
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        //Function to for each static tips
        private void CreateRegion_static(Control ctl)
        {
            // Static counterpart of CreateRegion. It adds the tool to ctl's own window, which
            // GetHandle_static creates on demand, sets that window's title and shows the tip at
            // once through Show_static, with the same preconditions and the same logged failure.
            try
            {
                ToolTipInfo toolTip = this.GetStaticToolTip(ctl);
                bool bHasTip = !toolTip.IsEmpty;
                bool bHandlesCreated = ((ctl.IsHandleCreated &&
                    (this.TopLevelControl != null)) &&
                    this.TopLevelControl.IsHandleCreated);
                if (!this.created_static.ContainsKey(ctl))
                {
                    if (bHasTip)
                    {
                        if (bHandlesCreated && !base.DesignMode)
                        {
                            if (((int)(IntPtr)SendMessage(new HandleRef(this,
                                this.GetHandle_static(ctl)),
                                ToolTipManager.TTM_ADDTOOL, 0,
                                this.GetTOOLINFO_static(ctl, toolTip.Text))) == 0)
                            {
                                throw new InvalidOperationException("Failed to add tooltip to the control: " + ctl.Name);
                            }
                            this.SetToolTipCaption_static(ctl, toolTip);
                            this.created_static[ctl] = ctl;
                            this.Show_static(ctl);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        private void DestroyHandle()
        {
            // Destroys the shared window's handle but keeps the ToolTipNativeWindow object, so
            // Handle can later create a new handle on it. Tools registered on the old handle are
            // gone, which is why RecreateHandle clears created.
            try
            {
                if (this.GetHandleCreated())
                {
                    this.window.DestroyHandle();
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        private void DestroyHandle_static(Control ctrl)
        {
            // Destroys one static window and drops its entry, so the next GetHandle_static call
            // for that control builds a new ToolTipNativeWindow.
            try
            {
                if (this.GetHandleCreated_static(ctrl))
                {
                    (this.tools_static_window[ctrl] as ToolTipNativeWindow).DestroyHandle();
                    this.tools_static_window.Remove(ctrl);
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        private void DestroyHandleAll_static()
        {
            // A key snapshot is needed because DestroyHandle_static removes entries from
            // tools_static_window inside the loop, and enumerating a Hashtable while it changes
            // throws.
            try
            {
                Control[] array = new Control[tools_static_window.Keys.Count];
                this.tools_static_window.Keys.CopyTo(array, 0);
                if ((array != null) && (array.Length > 0))
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        this.DestroyHandle_static(array[i]);
                    }
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        private void DestroyRegion(Control ctl)
        {
            // Deletes the hover tool only when every handle involved exists and the component is
            // not in design mode; otherwise the control stays in created and keeps its MouseEnter
            // handler. The delete uses the minimal TOOLINFO, because the tool is identified by the
            // control handle alone.
            try
            {
                bool bHandlesCreated = (((ctl.IsHandleCreated && this.GetHandleCreated()) &&
                    (this.topLevelControl != null)) && this.topLevelControl.IsHandleCreated);
                if (this.created.ContainsKey(ctl))
                {
                    if (bHandlesCreated && !base.DesignMode)
                    {
                        ctl.MouseEnter -= new EventHandler(this.MouseEnter);
                        SendMessage(new HandleRef(this, this.Handle),
                            ToolTipManager.TTM_DELTOOL, 0, this.GetMinTOOLINFO(ctl));
                        this.created.Remove(ctl);
                    }
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        private void DestroyRegion_static(Control ctl)
        {
            try
            {
                // Hiding runs first and without conditions, so the move handlers are removed even
                // when the delete below is skipped.
                this.Hide_static(ctl);
                bool bHandlesCreated = (((ctl.IsHandleCreated &&
                    this.GetHandleCreated_static(ctl)) &&
                    (this.topLevelControl != null)) &&
                    this.topLevelControl.IsHandleCreated);
                if (this.created_static.ContainsKey(ctl))
                {
                    if (bHandlesCreated && !base.DesignMode)
                    {
                        SendMessage(new HandleRef(this, this.GetHandle_static(ctl)),
                            ToolTipManager.TTM_DELTOOL, 0, this.GetMinTOOLINFO(ctl));
                        this.created_static.Remove(ctl);
                    }
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // On explicit disposal the shared and static windows are destroyed, and RemoveAll then
            // unhooks every event the component attached to controls and to the top-level control.
            if (disposing)
            {
                this.DestroyHandle();
                this.DestroyHandleAll_static();
                this.RemoveAll();
            }
            base.Dispose(disposing);
        }

        ~ToolTipManager()
        {
            // The finalizer only destroys native handles, static ones first; it does not touch
            // event subscriptions or tables.
            this.DestroyHandleAll_static();
            this.DestroyHandle();
        }

        [DllImport("comctl32.dll"), ComVisible(false)]
        private static extern bool InitCommonControlsEx
            (INITCOMMONCONTROLSEX icc);

        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern bool SetWindowPos(HandleRef hWnd, HandleRef hWndInsertAfter,
            int x, int y, int cx, int cy, int flags);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern int lstrlen(string s);

        private int GetDelayTime(int type)
        {
            // With a live window the delay is read from it, using the same index as delayTimes;
            // without one the cached value is returned.
            if (this.GetHandleCreated())
            {
                return (int)(IntPtr)SendMessage(new HandleRef(this, this.Handle), 0x415, type, 0);
            }
            return this.delayTimes[type];
        }
        private IntPtr GetHandle_static(Control ctrl)
        {
            // Returns the handle of ctrl's own static window, creating that window on first use.
            if (!this.GetHandleCreated_static(ctrl))
            {
                this.CreateHandle_static(ctrl);
            }
            return (tools_static_window[ctrl] as ToolTipNativeWindow).Handle;
        }

        private bool GetHandleCreated()
        {
            return (this.window.Handle != IntPtr.Zero);
        }
        private bool GetHandleCreated_static(Control ctrl)
        {
            // False when the control has no window entry or its window has no handle.
            ToolTipNativeWindow item = this.tools_static_window[ctrl]as
                ToolTipNativeWindow;
            return ((item != null) && (item.Handle != IntPtr.Zero));
        }
        private TOOLINFO_T GetMinTOOLINFO(Control ctl)
        {
            // Builds the smallest TOOLINFO that identifies a tool: hwnd zero, flag bit 1 set, and
            // uId holding the control's handle. Delete and hide use it as it is, and GetTOOLINFO
            // and GetTOOLINFO_static extend it. Reading ctl.Handle creates the control's handle if
            // it does not exist yet.
            TOOLINFO_T toolinfo_t = new TOOLINFO_T();
            toolinfo_t.cbSize = Marshal.SizeOf(typeof(TOOLINFO_T));
            toolinfo_t.hwnd = IntPtr.Zero;
            toolinfo_t.uFlags |= 1;
            toolinfo_t.uId = ctl.Handle;
            return toolinfo_t;
        }
        [DefaultValue(typeof(ToolTipInfo), ""),
        Description("Retrieves the ToolTipInfo associated with the specified control.")]
        public ToolTipInfo GetStaticToolTip(Control control)
        {
            // A control without a static tip reads as ToolTipInfo.Empty rather than null, so
            // callers test IsEmpty.
            object ret = this.tools_static[control];
            if (ret != null)
            {
                return (ToolTipInfo)ret;
            }
            return ToolTipInfo.Empty;
        }
        private TOOLINFO_T GetTOOLINFO(Control ctl, string caption)
        {
            // Full TOOLINFO for a hover tool: the minimal one plus flags 272 and the text, with
            // flag 4 added when the top-level control is right-to-left.
            TOOLINFO_T toolinfo_t =
                this.GetMinTOOLINFO(ctl);
            toolinfo_t.cbSize = Marshal.SizeOf(typeof(TOOLINFO_T));
            toolinfo_t.uFlags |= 272;
            Control topLevelControl = this.TopLevelControl;
            if ((topLevelControl != null) &&
                (topLevelControl.RightToLeft == RightToLeft.Yes))
            {
                toolinfo_t.uFlags |= 4;
            }
            toolinfo_t.lpszText = caption;
            return toolinfo_t;
        }
        private TOOLINFO_T GetTOOLINFO_static(Control ctl, string caption)
        {
            // Same as GetTOOLINFO, but with flags 417, the set used for static tips.
            TOOLINFO_T toolinfo_t =
                this.GetMinTOOLINFO(ctl);
            toolinfo_t.cbSize = Marshal.SizeOf(typeof(TOOLINFO_T));
            toolinfo_t.uFlags |= 417;

            Control topLevelControl = this.TopLevelControl;
            if ((topLevelControl != null) &&
                (topLevelControl.RightToLeft == RightToLeft.Yes))
            {
                toolinfo_t.uFlags |= 4;
            }
            toolinfo_t.lpszText = caption;
            return toolinfo_t;
        }
        [DefaultValue(typeof(ToolTipInfo), ""),
        Localizable(true),
        Description("Retrieves the ToolTipInfo associated with the specified control.")]
        public ToolTipInfo GetToolTip(Control control)
        {
            // Getter half of the designer's ToolTip property; a missing control reads as
            // ToolTipInfo.Empty.
            object ret = tools[control];
            if (ret != null)
            {
                return (ToolTipInfo)ret;
            }
            return ToolTipInfo.Empty;
        }
        private int GetToolTipMaxWidth()
        {
            // Example: a MaxWidth of 250 sends 250, while the default -1 sends the width of
            // SystemInformation.MaxWindowTrackSize, so text wraps only at that width.
            if (_iMaxWidth >= 0)
            {
                return _iMaxWidth;
            }
            return SystemInformation.MaxWindowTrackSize.Width;
        }
        #region To get the Coordinates
        [DllImport("user32.dll", EntryPoint = "ChildWindowFromPointEx", CharSet = CharSet.Auto, ExactSpelling = true),
            ComVisible(false)]
        private static extern IntPtr _ChildWindowFromPointEx(HandleRef hwndParent,
            POINTSTRUCT pt, int uFlags);
        /// <summary>
        /// Lets callers pass plain coordinates, which are packed into a POINTSTRUCT passed by
        /// value; they are client coordinates of hwndParent, which is why GetWindowFromPoint
        /// converts before calling.
        /// </summary>
        public static IntPtr ChildWindowFromPointEx(HandleRef hwndParent,
            int x, int y, int uFlags)
        {
            POINTSTRUCT pt = new POINTSTRUCT(x, y);
            return ToolTipManager._ChildWindowFromPointEx(hwndParent, pt, uFlags);
        }
        #endregion

        #region To Get the Tool Info
        /// <summary>
        /// The overloads differ only in how lParam is marshalled: int, string for titles, IntPtr,
        /// or a TOOLINFO_T reference for tools. CharSet.Auto on them follows the same platform
        /// character width that picks the wide or ANSI message ids.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(HandleRef hWnd,
            int msg, int wParam, int lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(HandleRef hWnd,
            int msg, int wParam, string lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(HandleRef hWnd,
            int Msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(HandleRef hWnd,
            int msg, int wParam, TOOLINFO_T lParam);
        /// <summary>
        /// A class with sequential layout, so Message.GetLParam in WmWindowFromPoint can copy a
        /// native point into it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class POINT
        {
            public int x;
            public int y;
            public POINT()
            {
            }

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        private struct POINTSTRUCT
        {
            public int x;
            public int y;
            public POINTSTRUCT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }
        /// <summary>
        /// Routes each message of a tip window, shared or static, back to the owning manager's
        /// WndProc.
        /// </summary>
        private class ToolTipNativeWindow : NativeWindow
        {
            private ToolTipManager control;

            internal ToolTipNativeWindow(ToolTipManager control)
            {
                this.control = control;
            }

            protected override void WndProc(ref Message m)
            {
                if (this.control != null)
                {
                    this.control.WndProc(ref m);
                }
            }
        }

        /// <summary>
        /// Pack = 1 and two ints make the structure 8 bytes, the size that dwSize declares.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class INITCOMMONCONTROLSEX
        {
            public int dwSize = 8;
            public int dwICC;
        }

        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            /// <summary>
            /// Converts an origin and a size to edges; for example (10, 20, 30, 40) gives left 10,
            /// top 20, right 40, bottom 60.
            /// </summary>
            public static RECT FromXYWH(int x, int y, int width, int height)
            {
                return new RECT(x, y, x + width, y + height);
            }
        }
        /// <summary>
        /// A class, so the SendMessage overload passes it by reference; CharSet.Auto marshals
        /// lpszText with the same character width that chose the message ids, and cbSize starts at
        /// the marshalled size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class TOOLINFO_T
        {
            public int cbSize = Marshal.SizeOf(typeof(TOOLINFO_T));
            public int uFlags;
            public IntPtr hwnd;
            public IntPtr uId;
            public RECT rect;
            public IntPtr hinst;
            public string lpszText;
            public IntPtr lParam;
        }
        /// <summary>
        /// Anchor on the control's client rectangle used by AdjustPosition_static; BottomLeft is
        /// served by that method's default branch.
        /// </summary>
        public enum ToolTipStaticPosition
        {
            TopLeft,
            TopMiddle,
            TopRight,
            LeftMiddle,
            RightMiddle,
            BottomLeft,
            BottomMiddle,
            BottomRight
        }

        #endregion

        /// <summary>
        /// SetToolTip hooks this to each hover control's HandleCreated, and also calls it directly
        /// when the handle already exists.
        /// </summary>
        private void HandleCreated(object sender, EventArgs eventargs)
        {
            this.CreateRegion((Control)sender);
        }
        private void HandleCreated_static(object sender, EventArgs eventargs)
        {
            this.CreateRegion_static((Control)sender);
        }

        /// <summary>
        /// Hooked to HandleDestroyed so that the native tool keyed by the control's handle is
        /// deleted along with it.
        /// </summary>
        private void HandleDestroyed(object sender, EventArgs eventargs)
        {
            this.DestroyRegion((Control)sender);
        }
        private void HandleDestroyed_static(object sender, EventArgs eventargs)
        {
            this.DestroyRegion_static((Control)sender);
        }
        /// <summary>
        /// Function to Hide Static Tip
        /// </summary>
        /// <param name="ctrl"></param>
        private void Hide_static(Control ctrl)
        {
            // Acts only on a tip that is shown. It unhooks the four move handlers Show_static
            // attached, sends the show/hide message with wParam 0 and the minimal TOOLINFO, and
            // forgets the last point, so a later Show_static starts fresh.
            try
            {
                if (this.displayed_static.ContainsKey(ctrl))
                {
                    ctrl.LocationChanged -= new EventHandler(this.LocationChanged_static);
                    ctrl.SizeChanged -= new EventHandler(this.LocationChanged_static);
                    ctrl.Move -= new EventHandler(LocationChanged_static);
                    ctrl.Resize -= new EventHandler(LocationChanged_static);

                    SendMessage(new HandleRef(this, this.GetHandle_static(ctrl)), 0x411, 0, this.GetMinTOOLINFO(ctrl));
                    this.displayed_static.Remove(ctrl);
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        private void LocationChanged_static(object sender, EventArgs e)
        {
            // Shared handler for LocationChanged, SizeChanged, Move and Resize; it repositions
            // only tips that are still marked as shown.
            try
            {
                if ((sender is Control) &&
                    this.displayed_static.ContainsKey(sender as Control))
                {
                    this.AdjustPosition_static((Control)sender);
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        private void MouseEnter(object sender, EventArgs e)
        {
            // The title lives on the shared window, so entering a tracked control with a non-empty
            // tip re-sends that control's caption and icon before its tip appears.
            try
            {
                Control control = (Control)sender;
                ToolTipInfo toolTip = this.GetToolTip(control);
                bool bTracked = this.tools.ContainsKey(control);
                bool bEmptyTip = toolTip.IsEmpty;
                bool bHandlesCreated = ((control.IsHandleCreated &&
                    (this.TopLevelControl != null)) &&
                    this.TopLevelControl.IsHandleCreated);
                if (bTracked && !bEmptyTip)
                {
                    if (bHandlesCreated && !base.DesignMode)
                    {
                        this.SetToolTipCaption(toolTip);
                    }
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        private void MouseMove(object sender, MouseEventArgs me)
        {
            // Retries registration on mouse movement for controls not yet in created, for example
            // when the top-level control had no handle at CreateRegion time; once registration
            // succeeds the handler unsubscribes itself.
            try
            {
                Control control = (Control)sender;
                if (!this.created.ContainsKey(control) &&
                    (control.IsHandleCreated && (this.TopLevelControl != null)))
                {
                    this.CreateRegion(control);
                }
                if (this.created.ContainsKey(control))
                {
                    control.MouseMove -= new MouseEventHandler(this.MouseMove);
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        private void OnTopLevelPropertyChanged(object s, EventArgs e)
        {
            // After the top-level control gets a new parent it may no longer be the root, so its
            // handlers are removed, the cache is cleared and the getter is run again. The field
            // must be nulled first, because the getter returns any cached value.
            try
            {
                this.ClearTopLevelControlEvents();
                this.topLevelControl = null;
                this.topLevelControl = this.TopLevelControl;
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        private void RecreateHandle()
        {
            // Rebuilds all windows so new style settings take effect, and does nothing in design
            // mode. created, created_static and displayed_static are cleared because their entries
            // describe tools on the destroyed windows, and CreateRegion would skip any control
            // still listed.
            try
            {
                if (!base.DesignMode)
                {
                    if (this.GetHandleCreated())
                    {
                        this.DestroyHandle();
                    }
                    this.DestroyHandleAll_static();
                    created.Clear();
                    created_static.Clear();
                    displayed_static.Clear();
                    this.CreateHandle();
                    this.CreateHandleAll_static();
                    this.CreateAllRegions();
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        

        public void RemoveAll()
        {
            // Unregisters every hover and static tool whose control has a handle, unhooks the
            // per-control handle events, clears all tables, destroys the static windows and
            // forgets the top-level control. The shared window itself is kept.
            try
            {
                Control[] array = new Control[tools.Keys.Count];
                tools.Keys.CopyTo(array, 0);
                int i;
                for (i = 0; i < array.Length; i++)
                {
                    if (array[i].IsHandleCreated)
                    {
                        this.DestroyRegion(array[i]);
                    }
                    array[i].HandleCreated -= new EventHandler(HandleCreated);
                    array[i].HandleDestroyed -= new EventHandler(HandleDestroyed);
                }
                this.created.Clear();
                this.tools.Clear();

                Control[] array_static = new Control[tools_static.Keys.Count];
                this.tools_static.Keys.CopyTo(array_static, 0);
                for (i = 0; i < array_static.Length; i++)
                {
                    if (array_static[i].IsHandleCreated)
                    {
                        this.DestroyRegion_static(array_static[i]);
                    }
                    array_static[i].HandleCreated -= new EventHandler(HandleCreated_static);
                    array_static[i].HandleDestroyed -= new EventHandler(HandleDestroyed_static);
                }
                this.created_static.Clear();
                this.tools_static.Clear();
                this.tools_static_pos.Clear();
                this.DestroyHandleAll_static();
                this.tools_static_window.Clear();

                this.ClearTopLevelControlEvents();
                this.topLevelControl = null;
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        private void SetDelayTime(int type, int time)
        {
            // Index 0 turns automatic mode on and any other index turns it off. With a window the
            // value is pushed, and in automatic mode the other three are read back; without one,
            // automatic mode derives them locally. Example: AutomaticDelay = 400 with no handle
            // gives 80, 4000 and 400, and a later InitialDelay switches to explicit mode and
            // leaves the others unchanged.
            try
            {
                if (type == 0)
                {
                    this.auto = true;
                }
                else
                {
                    this.auto = false;
                }
                this.delayTimes[type] = time;
                if (this.GetHandleCreated() && (time >= 0))
                {
                    SendMessage(new HandleRef(this, this.Handle), 0x403, type, time);
                    if (this.auto)
                    {
                        this.delayTimes[2] = this.GetDelayTime(2);
                        this.delayTimes[3] = this.GetDelayTime(3);
                        this.delayTimes[1] = this.GetDelayTime(1);
                    }
                }
                else if (this.auto)
                {
                    this.AdjustBaseFromAuto();
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        public void SetStaticToolTip(Control control, ToolTipInfo toolTipInfo,
            ToolTipStaticPosition toolTipPosition)
        {
            // Handles four cases. A new non-empty tip stores info and position, hooks handle
            // events and registers at once if the handle exists. A tracked control with a new tip
            // updates its title and tool info and repositions. A tracked control with an empty tip
            // leaves the tables, is hidden and unregistered, and loses its window. An untracked
            // control with an empty tip changes nothing.
            try
            {
                if (control == null)
                {
                    throw new ArgumentNullException("control");
                }
                bool bTracked = this.tools_static.ContainsKey(control);
                bool bEmptyTip = toolTipInfo.IsEmpty;
                // bTracked means the control was already tracked, and bEmptyTip means the new info is
                // empty.
                if (bTracked && bEmptyTip)
                {
                    this.tools_static.Remove(control);
                    this.tools_static_pos.Remove(control);
                }
                else if (!bEmptyTip)
                {
                    this.tools_static[control] = toolTipInfo;
                    this.tools_static_pos[control] = toolTipPosition;
                }
                if ((!bEmptyTip && !bTracked))
                {
                    // The handlers are hooked before the IsHandleCreated check, so a handle
                    // created later also registers the tip.
                    control.HandleCreated += new EventHandler(this.HandleCreated_static);
                    control.HandleDestroyed += new EventHandler(this.HandleDestroyed_static);
                    if (control.IsHandleCreated)
                    {
                        this.HandleCreated_static(control, EventArgs.Empty);
                    }
                }
                else
                {
                    bool bHandlesCreated = ((control.IsHandleCreated &&
                        (this.TopLevelControl != null)) &&
                        this.TopLevelControl.IsHandleCreated);
                    if ((bTracked && !bEmptyTip) && (bHandlesCreated && !base.DesignMode))
                    {
                        this.SetToolTipCaption_static(control, toolTipInfo);
                        if (((int)(IntPtr)SendMessage(new HandleRef(this, this.GetHandle_static(control)),
                            ToolTipManager.TTM_SETTOOLINFO, 0,
                            this.GetTOOLINFO_static(control, toolTipInfo.Text))) != 0)
                        {
                            throw new InvalidOperationException
                                ("Failed to add tooltip to the control: " + control.Name);
                        }
                        // Repositions because the anchor stored at the top of this method may have
                        // changed.
                        this.AdjustPosition_static(control);
                    }
                    else if (bEmptyTip)
                    {
                        if (bTracked && !base.DesignMode)
                        {
                            control.HandleCreated -= new EventHandler(this.HandleCreated_static);
                            control.HandleDestroyed -= new EventHandler(this.HandleDestroyed_static);
                            if (control.IsHandleCreated)
                            {
                                this.HandleDestroyed_static(control, EventArgs.Empty);
                            }
                            // The static window serves this control alone, so it is destroyed once
                            // the control no longer has a tip.
                            this.DestroyHandle_static(control);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        //Set ToolTip
        public void SetToolTip(Control control, ToolTipInfo toolTipInfo)
        {
            // Same four cases as SetStaticToolTip, applied to the shared window and without
            // positions or showing.
            try
            {
                if (control == null)
                {
                    throw new ArgumentNullException("control");
                }
                bool bTracked = this.tools.ContainsKey(control);
                bool bEmptyTip = toolTipInfo.IsEmpty;
                if (bTracked && bEmptyTip)
                {
                    this.tools.Remove(control);
                }
                else if (!bEmptyTip)
                {
                    this.tools[control] = toolTipInfo;
                }
                if ((!bEmptyTip && !bTracked))
                {
                    control.HandleCreated += new EventHandler(this.HandleCreated);
                    control.HandleDestroyed += new EventHandler(this.HandleDestroyed);
                    if (control.IsHandleCreated)
                    {
                        this.HandleCreated(control, EventArgs.Empty);
                    }
                }
                else
                {
                    bool bHandlesCreated = ((control.IsHandleCreated &&
                        (this.TopLevelControl != null)) &&
                        this.TopLevelControl.IsHandleCreated);
                    if ((bTracked && !bEmptyTip) && (bHandlesCreated && !base.DesignMode))
                    {
                        this.SetToolTipCaption(toolTipInfo);
                        if (((int)(IntPtr)SendMessage(new HandleRef(this, this.Handle),
                            ToolTipManager.TTM_SETTOOLINFO, 0,
                            this.GetTOOLINFO(control, toolTipInfo.Text))) != 0)
                        {
                            throw new InvalidOperationException
                                ("Failed to add tooltip to the control: " + control.Name);
                        }
                    }
                    else if (bEmptyTip)
                    {
                        if (bTracked && !base.DesignMode)
                        {
                            control.HandleCreated -= new EventHandler(this.HandleCreated);
                            control.HandleDestroyed -= new EventHandler(this.HandleDestroyed);
                            if (control.IsHandleCreated)
                            {
                                this.HandleDestroyed(control, EventArgs.Empty);
                            }
                            // Removes the control from created even when DestroyRegion skipped the
                            // delete because a handle was missing.
                            this.created.Remove(control);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        public void SetToolTip(Control control, string text)
        {
            try
            {
                // With an empty caption, SetToolTipCaption clears the shared title for this tip.
                ToolTipInfo toolTipInfo = new ToolTipInfo(text, string.Empty, ToolTipIconKind.None);
                this.SetToolTip(control, toolTipInfo);
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        public void SetToolTip(Control control, string text, string caption)
        {
            try
            {
                ToolTipInfo toolTipInfo = new ToolTipInfo(text, caption, ToolTipIconKind.None);
                this.SetToolTip(control, toolTipInfo);
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        public void SetToolTip(Control control, string text, string caption, ToolTipIconKind icon)
        {
            try
            {
                // The icon is only sent when the caption is non-empty, because SetToolTipCaption
                // passes it only together with a caption.
                ToolTipInfo toolTipInfo = new ToolTipInfo(text, caption, icon);
                this.SetToolTip(control, toolTipInfo);
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        private void SetToolTipCaption(ToolTipInfo toolTipInfo)
        {
            // Sends the caption as the title, with the icon kind's integer value as wParam; an
            // empty caption clears the title and sends 0 for the icon.
            try
            {
                if (toolTipInfo.Caption != string.Empty)
                {
                    SendMessage(new HandleRef(this, this.Handle), TTM_SETTITLE,
                        (int)(toolTipInfo.IconKind), toolTipInfo.Caption);
                }
                else
                {
                    SendMessage(new HandleRef(this, this.Handle), TTM_SETTITLE, 0, string.Empty);
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        private void SetToolTipCaption_static(Control ctrl, ToolTipInfo toolTipInfo)
        {
            // Same as SetToolTipCaption, but for ctrl's own static window.
            try
            {
                if (toolTipInfo.Caption != string.Empty)
                {
                    SendMessage(new HandleRef(this, this.GetHandle_static(ctrl)), TTM_SETTITLE,
                        (int)(toolTipInfo.IconKind), toolTipInfo.Caption);
                }
                else
                {
                    SendMessage(new HandleRef(this, this.GetHandle_static(ctrl)), TTM_SETTITLE, 0, string.Empty);
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        private bool ShouldSerializeAutomaticDelay()
        {
            // Designer serialization hooks found by name: the automatic delay is written only in
            // automatic mode and when it is not 500, and the three explicit delays are written
            // only when automatic mode is off.
            return (this.auto && (this.AutomaticDelay != 500));
        }

        private bool ShouldSerializeAutoPopDelay()
        {
            return !this.auto;
        }

        private bool ShouldSerializeInitialDelay()
        {
            return !this.auto;
        }

        private bool ShouldSerializeReshowDelay()
        {
            return !this.auto;
        }
        /// <summary>
        /// Function to show static Control
        /// </summary>
        /// <param name="ctrl"></param>
        private void Show_static(Control ctrl)
        {
            // The move handlers are hooked first so later changes reposition the tip. The tip is
            // placed if ctrl has a handle, which also records it as shown, and then the show/hide
            // message goes out with wParam -1 and the full static TOOLINFO. The text is read from
            // tools_static, so the control must still be registered there.
            try
            {
                ctrl.LocationChanged += new EventHandler(this.LocationChanged_static);
                ctrl.SizeChanged += new EventHandler(this.LocationChanged_static);
                ctrl.Move += new EventHandler(LocationChanged_static);
                ctrl.Resize += new EventHandler(LocationChanged_static);
                if (ctrl.IsHandleCreated)
                {
                    this.AdjustPosition_static(ctrl);
                }
                ToolTipInfo toolTip = (ToolTipInfo)this.tools_static[ctrl];
                SendMessage(new HandleRef(this, this.GetHandle_static(ctrl)), 0x411, -1,
                    this.GetTOOLINFO_static(ctrl, toolTip.Text));
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        private void TopLevelCreated(object sender, EventArgs eventargs)
        {
            // Runs when the top-level control gets a handle, or at once from the getter. The
            // shared and static windows are created first and all tools added afterwards, since
            // the windows need the top-level handle as parent.
            try
            {
                this.CreateHandle();
                this.CreateHandleAll_static();
                this.CreateAllRegions();
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        private void TopLevelDestroyed(object sender, EventArgs eventargs)
        {
            // Destroys the shared and static windows when the top-level handle goes away; the
            // created tables keep their entries.
            try
            {
                this.DestroyHandle();
                this.DestroyHandleAll_static();
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        public override string ToString()
        {
            // Appends InitialDelay and ShowAlways to the component's default text.
            string s = base.ToString();
            return (s + " InitialDelay: " + this.InitialDelay.ToString() + ", ShowAlways: " + this.ShowAlways.ToString());
        }

        private void WmWindowFromPoint(ref Message msg)
        {
            // Reads the screen point the tip window passes in lParam and answers with the window
            // found by GetWindowFromPoint, or IntPtr.Zero when there is none.
            try
            {
                POINT pOINT = (POINT)msg.GetLParam(typeof(POINT));
                Point screenCoords = new Point(pOINT.x, pOINT.y);
                bool success = false;

                msg.Result = GetWindowFromPoint(screenCoords, ref success);
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
        private IntPtr GetWindowFromPoint(Point screenCoords, ref bool success)
        {
            // Walks down from the top-level control to the deepest child under the point. Each
            // pass converts the point to the current control's client coordinates and asks for the
            // child there. Getting the control itself back ends the walk at that level, and zero
            // means nothing was hit. A managed child becomes the next level, while an unmanaged
            // child ends at its owning managed control.
            Control topLevelControl = this.TopLevelControl;
            IntPtr hParent = System.IntPtr.Zero;

            if (topLevelControl != null)
            {
                hParent = topLevelControl.Handle;
            }

            IntPtr hFound = IntPtr.Zero;
            bool bDone = false;

            while (!bDone)
            {
                Point position = screenCoords;
                if (topLevelControl != null)
                {
                    position = topLevelControl.PointToClient(screenCoords);
                }

                IntPtr hChild =
                    ToolTipManager.ChildWindowFromPointEx
                    (new HandleRef(null, hParent), position.X, position.Y, 1);

                if (hChild == hParent)
                {
                    hFound = hChild;
                    bDone = true;
                }
                else if (hChild == IntPtr.Zero)
                {
                    bDone = true;
                }
                else
                {
                    topLevelControl = Control.FromHandle(hChild);
                    if (topLevelControl == null)
                    {
                        topLevelControl = Control.FromChildHandle(hChild);
                        if (topLevelControl != null)
                        {
                            hFound = topLevelControl.Handle;
                        }

                        bDone = true;
                    }
                    else
                    {
                        hParent = topLevelControl.Handle;
                    }
                }
            }

            if (hFound != IntPtr.Zero)
            {
                Control oFound = Control.FromHandle(hFound);
                if (oFound == null)
                {
                    //If it is unmanaged window, return handle.
                    return hFound;
                }

                Control oAncestor = oFound;
                // Climbs while each ancestor is visible; stopping on a hidden one leaves oAncestor
                // non-null and clears the result. Example: a visible button inside a hidden panel
                // gives IntPtr.Zero.
                while ((oAncestor != null) && oAncestor.Visible)
                {
                    oAncestor = oAncestor.Parent;
                }

                if (oAncestor != null)
                {
                    hFound = IntPtr.Zero;
                }

                success = true;
            }

            return hFound;
        }
        private void WndProc(ref Message msg)
        {
            // The one message handled here is answered by WmWindowFromPoint; all others go to the
            // shared window's default procedure.
            try
            {
                if (msg.Msg == 0x410)
                {
                    this.WmWindowFromPoint(ref msg);
                }
                else
                {
                    this.window.DefWndProc(ref msg);
                }
            }
            catch (Exception Ex)
            {
                CLog.AddToErrorLog(Ex.ToString(), "[ToolTipManager -" + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }

        [DefaultValue(true), Description("Gets or sets a value indicating whether the ToolTip is currently active.")]
        public bool Active
        {
            get
            {
                return this.active;
            }
            // The value is always stored, but it is sent only outside design mode and with a live
            // window; otherwise CreateHandle applies it later.
            set
            {
                if (this.active != value)
                {
                    this.active = value;
                    if (!base.DesignMode && this.GetHandleCreated())
                    {
                        SendMessage(new HandleRef(this, this.Handle), 0x401, value ? 1 : 0, 0);
                    }
                }
            }
        }

        [RefreshProperties(RefreshProperties.All), DefaultValue(500),
        Description("Gets or sets the automatic delay for the ToolTip.")]
        public int AutomaticDelay
        {
            get { return this.delayTimes[0]; }
            set
            {
                // Negative values throw before any state changes, for example "'-5' is not a valid
                // value for 'value'. 'value' must be greater than or equal to 0."; unlike failures
                // inside SetDelayTime, this exception reaches the caller.
                if (value < 0)
                {
                    throw new ArgumentException(string.Format(
                        "'{1}' is not a valid value for '{0}'.  '{0}' must be greater than or equal to {2}.",
                        "value", value.ToString(), "0"));
                }
                this.SetDelayTime(0, value);
            }
        }

        [Description("Gets or sets the period of time the ToolTip remains visible if the mouse pointer is stationary within a control with specified ToolTip text."), RefreshProperties(RefreshProperties.All)]
        public int AutoPopDelay
        {
            get { return this.delayTimes[2]; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException(string.Format(
                        "'{1}' is not a valid value for '{0}'.  '{0}' must be greater than or equal to {2}.",
                        "value", value.ToString(), "0"));
                }
                // Uses index 2, so setting this switches automatic mode off.
                this.SetDelayTime(2, value);
            }
        }
        /// <summary>
        /// Create Param to create Tooltip
        /// </summary>
        private CreateParams CreateParams
        {
            // Creation parameters shared by every tip window: the top-level control's handle as
            // parent, the native tool-tip class, and style bits from ShowAlways, IsBalloon and
            // NoPrefix. Reading TopLevelControl here means the top-level control must be
            // resolvable, or the creating method's catch logs the exception.
            get
            {
                CreateParams createParams = new CreateParams();
                createParams.Parent = this.TopLevelControl.Handle;
                createParams.ClassName = "tooltips_class32";
                if (this.showAlways)
                {
                    createParams.Style |= 1; //TTS_ALWAYSTIP;
                }

                if (_bIsBalloon)
                {
                    createParams.Style |= 0x40; //TTS_BALLOON;
                }

                if (_bNoPrefix)
                {
                    createParams.Style |= 2;	/* TTS_NOPREFIX */
                }
                createParams.ExStyle = 0;
                createParams.Caption = null;
                return createParams;
            }
        }

        private IntPtr Handle
        {
            // Creates the shared window on first read; if creation fails, the logged exception
            // leaves the result as IntPtr.Zero.
            get
            {
                if (!this.GetHandleCreated())
                {
                    this.CreateHandle();
                }
                return this.window.Handle;
            }
        }

        [RefreshProperties(RefreshProperties.All),
        Description("Gets or sets the time that passes before the ToolTip appears.")]
        public int InitialDelay
        {
            get { return this.delayTimes[3]; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException(string.Format(
                        "'{1}' is not a valid value for '{0}'.  '{0}' must be greater than or equal to {2}.",
                        "value", value.ToString(), "0"));
                }
                // Uses index 3, so setting this switches automatic mode off.
                this.SetDelayTime(3, value);
            }
        }
        [DefaultValue(true), Description("Gets or sets a value indicating if tooltip should be displayed as balloon.")]
        public bool IsBalloon
        {
            get { return _bIsBalloon; }
            // Balloon is a creation style, so a change on a live window rebuilds every window; it
            // also changes the offsets of static tips.
            set
            {
                if (_bIsBalloon != value)
                {
                    _bIsBalloon = value;
                    if (this.GetHandleCreated())
                    {
                        this.RecreateHandle();
                    }
                }
            }
        }
        [DefaultValue(false),
        Description("Gets or sets a background color of ToolTip.")]
        public Color BackColor
        {
            get { return bgcolor; }
            // The colour is sent only right after creation, so a change rebuilds live windows.
            set
            {
                if (bgcolor != value)
                {
                    bgcolor = value;
                    if (this.GetHandleCreated())
                    {
                        this.RecreateHandle();
                    }
                }
            }
        }
        [DefaultValue(InfiniteToolTipMaxWidth), Description("Gets or sets the maximum text width of the tooltip text. At that length the tooltip will start wrapping text over to the next line.")]
        public int MaxWidth
        {
            get { return _iMaxWidth; }
            // The width is sent only right after creation, so a change rebuilds live windows;
            // negative values mean the system maximum.
            set
            {
                if (_iMaxWidth != value)
                {
                    _iMaxWidth = value;
                    if (this.GetHandleCreated())
                    {
                        this.RecreateHandle();
                    }
                }
            }
        }
        [DefaultValue(true), Description("Gets or sets a value indicating if tooltip should not remove ampersand symbols from tooltip text.")]
        public bool NoPrefix
        {
            get { return _bNoPrefix; }
            // A creation style bit, so a change on a live window rebuilds every window.
            set
            {
                if (_bNoPrefix != value)
                {
                    _bNoPrefix = value;
                    if (this.GetHandleCreated())
                    {
                        this.RecreateHandle();
                    }
                }
            }
        }
        [Description("Gets or sets the length of time that must transpire before subsequent ToolTip windows appear as the mouse pointer moves from one control to another."), RefreshProperties(RefreshProperties.All)]
        public int ReshowDelay
        {
            get { return this.delayTimes[1]; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException(string.Format(
                        "'{1}' is not a valid value for '{0}'.  '{0}' must be greater than or equal to {2}.",
                        "value", value.ToString(), "0"));
                }
                // Uses index 1, so setting this switches automatic mode off.
                this.SetDelayTime(1, value);
            }
        }
        [DefaultValue(false), Description("Gets or sets a value indicating whether a ToolTip window is displayed even when its parent control is not active.")]
        public bool ShowAlways
        {
            get
            {
                return this.showAlways;
            }
            // A creation style bit, so a change on a live window rebuilds every window.
            set
            {
                if (this.showAlways != value)
                {
                    this.showAlways = value;

                    if (this.GetHandleCreated())
                    {
                        this.RecreateHandle();
                    }
                }
            }
        }
        //Function to Get TOPLEVEL CONTROL
        public Control TopLevelControl
        {
            // Returns the cached control if there is one; otherwise it scans hover controls, then
            // static ones. The first top-level Form wins, and otherwise the first control with a
            // parent yields its root. Parentless controls that are not top-level Forms are
            // skipped, and a null result is not cached, so the next read scans again.
            get
            {
                Control topLevelControl = null;
                if (this.topLevelControl != null)
                {
                    return this.topLevelControl;
                }

                Control[] array = new Control[tools.Keys.Count + tools_static.Keys.Count];
                this.tools.Keys.CopyTo(array, 0);
                this.tools_static.Keys.CopyTo(array, tools.Keys.Count);
                if ((array != null) && (array.Length > 0))
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        Control parent = array[i];
                        if ((parent != null) &&
                            (parent is Form &&
                            (parent as Form).TopLevel))
                        {
                            topLevelControl = parent;
                            break;
                        }
                        // A control with a parent is climbed through Parent to its root, which
                        // need not be a Form.
                        if ((parent != null) && (parent.Parent != null))
                        {
                            while (parent.Parent != null)
                            {
                                parent = parent.Parent;
                            }
                            topLevelControl = parent;
                            if (topLevelControl != null)
                            {
                                break;
                            }
                        }
                    }
                }

                // The field is set before any handler runs, so TopLevelCreated, which reads
                // TopLevelControl through CreateParams, gets the cached value instead of scanning
                // and hooking again.
                this.topLevelControl = topLevelControl;
                if (topLevelControl != null)
                {
                    topLevelControl.HandleCreated +=
                        new EventHandler(this.TopLevelCreated);
                    topLevelControl.HandleDestroyed +=
                        new EventHandler(this.TopLevelDestroyed);
                    // When the top-level handle already exists no HandleCreated event will follow,
                    // so the windows are created right away.
                    if (topLevelControl.IsHandleCreated)
                    {
                        this.TopLevelCreated(topLevelControl, EventArgs.Empty);
                    }
                    // ParentChanged lets OnTopLevelPropertyChanged resolve again if this control
                    // is later placed inside another one.
                    topLevelControl.ParentChanged += new EventHandler(OnTopLevelPropertyChanged);
                }
                return topLevelControl;
            }
        }
    }
}
