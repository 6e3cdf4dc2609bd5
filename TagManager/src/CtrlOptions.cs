/*
 * The options page: edits the user settings that the program reads and no other screen writes.
 * Each control writes its setting as soon as it changes, so a change takes effect at once (the
 * grid columns follow Settings.PropertyChanged); Unload saves the settings file. A language change
 * goes through LangManager and raises LangaugeChanged; a region change reselects the external
 * database and raises DatabaseChanged. The proxy password is stored as Program.LoadProxySettings
 * reads it: Base64 of the text protected for the current user.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using GarlaFen;
using TagManager.ExternalDB;
using Settings = TagManager.Properties.Settings;

namespace TagManager
{
    /// <summary>
    /// Loaded and Unload are the only ITagManagerForm members: Loaded calls
    /// DisplayTagWorkspace(false) and refills the controls from the settings, and Unload writes the
    /// settings file and returns true on every call.
    /// </summary>
    public class CtrlOptions : UserControl, ITagManagerForm
    {
        /// <summary>
        /// Raised only after the user picks a language and LangManager.SetLang has run, never while
        /// load_settings is filling the combo.
        /// </summary>
        public event EventHandler LangaugeChanged;
        /// <summary>
        /// Raised after the region setting is written and ReselectDatabase has run, so listeners
        /// already see the new database.
        /// </summary>
        public event EventHandler DatabaseChanged;

        /// <summary>
        /// Language codes in the order of the language combo items.
        /// </summary>
        private static readonly string[] languages = { "EN", "FR", "ES", "PT" };

        private TableLayoutPanel table;
        private ComboBox cmbLanguage;
        private ComboBox cmbRegion;
        private ComboBox cmbUpdate;
        private ComboBox cmbTagFormat;
        private ComboBox cmbDuplicates;
        private CheckBox chkFirstSearch;
        private CheckBox chkHeaders;
        private CheckBox chkSyncClock;
        private CheckBox chkLookupColumn;
        private CheckBox chkFdxHdxColumn;
        private CheckBox chkProxy;
        private TextBox txtProxyAddress;
        private NumericUpDown numProxyPort;
        private TextBox txtProxyUsername;
        private TextBox txtProxyPassword;

        /// <summary>
        /// Set while the controls are filled from the settings, so the change handlers write
        /// nothing back.
        /// </summary>
        private bool loading = false;

        public CtrlOptions()
        {
            // The label column is fixed at 220 pixels and the value column takes the rest; add_row
            // appends one row per call, so the controls appear in the order they are created
            // below.
            table = new TableLayoutPanel() { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2 };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            Controls.Add(table);
            AutoScroll = true;

            cmbLanguage = add_combo("cmbLanguage", Resource_Labels.Language, Resource_Labels.English, Resource_Labels.French, Resource_Labels.Spanish, Resource_Labels.Portuguese);
            cmbRegion = add_combo("cmbRegion", Resource_Labels.Region, Resource_Labels.Update_Region_Global, Resource_Labels.Update_Region_Uruguay,
                Resource_Labels.Update_Region_USA, Resource_Labels.Update_Region_Australia, Resource_Labels.Update_Region_NewZealand);
            cmbUpdate = add_combo("cmbUpdate", Resource_Labels.Update_General, Resource_Labels.Update_Freq_Never, Resource_Labels.Update_Freq_Weekly,
                Resource_Labels.Update_Freq_Monthly, Resource_Labels.Update_Freq_Always);
            chkFirstSearch = add_check("chkFirstSearch", "Search for a reader at start-up");
            chkHeaders = add_check("chkHeaders", Resource_Labels.AppConfig_Headers);
            chkSyncClock = add_check("chkSyncClock", "Set the reader clock on connection");
            cmbTagFormat = add_combo("cmbTagFormat", Resource_Labels.RFID_number, "15 " + Resource_Labels.digit, "16 " + Resource_Labels.digit,
                "27 " + Resource_Labels.digit, Resource_Labels.Hexadecimal);
            chkLookupColumn = add_check("chkLookupColumn", Resource_Labels.Column_Lookup);
            chkFdxHdxColumn = add_check("chkFdxHdxColumn", "HDX/FDX");
            cmbDuplicates = add_combo("cmbDuplicates", Resource_Labels.Duplicate_Tags, Resource_Labels.Tag_DuplicatesAllow, Resource_Labels.Tag_DuplicatesRemove);
            chkProxy = add_check("chkProxy", "Proxy");
            txtProxyAddress = add_text("txtProxyAddress", "Proxy address");
            // The range matches TCP port numbers, and load_settings clamps the stored port into it
            // because NumericUpDown rejects a Value outside Minimum and Maximum.
            numProxyPort = new NumericUpDown() { Name = "numProxyPort", Minimum = 0, Maximum = 65535 };
            add_row("Proxy port", numProxyPort);
            txtProxyUsername = add_text("txtProxyUsername", "Proxy username");
            txtProxyPassword = add_text("txtProxyPassword", Resource_Labels.password);
            txtProxyPassword.UseSystemPasswordChar = true;

            // This runs before any handler is attached, so this first fill cannot write settings;
            // later refills from Loaded depend on the loading flag instead.
            load_settings();

            cmbLanguage.SelectedIndexChanged += cmbLanguage_SelectedIndexChanged;
            cmbRegion.SelectedIndexChanged += cmbRegion_SelectedIndexChanged;
            // Combo indexes are cast straight to enum values, so the items added above must keep
            // the order of the Update_freq, RfidDisplayFormat and Region_code values; for example,
            // the third update item (index 2) stores (Update_freq)2.
            cmbUpdate.SelectedIndexChanged += (s, e) => { if (!loading) Settings.Default.Application_Update = (Update_freq)cmbUpdate.SelectedIndex; };
            cmbTagFormat.SelectedIndexChanged += (s, e) => { if (!loading) Settings.Default.Tag_Display_Format = (RfidDisplayFormat)cmbTagFormat.SelectedIndex; };
            // Index 1 is the remove item, so only that choice turns duplicate detection on; index
            // 0 stores false.
            cmbDuplicates.SelectedIndexChanged += (s, e) => { if (!loading) Settings.Default.Detect_Duplicate_Tags = cmbDuplicates.SelectedIndex == 1; };
            chkFirstSearch.CheckedChanged += (s, e) => { if (!loading) Settings.Default.First_Search = chkFirstSearch.Checked; };
            chkHeaders.CheckedChanged += (s, e) => { if (!loading) Settings.Default.APP_headers = chkHeaders.Checked; };
            chkSyncClock.CheckedChanged += (s, e) => { if (!loading) Settings.Default.APP_sync_clock = chkSyncClock.Checked; };
            chkLookupColumn.CheckedChanged += (s, e) => { if (!loading) Settings.Default.Display_AnimalKey_Column = chkLookupColumn.Checked; };
            chkFdxHdxColumn.CheckedChanged += (s, e) => { if (!loading) Settings.Default.show_fdxHdx_column = chkFdxHdxColumn.Checked; };
            // All five proxy controls share one handler, which rewrites every proxy setting on
            // each keystroke or click and applies them at once.
            chkProxy.CheckedChanged += proxy_changed;
            txtProxyAddress.TextChanged += proxy_changed;
            numProxyPort.ValueChanged += proxy_changed;
            txtProxyUsername.TextChanged += proxy_changed;
            txtProxyPassword.TextChanged += proxy_changed;
        }

        private void add_row(string text, Control c)
        {
            // RowCount++ yields the old count, so the new row index is the count before adding;
            // the first call uses row 0 and leaves RowCount at 1.
            int row = table.RowCount++;
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.Controls.Add(new Label() { Text = text, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            c.Anchor = AnchorStyles.Left;
            // Every value control gets the same 250-pixel width, whatever its kind.
            c.Width = 250;
            table.Controls.Add(c, 1, row);
        }

        private ComboBox add_combo(string name, string text, params string[] items)
        {
            // DropDownList stops typed text, so the user can only choose one of the listed items.
            ComboBox c = new ComboBox() { Name = name, DropDownStyle = ComboBoxStyle.DropDownList };
            c.Items.AddRange(items);
            add_row(text, c);
            return c;
        }

        private CheckBox add_check(string name, string text)
        {
            CheckBox c = new CheckBox() { Name = name };
            add_row(text, c);
            return c;
        }

        private TextBox add_text(string name, string text)
        {
            TextBox c = new TextBox() { Name = name };
            add_row(text, c);
            return c;
        }

        private void load_settings()
        {
            // Each assignment below fires its control's change event, and every handler checks
            // this flag and writes nothing while it is set.
            loading = true;
            // An unknown code gives IndexOf -1, which Math.Max turns into 0, the first item; for
            // example, "de" becomes "DE", is not found, and English is selected.
            cmbLanguage.SelectedIndex = Math.Max(0, Array.IndexOf(languages, Settings.Default.Application_Lang_Short.ToUpper()));
            cmbRegion.SelectedIndex = (int)Settings.Default.Application_Region;
            cmbUpdate.SelectedIndex = (int)Settings.Default.Application_Update;
            cmbTagFormat.SelectedIndex = (int)Settings.Default.Tag_Display_Format;
            cmbDuplicates.SelectedIndex = Settings.Default.Detect_Duplicate_Tags ? 1 : 0;
            chkFirstSearch.Checked = Settings.Default.First_Search;
            chkHeaders.Checked = Settings.Default.APP_headers;
            chkSyncClock.Checked = Settings.Default.APP_sync_clock;
            chkLookupColumn.Checked = Settings.Default.Display_AnimalKey_Column;
            chkFdxHdxColumn.Checked = Settings.Default.show_fdxHdx_column;
            chkProxy.Checked = Settings.Default.ProxyEnable;
            txtProxyAddress.Text = Settings.Default.ProxyAddress;
            // For example, a stored port of 70000 is shown as 65535 and one of -1 as 0; the next
            // proxy edit writes the shown value back.
            numProxyPort.Value = Math.Min(Math.Max(Settings.Default.ProxyPort, 0), 65535);
            txtProxyUsername.Text = Settings.Default.ProxyUsername;
            // The stored password is never shown; the box stays empty until a new one is typed.
            txtProxyPassword.Text = "";
            // Cleared only after every control holds its stored value, so only later user edits
            // reach the settings.
            loading = false;
        }

        private void cmbLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (loading) return;
            // The combo index picks the code from languages, so the items must stay in that
            // array's order; no Settings property is written here.
            LangManager.SetLang(languages[cmbLanguage.SelectedIndex]);
            if (LangaugeChanged != null)
                LangaugeChanged(this, new EventArgs());
        }

        private void cmbRegion_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (loading) return;
            // Unlike the other settings, a region change is followed by ReselectDatabase, so the
            // database is switched before DatabaseChanged fires.
            Settings.Default.Application_Region = (Region_code)cmbRegion.SelectedIndex;
            ExternalDatabaseManager.Instance.ReselectDatabase();
            if (DatabaseChanged != null)
                DatabaseChanged(this, new EventArgs());
        }

        /// <summary>
        /// Writes every proxy field and applies the proxy to the program's web requests.
        /// </summary>
        private void proxy_changed(object sender, EventArgs e)
        {
            // Every proxy field is written before LoadProxySettings is called, so that call sees
            // one consistent set.
            if (loading) return;
            Settings.Default.ProxyEnable = chkProxy.Checked;
            Settings.Default.ProxyAddress = txtProxyAddress.Text;
            Settings.Default.ProxyPort = (int)numProxyPort.Value;
            Settings.Default.ProxyUsername = txtProxyUsername.Text;
            // A password not yet stored is stored too (even empty), so LoadProxySettings can
            // always read one back.
            if (sender == txtProxyPassword || string.IsNullOrEmpty(Settings.Default.ProxyPassword))
            {
                // The password is protected only when its own box changed or none is stored yet,
                // so editing the address while a password is stored leaves that password untouched
                // instead of replacing it with the empty box; CurrentUser scope ties the protected
                // bytes to the current Windows user.
                byte[] encrypted = ProtectedData.Protect(Encoding.UTF8.GetBytes(txtProxyPassword.Text), null, DataProtectionScope.CurrentUser);
                Settings.Default.ProxyPassword = Convert.ToBase64String(encrypted);
            }
            // Applies the values just written on every change, without waiting for Unload to save
            // the file.
            Program.LoadProxySettings();
        }

        #region ITagManagerForm Members

        public void Loaded()
        {
            // The filing cabinet page passes true here; this page passes false.
            FrmMain.Instance.DisplayTagWorkspace(false);
            // Refilled each time the page is shown, so settings changed since construction appear
            // and the password box is emptied again.
            load_settings();
        }

        public bool Unload()
        {
            // Every change is already in Settings.Default; this call is what writes them to the
            // settings file, and returning true never stops the page from closing.
            Settings.Default.Save();
            return true;
        }

        #endregion
    }
}
