/*
 * STAND-IN for the reader maker's HID bootloader library (HIDBootLoader.Form1), which no registry
 * serves. The real dialog flashes a firmware file into a reader in HID bootloader mode; this one
 * only shows the device IDs and the firmware file it was given and closes with OK or Cancel as the
 * user chooses. Nothing is sent to any device.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HIDBootLoader
{
    public class Form1 : Form
    {
        private readonly Label label;

        /// <summary>The firmware file to program.</summary>
        public string filename { get; set; }

        public Form1(int vid, int pid, bool autoStart)
        {
            Text = "HID Bootloader";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 130);
            MinimizeBox = false;
            MaximizeBox = false;

            label = new Label { Location = new Point(12, 12), Size = new Size(396, 70), Tag = string.Format("USB {0:X4}:{1:X4}", vid, pid) };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(240, 92) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(328, 92) };
            Controls.Add(label);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        protected override void OnShown(EventArgs e)
        {
            label.Text = "Device " + label.Tag + Environment.NewLine + "Firmware: " + filename;
            base.OnShown(e);
        }
    }
}
