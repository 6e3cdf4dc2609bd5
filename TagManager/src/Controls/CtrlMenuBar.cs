/*
 * The main window's left menu: one button per page, stacked under three headings in the order of
 * the older button bar (external database, tag management, tools). A click raises
 * MenuItemSelected; SetSelectedMenuItem only moves the highlight, so the host can call it while
 * handling that event. UpdateMenus re-reads which items apply: the external-database items only
 * while a database is selected (headed by its Name, the transaction item showing its Icon), and
 * the preset formats only while the active reader implements IReaderConfig. Texts are read again
 * on every UpdateMenus, so a language change shows on the next call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GarlaFen;
using TagManager.ExternalDB;

namespace TagManager.Controls
{
    public class CtrlMenuBar : UserControl
    {
        /// <summary>
        /// The numbers are stored in Settings.MenuLastOpen, so they must not change: Reader is 3.
        /// </summary>
        public enum MenuItem
        {
            NlisTransaction = 0,
            History = 1,
            Settings = 2,
            Reader = 3,
            Database = 4,
            Files = 5,
            ReaderConfig = 6,
            Sort = 7,
            VirtualKeyboard = 8,
            Predefined = 9,
            Options = 10,
            NaitTransactions = 11
        }

        public event EventHandler<MenuItem> MenuItemSelected;

        private FlowLayoutPanel panel;
        private Label lblDatabase;
        private Label lblTags;
        private Label lblTools;
        private Dictionary<MenuItem, Button> buttons = new Dictionary<MenuItem, Button>();

        public CtrlMenuBar()
        {
            panel = new FlowLayoutPanel()
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true
            };
            Controls.Add(panel);

            lblDatabase = add_heading();
            add_item(MenuItem.NlisTransaction);
            add_item(MenuItem.NaitTransactions);
            add_item(MenuItem.History);
            add_item(MenuItem.Settings);
            lblTags = add_heading();
            add_item(MenuItem.Reader);
            add_item(MenuItem.Database);
            add_item(MenuItem.Files);
            lblTools = add_heading();
            add_item(MenuItem.ReaderConfig);
            add_item(MenuItem.Sort);
            add_item(MenuItem.VirtualKeyboard);
            add_item(MenuItem.Predefined);
            add_item(MenuItem.Options);

            // Buttons follow the menu's width, which the host sets through its layout.
            panel.Resize += (s, e) => fit_width();
        }

        /// <summary>
        /// The items are first set when the bar is shown, after the host's start-up (including a
        /// first-run region choice) is done.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            UpdateMenus();
        }

        private Label add_heading()
        {
            Label l = new Label()
            {
                AutoSize = false,
                Height = 24,
                TextAlign = ContentAlignment.BottomLeft,
                Font = new Font(Font, FontStyle.Bold)
            };
            panel.Controls.Add(l);
            return l;
        }

        private void add_item(MenuItem item)
        {
            Button b = new Button()
            {
                Name = item.ToString(),
                Height = 36,
                TextAlign = ContentAlignment.MiddleLeft,
                ImageAlign = ContentAlignment.MiddleRight,
                FlatStyle = FlatStyle.Flat,
                UseVisualStyleBackColor = false
            };
            b.FlatAppearance.BorderSize = 0;
            b.Click += (s, e) =>
            {
                if (MenuItemSelected != null)
                    MenuItemSelected(this, item);
            };
            buttons.Add(item, b);
            panel.Controls.Add(b);
        }

        private void fit_width()
        {
            int width = panel.ClientSize.Width - 6;
            if (width <= 0) return;
            foreach (Control c in panel.Controls)
                c.Width = width;
        }

        /// <summary>
        /// Highlights the item without raising MenuItemSelected.
        /// </summary>
        public void SetSelectedMenuItem(MenuItem item)
        {
            foreach (KeyValuePair<MenuItem, Button> kvp in buttons)
            {
                bool on = kvp.Key == item;
                kvp.Value.BackColor = on ? SystemColors.Highlight : BackColor;
                kvp.Value.ForeColor = on ? SystemColors.HighlightText : ForeColor;
            }
        }

        /// <summary>
        /// Re-reads the texts and shows only the items that apply to the current database and
        /// reader.
        /// </summary>
        public void UpdateMenus()
        {
            IExternalDatabase database = ExternalDatabaseManager.Instance.CurrentDatabase;

            lblDatabase.Visible = database != null;
            buttons[MenuItem.NlisTransaction].Visible = database is NLIS;
            buttons[MenuItem.NaitTransactions].Visible = database is NAIT;
            buttons[MenuItem.History].Visible = database != null;
            buttons[MenuItem.Settings].Visible = database != null;
            if (database != null)
            {
                lblDatabase.Text = database.Name;
                buttons[MenuItem.NlisTransaction].Text = database.Name;
                buttons[MenuItem.NaitTransactions].Text = database.Name;
                buttons[MenuItem.NlisTransaction].Image = scaled(database.Icon);
                buttons[MenuItem.NaitTransactions].Image = scaled(database.Icon);
            }
            buttons[MenuItem.History].Text = Resource_Labels.History;
            buttons[MenuItem.Settings].Text = "Settings";

            lblTags.Text = Resource_Labels.Tag_Manager;
            buttons[MenuItem.Reader].Text = Resource_Labels.Reader_Memory;
            buttons[MenuItem.Database].Text = Resource_Labels.Filing_Cabinet;
            buttons[MenuItem.Files].Text = Resource_Labels.File_Storage;

            lblTools.Text = "Tools";
            buttons[MenuItem.ReaderConfig].Text = Resource_Labels.Reader_Configuration;
            buttons[MenuItem.Sort].Text = Resource_Labels.Sort_Mode;
            buttons[MenuItem.VirtualKeyboard].Text = Properties.Resources.Virtual_Keyboard;
            buttons[MenuItem.Predefined].Text = Resource_Labels.Predefined_Settings;
            buttons[MenuItem.Predefined].Visible = ReaderManager.Instance.ActiveDevice is IReaderConfig;
            buttons[MenuItem.Options].Text = Resource_Labels.System_Settings;
        }

        private static Image scaled(Image icon)
        {
            return icon == null ? null : new Bitmap(icon, 28, 28);
        }
    }
}
