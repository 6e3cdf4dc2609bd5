/*
 * Builds a panel of four preset groups from the formats the active reader reports, and applies the
 * chosen preset to that reader on a background thread. Loaded caches the reader and its format
 * array, and every handler later matches entries in that array by name. Each group box holds an
 * icon, a list of the format names whose group number equals the group's index, a description
 * label and an Apply button. Choosing a list item fills that group's label. Apply shows a wait
 * box, starts a thread that applies the format, and posts the result back to the UI thread, which
 * closes the box and shows the outcome.
 */
using GarlaFen;
using System;
using System.Windows.Forms;
using System.Threading;
namespace TagManager
{
	public class CtrlPredefined : UserControl, ITagManagerForm
	{
		public CtrlPredefined()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Stays null when the active device does not implement IReaderConfig, and then no groups
		/// are built.
		/// </summary>
		IReaderConfig reader = null;
		/// <summary>
		/// Filled by LoadPredefinedSettings. If two formats share a name, both handlers use the
		/// first one in this array.
		/// </summary>
		ConfigIdCodeFormat[] configFormats = null;
		MsgBoxProgress msgProgressBox;
		bool isBusyState = false;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel m_PanelPredefined;

		#region ITagManagerForm Members
		/// <summary>
		/// The index into this array is the same number compared with format.group and used to pick
		/// the icon. Element 0 labels group 0, and so on through 3.
		/// </summary>
		string[] gb_names = new string[4] { Resource_Labels.Factory_Defaults, Resource_Labels.ID_code_formats, Resource_Labels.Bluetooth_Settings, Resource_Labels.Region_Specific };
		public void Loaded()
		{
			if(ReaderManager.Instance.ActiveDevice is IReaderConfig)
			{
				reader = (IReaderConfig)ReaderManager.Instance.ActiveDevice;
			}
			else
			{
				reader = null;
			}

			FrmMain.Instance.DisplayTagWorkspace(false, true);
			// With no reader this returns at once and leaves the panel empty, so the click and
			// select handlers can never run with a null configFormats.
			LoadPredefinedSettings();
		}

		public bool Unload()
		{
			return true;
		}
		#endregion

		private void LoadPredefinedSettings()
		{
			// The groups of an earlier visit are removed, so each visit shows one set.
			m_PanelPredefined.Controls.Clear();
			if(reader == null) return;
			configFormats = reader.GetAvailableFormats();
			DisplayPredefinedTypes();
		}

		//Create groups, add list box with format in group and add a picture from resources file
		private void DisplayPredefinedTypes()
		{
			// Boxes are 110 high and each step adds 120, leaving a 10 pixel gap, so the boxes
			// start at 0, 120, 240 and 360.
			int yLocation = 0;									//variable for group box location
			for(int i = 0; i < 4; i++)
			{
				//Create group box
				GroupBox groupBox = new GroupBox();
				groupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
				groupBox.Location = new System.Drawing.Point(0, yLocation);
				groupBox.Height = 110;
				groupBox.Width = 800;
				groupBox.Name = "gb" + i.ToString();
				groupBox.Text = gb_names[i];

				//Now add list box
				ListBox listBox = new ListBox();
				listBox.Height = 90;
				listBox.Width = 200;
				listBox.Location = new System.Drawing.Point(60, 20);
				// The list box takes the group box's name, such as "gb2", so dynamicLoad_Click can
				// find it through Controls[groupBox.Name].
				listBox.Name = groupBox.Name;
				
				//Add predefined format names to this list box
				foreach(ConfigIdCodeFormat format in configFormats)
				{	
					// A format whose group is not 0 to 3 never appears in any list.
					if(format.group == i)
						listBox.Items.Add(format.name);
				}

				listBox.SelectedValueChanged += new EventHandler(dynamicList_Select);
				groupBox.Controls.Add(listBox);
				
				//Create Picture box and add image
				PictureBox PB = new PictureBox();
				PB.Location = new System.Drawing.Point(5, 20);
				PB.Height = 50;
				PB.Width = 50;
				if(i == 0)
					PB.Image = Properties.Resources.Full;
				else if(i == 1)
					PB.Image = Properties.Resources.EID;
				else if(i == 2)
					PB.Image = Properties.Resources.bluetooth1;
				else if(i == 3)
					PB.Image = Properties.Resources.Region; 
				groupBox.Controls.Add(PB);

				Label lbl = new Label();
				lbl.Location = new System.Drawing.Point(280, 15);
				lbl.Width = 350;
				lbl.Height = listBox.Height;
				// Every group has its own label with this same name, so a lookup through the
				// parent group box finds that group's label only.
				lbl.Name = "DESC";
				lbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				groupBox.Controls.Add(lbl);

				//Create Button
				Button btn = new Button();
				btn.Text = Resource_Labels.Apply;
				btn.Location = new System.Drawing.Point(720, 82);
				// All four buttons share one handler, which works out the group from the button's
				// parent.
				btn.Click += new EventHandler(dynamicLoad_Click);
				groupBox.Controls.Add(btn);

				//Add this group box in a panel
				m_PanelPredefined.Controls.Add(groupBox);

				//changing y location for next group
				yLocation = yLocation + 120;
			}
		}

