/*
 * Builds the input widgets for one external-database parameter: a control chosen by the
 * parameter's type, plus name, mask and validity labels that the owning form lays out and shows.
 * The constructor prefills the control from remembered values or the first option, and wires
 * change and focus events to ValidateInput, which marks the labels and raises InputChanged.
 * GetInputValue and SetValue convert the control to and from one string form: a selected index for
 * option lists, a bitmask for multi-option lists, True or False for check boxes, and the date's
 * ToString text for pickers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using TagManager.Settings;
using TagManager.Interfaces;

namespace TagManager
{
    class ParameterUI : IDisposable
    {
        #region Content
        public ExternalDB.Parameter Param;

        /// <summary>
        /// Raised after each validated value change; never raised for parameters with a
        /// non-negative Column.
        /// </summary>
        public event Action InputChanged;
        public Control InputControl;
        public Label InputMask;

        public Label lblName;
        public Label lblValid;
        #endregion

        public ParameterUI(ExternalDB.Parameter param)
        {

            Param = param;

            InputMask = new Label() { TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
            lblName = new Label() { TextAlign = System.Drawing.ContentAlignment.MiddleRight, Text = Param.Name };
            lblValid = new Label() { ImageAlign = System.Drawing.ContentAlignment.MiddleLeft, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };

            string[] options = Param.AllOptions;

            switch (Param.Type)
            {
                case ExternalDB.ParameterType.Date:
                    InputControl = new ctrlNullableDateTime() { Format = DateTimePickerFormat.Short };
                    break;
                case ExternalDB.ParameterType.Time:
                    InputControl = new ctrlNullableDateTime() { Format = DateTimePickerFormat.Time };
                    break;
                case ExternalDB.ParameterType.DateTime:
                    InputControl = new ctrlNullableDateTime() { Format = DateTimePickerFormat.Custom,
                        CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " +
                                       System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern };
                    break;
                case ExternalDB.ParameterType.Text:
                    // AllOptions must be non-null. With no options, a text parameter is free text;
                    // otherwise its options are offered as suggestions while typing stays allowed.
                    if (options.Length < 1)     // Plain text box
                    {
                        InputControl = new TextBox();
                    }
                    else                        // Editable combo box
                    {
                        InputControl = new ComboBox();
                        ((ComboBox)InputControl).Items.AddRange(options);
                    }
                    break;
                case ExternalDB.ParameterType.Password:
                    InputControl = new TextBox() { PasswordChar = '*' };
                    break;
                case ExternalDB.ParameterType.SingleOption:
                    InputControl = new ComboBox();
                    // A required single option becomes a fixed drop-down list, so only an offered
                    // entry can be chosen; an optional one stays editable.
                    if (Param.Required) ((ComboBox)InputControl).DropDownStyle = ComboBoxStyle.DropDownList;
                    ((ComboBox)InputControl).Items.AddRange(options);
                    break;
                case ExternalDB.ParameterType.MultiOption:
                    CheckedListBox chklist = new CheckedListBox();
                    chklist.Items.AddRange(options);
                    InputControl = chklist;
                    break;
                case ExternalDB.ParameterType.Boolean:
                    InputControl = new CheckBox();
                    break;
                case ExternalDB.ParameterType.Note:
                    // A note shows its first option as read-only text, so a note parameter needs
                    // at least one option.
                    InputControl = new Label() { AutoSize=true, Text = options[0] };
                    break;
            }

            // Hidden until the owner decides to show it.
            InputControl.Visible = false;

            string value_to_fill = null;

            // The first remembered value wins over the first option; value_to_fill is applied
            // below only to text boxes and editable combo boxes.
            if (Param.Prefill)
            {
                if (Param.RememberedValues != null && Param.RememberedValues.Length > 0)
                    value_to_fill = Param.RememberedValues[0];
                else if (Param.Options != null && Param.Options.Length > 0)
                    value_to_fill = Param.Options[0];
            }

            InputControl.LostFocus += new EventHandler(InputControl_LostFocus);

            // A required date gets no check box and always counts as filled. An optional date
            // shows an unticked check box, meaning it has no value until the user ticks it.
            if (InputControl is DateTimePicker)
            {
                ((DateTimePicker)InputControl).ShowCheckBox = !Param.Required;
                ((DateTimePicker)InputControl).Checked = Param.Required;
                ((DateTimePicker)InputControl).ValueChanged += new EventHandler(ParameterX_ValueChanged);
            }
            else if (InputControl is TextBox)
            {
                ((TextBox)InputControl).TextChanged += new EventHandler(ParameterX_ValueChanged);

                // Set after the handler is attached, so the prefilled text is validated at once.
                if (value_to_fill != null)
                {
                    ((TextBox)InputControl).Text = value_to_fill;
                }
            }
            else if (InputControl is ComboBox)
            {
                ComboBox cb = (ComboBox)InputControl;
                // Remembered values for a fixed list are stored as index strings (see
                // GetInputValue), so they are parsed back to an index. Without a remembered value
                // the first entry is picked, and without prefill nothing is selected.
                if ( cb.DropDownStyle == ComboBoxStyle.DropDownList )
                {
                    cb.SelectedIndexChanged += new EventHandler(ParameterX_ValueChanged);
                    if (Param.Prefill)
                    {
                        if (Param.RememberedValues != null && Param.RememberedValues.Length > 0)
                            cb.SelectedIndex = int.Parse( Param.RememberedValues[0] );
                        else
                            cb.SelectedIndex = 0;
                    }
                    else
                    {
                        cb.SelectedIndex = -1;
                        
                    }
                }
                else
                {
                    cb.TextChanged += new EventHandler(ParameterX_ValueChanged);
                    if (value_to_fill != null)
                    {
                        // An optional single option also stores its remembered value as an index.
                        // A value taken from Options, though, is text and is typed in as such.
                        if (Param.Type == ExternalDB.ParameterType.SingleOption &&
                            Param.RememberedValues != null && Param.RememberedValues.Length > 0)
                            cb.SelectedIndex = int.Parse(value_to_fill);
                        else
                            cb.Text = value_to_fill;
                    }
                }
            }
            else if (InputControl is CheckedListBox)
            {
                ((CheckedListBox)InputControl).SelectedValueChanged += new EventHandler(ParameterX_ValueChanged);
            }
            else if (InputControl is CheckBox)
            {
                ((CheckBox)InputControl).CheckedChanged += new EventHandler(ParameterX_ValueChanged);
            }
        }

        /// <summary>
        /// Disposes the four controls this object created; the owner must not use them afterwards.
        /// </summary>
        public void Dispose()
        {
        
            InputControl.Dispose();
            InputMask.Dispose();
            lblName.Dispose();
            lblValid.Dispose();
        }

        /// <summary>
        /// Re-validates on leaving the control, because ValidateInput holds back the invalid marker
        /// while the control has focus.
        /// </summary>
        void InputControl_LostFocus(object sender, EventArgs e)
        {
            if (Param.Column >= 0)
                return;
            ValidateInput();
        }

        void ParameterX_ValueChanged(object sender, EventArgs e)
        {
            // Parameters with a non-negative Column skip both live validation and change
            // notification.
            if (Param.Column >= 0)
                return;
            ValidateInput();
            if(InputChanged!=null)
            InputChanged();
        }

        /// <summary>
        /// Tells whether the control holds a value to validate. Check lists and check boxes always
        /// count, since nothing ticked is itself a value. A note label matches no case and gives
        /// false.
        /// </summary>
        public bool HasInput()
        {
            if (InputControl is DateTimePicker)
            {
                DateTimePicker ctrl = ((DateTimePicker)InputControl);
                return (!ctrl.ShowCheckBox || ctrl.Checked);
            }
            else if (InputControl is TextBox)
            {
                return ((TextBox)InputControl).Text.Length > 0;
            }
            else if (InputControl is ComboBox)
            {
                ComboBox ctrl = ((ComboBox)InputControl);
                if (ctrl.DropDownStyle == ComboBoxStyle.DropDownList)
                    return (ctrl.SelectedIndex >= 0);
                else
                    return (ctrl.Text.Length > 0);
            }
            else if (InputControl is CheckedListBox)
            {
                return true;
            }
            else if (InputControl is CheckBox)
            {
                return true;
            }

            return false;
        }

        public string GetInputValue()
        {
            if (InputControl is DateTimePicker)
            {
                // Uses the current culture's format, which SetValue reads back with
                // DateTime.Parse.
                return ((DateTimePicker)InputControl).Value.ToString();
            }
            else if (InputControl is TextBox)
            {
                return ((TextBox)InputControl).Text;
            }
            else if (InputControl is ComboBox)
            {
                ComboBox ctrl = ((ComboBox)InputControl);
                // Single options report the index, not the text, even when the box is editable; -1
                // means nothing is selected.
                if (Param.Type == ExternalDB.ParameterType.SingleOption || 
                    ctrl.DropDownStyle == ComboBoxStyle.DropDownList) 
                    return ctrl.SelectedIndex.ToString(); 
                else 
                    return ctrl.Text;
            }
            else if (InputControl is CheckedListBox)
            {
                CheckedListBox ctrl = ((CheckedListBox)InputControl);
                // Each checked item i sets bit i, so checking items 0 and 2 gives 1 + 4 = 5.
                int val = 0;
                for (int i = 0; i < ctrl.Items.Count; i++)
                {
                    if (ctrl.CheckedIndices.Contains(i))
                        val += 1 << i;
                }
                return val.ToString();
            }
            else if (InputControl is CheckBox)
            {
                // Gives True or False, the form bool.Parse accepts in SetValue.
                return ((CheckBox)InputControl).Checked.ToString();
            }

            return null;
        }

        public void SetValue(string val)
        {
            // For a picker, ticking it first lets an optional date hold the value being set.
            if (InputControl is DateTimePicker)
            {
                ((DateTimePicker)InputControl).Checked = true;
                ((DateTimePicker)InputControl).Value = DateTime.Parse(val);
            }
            else if (InputControl is TextBox)
            {
                ((TextBox)InputControl).Text = val;
            }
            else if (InputControl is ComboBox)
            {
                ComboBox ctrl = ((ComboBox)InputControl);
                if (Param.Type == ExternalDB.ParameterType.SingleOption || 
                    ctrl.DropDownStyle == ComboBoxStyle.DropDownList) 
                    ctrl.SelectedIndex = int.Parse(val); 
                else 
                    ctrl.Text = val;
            }
            else if (InputControl is CheckedListBox)
            {
                CheckedListBox ctrl = ((CheckedListBox)InputControl);
                int value = int.Parse(val);
                // Clears only the highlight. The loop then sets every item's check from its bit,
                // so a value of 5 ticks items 0 and 2 and unticks the rest.
                ctrl.SelectedIndices.Clear();
                for (int i = 0; i < ctrl.Items.Count; i++)
                {
                    ctrl.SetItemChecked(i, (value & (1 << i)) != 0);
                }
            }
            else if (InputControl is CheckBox)
            {
                ((CheckBox)InputControl).Checked = bool.Parse(val);
            }
        }

        /// <summary>
        /// Updates the labels and returns true only when there is input that the parameter accepts.
        /// The leading spaces in each message leave room for the image drawn at the label's left.
        /// </summary>
        public bool ValidateInput(bool show_error=false)
        {
            // Resets the name colour to the default taken from lblValid before any red marking.
            lblName.ForeColor = lblValid.ForeColor;
            lblValid.Text = "";

            if (HasInput())
            {
                if (Param.ValidateInput(GetInputValue()))
                {
                    lblValid.Text = "      " + Param.Footnote;
                    lblValid.Image = Properties.Resources.on;
                    return true;
                }
                else
                {
                    // While the user is still in the control, an invalid value is not flagged yet:
                    // the footnote stays, and the marker appears on LostFocus.
                    if (!InputControl.Focused)
                    {
                        lblName.ForeColor = System.Drawing.Color.Red;
                        lblValid.Image = Properties.Resources.off;
                        lblValid.Text = "      Invalid";
                    }
                    else
                    {
                        lblValid.Text = "      " + Param.Footnote;
                        lblValid.Image = null;
                    }
                }
            }
            else
            {
                // With no input the parameter is still told, and its result is ignored. A missing
                // required value is flagged only when show_error is passed.
                Param.ValidateInput(null);
                if (Param.Required & show_error)
                {
                    lblName.ForeColor = System.Drawing.Color.Red;
                    lblValid.Image = Properties.Resources.off;
                    lblValid.Text = "      Required";
                }
                else
                {
                    lblValid.Text = "      " + Param.Footnote;
                    lblValid.Image = null;
                }
            }

            return false;
        }
    }
}
