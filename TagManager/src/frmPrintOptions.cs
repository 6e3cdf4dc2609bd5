/*
 * Print options for the workspace: the printer (the list of installed printers, or the given
 * PrintDialog for its settings), which columns to print and whether only ticked tags are printed.
 * The chosen printer is written into the PrintDialog's PrinterSettings, which the caller prints
 * with.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace TagManager
{
    public class frmPrintOptions : Form
    {
        private PrintDialog printDialog;
        private ComboBox cmbPrinter;
        private Button btnPrinter;
        private CheckedListBox lstColumns;
        private CheckBox chkTickedOnly;
        private Button btnOK;
        private Button btnCancel;

        public frmPrintOptions(PrintDialog dialog, string[] columnNames, bool[] selection)
        {
            printDialog = dialog;

            Text = Resource_Labels.Print;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 360);

            cmbPrinter = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(10, 10), Width = 270 };
            foreach (string printer in PrinterSettings.InstalledPrinters)
                cmbPrinter.Items.Add(printer);
            cmbPrinter.SelectedItem = printDialog.PrinterSettings.PrinterName;
            cmbPrinter.SelectedIndexChanged += (s, e) => printDialog.PrinterSettings.PrinterName = (string)cmbPrinter.SelectedItem;

            btnPrinter = new Button() { Text = "...", Location = new Point(290, 9), Width = 80 };
            btnPrinter.Click += btnPrinter_Click;

            lstColumns = new CheckedListBox() { Location = new Point(10, 45), Size = new Size(360, 230), CheckOnClick = true };
            for (int i = 0; i < columnNames.Length; i++)
                lstColumns.Items.Add(columnNames[i], selection[i]);

            chkTickedOnly = new CheckBox() { Text = "Print ticked tags only", Location = new Point(10, 285), AutoSize = true };

            btnOK = new Button() { Text = Resource_Labels.Print, DialogResult = DialogResult.OK, Location = new Point(210, 320) };
            btnCancel = new Button() { Text = Resource_Labels.Cancel, DialogResult = DialogResult.Cancel, Location = new Point(295, 320) };
            AcceptButton = btnOK;
            CancelButton = btnCancel;

            Controls.AddRange(new Control[] { cmbPrinter, btnPrinter, lstColumns, chkTickedOnly, btnOK, btnCancel });
        }

        /// <summary>
        /// Opens the printer dialog for the printer's own settings, then shows the printer chosen
        /// there.
        /// </summary>
        private void btnPrinter_Click(object sender, EventArgs e)
        {
            if (printDialog.ShowDialog(this) == DialogResult.OK)
            {
                if (!cmbPrinter.Items.Contains(printDialog.PrinterSettings.PrinterName))
                    cmbPrinter.Items.Add(printDialog.PrinterSettings.PrinterName);
                cmbPrinter.SelectedItem = printDialog.PrinterSettings.PrinterName;
            }
        }

        public bool TickedOnlyTags
        {
            get { return chkTickedOnly.Checked; }
        }

        /// <summary>
        /// One entry per column name given, true where the column is ticked.
        /// </summary>
        public bool[] ColumnSelection
        {
            get
            {
                bool[] selection = new bool[lstColumns.Items.Count];
                for (int i = 0; i < selection.Length; i++)
                    selection[i] = lstColumns.GetItemChecked(i);
                return selection;
            }
        }
    }
}