		private void dynamicList_Select(object sender, EventArgs e)
		{
			ListBox lb = (ListBox)sender;
			if(lb.SelectedIndex != -1)
			{
				// The list box's parent is the group box it was added to in
				// DisplayPredefinedTypes.
				GroupBox gb = (GroupBox)lb.Parent;
				Label lbl = (Label)gb.Controls["DESC"];
				foreach(ConfigIdCodeFormat format in configFormats)
				{
					if(format.name == lb.SelectedItem.ToString())
					{
						lbl.Text = format.description_en;
						if (!String.IsNullOrEmpty(format.example))
						{
							lbl.Text = lbl.Text + "\r\n\n" + Resource_Labels.Eg + " : " + format.example;
						}
						break;
					}
				}
			}
		}

		private void dynamicLoad_Click(object sender, EventArgs e)
		{
			GroupBox buttonParentGroupBox = (GroupBox)((Button)sender).Parent;
			ListBox lb = (ListBox)buttonParentGroupBox.Controls[buttonParentGroupBox.Name];

			if(!isBusyState && lb.SelectedIndex != -1) //Check first if format is selected
			{	
				foreach(ConfigIdCodeFormat format in configFormats)
				{
					// For a list box, Text gives the selected item's text, which is the format
					// name added in DisplayPredefinedTypes.
					if(format.name == lb.Text)
					{
						// The wait box is created before the thread starts, so the finishing
						// callback always has a box to close.
						SetBusyState(true);
						Thread thread = new Thread(new ParameterizedThreadStart(format_setting_thread));
						thread.Start(format);
						break;
					}
				}
			}
		}

		private void format_setting_thread(Object obj)
		{
			bool ret = false;

			ConfigIdCodeFormat format = (ConfigIdCodeFormat)obj;
			// Runs off the UI thread and blocks only this worker thread while the reader is
			// configured.
			ret = reader.ApplyFormat(format);

			setting_thread_finished(ret);
		}

		private void setting_thread_finished(bool success)
		{
			if(InvokeRequired)
			{
				// Posts this same call to the UI thread, because SetBusyState and MessageBox touch
				// controls. The worker then returns without waiting.
				BeginInvoke(new Action(() => setting_thread_finished(success)));
				return;
			}

			SetBusyState(false);
			if(success == true)
				MessageBox.Show(this, Resource_Labels.Settings_change_successful, Resource_Labels.Predefined_Settings, MessageBoxButtons.OK, MessageBoxIcon.Information);
			else
				MessageBox.Show(this, Resource_Labels.Settings_change_failed, Resource_Labels.Predefined_Settings, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void SetBusyState(bool bBusy)
		{
			if(bBusy == true)
			{
				msgProgressBox = new MsgBoxProgress(Resource_Labels.Predefined_Settings, Resource_Labels.Wait_while_applying_settings___, false);
				msgProgressBox.SetMode(false, true);
				msgProgressBox.Show(this);
			}
			else
			{
				// Uses the box created by the earlier SetBusyState(true) call. Calling this first
				// would fail on a null field.
				msgProgressBox.SetCloseTimer(0);
			}

			isBusyState = bBusy;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes the designer components only on an explicit dispose, not during
			// finalization.
			if ( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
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
            // ctrlPredefined
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.m_PanelPredefined);
            this.Name = "ctrlPredefined";
            this.ResumeLayout(false);

		} //end InitialiseComponent
        #endregion
    } //end Class CtrlPredefined
} //end Namespace
