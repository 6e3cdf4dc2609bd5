/*
 * Types live tag reads into another application, acting as a keyboard. Pressing the select button
 * minimises the host form and captures the mouse; as the pointer moves over other windows the
 * owning process is checked and remembered, and releasing the button restores the form. Start
 * checks that a reader and a target exist, raises the target window, subscribes to the reader's
 * live tags and starts recording; each tag is reformatted and sent as keystrokes. StopReadMode
 * undoes the subscription and is called on load, on unload and by the Stop button.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;

using System.IO;
using Lannelin.Common.Win32Interface;
using GarlaFen;

namespace TagManager
{
    public class CtrlVirtualKeyboard : UserControl, ITagManagerForm
    {
        /// <summary>
        /// The active reader device, refreshed in Loaded and whenever ReaderManager reports a
        /// device change; null when none is connected.
        /// </summary>
        ReaderProtocol reader;

        /// <summary>
        /// Host form's window state before selection minimised it, restored on mouse-up.
        /// </summary>
        System.Windows.Forms.FormWindowState m_oPreviousState;
        /// <summary>
        /// This process's id, used to stop the user choosing one of this tool's own windows.
        /// </summary>
        int m_iMyProcessId;
        Boolean m_bCaptureMode;
        /// <summary>
        /// Set by each mouse move during capture to record whether the window under the pointer is
        /// an accepted target.
        /// </summary>
        Boolean m_bValidDestination;

        /// <summary>
        /// Handle of the chosen target window, or zero when the last position was rejected; Start
        /// raises this window.
        /// </summary>
        IntPtr mlngHwndCaptured;
        /// <summary>
        /// Process that owns the last accepted window; CheckSetup requires it before Start. It is
        /// never cleared by a rejected position, so it keeps the last accepted process.
        /// </summary>
        Process Active_Process;

        public CtrlVirtualKeyboard()
        {
            InitializeComponent();
            // Keeps reader and the two buttons in step with the device that ReaderManager marks
            // active.
            ReaderManager.Instance.ActiveDeviceChange += Instance_ActiveDeviceChange;

            Active_Process = null;

            label_App.Text = "";

            SelCuror = LoadCursorFromResource(Properties.Resources.SelectDestination);

            // Clamps stored indices into the list's range; with three items a stored 5 becomes 2
            // and a stored -1 becomes 0.
            listSeparator.SelectedIndex =
                Math.Min(listSeparator.Items.Count - 1,
                Math.Max(0, Properties.Settings.Default.VK_Separator));
            listLineEnding.SelectedIndex =
                Math.Min(listLineEnding.Items.Count - 1,
                Math.Max(0, Properties.Settings.Default.VK_LineEnding));
        }

        private void Instance_ActiveDeviceChange(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                // The device event can arrive off the UI thread, so the handler re-queues itself
                // on it before touching controls.
                BeginInvoke(new EventHandler(Instance_ActiveDeviceChange), sender, e);
                return;
            }

            if (reader != ReaderManager.Instance.ActiveDevice)
                StopReadMode();

            if (ReaderManager.Instance.ActiveDevice != null)
                reader = ReaderManager.Instance.ActiveDevice;
            else
                reader = null;

            enable_buttons(reader != null);
        }


        private void enable_buttons(bool state)
        {
            btnSelectApp.Enabled = state;
            btnStartStop.Enabled = state;
        }

        public void Loaded()
        {
            reader = ReaderManager.Instance.ActiveDevice;

            groupConfig.Visible = true;
            // Buttons are enabled even when no reader is active; CheckSetup reports a missing
            // reader when Start is pressed.
            enable_buttons(true);

            // Resets the screen to configuration mode and detaches from any live recording left
            // running.
            StopReadMode();

            FrmMain.Instance.DisplayTagWorkspace(false, true);
        }

        public bool Unload()
        {
            // Saves the chosen separator and line-ending indices and persists settings before
            // stopping reads.
            Properties.Settings.Default.VK_Separator = listSeparator.SelectedIndex;
            Properties.Settings.Default.VK_LineEnding = listLineEnding.SelectedIndex;
            Properties.Settings.Default.Save();

            StopReadMode();
            return true;
        }

        private void btnSelectApp_MouseDown(object sender, MouseEventArgs e)
        {
            //         INITIATE CAPTURE
            m_oPreviousState = this.ParentForm.WindowState;
            // Minimising the host form uncovers the other windows so the user can point at one.
            this.ParentForm.WindowState = FormWindowState.Minimized;
            m_iMyProcessId = Process.GetCurrentProcess().Id;
            // Mouse capture sends MouseMove and MouseUp to this control while the pointer is over
            // other applications' windows; capture mode starts only if the call succeeds.
            IntPtr hwnd = user32.SetCapture(this.Handle);
            if (hwnd != IntPtr.Zero)
            {
                m_bCaptureMode = true;
                this.Cursor = Cursors.No;
                m_bValidDestination = false;
            }
        }

        private void ctrlVirtualKeyboard_MouseMove(object sender, MouseEventArgs e)
        {
            // Does nothing unless this control still holds the capture, so ordinary mouse movement
            // over the screen is ignored.
            if (user32.GetCapture() != this.Handle) return;

            Process objProcess = null;
            StringBuilder sb = new StringBuilder(1024);
            StringBuilder sb2 = new StringBuilder(1024);
            IntPtr hwPt;
            Point pt = Control.MousePosition;
            int iPid = -1;

            //               CAPTURE MODE
            hwPt = user32.WindowFromPoint(Control.MousePosition);

            user32.GetWindowThreadProcessId(hwPt, out iPid);
            // On failure the out value may stay -1, so no process lookup is tried; a process that
            // has exited makes GetProcessById throw and leaves objProcess null.
            if (iPid >= 0)
            {
                try
                {
                    objProcess = Process.GetProcessById(iPid);
                }
                catch
                {
                    objProcess = null;
                }
            }

            try
            {
                if (hwPt != IntPtr.Zero)
                    user32.GetClassName(hwPt, sb2, sb2.MaxCapacity);
            }
            catch
            { }

            // Uses the owning process's main window when it has one, so the top-level window and
            // not a child control becomes the target.
            if (objProcess != null && objProcess.MainWindowHandle != IntPtr.Zero)
                hwPt = objProcess.MainWindowHandle;

            user32.GetClassName(hwPt, sb, sb.MaxCapacity);
            // Rejects this tool's own windows, list views, toolbars and the taskbar by their
            // window class, checking the child or top-level window as listed.
            if (iPid == m_iMyProcessId ||
                sb2.ToString().Equals("SysListView32", StringComparison.CurrentCultureIgnoreCase) ||
                sb.ToString().Equals("SysListView32", StringComparison.CurrentCultureIgnoreCase) ||
                sb2.ToString().Equals("ToolbarWindow32", StringComparison.CurrentCultureIgnoreCase) ||
                sb.ToString().Equals("Shell_TrayWnd", StringComparison.CurrentCultureIgnoreCase))
            {
                // Invalid Destination
                mlngHwndCaptured = IntPtr.Zero;
                this.Cursor = Cursors.No;
                m_bValidDestination = false;
                label_App.Text = "";
            }
            else
            {
                // OK
                if (objProcess != null)
                {
                    label_App.Text = objProcess.ProcessName;
                    Active_Process = objProcess;
                }
                mlngHwndCaptured = hwPt;
                // The custom cursor tells the user the window under the pointer is accepted.
                this.Cursor = SelCuror;
                m_bValidDestination = true;
            }
        }

        Cursor SelCuror;
        /// <summary>
        /// Cursors can be loaded natively from a file path, so the resource bytes go to a temporary
        /// file that is deleted after loading; any failure gives the default cursor instead.
        /// </summary>
        private Cursor LoadCursorFromResource(byte[] curResource)
        {
            Cursor c = null;
            try
            {
                //write the cursor to a temp file.
                String filename = Path.GetTempFileName();
                File.WriteAllBytes(filename, curResource);
                c = new Cursor(NativeMethods.LoadCursorFromFile(filename));
                File.Delete(filename);
            }
            catch
            {//if there's an error return default cursor.
                c = Cursors.Default;
            }

            return c;
        }

        private void ctrlVirtualKeyboard_MouseUp(object sender, MouseEventArgs e)
        {
            // Ends capture before restoring the host form.
            GetSelectedDestination();

            this.ParentForm.WindowState = m_oPreviousState;

            if (Active_Process != null)
            {
                // Start is enabled only once some process has been accepted.
                btnStartStop.Enabled = true;
            }
        }

        /// <summary>
        /// Leaves capture mode and keeps or clears the captured handle by the validity of the last
        /// pointer position. For an accepted window the label shows the handle's number, replacing
        /// the process name shown during movement.
        /// </summary>
        private void GetSelectedDestination()
        {
            //            GET SELECTED DESTINATION
            //                     EXIT CAPTURE MODE
            if (m_bCaptureMode)
            {
                if (user32.GetCapture() == this.Handle)
                {
                    m_bCaptureMode = false;
                    if (m_bValidDestination)
                    {
                        label_App.Text = mlngHwndCaptured.ToString();
                    }
                    else
                    {
                        mlngHwndCaptured = IntPtr.Zero;
                    }
                }
            }
            // Released and the cursor reset even when capture mode was never entered.
            user32.ReleaseCapture();
            this.Cursor = Cursors.Default;
        }

        private delegate void BringToTopDelegate(IntPtr destination);


        private void btnStartStop_Click(object sender, EventArgs e)
        {
            // The button's text decides whether a click starts or stops.
            if (btnStartStop.Text == Resource_Labels.Start)
            {
                if (CheckSetup())
                {
                    groupConfig.Visible = false;
                    groupBoxReadTag.Visible = true;
                    txtTagRead.Text = "";
                    // The asynchronous delegate call returns at once so the handler can go on to
                    // subscribe; BringToTop then marshals itself back onto the UI thread.
                    new BringToTopDelegate(BringToTop).BeginInvoke(mlngHwndCaptured, null, null);
                    btnStartStop.Text = Resource_Labels.Stop;
                    // Subscribed before recording starts, so the first live tag is not missed.
                    reader.LiveTag += device_IdReceived;
                    reader.StartLiveRecording();
                }
            }
            else
                StopReadMode();
        }

        private void StopReadMode()
        {
            btnStartStop.Text = Resource_Labels.Start;
            txtTagRead.Text = "";
            groupConfig.Visible = true;
            groupBoxReadTag.Visible = false;

            // Detaches and stops only while recording, so calling this repeatedly or with no
            // reader is harmless.
            if (reader != null && reader.LiveRecording)
            {
                reader.LiveTag -= device_IdReceived;
                reader.StopLiveRecording();
            }
        }

        private bool CheckSetup()
        {
            // Checked in order: reader present, then reader powered with a device name, then a
            // target selected; the first failure shows its message and stops.
            if (reader == null)
            {
                MessageBox.Show(Properties.Resources.ctrlVirtualKeyboard_CheckSetup_Connect_reader_and_try_again,
                    Properties.Resources.Virtual_Keyboard, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (reader.DeviceName == null)
            {
                MessageBox.Show(Properties.Resources.ctrlVirtualKeyboard_CheckSetup_Power_on_the_reader_and_try_again,
                    Properties.Resources.Virtual_Keyboard, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (Active_Process == null)
            {
                MessageBox.Show(Properties.Resources.ctrlVirtualKeyboard_CheckSetup_Select_external_application_to_send_the_read_tags,
                    Properties.Resources.Virtual_Keyboard, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private void BringToTop(IntPtr destination)
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks the calling worker thread until the UI thread has finished raising
                // the window.
                Invoke(new BringToTopDelegate(BringToTop), destination);
                return;
            }

            if (destination != IntPtr.Zero)
            {
                // A minimised target is restored first, otherwise just shown.
                if (user32.IsIconic(destination))
                    user32.ShowWindow(destination, user32.ShowWindowState.Restore);
                else
                    user32.ShowWindow(destination, user32.ShowWindowState.Show);

                // Retries every 10 ms for at most 600 attempts, about six seconds in all.
                int counter = 600;
                while (!user32.BringWindowToTop(destination) && counter > 0)
                {
                    counter--;
                    System.Threading.Thread.Sleep(10);
                }

                // A positive counter means the window came to the top within that time; it is then
                // raised again and given foreground focus.
                if (counter > 0)
                {
                    user32.BringWindowToTop(destination);
                    user32.SetForegroundWindow(destination);
                }
            }
        }

        /// <summary>
        /// Both arrays are indexed by the matching combo's selected index, so each needs one entry
        /// per list item, three here.
        /// </summary>
        static readonly char[] separators = new char[] { ' ', '\t', ',' };
        static readonly string[] lineendings = new string[] { "", "\r", "\t" };

        public void device_IdReceived(string newRead)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new ReaderProtocol.TagReadDel(device_IdReceived), newRead);
                return;
            }

            // Keys are sent only while this tool does not have focus, so reads go to the target
            // window and are not typed into this tool.
            if (!(this.ParentForm.ContainsFocus || this.Focused || btnStartStop.Focused))
            {
                // Commas in the read become the chosen separator; with the tab choice "A,B"
                // becomes "A\tB". The shown text omits the line ending added next.
                newRead = newRead.Replace(',', separators[listSeparator.SelectedIndex]);
                txtTagRead.Text = newRead;
                newRead += lineendings[listLineEnding.SelectedIndex];
                // SendKeys types into whichever window has focus at that moment.
                System.Windows.Forms.SendKeys.Send(newRead);
            }
        }


        #region Designer
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlVirtualKeyboard));
            this.btnStartStop = new System.Windows.Forms.Button();
            this.groupConfig = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.listLineEnding = new System.Windows.Forms.ComboBox();
            this.listSeparator = new System.Windows.Forms.ComboBox();
            this.label_App = new System.Windows.Forms.Label();
            this.btnSelectApp = new System.Windows.Forms.Button();
            this.label_desc3 = new System.Windows.Forms.Label();
            this.label_desc2 = new System.Windows.Forms.Label();
            this.label_desc1 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBoxReadTag = new System.Windows.Forms.GroupBox();
            this.txtTagRead = new System.Windows.Forms.TextBox();
            this.groupConfig.SuspendLayout();
            this.groupBoxReadTag.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnStartStop
            // 
            resources.ApplyResources(this.btnStartStop, "btnStartStop");
            this.btnStartStop.Name = "btnStartStop";
            this.btnStartStop.UseVisualStyleBackColor = true;
            this.btnStartStop.Click += new System.EventHandler(this.btnStartStop_Click);
            // 
            // groupConfig
            // 
            resources.ApplyResources(this.groupConfig, "groupConfig");
            this.groupConfig.Controls.Add(this.label5);
            this.groupConfig.Controls.Add(this.label4);
            this.groupConfig.Controls.Add(this.listLineEnding);
            this.groupConfig.Controls.Add(this.listSeparator);
            this.groupConfig.Controls.Add(this.label_App);
            this.groupConfig.Controls.Add(this.btnSelectApp);
            this.groupConfig.Controls.Add(this.label_desc3);
            this.groupConfig.Controls.Add(this.label_desc2);
            this.groupConfig.Controls.Add(this.label_desc1);
            this.groupConfig.Controls.Add(this.label1);
            this.groupConfig.Name = "groupConfig";
            this.groupConfig.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // listLineEnding
            // 
            this.listLineEnding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listLineEnding.FormattingEnabled = true;
            this.listLineEnding.Items.AddRange(new object[] {
            resources.GetString("listLineEnding.Items"),
            resources.GetString("listLineEnding.Items1"),
            resources.GetString("listLineEnding.Items2")});
            resources.ApplyResources(this.listLineEnding, "listLineEnding");
            this.listLineEnding.Name = "listLineEnding";
            // 
            // listSeparator
            // 
            this.listSeparator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listSeparator.FormattingEnabled = true;
            this.listSeparator.Items.AddRange(new object[] {
            resources.GetString("listSeparator.Items"),
            resources.GetString("listSeparator.Items1"),
            resources.GetString("listSeparator.Items2")});
            resources.ApplyResources(this.listSeparator, "listSeparator");
            this.listSeparator.Name = "listSeparator";
            // 
            // label_App
            // 
            resources.ApplyResources(this.label_App, "label_App");
            this.label_App.Name = "label_App";
            // 
            // btnSelectApp
            // 
            resources.ApplyResources(this.btnSelectApp, "btnSelectApp");
            this.btnSelectApp.Name = "btnSelectApp";
            this.btnSelectApp.UseVisualStyleBackColor = true;
            this.btnSelectApp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnSelectApp_MouseDown);
            // 
            // label_desc3
            // 
            resources.ApplyResources(this.label_desc3, "label_desc3");
            this.label_desc3.Name = "label_desc3";
            // 
            // label_desc2
            // 
            resources.ApplyResources(this.label_desc2, "label_desc2");
            this.label_desc2.Name = "label_desc2";
            // 
            // label_desc1
            // 
            resources.ApplyResources(this.label_desc1, "label_desc1");
            this.label_desc1.Name = "label_desc1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBoxReadTag
            // 
            resources.ApplyResources(this.groupBoxReadTag, "groupBoxReadTag");
            this.groupBoxReadTag.Controls.Add(this.txtTagRead);
            this.groupBoxReadTag.Name = "groupBoxReadTag";
            this.groupBoxReadTag.TabStop = false;
            // 
            // txtTagRead
            // 
            resources.ApplyResources(this.txtTagRead, "txtTagRead");
            this.txtTagRead.Name = "txtTagRead";
            // 
            // ctrlVirtualKeyboard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.btnStartStop);
            this.Controls.Add(this.groupConfig);
            this.Controls.Add(this.groupBoxReadTag);
            this.Name = "ctrlVirtualKeyboard";
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ctrlVirtualKeyboard_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ctrlVirtualKeyboard_MouseUp);
            this.groupConfig.ResumeLayout(false);
            this.groupConfig.PerformLayout();
            this.groupBoxReadTag.ResumeLayout(false);
            this.groupBoxReadTag.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;

        private Button btnStartStop;
        private GroupBox groupConfig;
        private Button btnSelectApp;
        private Label label_desc3;
        private Label label_desc2;
        private Label label_desc1;
        private Label label1;
        private Label label_App;
        private TextBox txtTagRead;
        private GroupBox groupBoxReadTag;

        #endregion

        private ComboBox listLineEnding;
        private ComboBox listSeparator;

        private Label label5;
        private Label label4;




    }
}
