/*
 * Shows the active reader's predefined configuration formats in four group boxes, one per format
 * group, and applies the chosen format on a worker thread. Loaded takes the active device only if
 * it implements IReaderConfig, then rebuilds the panel from the formats that GetAvailableFormats
 * returns. Each group box holds a list, an image, a description label and an Apply button.
 * Selecting a list entry fills the description, and Apply starts a thread that calls ApplyFormat
 * and hands the result back to the UI thread. The shared configFormats array maps list entries
 * back to format objects by name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarlaFen;
using System.Threading;


namespace TagManager
{
    public class CtrlPredefined : UserControl, ITagManagerForm
    {
        public CtrlPredefined()
        {
            InitializeComponent();
        }

        #region Local Data Items
        private GarlaFen.IReaderConfig reader;
        private ConfigIdCodeFormat[] configFormats = null;
        private MsgBoxProgress msgProgressBox = null;
        private bool isBusyState = false;
        /// <summary>
        /// The position in this array is the group index: a format whose group is 0 to 3 is listed
        /// under the caption at that position.
        /// </summary>
        private string[] gb_names = new string[] { Resource_Labels.Factory_Defaults,Resource_Labels.ID_code_formats, Resource_Labels.Bluetooth_Settings, Resource_Labels.Region_Specific };
        

        #endregion

        #region Events

        public void Loaded()
        {
            // Any other device leaves reader null, so LoadPredefinedSettings clears the panel and
            // builds nothing.
            if (ReaderManager.Instance.ActiveDevice is GarlaFen.IReaderConfig)
                reader = (GarlaFen.IReaderConfig)ReaderManager.Instance.ActiveDevice;
            else
                reader = null;

            FrmMain.Instance.DisplayTagWorkspace(false, true);
            LoadPredefinedSettings();
         
        }
        /// <summary>
        /// Returns true in every case, so this control never blocks being unloaded, even while an
        /// apply thread is running.
        /// </summary>
        public bool Unload()
        {
            return true;
        }

        #endregion

        #region Methods
        private void LoadPredefinedSettings()
        {
            // Disposing a child removes it from the panel's Controls, so index 0 keeps moving to
            // the next child until the collection is empty.
            while (this.m_PanelPredefined.Controls.Count > 0)
                this.m_PanelPredefined.Controls[0].Dispose();
            // The check comes after clearing so that groups built for a previous reader do not
            // remain when there is no reader.
            if (reader == null) return;
            configFormats = reader.GetAvailableFormats();
            DisplayPredefinedTypes();
        }

        /// <summary>
        /// Display the types of Predefined Configurations 
        /// </summary>
        private void DisplayPredefinedTypes()
        {
            // The group boxes are 110 high and placed 120 apart, at y = 0, 120, 240 and 360.
            int list_height = 90;             
            int y_space = 120;            
            int currPosY = 0;
            ListBox listBox;
            GroupBox gb;
            PictureBox pb=null;
            Label desc;
            Button btnLoad;


            for (int i = 0; i < gb_names.Length; i++)
            {
                gb = new GroupBox();
                gb.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                gb.Location = new Point(0, currPosY);
                gb.Height = 110;
                gb.Width = 800;
                gb.Name = "gb" + i;
                gb.Text = gb_names[i];


                listBox = new ListBox();
                listBox.Height = list_height;
                listBox.Width = 200;
                listBox.Location = new Point(60, 20);
                // The list takes its group box's name, for example "gb2", so that
                // dynamicLoad_Click can find it with pp.Controls[pp.Name].
                listBox.Name = gb.Name;
                foreach (var item in configFormats)
                {
                    // A format whose group is outside 0 to 3 appears in no list.
                    if (item.group == i)
                        listBox.Items.Add(item.name);
                }

                listBox.SelectedValueChanged += new EventHandler(dynamicList_Select);
                gb.Controls.Add(listBox);

                pb = new PictureBox();
                pb.Location = new Point(5, 20);
                pb.Height = 50;
                pb.Width = 50;
                if (i == 0)
                    pb.Image = TagManager.Properties.Resources.Full;
                else if (i == 1)
                    pb.Image = TagManager.Properties.Resources.EID;
                else if (i == 2)
                    pb.Image = TagManager.Properties.Resources.bluetooth1;
                else if (i == 3)
                    pb.Image = TagManager.Properties.Resources.Region;

                gb.Controls.Add(pb);


                desc = new Label();
                desc.Location = new Point(280, 15);
                desc.Width = 350;
                desc.Height = list_height;
                // Every group has a label keyed "DESC", and dynamicList_Select looks it up in the
                // selected list's own group box.
                desc.Name = "DESC";
                desc.TextAlign = ContentAlignment.MiddleLeft;
                gb.Controls.Add(desc);

                btnLoad = new Button();
                btnLoad.Text = Resource_Labels.Apply;
                btnLoad.Location = new Point(720, 82);
                btnLoad.Click += new EventHandler(dynamicLoad_Click);
                gb.Controls.Add(btnLoad);

                this.m_PanelPredefined.Controls.Add(gb);
                currPosY += y_space;
            }
        }


        /// <summary>
        /// Handles the selection Index change event, displays the description 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dynamicList_Select(Object sender, EventArgs e)
        {
            ListBox list = (ListBox)sender;
            // When the selection is cleared, the previous description stays visible.
            if (list.SelectedIndex == -1)
                return;

            Label desc;
            GroupBox pp = (GroupBox)list.Parent;
            desc = (Label)pp.Controls["DESC"];

            foreach (ConfigIdCodeFormat format in configFormats)
            {
                // Formats are matched by display name, so if two formats share a name, the first
                // one in configFormats wins. The description is replaced, and any example is
                // appended after a blank line.
                if (format.name == list.SelectedItem.ToString())
                {
                    desc.Text = format.description_en;

                    if (!String.IsNullOrEmpty(format.example))
                        desc.Text += "\r\n\n" + Resource_Labels.Eg + " : " + format.example;

                    break;
                }
            }
        }

        /// <summary>
        /// Loads the selected configuration type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dynamicLoad_Click(Object sender, EventArgs e)
        {
            Button loadbtn = (Button)sender;

            GroupBox pp = (GroupBox)loadbtn.Parent;

            // The button and the list share a parent, and the list carries that parent's name.
            ListBox list = (ListBox)pp.Controls[pp.Name];

            if (list.SelectedIndex == -1)
                return;

            foreach (ConfigIdCodeFormat format in configFormats)
            {
                // For a single-selection ListBox, Text is the selected item's text, which is the
                // format name added in DisplayPredefinedTypes.
                if (format.name == list.Text)
                {
                    // The progress box is created before the thread starts, so it exists when
                    // setting_thread_finished closes it.
                    SetBusyState(true);
                    Thread thrd = new Thread(new ParameterizedThreadStart(format_setting_thread));
                    thrd.Start(format);
                    break;
                }
            }
        }


        /// <summary>
        /// Applies the selected configuration type on the reader; runs on a worker thread
        /// </summary>
        /// <param name="obj"></param>
        private void format_setting_thread(object obj)
        {
            bool success = false;

            ConfigIdCodeFormat format = (ConfigIdCodeFormat)obj;

            // This call runs off the UI thread through the shared reader field and may block for
            // as long as the device takes.
            success = reader.ApplyFormat(format);

            setting_thread_finished(success);
        }


        /// <summary>
        /// executes when setting thread is finished
        /// </summary>
        /// <param name="success"></param>
        private void setting_thread_finished(Boolean success)
        {
            // This method is called from the worker thread. It posts itself to the UI thread with
            // BeginInvoke, so the repeated call takes the else branch.
            if (this.InvokeRequired)
            {
                BeginInvoke(new Action(() =>
                {
                    setting_thread_finished(success);
                }));
            }
            else
            {
                SetBusyState(false);
                if (success)
                {
                    MessageBox.Show(this, Resource_Labels.Settings_change_successful, Resource_Labels.Predefined_Settings, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(this, Resource_Labels.Settings_change_failed, Resource_Labels.Predefined_Settings, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }



        /// <summary>
        /// Sets the control to busy state
        /// </summary>
        /// <param name="bBusy">True to disable control and show progress message box, else false</param>
        private void SetBusyState(bool bBusy)
        {
            if (bBusy)
            {
                // A new progress box is created for each apply, and the field is overwritten with
                // it.
                msgProgressBox = new MsgBoxProgress(Resource_Labels.Predefined_Settings, Resource_Labels.Wait_while_applying_settings___, false);
                msgProgressBox.SetMode(false, true);
                msgProgressBox.Show(this);
            }
            else
            {
                // This branch depends on msgProgressBox having been set by an earlier call with
                // true.
                msgProgressBox.SetCloseTimer(0);
            }

            isBusyState = bBusy;
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel m_PanelPredefined;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. The dynamically built group boxes are
            // children of m_PanelPredefined and are released through base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlPredefined));
            this.m_PanelPredefined = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // m_PanelPredefined
            // 
            resources.ApplyResources(this.m_PanelPredefined, "m_PanelPredefined");
            this.m_PanelPredefined.Name = "m_PanelPredefined";
            // 
            // CtrlPredefined
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.m_PanelPredefined);
            this.Name = "ctrlPredefined";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
