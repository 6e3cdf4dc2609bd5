/*
 * A WinForms user control that shows the active reader's configuration variables and lets the user
 * edit, check, apply, save and load them. Loaded and device-change events call load_reader. It
 * adds feature buttons for each interface the reader implements and starts a worker thread that
 * downloads the variables. download_config_complete returns to the UI thread and builds either the
 * basic or the advanced page, wrapping each variable in a ConfigUI. Those wrappers report edits
 * through InputModified, which enables Apply, and m_buttApply_Click writes changed values back
 * with SetVariable. The methods share reader, config_list, config_controls, reader_thread and the
 * Basic flag.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using NHibernate.Util;
using System.Threading;
using System.Text;
using GarlaFen;
using System.Diagnostics;

namespace TagManager
{
    public partial class CtrlConfigureReader : UserControl, ITagManagerForm
    {
        /// <summary>
        /// Pairs one ConfigVariable with an input control built for its type. It checks each edit
        /// against the variable's Min, Max and current Value. Variable.Value keeps the value last
        /// read from or written to the reader, so every check compares the edit against it.
        /// </summary>
        private class ConfigUI
        {
            public ConfigVariable Variable { get; private set; }
            public Control InputControl { get; private set; }
            /// <summary>
            /// Backing field, so ResetModified can clear the flag without raising InputModified.
            /// </summary>
            private bool _modified = false;
            /// <summary>
            /// Assigning through the setter raises InputModified every time, even when the value
            /// does not change. Each validation handler first sets false and may then set true, so
            /// subscribers see the final state last.
            /// </summary>
            public bool Modified
            {
                get
                {
                    return _modified;
                }

                private set
                {
                    _modified = value;
                    if (this.InputModified != null)
                        this.InputModified(this, new EventArgs());
                }
            }

            public event EventHandler InputModified; 

            /// <summary>
            /// The control is built before the label text is set, so translation overrides the
            /// label. The lookup key is "ConfigRS420_" plus the ID, and the variable's Name is used
            /// when no translation exists. The control's Name becomes the ID string. InputModified
            /// has no subscribers yet, so the Modified = false here notifies no one.
            /// </summary>
            public ConfigUI(ConfigVariable var)
            {
                this.Variable = var;
                this.InputControl = GetControlByType(var);
                this.Modified = false;
                string translation = LangManager.GetLabel("ConfigRS420_" + var.ID);
                if (translation != null)
                    this.InputControl.Text = translation;
                else
                    this.InputControl.Text = var.Name;
                this.InputControl.Name = var.ID.ToString();
            }

            /// <summary>
            /// Called after the reader accepts a new value. Writing the field directly avoids
            /// raising InputModified, and the bold marker is removed.
            /// </summary>
            public void ResetModified()
            {
                this._modified = false;
                ((IVariableControl)this.InputControl).Bold = false;
            }

            /// <summary>
            /// Maps the variable type to a labelled control and subscribes the matching validation
            /// handler. The three integer range types share LabeledBox with numberBox_ValueChanged.
            /// Bytes uses a LabeledBox checked as hex. FilterList, Unknown and GsmPlan build no
            /// control, and LoadConfigAdvanced filters those types out before creating wrappers.
            /// </summary>
            private Control GetControlByType(ConfigVariable var)
            {
                Control ctrl = null;
                switch (var.Type)
                {
                    case ConfigVariableType.Boolean:
                        ctrl = new LabeledCheck();
                        ((LabeledCheck)ctrl).Value = var.Value;
                        ((LabeledCheck)ctrl).ValueChanged += new EventHandler(cbox_CheckedChanged);
                        break;
                    case ConfigVariableType.ByteSignedRange:
                        ctrl = new LabeledBox();
                        ((LabeledBox)ctrl).Value = var.Value;
                        ((LabeledBox)ctrl).ValueChanged += new EventHandler(numberBox_ValueChanged);
                        break;
                    case ConfigVariableType.ByteUnsignedRange:
                        ctrl = new LabeledBox();
                        ((LabeledBox)ctrl).Value = var.Value;
                        ((LabeledBox)ctrl).ValueChanged += new EventHandler(numberBox_ValueChanged);
                        break;
                    case ConfigVariableType.IntSignedRange:
                        ctrl = new LabeledBox();
                        ((LabeledBox)ctrl).Value = var.Value;
                        ((LabeledBox)ctrl).ValueChanged += new EventHandler(numberBox_ValueChanged);
                        break;
                    case ConfigVariableType.Bytes:
                        ctrl = new LabeledBox();
                        ((LabeledBox)ctrl).Value = var.Value;
                        ((LabeledBox)ctrl).ValueChanged += new EventHandler(byteArrBox_ValueChanged);
                        break;
                    case ConfigVariableType.Enumerate:
                        ctrl = new LabeledComBox();
                        // Each option appears as "key (text)". The current selection is found from
                        // the first space-separated token of the stored value. For example, Value
                        // "3 (High)" splits to "3", so the option with key 3 is selected.
                        // Items.Count - 1 is the index of the item just added.
                        foreach (KeyValuePair<int, String> option in var.Options)
                        {
                            ((LabeledComBox)ctrl).Items.Add(option.Key + " (" + option.Value + ")");
                            if (option.Key == int.Parse(var.Value.Split(' ')[0]))
                                ((LabeledComBox)ctrl).SelectedIndex = ((LabeledComBox)ctrl).Items.Count - 1;
                        }
                        ((LabeledComBox)ctrl).ValueChanged += new EventHandler(combox_SelectedIndexChanged);
                        break;
                    case ConfigVariableType.String:
                        ctrl = new LabeledBox();
                        ((LabeledBox)ctrl).Value = var.Value;
                        ((LabeledBox)ctrl).ValueChanged += new EventHandler(stringBox_ValueChanged);
                        break;
                    case ConfigVariableType.MaskedByte:
                        ctrl = new LabeledMaskBox();
                        ((LabeledMaskBox)ctrl).Value = var.Value;
                        ((LabeledMaskBox)ctrl).ValueChanged += new EventHandler(maskedBox_ValueChanged);
                        break;
                    case ConfigVariableType.FilterList:
                        break;
                    case ConfigVariableType.Unknown:
                        break;
                    case ConfigVariableType.GsmPlan:
                        break;

                }
                System.Diagnostics.Debug.Assert(ctrl is IVariableControl);
                ctrl.BackColor = System.Drawing.SystemColors.Control;
                return ctrl;
            }

            /// <summary>
            /// A checkbox counts as modified when its string value differs from the stored value.
            /// Bold shows that difference to the user.
            /// </summary>
            void cbox_CheckedChanged(object sender, EventArgs e)
            {
                LabeledCheck ctrl = (LabeledCheck)InputControl;
                this.Modified = ctrl.Value != Variable.Value;
                ctrl.Bold = this.Modified;
            }

            /// <summary>
            /// Flags are reset first, so a previous error or bold state never sticks. Input is an
            /// error if it is not an integer or lies outside [Min, Max]. It is modified only when
            /// it is numerically different from the stored value. For example, with Min 0 and Max
            /// 255, "300" is an error. "010" against a stored "10" parses to the same number, so it
            /// is not marked modified.
            /// </summary>
            void numberBox_ValueChanged(object sender, EventArgs e)
            {
                LabeledBox ctrl = (LabeledBox)InputControl;
                ctrl.Error = false;
                ctrl.Bold = false;
                this.Modified = false;
                int num;
                if (!int.TryParse(ctrl.Value, out num) || num < Variable.Min
                    || num > Variable.Max)
                {
                    ctrl.Error = true;
                }
                else if (num != int.Parse(Variable.Value))
                {
                    ctrl.Bold = true;
                    this.Modified = true;
                }
            }

            /// <summary>
            /// Min and Max count bytes, and each byte takes two hex digits. With Min 2 and Max 4,
            /// only 4 to 8 characters are accepted, so "0A1" fails even though it is valid hex. An
            /// empty string passes the hex test, so the length check alone decides it.
            /// </summary>
            void byteArrBox_ValueChanged(object sender, EventArgs e)
            {
                LabeledBox ctrl = (LabeledBox)InputControl;
                ctrl.Bold = false;
                ctrl.Error = false;
                this.Modified = false;
                if (!isHex(ctrl.Value))
                {
                    ctrl.Error = true;
                }
                else if (ctrl.Value.Length < Variable.Min * 2 || ctrl.Value.Length > Variable.Max * 2)
                {
                    ctrl.Error = true;
                }
                else if (ctrl.Value != Variable.Value)
                {
                    ctrl.Bold = true;
                    this.Modified = true;
                }
            }

            /// <summary>
            /// Typed text that matches no item exactly is an error. The selection counts as
            /// unchanged only when the item text equals the stored value after trimming both.
            /// Otherwise it is marked modified.
            /// </summary>
            void combox_SelectedIndexChanged(object sender, EventArgs e)
            {
                LabeledComBox ctrl = (LabeledComBox)sender;
                ctrl.Bold = false;
                ctrl.Error = false;
                this.Modified = false;
                if (!ctrl.Items.Contains(ctrl.Value))
                {
                    ctrl.Error = true;
                }
                else if (ctrl.Value.Trim() != Variable.Value.Trim())
                {
                    ctrl.Bold = true;
                    this.Modified = true;
                }
            }

            /// <summary>
            /// For strings, Min and Max bound the length in characters, not the content.
            /// </summary>
            void stringBox_ValueChanged(object sender, EventArgs e)
            {
                LabeledBox ctrl = (LabeledBox)sender;
                ctrl.Bold = false;
                ctrl.Error = false;
                this.Modified = false;
                if (ctrl.Value.Length < Variable.Min || ctrl.Value.Length > Variable.Max)
                {
                    ctrl.Error = true;
                }
                else if (ctrl.Value != Variable.Value)
                {
                    ctrl.Bold = true;
                    this.Modified = true;
                }
            }

            /// <summary>
            /// Colons are stripped before checking, so "0A:1B" becomes "0A1B": 4 hex characters,
            /// that is 2 bytes against Min and Max. The colon-free form is also what gets compared
            /// with the stored value.
            /// </summary>
            void maskedBox_ValueChanged(object sender, EventArgs e)
            {
                LabeledMaskBox ctrl = (LabeledMaskBox)sender;
                ctrl.Bold = false;
                ctrl.Error = false;
                this.Modified = false;
                string test = ctrl.Value.Replace(":", "").Trim();
                if (!isHex(test))
                {
                    ctrl.Error = true;
                }
                else if (test.Length < Variable.Min * 2 || test.Length > Variable.Max * 2)
                {
                    ctrl.Error = true;
                }
                else if (test != Variable.Value)
                {
                    ctrl.Bold = true;
                    this.Modified = true;
                }
            }

            /// <summary>
            /// Accepts only 0-9, a-f and A-F. An empty string returns true because the loop never
            /// runs.
            /// </summary>
            private bool isHex(string hex)
            {
                foreach(char c in hex){
                    if ((c < '0' || c > '9') && (c < 'a' || c > 'f') && (c < 'A' || c > 'F'))
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Writes through IVariableControl, so loading a file works with every control type
            /// built above.
            /// </summary>
            public void ModifyValue(string value)
            {
                ((IVariableControl)this.InputControl).Value = value;
            }
        }

        /// <summary>
        /// The device whose settings are shown. load_reader moves the ConnectionClose subscription
        /// whenever this changes.
        /// </summary>
        private GarlaFen.ReaderProtocol reader;
        /// <summary>
        /// All variables from the last download. It is set to null when a download fails, which
        /// makes LoadConfigAdvanced and btnSave_Click return early.
        /// </summary>
        private List<GarlaFen.ConfigVariable> config_list = new List<GarlaFen.ConfigVariable>();
        /// <summary>
        /// Wrappers for the page now shown, either basic or advanced but never both. Apply, Load
        /// and the InputModified check all read this list.
        /// </summary>
        private List<ConfigUI> config_controls = new List<ConfigUI>();
        /// <summary>
        /// Number of rows per column in an advanced tab before items wrap to the next column.
        /// </summary>
        private const int maxColItems = 15;
        /// <summary>
        /// True from Loaded until Unload succeeds. Device changes reload the page only while this
        /// is set.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Chooses which page download_config_complete builds. m_buttChange_Click toggles it.
        /// </summary>
        private bool Basic = true;
        /// <summary>
        /// Non-null and alive while a download runs. This blocks Unload and a second
        /// StartLoadReaderConfiguration.
        /// </summary>
        Thread reader_thread = null;
        MsgBoxProgress msgProgressBox = null;
        TabControl m_tabAdvanced = null;
        /// <summary>
        /// Created only when the reader reports updates or tasks, and disposed before each reload.
        /// </summary>
        frmReaderMaintenance fMaintenance = null;

        /// <summary>
        /// The button images are replaced by 40x40 copies. Save, Load, mode and Apply stay disabled
        /// until a configuration has downloaded.
        /// </summary>
        public CtrlConfigureReader()
        {
            this.InitializeComponent();
            Size newSize = new Size(40, 40);
            this.btnProfiles.Image = new Bitmap(btnProfiles.Image, newSize);
            this.btnDataEntry.Image = new Bitmap(btnDataEntry.Image, newSize);
            this.btnReaderClock.Image = new Bitmap(btnReaderClock.Image, newSize);
            this.btnSessionNames.Image = new Bitmap(btnSessionNames.Image, newSize);
            this.btnMaintenance.Image = new Bitmap(btnMaintenance.Image, newSize);
            this.btnLaunchConfigurator.Image = new Bitmap(btnLaunchConfigurator.Image, newSize);
            this.display_buttons(false);
            ReaderManager.Instance.ActiveDeviceChange += Instance_ActiveDeviceChange;
        }

        /// <summary>
        /// Can be reached from the reader's ConnectionClose event and from catch blocks. Off the UI
        /// thread the call is re-posted with BeginInvoke before any control is touched.
        /// </summary>
        private void ClearControls()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => { this.ClearControls(); }));
            }
            else
            {
                config_controls.Clear();
                this.groupBox1.Controls.Clear();
                this.grpConfigControls.Controls.Clear();
                this.display_buttons(false);
            }
        }

        /// <summary>
        /// Enabling never turns on Apply. Only ui_InputModified does that, once some control
        /// reports a change. Disabling always turns Apply off too.
        /// </summary>
        private void display_buttons(bool enable)
        {
            this.btnSettingMode.Enabled = enable;
            this.btnSave.Enabled = enable;
            this.btnLoad.Enabled = enable;
            if (!enable)
                btnApplySettings.Enabled = false;
        }

        /// <summary>
        /// Re-posts itself to the UI thread with the same arguments, then reloads only while the
        /// page is shown.
        /// </summary>
        private void Instance_ActiveDeviceChange(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(Instance_ActiveDeviceChange), sender, e);
            }
            else
            {
                if (loaded)
                    this.load_reader();
            }
        }

        /// <summary>
        /// load_reader runs before loaded is set, so a device change raised during this first load
        /// does not trigger a second one.
        /// </summary>
        public void Loaded()
        {
            FrmMain.Instance.DisplayTagWorkspace(false, true);
            this.load_reader();
            this.loaded = true;
        }

        /// <summary>
        /// Clears the page, switches to the current active device and adds one button for each
        /// feature interface it implements. groupBox1 was emptied first, so unsupported buttons
        /// stay hidden. Returns early with no connection. Reading the configuration happens
        /// asynchronously at the end.
        /// </summary>
        private void load_reader()
        {
            config_controls.Clear();
            this.groupBox1.Controls.Clear();
            this.grpConfigControls.Controls.Clear();
            this.display_buttons(false);

            // Detach from the previous reader so its close event no longer clears this page.
            if (reader != null)
                reader.ConnectionClose -= reader_ConnectionClose;

            // Save our reader
            reader = ReaderManager.Instance.ActiveDevice;

            // Check that we are connected
            if (reader == null || reader.Connection == null)
                return;

            // Track when connection is lost
            reader.ConnectionClose += reader_ConnectionClose;

            // Check for clock support
            if (reader is IReaderClock)
                groupBox1.Controls.Add(this.btnReaderClock);

            // Check for profile support
            if (reader is IReaderProfiles)
                groupBox1.Controls.Add(this.btnProfiles);

            // Check for data entry support
            if (reader is IDataEntryList)
                groupBox1.Controls.Add(this.btnDataEntry);

            // Check for custom session names
            if (reader is ISessionNames)
                groupBox1.Controls.Add(this.btnSessionNames);

            // Check for reader conf support
            if (reader is IConfigurator)
                groupBox1.Controls.Add(this.btnLaunchConfigurator);

            //Make sure there isn't an existing reader maintenance form handle.
            if (fMaintenance != null)
            {
                fMaintenance.Dispose();
                fMaintenance = null;
            }

            // Check for firmware updates
            try
            {
                // The maintenance button appears only when there is at least one update or task to
                // offer.
                GarlaFen.IReaderReprogram[] reprogs = reader.Updateables();
                GarlaFen.ReaderProtocol.Task[] tasks = reader.ReaderTasks();

                if (reprogs.Length != 0 || tasks.Length != 0)
                {
                    fMaintenance = new frmReaderMaintenance(reader);
                    fMaintenance.AddUpdates(reprogs);
                    fMaintenance.AddTasks(tasks);
                    groupBox1.Controls.Add(this.btnMaintenance);
                }

                // Load reader configuration if config comms is supported
                if (reader is IReaderConfig)
                {
                    // Returns at once after starting the worker thread. Failures in the download
                    // are reported by download_config_complete, not by the catch below, which
                    // covers only the calls made in this block.
                    StartLoadReaderConfiguration();
                }
            }
            catch
            {
                ClearControls();
            }
        }

        /// <summary>
        /// A lost connection empties the page and disables the buttons.
        /// </summary>
        private void reader_ConnectionClose(object s, ReaderConnectionChangeEventArgs e)
        {
            this.ClearControls();
        }

        /// <summary>
        /// Returning false keeps the user on this page while the download thread is alive.
        /// Otherwise loaded is cleared so later device changes are ignored.
        /// </summary>
        public bool Unload()
        {
            if (reader_thread != null && reader_thread.IsAlive)
            {
                // Cannot unload while configuration is being downloaded
                return false;
            }
            else
            {
                loaded = false;
                // Safe to leave
                return true;
            }
        }

        /// <summary>
        /// Does nothing if no reader is set or a download is already running. Shows the progress
        /// box and disables the buttons before the thread starts.
        /// </summary>
        private void StartLoadReaderConfiguration()
        {
            grpConfigControls.Controls.Clear();

            if (reader == null)
                return;

            if (reader_thread != null && reader_thread.IsAlive)
                return;

            SetBusyState(true);
            display_buttons(false);

            reader_thread = new Thread(new ThreadStart(download_config_thread));
            reader_thread.Start();
        }

        /// <summary>
        /// True creates and shows a new progress box. False closes the box from the last true call,
        /// so the two calls must come in pairs.
        /// </summary>
        void SetBusyState(bool bBusy)
        {
            if (bBusy)
            {
                msgProgressBox = new MsgBoxProgress(Resource_Labels.Reader_Configuration, Resource_Labels.Wait_while_downloading_variables, false);
                msgProgressBox.SetMode(false, true);
                msgProgressBox.Show();
            }
            else
            {
                msgProgressBox.SetCloseTimer(0);
            }
        }

        /// <summary>
        /// Runs on the worker thread and touches no controls. A fresh list is assigned on each run.
        /// On failure it becomes null and the error text is built from the exception.
        /// download_config_complete is called in both cases.
        /// </summary>
        private void download_config_thread()
        {
            bool success;
            string error_message = null;

            success = false;
            config_list = new List<GarlaFen.ConfigVariable>();

            try
            {
                config_list.AddRange(((IReaderConfig)reader).GetVariables());
                success = true;
            }
            catch (Exception e)
            {
                config_list = null;
                error_message = (Resource_Labels.Download_configuration_failed + Environment.NewLine + e.Message);
            }

            download_config_complete(success, error_message);
        }

        /// <summary>
        /// Re-posted to the UI thread first. It then closes the progress box and builds the page
        /// chosen by Basic. Save, Load and mode are enabled only if the reader is still connected.
        /// reader_thread is cleared last, which allows Unload and new downloads again.
        /// </summary>
        private void download_config_complete(bool success, string message)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => { this.download_config_complete(success, message); }));
            }
            else
            {
                SetBusyState(false);

                if (success)
                {
                    if( Basic )
                        LoadConfigBasic();
                    else 
                        LoadConfigAdvanced();
                    if (reader != null && reader.Connection != null)
                    {
                        this.display_buttons(true);
                    }
                }
                else
                {
                    //The reader configuration has failed to download, possibly due to a lack of a connection.
                    //Display the appropriate error message to the user.
                    MessageBox.Show(this, message, Resource_Labels.Config_Read_Error);

                }
                reader_thread = null;
            }
        }

        /// <summary>
        /// Turns a display name into a resource key. For example, "2.4 GHz (Band)" gets a leading
        /// underscore because it starts with a digit, giving "_2.4_GHz_(Band)" after the spaces are
        /// replaced. Removing the brackets then gives "_2.4_GHz_Band". Dots are kept. A
        /// one-character name such as "5" gets no prefix.
        /// </summary>
        private string name_to_localization_id(string name)
        {
            if (name.Length > 1 && Char.IsDigit(name[0]))
                name = "_" + name;
            name = name.Replace(' ', '_');
            name = name.Replace("-", "");
            name = name.Replace("|", "");
            name = name.Replace("(", "");
            name = name.Replace(")", "");
            name = name.Replace("/", "");
            name = name.Replace(";", "");
            name = name.Replace(",", "");
            name = name.Replace("\"", "");
            Console.WriteLine(name);
            return name;
        }

        /// <summary>
        /// Changes the variable in place. Option texts and the name are replaced wherever a
        /// translation exists, so controls built afterwards show the translated text. Option keys
        /// are left as they are.
        /// </summary>
        private void translate_config_variable(ConfigVariable var)
        {
            if (var.IsEnumerate)
            {
                for (int i=0; i < var.Options.Count; i++ )
                {
                    string translation = LangManager.GetLabel(name_to_localization_id(var.Options.ElementAt(i).Value));
                    if (translation != null)
                        var.Options[var.Options.ElementAt(i).Key] = translation;
                }
            }
            string named = LangManager.GetLabel(name_to_localization_id(var.Name));
            if (named != null)
                var.Name = named;
        }

        // load UI for basic settings
        private void LoadConfigBasic()
        {
            // Builds the basic page from GetBasicVariables, which is fetched again from the reader
            // on every call rather than taken from config_list. Variables are grouped by their
            // Group into GroupBoxes stacked down a panel that fills grpConfigControls.
            config_controls.Clear();

            // Group UI controls by variable group.
            Dictionary<string, GroupBox> groups = new Dictionary<string, GroupBox>();

            grpConfigControls.Text = Resource_Labels.Basic_Settings;
            grpConfigControls.Controls.Clear();

            // Add a panel that fills the configuration group box.
            Panel true_panel = new Panel();
            grpConfigControls.Controls.Add(true_panel);
            true_panel.Dock = DockStyle.Fill;

            GroupBox group = null;
            int PosX = 10;
            int maxControlWidth = 0;

            //Attempt to dynamically get the basic variables from the reader if possible.
            IList<ConfigVariable> config_basic;

            // Any failure here empties the page and leaves the method.
            try
            {
                config_basic = ((IReaderConfig)reader).GetBasicVariables();
            }
            catch
            {
                //No longer authorized.
                ClearControls();
                return;
            }
            
            //Basic Variables should automatically be mapped to the appropriate ids based of
            //the protocol being used. 
            foreach (ConfigVariable config_item in config_basic)
            {
                this.translate_config_variable(config_item);
                ConfigUI config_ui = new ConfigUI(config_item);
                config_ui.InputModified += new EventHandler(ui_InputModified);
                config_controls.Add(config_ui);

                // Groups are keyed by the raw group name. Only the visible text is translated.
                if (groups.ContainsKey(config_item.Group))
                {
                    group = groups[config_item.Group];
                }
                else
                {
                    group = new GroupBox() { Text = config_item.Group, Height = 20 };
                    string translation = LangManager.GetLabel(name_to_localization_id(group.Text));
                    if (translation != null)
                        group.Text = translation;
                    groups.Add(config_item.Group, group);
                }
                //Place the ui at the appropriate height in the group box.
                int ControlY = group.Height;
                // The group's Height is the running Y position. For example, a new group starts at
                // 20, a 25-pixel control goes at Y 20, and the height becomes 20 + 25 + 5 = 50,
                // which places the next control at Y 50. Invoke runs synchronously, so ControlY is
                // updated before the next line reads it.
                config_ui.InputControl.Location = new Point(PosX, ControlY);
                this.Invoke((MethodInvoker)(() =>
                {
                    group.Controls.Add(config_ui.InputControl);
                    ControlY += config_ui.InputControl.Height + 5;
                }));
                group.Height = ControlY;
                // Only see the maximum width in this particular loop.
                if (config_ui.InputControl.Width > maxControlWidth)
                    maxControlWidth = config_ui.InputControl.Width;
            }

            // Setup each group panel starting 10 pixels down and accounting for 10 pixels in each direction.
            int posY = 10;
            // Each group is 10 pixels from the left, 20 pixels wider than the widest control,
            // padded 10 pixels at the bottom and followed by a 20-pixel gap. For example, heights
            // 50 and 80 give tops of 10 and 10 + 60 + 20 = 90.
            foreach (GroupBox g in groups.Values)
            {
                true_panel.Controls.Add(g);
                g.Location = new Point(10, posY);
                g.Width = maxControlWidth + 20;
                // Resize group height to contain all its controls.
                g.Height += 10;
                posY += g.Height + 20;
            }
        }

        // load UI for advanced settings
        private void LoadConfigAdvanced()
        {
            // Builds tabbed pages from the downloaded config_list. It returns without changes when
            // the last download failed.
            if (config_list == null)
                return;

            config_controls.Clear();

            grpConfigControls.Text = Resource_Labels.Advanced_Settings;
            grpConfigControls.Controls.Clear();
            // Anchored on all sides so the tabs resize with the group box. The initial size is 50
            // pixels smaller in each direction.
            m_tabAdvanced = new TabControl()
            {
                Location = new System.Drawing.Point(10, 20),
                Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)
                            | AnchorStyles.Right
            };
            Size tabControlSize = new Size(grpConfigControls.Width - 50, grpConfigControls.Height - 50);
            m_tabAdvanced.Size = tabControlSize;
            grpConfigControls.Controls.Add(m_tabAdvanced);

            TableLayoutPanel currentTab = null;
            int cols = 0;
            // When the group changes, a new tab is started. Once a group starting with "2."
            // appears, ignore_configs stops any further tabs. Every later variable then goes into
            // that one tab, named by GroupName("2"). For example, groups 1, 1, 2.1, 2.2, 3 give a
            // tab for 1 and a single "2" tab holding 2.1, 2.2 and 3.
            string last_group = "";
            bool ignore_configs = false;

            // FilterList, Unknown and GsmPlan variables have no input control and are left out.
            IEnumerable<ConfigVariable> filtered = config_list.Where(config_item => config_item.Type != ConfigVariableType.FilterList
                && config_item.Type != ConfigVariableType.Unknown && config_item.Type != ConfigVariableType.GsmPlan);
            foreach (ConfigVariable config_item in filtered)
            {
                this.translate_config_variable(config_item);
                ConfigUI config_ui = new ConfigUI(config_item);
                config_ui.InputModified += new EventHandler(ui_InputModified);
                config_controls.Add(config_ui);

                if (config_item.Group != last_group && ignore_configs == false)
                {
                    string groupName = null;
                    try
                    {
                        if (config_item.Group.StartsWith("2."))
                        {
                            groupName = ((IReaderConfig)reader).GroupName("2");
                            ignore_configs = true;
                        }
                        else
                        {
                            groupName = ((IReaderConfig)reader).GroupName(config_item.Group);
                        }
                    }
                    catch
                    {
                        // With no reader left the page is cleared and building stops. Otherwise
                        // the raw group name becomes the tab title.
                        if(reader == null)
                        {//No longer authorized.
                            ClearControls();
                            return;
                        }
                        groupName = config_item.Group;
                    }
                    string translation = LangManager.GetLabel(name_to_localization_id(groupName));
                    if (translation != null)
                        groupName = translation;
                    TabPage tab = new TabPage(groupName);
                    tab.AutoScroll = true;
                    
                    
                    tab.BackColor = System.Drawing.SystemColors.Control;
                    tab.AutoScroll = true;
                    currentTab = new TableLayoutPanel();
                    currentTab.AutoSize = true;
                    currentTab.Location = new System.Drawing.Point(0, 0);
                    cols = 0;

                    this.Invoke((MethodInvoker)(() =>
                    {
                        m_tabAdvanced.TabPages.Add(tab);
                        tab.Controls.Add(currentTab);
                    }));

                    last_group = config_item.Group;
                }

                // cols counts the items in the current tab and fills columns top to bottom. Index
                // 14 lands at row 14, column 0. Index 15 wraps to row 0, column 1.
                int row = cols % maxColItems;
                int col = cols / maxColItems;
                cols++;

                this.Invoke((MethodInvoker)(() =>
                {
                    currentTab.Controls.Add(config_ui.InputControl, col, row);
                }));
                
            }

            // Removes tabs that received no controls.
            foreach (TabPage tab in m_tabAdvanced.TabPages)
            {
                if (tab.Controls.Count == 0) m_tabAdvanced.TabPages.Remove(tab);
            }

            this.Invoke((MethodInvoker)(() =>
            {
                m_tabAdvanced.Visible = true;
            }));
        }

        /// <summary>
        /// Apply is enabled only while at least one wrapper reports Modified.
        /// </summary>
        private void ui_InputModified(object sender, EventArgs e)
        {
            btnApplySettings.Enabled = config_controls.Where(x => x.Modified).Count() > 0;
        }

        /// <summary>
        /// The unsaved-changes answer decides only whether Apply is disabled here. The switch below
        /// goes ahead either way and rebuilds config_controls from the reader's values. Going to
        /// advanced needs confirmation. Returning to basic does not.
        /// </summary>
        private void m_buttChange_Click(object sender, EventArgs e)
        {
            if ( btnApplySettings.Enabled )
            {
                if (MessageBox.Show(Resource_Labels.ConfigRS420_m_dirty, Resource_Labels.ConfigRS420_m_general, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    btnApplySettings.Enabled = false;
                }
            }
            else
                btnApplySettings.Enabled = false;

            if (Basic)
            {
                if (MessageBox.Show(Resource_Labels.Config_advanced_warning, Resource_Labels.ConfigRS420_m_Advanced, System.Windows.Forms.MessageBoxButtons.YesNo ) == System.Windows.Forms.DialogResult.Yes)
                {
                    btnSettingMode.Text = Resource_Labels.ConfigRS420_m_Basic;
                    Basic = false;
                    this.LoadConfigAdvanced();
                }
            }
            else
            {
                btnSettingMode.Text = Resource_Labels.ConfigRS420_m_Advanced;
                Basic = true;
                this.LoadConfigBasic();
            }
        }

        /// <summary>
        /// Collects every control whose trimmed value differs from the stored one and lists it in a
        /// confirmation message. Controls in error show a message and are left out. After Yes, each
        /// value is written with SetVariable. Only accepted values clear the modified state and
        /// count towards the success message.
        /// </summary>
        private void m_buttApply_Click(object sender, EventArgs e)
        {
            StringBuilder message = new System.Text.StringBuilder();
            int modified_count = 0;
            string name;
            Dictionary<ConfigUI, string> dict = new Dictionary<ConfigUI, string>();

            message.Append(Resource_Labels.ConfigRS420_m_buttSaveConfig + Environment.NewLine + Environment.NewLine);


            foreach (ConfigUI ui in config_controls)
            {
                // Variables whose ID converts to 0 are never written.
                if ((int)ui.Variable.ID == 0)
                    continue;

                string value = ((IVariableControl)ui.InputControl).Value;

                if (((IVariableControl)ui.InputControl).Error)
                {
                    MessageBox.Show(Resource_Labels.ctrlConfigureReader_There_is_an_error_at + ui.Variable.Name +".\r\n"+ Resource_Labels.ctrlConfigureReader_Fix_errors_msg, Resource_Labels.Errors, System.Windows.Forms.MessageBoxButtons.OK);
                }
                else if (value.Trim() != ui.Variable.Value.Trim())
                {
                    // Uses the same label lookup as the ConfigUI constructor, so the summary
                    // matches the on-screen text.
                    name = LangManager.GetLabel("ConfigRS420_" + ui.Variable.ID);
                    if ( name == null )
                        name = ui.Variable.Name; 
                    dict.Add(ui, value); 
                    message.Append(name + " = " + value + Environment.NewLine);
                }
            }

            if (MessageBox.Show(this, message.ToString(), Resource_Labels.ConfigRS420_m_general, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                return;

            foreach (KeyValuePair<ConfigUI, string> pair in dict)
            {
                    // The new value is set on the variable before SetVariable is called. On
                    // rejection the previous value is restored, so later comparisons still use
                    // what the reader holds.
                    string previous = pair.Key.Variable.Value;
                    pair.Key.Variable.Value = pair.Value;
                    if (((IReaderConfig)reader).SetVariable(pair.Key.Variable))
                    {
                        pair.Key.ResetModified();
                        modified_count++;
                    }
                    else
                        pair.Key.Variable.Value = previous;
            }
            // Apply is disabled only when at least one write succeeded.
            if (modified_count > 0)
            {
                MessageBox.Show(this, Resource_Labels.ConfigRS420_m_update, Resource_Labels.ConfigRS420_m_general, MessageBoxButtons.OK, MessageBoxIcon.Information);
                btnApplySettings.Enabled = false;
            }
        }

        /// <summary>
        /// Opens the clock dialog modally. Any exception from it empties the page.
        /// </summary>
        private void m_buttDateTime_Click_1(object sender, EventArgs e)
        {
            try
            {
                using (frmClockRS420 fClock = new frmClockRS420((IReaderClock)reader))
                    fClock.ShowDialog();
            }
            catch
            {
                ClearControls();
            }
        }

        /// <summary>
        /// Shown only for readers that support profiles. The dialog is disposed when it closes.
        /// </summary>
        private void m_ButtProfile_Click(object sender, EventArgs e)
        {
            if (reader is IReaderProfiles)
            {
                using (frmProfiles fProfile = new frmProfiles((IReaderProfiles)reader))
                    fProfile.ShowDialog();
            }
        }

        /// <summary>
        /// Modal dialog over the reader's data-entry list, disposed on close.
        /// </summary>
        private void btnDataEntry_Click(object sender, EventArgs e)
        {
            using (frmDataEntry fDates = new frmDataEntry((IDataEntryList)reader))
            {
                fDates.ShowDialog();
            }
        }

        /// <summary>
        /// Modal dialog for the reader's custom session names, disposed on close.
        /// </summary>
        private void btnSessionNames_Click(object sender, EventArgs e)
        {
            using (frmCustomSessionNames fSession = new frmCustomSessionNames((ISessionNames)reader))
            {
                fSession.ShowDialog();
            }
        }

        /// <summary>
        /// The button is on the page only when load_reader created fMaintenance for the current
        /// reader.
        /// </summary>
        private void btnMaintenance_Click(object sender, EventArgs e)
        {
            fMaintenance.ShowDialog();
        }

        /// <summary>
        /// After the configurator returns, the last connection is reopened. If that changes the
        /// active device, Instance_ActiveDeviceChange reloads the page.
        /// </summary>
        private void btnLaunchConfigurator_Click(object sender, EventArgs e)
        {
            if (reader is IConfigurator)
            {
                ((IConfigurator)reader).start_configurator();

                //Attempt to reconnect to the device after the chip configurator finishes.
                ReaderManager.Instance.ReconnectLastConnection();
            }
        }

        /// <summary>
        /// Writes a text file. The first line is the trimmed device ID and the second is the
        /// software version. After that comes one serialised line per variable in config_list. That
        /// covers every downloaded variable with its stored value, not edits that have not been
        /// applied.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if( config_list == null)
                return;
            if ( reader == null )
            {
                this.ClearControls();
            }
            else
            {
                using (SaveFileDialog sf = new SaveFileDialog())
                {
                    sf.Filter = "Config file|*.arconfig";
                    if (sf.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                    {
                        using (StreamWriter sw = new StreamWriter(sf.FileName))
                        {
                            string deviceID = reader.DeviceID.TrimEnd();

                            sw.WriteLine(deviceID);
                            sw.WriteLine(reader.SoftwareVersion);

                            foreach (ConfigVariable v in config_list)
                                sw.WriteLine(((IReaderConfig)reader).Serialise(v));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a file written by btnSave_Click. The device ID line is read but not checked. A
        /// version mismatch shows a warning but loading continues. Values go into the matching
        /// controls only; nothing reaches the reader until Apply.
        /// </summary>
        private void btnLoad_Click(object sender, EventArgs e)
        {
            if( reader == null )
            {
                this.ClearControls();
            }
            else
            {
                using (OpenFileDialog of = new OpenFileDialog())
                {
                    of.Filter = "Config file|*.arconfig";
                    if (of.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                    {
                        using (StreamReader sr = new StreamReader(of.FileName))
                        {
                            string data = sr.ReadLine();
                            string versionID = sr.ReadLine();

                            // Trailing whitespace is ignored on both sides.
                            if (versionID.TrimEnd() != reader.SoftwareVersion.TrimEnd())
                            {
                                string mesg = string.Format(Resource_Labels.ctrlConfigureReader_btnLoad_WarningMsgP1
                                + "\n\n"
                                + Resource_Labels.File_Version 
                                + " = \""
                                + versionID.TrimEnd()
                                + "\"\n"

                                + Resource_Labels.Reader_Version
                                + " = \""
                                + reader.SoftwareVersion.TrimEnd()
                                + "\"");

                                MessageBox.Show(this, mesg, Resource_Labels.Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }

                            // data is reused here, so from now on it holds each variable line.
                            while ((data = sr.ReadLine()) != null)
                            {
                                try
                                {
                                    ConfigVariable var_in = ((IReaderConfig)reader).Deserialise(data);
                                    // IDs are compared as strings. A line is applied only when
                                    // exactly one control on the current page matches it, so
                                    // variables not shown there are skipped.
                                    ConfigUI[] config_ui = config_controls.Where(x => x.Variable.ID.ToString() == var_in.ID.ToString()).ToArray();
                                    
                                    if (config_ui.Length == 1)
                                        config_ui[0].ModifyValue(var_in.Value);
                                }
                                catch (FormatException formatException)
                                {
                                    // A line that cannot be parsed is logged. The user then
                                    // chooses to continue with the next line or stop; No ends the
                                    // loop.
                                    var debugMsg = string.Format(Resource_Labels.ctrlConfigureReader_btnLoad_Click_debugMessageP1 + data
                                        + Resource_Labels.ctrlConfigureReader_btnLoad_debugMessageP2 + formatException.Message);

                                    Debug.WriteLine(debugMsg);
                                    var msg = Resource_Labels.ctrlConfigureReader_btnLoad_Click_msg + data + Resource_Labels.ctrlConfigureReader_btnLoad_Click_msg2;
                                    if (MessageBox.Show(this, msg, Resource_Labels.Error, MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1) == DialogResult.No)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #region Component Designer generated code

        private Button btnApplySettings;
        private Button btnSettingMode;
        private GroupBox grpConfigControls;
        private Button btnReaderClock;
        private Button btnProfiles;
        private GroupBox groupBox1;
        private Button btnDataEntry;
        private Button btnSessionNames;
        private Button btnMaintenance;
        private Button btnSave;
        private Button btnLoad;
        private Button btnLaunchConfigurator;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlConfigureReader));
            this.btnApplySettings = new System.Windows.Forms.Button();
            this.btnSettingMode = new System.Windows.Forms.Button();
            this.grpConfigControls = new System.Windows.Forms.GroupBox();
            this.btnReaderClock = new System.Windows.Forms.Button();
            this.btnProfiles = new System.Windows.Forms.Button();
            this.btnDataEntry = new System.Windows.Forms.Button();
            this.btnSessionNames = new System.Windows.Forms.Button();
            this.btnMaintenance = new System.Windows.Forms.Button();
            this.btnLaunchConfigurator = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnLoad = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnApplySettings
            // 
            resources.ApplyResources(this.btnApplySettings, "btnApplySettings");
            this.btnApplySettings.Name = "btnApplySettings";
            this.btnApplySettings.Click += new System.EventHandler(this.m_buttApply_Click);
            // 
            // btnSettingMode
            // 
            resources.ApplyResources(this.btnSettingMode, "btnSettingMode");
            this.btnSettingMode.Name = "btnSettingMode";
            this.btnSettingMode.Click += new System.EventHandler(this.m_buttChange_Click);
            // 
            // grpConfigControls
            // 
            resources.ApplyResources(this.grpConfigControls, "grpConfigControls");
            this.grpConfigControls.Name = "grpConfigControls";
            this.grpConfigControls.TabStop = false;
            // 
            // btnReaderClock
            // 
            resources.ApplyResources(this.btnReaderClock, "btnReaderClock");
            this.btnReaderClock.Image = global::TagManager.Properties.Resources.time_date_64;
            this.btnReaderClock.Name = "btnReaderClock";
            this.btnReaderClock.Click += new System.EventHandler(this.m_buttDateTime_Click_1);
            // 
            // btnProfiles
            // 
            resources.ApplyResources(this.btnProfiles, "btnProfiles");
            this.btnProfiles.Image = global::TagManager.Properties.Resources.profiles_64;
            this.btnProfiles.Name = "btnProfiles";
            this.btnProfiles.Click += new System.EventHandler(this.m_ButtProfile_Click);
            // 
            // btnDataEntry
            // 
            resources.ApplyResources(this.btnDataEntry, "btnDataEntry");
            this.btnDataEntry.Image = global::TagManager.Properties.Resources.notepad2_64;
            this.btnDataEntry.Name = "btnDataEntry";
            this.btnDataEntry.Click += new System.EventHandler(this.btnDataEntry_Click);
            // 
            // btnSessionNames
            // 
            resources.ApplyResources(this.btnSessionNames, "btnSessionNames");
            this.btnSessionNames.Image = global::TagManager.Properties.Resources.letter_64;
            this.btnSessionNames.Name = "btnSessionNames";
            this.btnSessionNames.Click += new System.EventHandler(this.btnSessionNames_Click);
            // 
            // btnMaintenance
            // 
            resources.ApplyResources(this.btnMaintenance, "btnMaintenance");
            this.btnMaintenance.Image = global::TagManager.Properties.Resources.maintenance_64;
            this.btnMaintenance.Name = "btnMaintenance";
            this.btnMaintenance.Click += new System.EventHandler(this.btnMaintenance_Click);
            // 
            // btnLaunchConfigurator
            // 
            resources.ApplyResources(this.btnLaunchConfigurator, "btnLaunchConfigurator");
            this.btnLaunchConfigurator.Image = global::TagManager.Properties.Resources.readerConf;
            this.btnLaunchConfigurator.Name = "btnLaunchConfigurator";
            this.btnLaunchConfigurator.Click += new System.EventHandler(this.btnLaunchConfigurator_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.btnLaunchConfigurator);
            this.groupBox1.Controls.Add(this.btnMaintenance);
            this.groupBox1.Controls.Add(this.btnReaderClock);
            this.groupBox1.Controls.Add(this.btnSessionNames);
            this.groupBox1.Controls.Add(this.btnProfiles);
            this.groupBox1.Controls.Add(this.btnDataEntry);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Name = "btnSave";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnLoad
            // 
            resources.ApplyResources(this.btnLoad, "btnLoad");
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // ctrlConfigureReader
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.btnLoad);
            this.Controls.Add(this.btnSettingMode);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnApplySettings);
            this.Controls.Add(this.grpConfigControls);
            this.Name = "ctrlConfigureReader";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
