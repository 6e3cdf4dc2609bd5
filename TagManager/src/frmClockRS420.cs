/*
 * Reader clock dialog: shows the reader's date and time and sets it to the time chosen, or to the
 * computer's time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GarlaFen;

namespace TagManager
{
    public class frmClockRS420 : Form
    {
        private IReaderClock reader;
        private DateTimePicker dtpClock;
        private Button btnRead;
        private Button btnPcTime;
        private Button btnSet;
        private Button btnClose;

        public frmClockRS420(IReaderClock reader)
        {
            this.reader = reader;
            InitializeComponent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The read runs on Shown rather than in the constructor, so the dialog is already
            // visible when a failed read shows its error box over it.
            read_clock();
        }

        private void read_clock()
        {
            // A ref argument must be assigned before the call. On false, dt is not used and the
            // picker keeps its current value.
            DateTime dt = DateTime.Now;
            if (reader.GetClock(ref dt))
            {
                dtpClock.Value = dt;
            }
            else
            {
                MessageBox.Show(this, Resource_Labels.MessageBoxDateTime_Error, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnSet_Click(object sender, EventArgs e)
        {
            // Sends the picker value, which may come from the reader, the PC button or the user's
            // edit.
            if (reader.SetClock(dtpClock.Value))
            {
                MessageBox.Show(this, Resource_Labels.Settings_change_successful, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(this, Resource_Labels.MessageBoxDateTime_Error, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The PC button only fills the picker. Nothing reaches the reader until Apply. Escape and
        /// the Close button both end the dialog with OK.
        /// </summary>
        private void InitializeComponent()
        {
            dtpClock = new DateTimePicker() { Location = new Point(12, 14), Size = new Size(216, 22), Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd HH:mm:ss" };
            btnRead = new Button() { Location = new Point(236, 12), Size = new Size(92, 26), Text = Resource_Labels.Reader };
            btnPcTime = new Button() { Location = new Point(12, 48), Size = new Size(106, 26), Text = "PC" };
            btnSet = new Button() { Location = new Point(124, 48), Size = new Size(100, 26), Text = Resource_Labels.Apply };
            btnClose = new Button() { Location = new Point(236, 48), Size = new Size(92, 26), Text = Resource_Labels.OK, DialogResult = DialogResult.OK };
            btnRead.Click += (s, e) => read_clock();
            btnPcTime.Click += (s, e) => dtpClock.Value = DateTime.Now;
            btnSet.Click += btnSet_Click;
            Controls.AddRange(new Control[] { dtpClock, btnRead, btnPcTime, btnSet, btnClose });
            CancelButton = btnClose;
            ClientSize = new Size(340, 86);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Text = Resource_Labels.Timestamp;
        }
    }
}
