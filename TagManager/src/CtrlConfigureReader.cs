/*
 * Shows the active reader's settings as editable inputs and writes changed ones back. Loaded, and
 * later every active-device change, calls load_reader. It resets the screen, adds a tool button
 * for each capability the reader implements, builds the maintenance dialog when needed, and starts
 * a background thread that fills config_list. The completion handler returns to the UI thread and
 * builds the basic or the advanced view. Each view wraps every variable in a ConfigUI that checks
 * edits and reports whether the value differs from the stored one. Apply, Save and Load then work
 * from config_controls and config_list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using GarlaFen;
using System.IO;
using System.Linq;
using System.Text;

namespace TagManager
{
    public partial class CtrlConfigureReader : UserControl, ITagManagerForm
    {
        /// <summary>
        /// Device whose settings are shown; reassigned from ReaderManager on every load_reader
        /// call.
        /// </summary>
        private ReaderProtocol reader;
        /// <summary>
        /// Set once Loaded has run and cleared by Unload, so device-change events rebuild the
        /// screen only while this control is in use.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Chooses which view download_config_complete builds; the mode button toggles it.
        /// </summary>
        private bool Basic = true;
        /// <summary>
        /// Non-null and alive while variables download; a live thread blocks a second download and
        /// makes Unload refuse. The completion handler resets it to null.
        /// </summary>
        private Thread reader_thread = null;
        /// <summary>
        /// Created by SetBusyState(true) and closed by the following SetBusyState(false).
        /// </summary>
        private MsgBoxProgress msgProgressBox = null;
        private TabControl m_tabAdvanced;
        /// <summary>
        /// Full variable list from the last download, used by the advanced view and by Save. Set to
        /// null when the download fails, which makes LoadConfigAdvanced and btnSave_Click return
        /// early.
        /// </summary>
        private List<ConfigVariable> config_list = new List<ConfigVariable>();
        /// <summary>
        /// One ConfigUI per input in the current view. Apply, Load and the Apply button's enabled
        /// state all read this list, so it is cleared whenever a view is rebuilt.
        /// </summary>
        private List<ConfigUI> config_controls = new List<ConfigUI>();
        /// <summary>
        /// Built in load_reader only when the reader reports updates or tasks, and disposed before
        /// each rebuild.
        /// </summary>
        private frmReaderMaintenance fMaintenance = null;
        /// <summary>
        /// Rows per column in an advanced tab: the sixteenth item (index 15) starts column 1,
        /// because 15 / 15 = 1 and 15 % 15 = 0.
        /// </summary>
        const int maxColItems = 15;

        public CtrlConfigureReader()
        {
            InitializeComponent();

            // Each tool button image is redrawn into a new 40×40 bitmap so all icons share one
            // size.
            Size buttonSize = new Size(40, 40);
            btnProfiles.Image = new Bitmap(btnProfiles.Image, buttonSize);
            btnDataEntry.Image = new Bitmap(btnDataEntry.Image, buttonSize);
            btnReaderClock.Image = new Bitmap(btnReaderClock.Image, buttonSize);
            btnSessionNames.Image = new Bitmap(btnSessionNames.Image, buttonSize);
            btnMaintenance.Image = new Bitmap(btnMaintenance.Image, buttonSize);
            btnLaunchConfigurator.Image = new Bitmap(btnLaunchConfigurator.Image, buttonSize);

            // Mode, save and load stay disabled until a configuration has downloaded.
            display_buttons(false);
            // A newly selected reader replaces the one shown, through Instance_ActiveDeviceChange.
            ReaderManager.Instance.ActiveDeviceChange += new EventHandler(Instance_ActiveDeviceChange);
            
        }

        private void ClearControls()
        {
            // Empties the tool-button box, the settings box and the input list, then disables the
            // buttons. It re-posts itself to the UI thread because the connection-close handler
            // may call it from another thread.
            if (InvokeRequired)
            {
                this.BeginInvoke((Action)(() => ClearControls()));
                return;
            }

            config_controls.Clear();
            groupBox1.Controls.Clear();
            grpConfigControls.Controls.Clear();
            display_buttons(false);
        }

        private void display_buttons(bool enable)
        {
            // Mode, save and load always change together. Apply is only ever switched off here;
            // ui_InputModified turns it on once an input differs.
            btnSettingMode.Enabled = enable;
            btnSave.Enabled = enable;
            btnLoad.Enabled = enable;
            if (!enable)
            {
                btnApplySettings.Enabled = false;
            }
        }

        private void Instance_ActiveDeviceChange(object sender, EventArgs e)
        {
            // The event can arrive on another thread, so it is re-posted to the UI thread. It is
            // ignored until Loaded has run.
            if (InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(Instance_ActiveDeviceChange), sender, e);
                return;
            }

            if (loaded)
            {
                load_reader();
            }
        }


        #region ITagManagerForm Members

        public void Loaded()
        {
            // Called when the screen is shown. It builds the screen for the current reader first
            // and only then sets loaded, so device changes arriving later trigger a rebuild.
            FrmMain.Instance.DisplayTagWorkspace(false, true);

            load_reader();
            loaded = true;
        }

        private void load_reader()
        {
            //reset
            config_controls.Clear();
            // Tool buttons are removed here and re-added below only for capabilities the reader
            // implements. For example, a reader without IReaderClock shows no clock button.
            groupBox1.Controls.Clear();
            grpConfigControls.Controls.Clear();
            display_buttons(false);

            reader = ReaderManager.Instance.ActiveDevice;
            // With no device or no connection, the screen stays empty and every button stays
            // disabled.
            if (reader == null || reader.Connection == null)
            {
                return;
            }

            //if the connection is closed, clear the controls
            // Removed first so that loading the same reader again doesn't stack handlers.
            reader.ConnectionClose -= reader_ConnectionClose;
            reader.ConnectionClose += reader_ConnectionClose;

            if (reader is IReaderClock) { groupBox1.Controls.Add(btnReaderClock); }
            if (reader is IReaderProfiles) { groupBox1.Controls.Add(btnProfiles); }
            if (reader is IDataEntryList) { groupBox1.Controls.Add(btnDataEntry); }
            if (reader is ISessionNames) { groupBox1.Controls.Add(btnSessionNames); }
            if (reader is IConfigurator) { groupBox1.Controls.Add(btnLaunchConfigurator); }

            if (fMaintenance != null)
            {
                // The previous reader's maintenance dialog is disposed, so a new one exists only
                // if the current reader needs it.
                fMaintenance.Dispose();
                fMaintenance = null;
            }

            try
            {
                IReaderReprogram[] updateables = reader.Updateables();
                ReaderProtocol.Task[] tasks = reader.ReaderTasks();
                // Maintenance appears when either array has at least one entry. The dialog and its
                // button are created together, so btnMaintenance_Click can rely on fMaintenance.
                if (updateables.Length > 0 || tasks.Length > 0)
                {
                    fMaintenance = new frmReaderMaintenance(reader);
                    fMaintenance.AddUpdates(updateables);
                    fMaintenance.AddTasks(tasks);
                    groupBox1.Controls.Add(btnMaintenance);
                }

                // Readers without IReaderConfig show only the tool buttons, and mode, save and
                // load stay disabled.
                if (reader is IReaderConfig)
                {
                    StartLoadReaderConfiguration();
                }
            }
            catch
            {
                // Any exception while querying the reader or starting the download leaves an empty
                // screen.
                ClearControls();
            }
        }

        private void reader_ConnectionClose(object s, ReaderConnectionChangeEventArgs e)
        {
            // A dropped connection empties the screen; ClearControls moves itself onto the UI
            // thread.
            ClearControls();
        }

        public bool Unload()
        {
            // While the download thread runs, the caller is told not to unload, so
            // download_config_complete can still find its controls. Otherwise loaded is cleared so
            // device changes stop rebuilding the screen.
            if (reader_thread != null && reader_thread.IsAlive)
            {
                return false;
            }

            loaded = false;
            return true;
        }

        #endregion

        #region reader_communication

        // start load reader configuration
        private void StartLoadReaderConfiguration()
        {
            // Old inputs are cleared first. Nothing more happens without a reader or while a
            // download is already running. Otherwise the progress box is shown and a worker thread
            // is started; its completion handler later closes the box and re-enables the buttons.
            grpConfigControls.Controls.Clear();
            if (reader == null)
            {
                return;
            }

            if (reader_thread != null && reader_thread.IsAlive)
            {
                return;
            }
            SetBusyState(true);

            display_buttons(false);
            reader_thread = new Thread(new ThreadStart(download_config_thread));
            reader_thread.Start();
        }

        // turn busy state on or off.
        private void SetBusyState(bool bBusy)
        {
            // Turning busy on creates and shows a new progress box. Turning it off closes the box
            // from the last call, so calls must come in true-then-false pairs.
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
       
        // START DOWNLOAD CONFIG
        // download config thread
        private void download_config_thread()
        {
            // Runs on reader_thread, off the UI thread. An exception from GetVariables becomes an
            // error message instead of escaping the thread, and both outcomes go to
            // download_config_complete.
            bool success = false;
            string message = null;

            // Get variable list from reader. A new list replaces the null a failed download
            // left.
            config_list = new List<ConfigVariable>();
            try
            {
                config_list.AddRange((reader as IReaderConfig).GetVariables());
                success = true;
            }
            catch (Exception e)
            {
                // Null rather than empty marks the failed download for LoadConfigAdvanced and
                // btnSave_Click.
                config_list = null;
                message = Resource_Labels.Download_configuration_failed + Environment.NewLine + e.Message;
            }

            // load the ui
            download_config_complete(success, message);
        }

        // complete download config
        private void download_config_complete(bool success, string message)
        {
            if (InvokeRequired)
            {
                // Re-posted to the UI thread with the same arguments before any control is
                // touched.
                this.BeginInvoke((Action)(() => download_config_complete(success, message)));
                return;
            }

            // The progress box is closed before any view is built or error shown.
            SetBusyState(false);
            if (success)
            {
                if(Basic)
                {
                    LoadConfigBasic();
                }
                else
                {
                    LoadConfigAdvanced();
                }
                // enable button
                if (reader != null && reader.Connection != null)
                {
                    // Buttons come back only if the reader is still connected when the download
                    // finishes.
                    display_buttons(true);
                }

            }
            else
            {
                MessageBox.Show(this, message, Resource_Labels.Config_Read_Error);
            }
            // Cleared last, so Unload and StartLoadReaderConfiguration treat the download as
            // finished only after the view exists.
            reader_thread = null;
        }
        // END DOWNLOAD CONFIG
        #endregion

        #region Localization
        private string name_to_localization_id(string name) 
        { 
            // Turns a reader-supplied name into a LangManager key; name must not be null. A
            // leading digit gets an underscore only when the name is longer than one character.
            // Spaces become underscores, and hyphens, bars, parentheses, slashes, semicolons,
            // commas and double quotes are removed. Example: "2 Tag (EID)" becomes "_2 Tag (EID)",
            // then "_2_Tag_(EID)", then "_2_Tag_EID".
            if (name.Length > 1 && Char.IsDigit(name[0])) { name = "_" + name; }

            // General code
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

        private void translate_config_variable(ConfigVariable var)
        {
            // translate the numeric options
            if (var.IsEnumerate)
            {
                // Each option is read by position and written back under its own key, so keys stay
                // the same and only the shown text changes. Options without a translation keep the
                // reader's text.
                for (int i = 0; i < var.Options.Count; i++)
                {
                    string translated_option = LangManager.GetLabel(name_to_localization_id(var.Options.ElementAt(i).Value));
                    if (translated_option != null)
                    {
                        var.Options[var.Options.ElementAt(i).Key] = translated_option;
                    }

                }
            }

            // find the translation...
            string label = LangManager.GetLabel(name_to_localization_id(var.Name));
            if ( label != null)
            {
                var.Name = label;
            }
        }

        #endregion

        #region controls
        private void LoadConfigBasic()
        {
            int ControlY;
            // The basic view asks the reader for its basic variable list on every build, instead
            // of using config_list.
            config_controls.Clear();
            Dictionary<string, GroupBox> groups = new Dictionary<string, GroupBox>();

            grpConfigControls.Text = Resource_Labels.Basic_Settings;
            grpConfigControls.Controls.Clear();

            Panel panel = new Panel();
            grpConfigControls.Controls.Add(panel);
            panel.Dock = DockStyle.Fill;

            GroupBox group = null;
            int controlX = 10;
            int maxWidth = 0;

            IList<ConfigVariable> variables;
            try
            {
                variables = (reader as IReaderConfig).GetBasicVariables();
            }
            catch
            {
                // If the reader fails to supply the list, the whole screen is cleared, not just
                // this view.
                ClearControls();
                return;
            }

            foreach (ConfigVariable variable in variables)
            {
                translate_config_variable(variable);
                ConfigUI ui = new ConfigUI(variable);
                ui.InputModified += new EventHandler(ui_InputModified);
                config_controls.Add(ui);

                // One GroupBox per distinct Group text, created the first time that group appears
                // and titled with its translation when one exists.
                if (groups.ContainsKey(variable.Group))
                {
                    group = groups[variable.Group];
                }
                else
                {
                    group = new GroupBox() { Text = variable.Group, Height = 20 };
                    string label = LangManager.GetLabel(name_to_localization_id(group.Text));
                    if (label != null)
                    {
                        group.Text = label;
                    }
                    groups.Add(variable.Group, group);
                }

                // The group's Height doubles as the next input's Y position. A new group starts at
                // 20, so its first input sits at y=20. An input 21 pixels high then raises the
                // group to 46 (20 + 21 + 5).
                ControlY = group.Height;
                ui.InputControl.Location = new Point(controlX, ControlY);
                // Invoke runs the delegate synchronously, so ControlY is already updated when it
                // is copied into group.Height below.
                this.Invoke((MethodInvoker)(() =>
                {
                    group.Controls.Add(ui.InputControl);
                    ControlY += ui.InputControl.Height + 5;
                }));
                group.Height = ControlY;

                // The widest input sets one common width for every group.
                if (ui.InputControl.Width > maxWidth)
                {
                    maxWidth = ui.InputControl.Width;
                }
            }

            // Groups are stacked from y=10 with 20 pixels between them. Each is as wide as the
            // widest input plus 20 and gets 10 extra pixels at the bottom.
            int groupY = 10;
            foreach (GroupBox box in groups.Values)
            {
                panel.Controls.Add(box);
                box.Location = new Point(10, groupY);
                box.Width = maxWidth + 20;
                box.Height += 10;
                groupY += box.Height + 20;
            }
        }

        private void LoadConfigAdvanced()
        {
            // A failed download leaves nothing to show.
            if (config_list == null) { return; }

            config_controls.Clear();
            grpConfigControls.Text = Resource_Labels.Advanced_Settings;
            grpConfigControls.Controls.Clear();

            // Anchored on all four sides so the tabs grow and shrink with the settings box. The
            // size below leaves a 50-pixel margin in each direction.
            m_tabAdvanced = new TabControl()
            {
                Location = new Point(10, 20),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            Size tabSize = new Size(grpConfigControls.Width - 50, grpConfigControls.Height - 50);
            m_tabAdvanced.Size = tabSize;
            grpConfigControls.Controls.Add(m_tabAdvanced);

            TableLayoutPanel currentTab = null;
            int itemCount = 0;
            string currentGroup = "";
            bool secondGroupMerged = false;

            // Read-only, Unknown and GsmPlan variables get no input in this view, although Save still writes them.
            foreach (ConfigVariable variable in config_list.Where(config_item => config_item.Type != ConfigVariableType.READONLY
                && config_item.Type != ConfigVariableType.Unknown && config_item.Type != ConfigVariableType.GsmPlan))
            {
                translate_config_variable(variable);
                ConfigUI ui = new ConfigUI(variable);
                ui.InputModified += new EventHandler(ui_InputModified);
                config_controls.Add(ui);

                // A new tab starts whenever Group changes from one variable to the next, so
                // variables of one group must arrive together to share a tab. Any group starting
                // with "2." gets a single tab named by GroupName("2"). After that,
                // secondGroupMerged prevents any further tab, so every later variable lands in
                // that tab.
                if (variable.Group != currentGroup && !secondGroupMerged)
                {
                    string groupName = null;
                    try
                    {
                        if (variable.Group.StartsWith("2."))
                        {
                            groupName = (reader as IReaderConfig).GroupName("2");
                            secondGroupMerged = true;
                        }
                        else
                        {
                            groupName = (reader as IReaderConfig).GroupName(variable.Group);
                        }
                    }
                    catch
                    {
                        // Without a reader the screen is cleared and building stops. Any other
                        // failure names the tab by the variable's group.
                        if (reader == null)
                        {
                            ClearControls();
                            return;
                        }
                        groupName = variable.Group;
                    }

                    string label = LangManager.GetLabel(name_to_localization_id(groupName));
                    if (label != null)
                    {
                        groupName = label;
                    }

                    TabPage tab = new TabPage(groupName);
                    // AutoScroll lets a tab whose columns overflow the page be scrolled.
                    tab.AutoScroll = true;
                    tab.BackColor = SystemColors.Control;

                    currentTab = new TableLayoutPanel();
                    currentTab.AutoSize = true;
                    currentTab.Location = new Point(0, 0);
                    // Each tab restarts its own row and column count.
                    itemCount = 0;

                    this.Invoke((MethodInvoker)(() =>
                    {
                        m_tabAdvanced.TabPages.Add(tab);
                        tab.Controls.Add(currentTab);
                    }));
                    currentGroup = variable.Group;
                }

                // Items fill 15 rows of a column before moving right. For example, item 0 goes to
                // column 0, row 0, and item 16 goes to column 1, row 1.
                int row = itemCount % maxColItems;
                int col = itemCount / maxColItems;
                itemCount++;
                this.Invoke((MethodInvoker)(() =>
                {
                    currentTab.Controls.Add(ui.InputControl, col, row);
                }));
            }

            foreach (TabPage page in m_tabAdvanced.TabPages)
            {
                if (page.Controls.Count == 0)
                {
                    m_tabAdvanced.TabPages.Remove(page);
                }
            }

            this.Invoke((MethodInvoker)(() =>
            {
                m_tabAdvanced.Visible = true;
            }));
        }

        private void ui_InputModified(object sender, EventArgs e)
        {
            // Apply is enabled while at least one input in the current view differs from its
            // stored value. Each ConfigUI raises this on every set of Modified, whether true or
            // false.
            btnApplySettings.Enabled = config_controls.Where(x => x.Modified).Count() > 0;
        }

        /// <summary>
        /// Pairs one ConfigVariable with an input control chosen by its type. Variable.Value is the
        /// baseline for every comparison; it changes only when Apply writes a new value, after
        /// which ResetModified clears the flag.
        /// </summary>
        private class ConfigUI
        {
            private bool _modified;
            public ConfigVariable Variable { get; private set; }
            public Control InputControl { get; private set; }
            public bool Modified
            {
                get { return _modified; }
                private set
                {
                    _modified = value;
                    // Raised on every assignment, even when the value is unchanged, so the Apply
                    // button is re-evaluated after each edit.
                    if (InputModified != null) { InputModified(this, new EventArgs()); }
                }
            }

            public event EventHandler InputModified = null;

            public ConfigUI(ConfigVariable var)
            {
                Variable = var;
                InputControl = GetControlByType(var);
                // No handler is attached yet, so this first assignment notifies no one.
                Modified = false;

                // The key is built from the variable's ID. Without a translation, the variable's
                // already-translated Name is shown.
                string label = LangManager.GetLabel("ConfigRS420_" + var.ID?.ToString());
                if (label == null) { label = var.Name; }
                InputControl.Text = label;
                InputControl.Name = var.ID.ToString();
            }

            public void ResetModified()
            {
                // Sets the field directly and raises no InputModified, so the caller must update
                // the Apply button itself, as m_buttApply_Click does.
                _modified = false;
                (this.InputControl as IVariableControl).Bold = false;
            }

            private Control GetControlByType(ConfigVariable var)
            {
                Control control = null;

                // The three integer widths share one range check; hex, string and masked values
                // get their own checks. Every handler compares the entry with Variable.Value.
                switch (var.Type)
                {
                    case ConfigVariableType.BOOLEAN:
                        control = new LabeledCheck();
                        (control as LabeledCheck).Value = var.Value;
                        (control as LabeledCheck).ValueChanged += cbox_CheckedChanged;
                        break;

                    case ConfigVariableType.MAN8N:
                        control = new LabeledBox();
                        (control as LabeledBox).Value = var.Value;
                        (control as LabeledBox).ValueChanged += numberBox_ValueChanged;
                        break;

                    case ConfigVariableType.MAN16N:
                        control = new LabeledBox();
                        (control as LabeledBox).Value = var.Value;
                        (control as LabeledBox).ValueChanged += numberBox_ValueChanged;
                        break;

                    case ConfigVariableType.MAN32N:
                        control = new LabeledBox();
                        (control as LabeledBox).Value = var.Value;
                        (control as LabeledBox).ValueChanged += numberBox_ValueChanged;

                        break;

                    case ConfigVariableType.MANHEX:
                        control = new LabeledBox();
                        (control as LabeledBox).Value = var.Value;
                        (control as LabeledBox).ValueChanged += byteArrBox_ValueChanged;
                        break;

                    case ConfigVariableType.MANCOMB:
                        control = new LabeledComBox();
                        // Each option is listed as "key (text)". The option whose key equals the
                        // first space-separated token of Variable.Value is selected, so the stored
                        // value must begin with an integer key.
                        foreach (KeyValuePair<int, string> pair in var.Options)
                        {
                            (control as LabeledComBox).Items.Add(pair.Key.ToString() + " (" + pair.Value + ")");
                            if (pair.Key == Int32.Parse(var.Value.Split(' ')[0]))
                            {
                                (control as LabeledComBox).SelectedIndex = (control as LabeledComBox).Items.Count - 1;
                            }
                        }
                        (control as LabeledComBox).ValueChanged += combox_SelectedIndexChanged;
                        break;

                    case ConfigVariableType.MANSTRING:
                        control = new LabeledBox();
                        (control as LabeledBox).Value = var.Value;
                        (control as LabeledBox).ValueChanged += stringBox_ValueChanged;
                        break;

                    case ConfigVariableType.MANMASKED:
                        control = new LabeledMaskBox();
                        (control as LabeledMaskBox).Value = var.Value;
                        (control as LabeledMaskBox).ValueChanged += maskedBox_ValueChanged;
                        break;
                }

                control.BackColor = SystemColors.Control;
                return control;
            }

            private void cbox_CheckedChanged(object sender, EventArgs e)
            {
                LabeledCheck cb = (LabeledCheck)InputControl;
                // Bold and Modified both follow whether the check's value differs from the stored
                // one.
                cb.Bold = Modified = cb.Value != Variable.Value;
            }

            private void numberBox_ValueChanged(object sender, EventArgs e)
            {
                LabeledBox box = (LabeledBox)InputControl;
                box.Error = false;
                box.Bold = false;

                // State is reset first, so an invalid entry always ends unmodified and not bold.
                Modified = false; 
                
                int val;
                // The entry must parse as Int32 and lie within Min..Max inclusive. With Min 0 and
                // Max 255, "300" is an error, while "12" against a stored "10" is bold and
                // modified.
                if (!Int32.TryParse(box.Value, out val) || val < Variable.Min || val > Variable.Max)
                {
                    box.Error = true;
                    return;
                }

                if (val != Int32.Parse(Variable.Value))
                {
                    box.Bold = true;
                    Modified = true;
                }
            }

            private void byteArrBox_ValueChanged(object sender, EventArgs e)
            {
                LabeledBox box = (LabeledBox)InputControl;
                box.Bold = false;
                box.Error = false;
                Modified = false;

                if (!isHex(box.Value))
                {
                    box.Error = true;
                    return;
                }

                // Min and Max count bytes of two hex digits each, so Min 2 and Max 4 accept 4 to 8
                // characters. The later comparison is case-sensitive, so "ab" differs from a
                // stored "AB".
                if (box.Value.Length < Variable.Min*2 || box.Value.Length > Variable.Max*2)
                {
                    box.Error = true;
                    return;
                }

                if (box.Value != Variable.Value)
                {
                    box.Bold = true;
                    Modified = true;
                }
            }

            private void combox_SelectedIndexChanged(object sender, EventArgs e)
            {
                LabeledComBox box = (LabeledComBox)sender;
                box.Bold = false;
                box.Error = false;
                Modified = false;

                // Valid only if the text exactly matches one of the listed "key (text)" items. The
                // comparison with the stored value ignores surrounding whitespace.
                if (!box.Items.Contains(box.Value))
                {
                    box.Error = true;
                    return;
                }

                if (box.Value.Trim() != Variable.Value.Trim())
                {
                    box.Bold = true;
                    Modified = true;
                }
            }

            private void stringBox_ValueChanged(object sender, EventArgs e)
            {
                LabeledBox box = (LabeledBox)sender;
                box.Bold = false;
                box.Error = false;
                Modified = false;

                // Here Min and Max bound the number of characters.
                if (box.Value.Length < Variable.Min || box.Value.Length > Variable.Max)
                {
                    box.Error = true;
                    return;
                }

                if (box.Value != Variable.Value)
                {
                    box.Bold = true;
                    Modified = true;
                }
            }

            private void maskedBox_ValueChanged(object sender, EventArgs e)
            {
                LabeledMaskBox box = (LabeledMaskBox)sender;
                box.Bold = false;
                box.Error = false;
                Modified = false;

                // Colons and surrounding spaces are removed before checking, so "0A:1B" counts as
                // four hex digits, or two bytes.
                string val = box.Value.Replace(":", "").Trim();

                if (!isHex(val))
                {
                    box.Error = true;
                    return;
                }

                if (val.Length < Variable.Min*2 || val.Length > Variable.Max*2)
                {
                    box.Error = true;
                    return;
                }

                if (val != Variable.Value)
                {
                    box.Bold = true;
                    Modified = true;
                }
            }

            private bool isHex(string hex)
            {
                // Accepts digits and a–f in either case. An empty string counts as hex, so only
                // the length check can reject it.
                foreach (char c in hex)
                {
                    if ((c < '0' || c > '9') && (c < 'a' || c > 'f') && (c < 'A' || c > 'F'))
                    {
                        return false;
                    }
                }
                return true;
            }

            public void ModifyValue(string value)
            {
                (this.InputControl as IVariableControl).Value = value;
            }
        }
        #endregion

        #region UI func
        private void m_buttChange_Click(object sender, EventArgs e)
        {
            // Apply being enabled means edits are pending. Yes disables Apply; No leaves it
            // enabled. Either way, a switch rebuilds the inputs from stored values.
            if (btnApplySettings.Enabled)
            {
                //it's dirty!
                if(MessageBox.Show(Resource_Labels.ConfigRS420_m_dirty, Resource_Labels.ConfigRS420_m_general, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    btnApplySettings.Enabled = false;
                }                
            }
            else
            {
                btnApplySettings.Enabled = false;
            }

            if (Basic)
            {
                // Moving to the advanced view needs a second confirmation. Going back to basic
                // does not, and it queries the reader's basic list again.
                if (MessageBox.Show(Resource_Labels.Config_advanced_warning, Resource_Labels.ConfigRS420_m_Advanced, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    btnSettingMode.Text = Resource_Labels.ConfigRS420_m_Basic;
                    Basic = false;
                    LoadConfigAdvanced();
                }
            }
            else
            {
                btnSettingMode.Text = Resource_Labels.ConfigRS420_m_Advanced;
                Basic = true;
                LoadConfigBasic();
            }
        }
        private void m_buttApply_Click(object sender, EventArgs e)
        {
            // Collects every input whose value differs from the stored one, ignoring surrounding
            // whitespace. One confirmation lists each change as "label = value". Each change is
            // then copied into Variable.Value and sent with SetVariable, and only writes the
            // reader accepts reset their input.
            StringBuilder msg = new StringBuilder();
            int success = 0;
            string label = null;

            Dictionary<ConfigUI, string> dict = new Dictionary<ConfigUI, string>();

            msg.Append(Resource_Labels.ConfigRS420_m_buttSaveConfig + Environment.NewLine + Environment.NewLine);


            foreach (ConfigUI ui in config_controls)
            {
                // Variables with ID 0 are never written.
                if ((int)ui.Variable.ID == 0) { continue; }

                string value = ((IVariableControl)ui.InputControl).Value;

                if (((IVariableControl)ui.InputControl).Error)
                {
                    // Each input in error shows its own message and is left out of the write.
                    MessageBox.Show(Resource_Labels.ctrlConfigureReader_There_is_an_error_at + ui.Variable.Name + ".\r\n" + Resource_Labels.ctrlConfigureReader_Fix_errors_msg, Resource_Labels.Errors, MessageBoxButtons.OK);
                    continue;
                }

                if (value.Trim() == ui.Variable.Value.Trim())
                {
                    continue;
                }

                label = LangManager.GetLabel("ConfigRS420_" + ui.Variable.ID.ToString());
                if (label == null)
                {
                    label = ui.Variable.Name;
                }
                dict.Add(ui, value);
                msg.Append(label + " = " + value + Environment.NewLine);
            }

            // The confirmation is shown even when nothing changed, with only the header text.
            if (MessageBox.Show(this, msg.ToString(), Resource_Labels.ConfigRS420_m_general, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                foreach (KeyValuePair<ConfigUI, string> pair in dict)
                {
                    string previous = pair.Key.Variable.Value;
                    pair.Key.Variable.Value = pair.Value;
                    if ((reader as IReaderConfig).SetVariable(pair.Key.Variable))
                    {
                        pair.Key.ResetModified();
                        success++;
                    }
                    else
                        pair.Key.Variable.Value = previous;
                }

                if (success > 0)
                {
                    MessageBox.Show(this, Resource_Labels.ConfigRS420_m_update, Resource_Labels.ConfigRS420_m_general, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Apply is disabled only when at least one write succeeded.
                    btnApplySettings.Enabled = false;
                }
            }
        }

        private void m_buttDateTime_Click_1(object sender, EventArgs e)
        {
            //m_buttDateTime_Click event method
            try
            {
                // Any exception while opening or using the clock dialog clears the screen.
                using (frmClockRS420 frmClock = new frmClockRS420((IReaderClock)reader))
                    frmClock.ShowDialog();
            }
            catch 
            {
                ClearControls();
            }
        }

        private void m_ButtProfile_Click(object sender, EventArgs e)
        {
            //m_buttProfiles_Click event method
            if (reader is IReaderProfiles)
            {
                using (frmProfiles frmProf = new frmProfiles((IReaderProfiles)reader))
                    frmProf.ShowDialog();
            }

        }

        private void btnDataEntry_Click(object sender, EventArgs e)
        {
            // The dialog is disposed as soon as it closes.
            using (frmDataEntry frm = new frmDataEntry(reader as IDataEntryList))
            {
                frm.ShowDialog();
            }
        }

        private void btnSessionNames_Click(object sender, EventArgs e)
        {
            using (frmCustomSessionNames frm = new frmCustomSessionNames(reader as ISessionNames))
            {
                frm.ShowDialog();
            }
        }

        private void btnMaintenance_Click(object sender, EventArgs e)
        {
            // Shown modally and reused on later clicks; it is disposed only when load_reader
            // rebuilds the screen.
            fMaintenance.ShowDialog();
        }

        private void btnLaunchConfigurator_Click(object sender, EventArgs e)
        {
            if(reader is IConfigurator)
            {
                (reader as IConfigurator).start_configurator();
                //after launching the configurator, the connection is closed
                ReaderManager.Instance.ReconnectLastConnection();
            }

        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Writes a text file. The first line is the device ID with trailing spaces removed,
            // the second is the software version, and then comes one Serialise line per variable
            // in config_list, read-only ones included. Values come from config_list, not from
            // unapplied edits in the inputs.
            if (config_list == null) { return; }
            if (reader == null) { ClearControls(); return; }

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Config file|*.arconfig";

                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    using (StreamWriter sw = new StreamWriter(dialog.FileName))
                    {
                        string deviceId = reader.DeviceID.TrimEnd();

                        sw.WriteLine(deviceId);
                        sw.WriteLine(reader.SoftwareVersion);
                        foreach (ConfigVariable var in config_list)
                        {
                            sw.WriteLine((reader as IReaderConfig).Serialise(var));
                        }
                    }
                }

            }
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            // Reads the format btnSave_Click writes and only places values into inputs; nothing
            // reaches the reader until Apply.
            if (reader == null)
            {
                ClearControls();
                return;
            }
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Config file|*.arconfig";

                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    using (StreamReader sr = new StreamReader(dialog.FileName))
                    {
                        var storedModelName = sr.ReadLine();
                        var storedSoftwareVersion = sr.ReadLine();

                        // A differing software version only warns. The first line is read but
                        // never checked, and a file with a single line skips the check because the
                        // second ReadLine returns null.
                        if (storedSoftwareVersion != null && storedSoftwareVersion.TrimEnd() != reader.SoftwareVersion.TrimEnd())
                        {
                            string msg = string.Format(Resource_Labels.ctrlConfigureReader_btnLoad_WarningMsgP1 + "\n\n" +
                            Resource_Labels.File_Version + " = \"" + storedSoftwareVersion.TrimEnd() + "\""
                            + "\n" +
                            Resource_Labels.Reader_Version + " = \"" + reader.SoftwareVersion.TrimEnd() + "\"");

                            MessageBox.Show(this, msg, Resource_Labels.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                        string line = null;

                        while ((line = sr.ReadLine()) != null)
                        {
                            try
                            {
                                ConfigVariable var_in = (reader as IReaderConfig).Deserialise(line);

                                // Matched by ID text. Lines whose variable has no input in the
                                // current view are ignored.
                                ConfigUI[] ctrl = config_controls.Where(x => x.Variable.ID.ToString() == var_in.ID.ToString()).ToArray();

                                // Only a single match is filled; zero or several matches are
                                // skipped.
                                if (ctrl.Length == 1)
                                {
                                    ctrl[0].ModifyValue(var_in.Value);
                                }                                
                            }
                            catch (FormatException)
                            {
                                // Only FormatException is caught here. Yes moves on to the next
                                // line, while No stops loading and keeps the values placed so far.
                                string msg1 = Resource_Labels.ctrlConfigureReader_btnLoad_Click_msg + line + Resource_Labels.ctrlConfigureReader_btnLoad_Click_msg2;

                                if (MessageBox.Show(this, msg1, Resource_Labels.Error, MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1) == DialogResult.No)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }


        #endregion
    }
}
