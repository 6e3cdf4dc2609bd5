/*
 * Label-and-value controls for reader configuration variables (IVariableControl): the label on
 * the left shows Text, the input on the right holds Value. Bold marks a changed value, Error shows
 * the value in red, and ValueChanged is raised only by changes to the value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TagManager
{
    public abstract class LabeledControl : UserControl, IVariableControl
    {
        private Label label = new Label();
        private bool bold;
        private bool error;
        protected Control input;

        public event EventHandler ValueChanged;

        protected LabeledControl(Control input)
        {
            this.input = input;
            Size = new Size(330, 26);
            label.SetBounds(0, 3, 200, 20);
            label.TextAlign = ContentAlignment.MiddleLeft;
            input.SetBounds(205, 2, 120, 20);
            Controls.Add(label);
            Controls.Add(input);
        }

        public override string Text
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        public abstract string Value { get; set; }

        public bool Bold
        {
            get { return bold; }
            set
            {
                bold = value;
                label.Font = new Font(Font, value ? FontStyle.Bold : FontStyle.Regular);
                input.Font = label.Font;
            }
        }

        public bool Error
        {
            get { return error; }
            set
            {
                error = value;
                input.ForeColor = value ? Color.Red : SystemColors.WindowText;
            }
        }

        protected void OnValueChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null) { ValueChanged(this, e); }
        }
    }

    /// <summary>
    /// Boolean variable: the value is "1" when ticked and "0" when not.
    /// </summary>
    public class LabeledCheck : LabeledControl
    {
        private CheckBox check;

        public LabeledCheck() : base(new CheckBox())
        {
            check = (CheckBox)input;
            check.CheckedChanged += OnValueChanged;
        }

        public override string Value
        {
            get { return check.Checked ? "1" : "0"; }
            set
            {
                string v = (value ?? "").Trim();
                check.Checked = v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }
    }

    public class LabeledBox : LabeledControl
    {
        public LabeledBox() : base(new TextBox())
        {
            input.TextChanged += OnValueChanged;
        }

        public override string Value
        {
            get { return input.Text; }
            set { input.Text = value; }
        }
    }

    /// <summary>
    /// Editable list: Value is the text in the box, which need not be one of the Items.
    /// </summary>
    public class LabeledComBox : LabeledControl
    {
        private ComboBox combo;

        public LabeledComBox() : base(new ComboBox())
        {
            combo = (ComboBox)input;
            combo.TextChanged += OnValueChanged;
        }

        public ComboBox.ObjectCollection Items
        {
            get { return combo.Items; }
        }

        public int SelectedIndex
        {
            get { return combo.SelectedIndex; }
            set { combo.SelectedIndex = value; }
        }

        public override string Value
        {
            get { return combo.Text; }
            set { combo.Text = value; }
        }
    }

    public class LabeledMaskBox : LabeledControl
    {
        public LabeledMaskBox() : base(new MaskedTextBox())
        {
            input.TextChanged += OnValueChanged;
        }

        public override string Value
        {
            get { return input.Text; }
            set { input.Text = value; }
        }
    }
}
