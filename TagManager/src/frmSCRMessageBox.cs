/*
 * Asked at the start of a live session on an RS420NFC reader: how the short SCR codes it reads
 * are handled (ignored, written into the last live tag, or added as rows of their own).
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TagManager.Forms
{
    public class frmSCRMessageBox : Form
    {
        private CtrlReaderMemory.SCR_Mode mode = CtrlReaderMemory.SCR_Mode.Ignore;

        public frmSCRMessageBox()
        {
            Label lbl = new Label() { Location = new Point(12, 12), Size = new Size(336, 36), Text = "The reader can scan SCR codes. How should they be recorded?" };
            Controls.Add(lbl);
            add_button(CtrlReaderMemory.SCR_Mode.Assigned, "Assign each SCR code to the last tag", 54);
            add_button(CtrlReaderMemory.SCR_Mode.Unassigned, "Add each SCR code as a row", 88);
            add_button(CtrlReaderMemory.SCR_Mode.Ignore, "Ignore SCR codes", 122);
            ClientSize = new Size(360, 162);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "SCR";
        }

        private void add_button(CtrlReaderMemory.SCR_Mode m, string text, int y)
        {
            Button b = new Button() { Location = new Point(12, y), Size = new Size(336, 28), Text = text };
            b.Click += (s, e) => { mode = m; DialogResult = DialogResult.OK; };
            Controls.Add(b);
        }

        /// <summary>
        /// Shows the question modally; closing it without a choice gives Ignore.
        /// </summary>
        public CtrlReaderMemory.SCR_Mode getMode()
        {
            ShowDialog();
            return mode;
        }
    }
}
