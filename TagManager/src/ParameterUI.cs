/*
 * Builds and drives one labelled, validated input row for a single external-database parameter.
 * The constructor picks a Windows Forms control from the parameter's type and option list,
 * prefills it, and hooks its events to ValidateInput and InputChanged. Values move in and out as
 * strings. GetInputValue and SetValue share one encoding (option index, bit mask, Boolean text or
 * DateTime text), so a value read out can be written back. ValidateInput colours the name label
 * and sets the status icon and footnote text in lblValid.
 */
namespace TagManager
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using System.Windows.Forms;
	using GarlaFen;
	using TagManager.Properties;
    using TagManager.Entities;

	/// <summary>
	/// The four controls are only created here. Nothing in this class adds them to a parent or
	/// makes InputControl visible, since it starts hidden.
	/// </summary>
	class ParameterUI : IDisposable
	{
		public TagManager.ExternalDB.Parameter Param;
		public Control InputControl = null;
		public Label InputMask = null;
		public Label lblName = null;
		public Label lblValid = null;
		/// <summary>
		/// Raised after value-change validation, and only for parameters whose Column is negative.
		/// Losing focus validates the input but does not raise this event.
		/// </summary>
		public event Action InputChanged;
		public ParameterUI(TagManager.ExternalDB.Parameter param)
		{
			this.Param = param;
			this.InputMask = new Label() { TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
			this.lblName = new Label() { TextAlign = System.Drawing.ContentAlignment.MiddleRight, Text = Param.Name };
			this.lblValid = new Label() { ImageAlign = System.Drawing.ContentAlignment.MiddleLeft, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
			// The same array goes to Items.AddRange for Text, SingleOption and MultiOption
			// controls. Note uses its first entry as the label text.
			string[] options = Param.AllOptions; // get values now for speed

			switch (Param.Type)
			{
				case TagManager.ExternalDB.ParameterType.Date:
					this.InputControl = new ctrlNullableDateTime() { Format = System.Windows.Forms.DateTimePickerFormat.Short };
					break;
				case TagManager.ExternalDB.ParameterType.Time:
					this.InputControl = new ctrlNullableDateTime() { Format = System.Windows.Forms.DateTimePickerFormat.Time };
					break;
				// DateTime uses a custom format built from the current culture's short date and
				// long time patterns, so the picker shows and edits both parts.
				case TagManager.ExternalDB.ParameterType.DateTime:
					this.InputControl = new ctrlNullableDateTime() { Format = System.Windows.Forms.DateTimePickerFormat.Custom, CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern };
					break;
				case TagManager.ExternalDB.ParameterType.Text:
					// A Text parameter with options becomes an editable ComboBox. Free text is
					// still possible, and GetInputValue returns the text rather than an index.
					if (options.Length < 1)
						this.InputControl = new TextBox();
					else
					{
						this.InputControl = new ComboBox();
						(this.InputControl as ComboBox).Items.AddRange(options); // BEWARE! - no clone function available to duplicate references arrays
					}
					break;
				case TagManager.ExternalDB.ParameterType.Password:
					this.InputControl = new TextBox() { PasswordChar = '*' };
					break;
				case TagManager.ExternalDB.ParameterType.SingleOption:
					this.InputControl = new ComboBox();
					// Only required single options are locked to DropDownList; optional ones stay
					// editable. GetInputValue and SetValue still treat an optional one as an
					// index, because its Type is SingleOption.
					if (Param.Required)
						(this.InputControl as ComboBox).DropDownStyle = ComboBoxStyle.DropDownList;
					(this.InputControl as ComboBox).Items.AddRange(options);// BEWARE! - no clone function available to duplicate references arrays
					break;
				case TagManager.ExternalDB.ParameterType.MultiOption:
					CheckedListBox cb = new CheckedListBox();
					cb.Items.AddRange(options);// BEWARE! - no clone function available to duplicate references arrays
					this.InputControl = cb;
					break;
				case TagManager.ExternalDB.ParameterType.Boolean:
					this.InputControl = new CheckBox();
					break;
				case TagManager.ExternalDB.ParameterType.Note:
					this.InputControl = new Label() { AutoSize = true, Text = options[0] };
					break;
			}

			InputControl.Visible = false;

			// Both checks sit under Prefill: the first remembered value wins, then the first
			// option. This string is applied only to TextBox and editable ComboBox controls. A
			// DropDownList uses the index path further down.
			string prefill = null;
			if (Param.Prefill)
				if (Param.RememberedValues != null && Param.RememberedValues.Length > 0)
					prefill = Param.RememberedValues[0];
				else if (Param.Options != null && Param.Options.Length > 0)
					prefill = Param.Options[0];

			// Change handlers are attached before any prefill is set. Setting a prefill therefore
			// already runs ValidateInput during construction, while InputChanged has no
			// subscribers yet.
			this.InputControl.LostFocus += InputControl_LostFocus;
			// Optional parameters get a picker checkbox that starts unchecked, which HasInput
			// reads as empty. Required ones have no checkbox and always count as filled.
			if (this.InputControl is DateTimePicker) // naked closures would be so much nicer
			{
				(this.InputControl as DateTimePicker).ShowCheckBox = !Param.Required;
				(this.InputControl as DateTimePicker).Checked = Param.Required;
				(this.InputControl as DateTimePicker).ValueChanged += ParameterX_ValueChanged;
			}
			else if (this.InputControl is TextBox)
			{
				(this.InputControl as TextBox).TextChanged += ParameterX_ValueChanged;
				if (prefill != null)
					(this.InputControl as TextBox).Text = prefill;
			}
			else if (this.InputControl is ComboBox)
			{
				ComboBox cb = this.InputControl as ComboBox;
				// A remembered value for a DropDownList or SingleOption is the stored option index,
				// parsed back into SelectedIndex. Without Prefill the list starts at -1, meaning no
				// selection, which HasInput treats as empty.
				if (cb.DropDownStyle == ComboBoxStyle.DropDownList || Param.Type == TagManager.ExternalDB.ParameterType.SingleOption)
				{
					cb.SelectedIndexChanged += ParameterX_ValueChanged;
					if (Param.Prefill)
						if (Param.RememberedValues != null && Param.RememberedValues.Length > 0)
							cb.SelectedIndex = Int32.Parse(Param.RememberedValues[0]);
						else
							cb.SelectedIndex = 0;
					else
						cb.SelectedIndex = -1;
				}
				else
				{
					cb.TextChanged += ParameterX_ValueChanged;
					if (prefill != null)
						cb.Text = prefill;					
				}
			}
			else if (this.InputControl is CheckedListBox)
			{
				(this.InputControl as CheckedListBox).ItemCheck += CheckedList_ItemCheck;
			}
			else if (this.InputControl is CheckBox)
			{
				(this.InputControl as CheckBox).CheckedChanged += ParameterX_ValueChanged;
			}
		}		

		// just dispose of UI stuff
		public void Dispose()
		{						
			this.InputControl.Dispose();
			this.InputMask.Dispose();
			this.lblName.Dispose();
			this.lblValid.Dispose();			
		}		

		/// <summary>
		/// Both handlers skip parameters with Column &gt;= 0. For those, validation only happens
		/// when ValidateInput is called directly.
		/// </summary>
		private void InputControl_LostFocus(object sender, EventArgs e)
		{
			// only validate non global inputs
			if (Param.Column >= 0)
				return;
			this.ValidateInput();
		}

		private void CheckedList_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// the new check state is applied after this event, so handle it once it has been
			if (this.InputControl.IsHandleCreated)
				this.InputControl.BeginInvoke(new Action(() => ParameterX_ValueChanged(sender, e)));
			else
				ParameterX_ValueChanged(sender, e);
		}

		private void ParameterX_ValueChanged(object sender, EventArgs e)
		{
			// only validate non global inputs
			if (Param.Column >= 0)
				return;
			this.ValidateInput();
			if (InputChanged != null)
				InputChanged();
		}

		/// <summary>
		/// Returns true if the input is not empty (or checked in the case of dates)
		/// </summary>
		/// <returns></returns>
		public bool HasInput()
		{
			// CheckedListBox and CheckBox always count as having input, so an empty selection or
			// an unchecked box goes straight to Param.ValidateInput. Unknown control types,
			// including the Note label, return false.
			if (this.InputControl is DateTimePicker)
			{
				var dtp = this.InputControl as DateTimePicker;
				return !dtp.ShowCheckBox || dtp.Checked;
			}
			else if (this.InputControl is TextBox)
			{
				return (this.InputControl as TextBox).Text.Length > 0;
			}
			else if (this.InputControl is ComboBox)
			{
				ComboBox cb = this.InputControl as ComboBox;
				if (cb.DropDownStyle == ComboBoxStyle.DropDownList)
					return (cb.SelectedIndex >= 0);
				else
					return (cb.Text.Length > 0);
			}
			else if (this.InputControl is CheckedListBox)
			{
				return true;
			}
			else if (this.InputControl is CheckBox)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the value of the input control as a string
		/// </summary>
		/// <returns></returns>
		public string GetInputValue()
		{
			if (this.InputControl is DateTimePicker)
			{
				// Uses the current culture's default DateTime text. SetValue reads it back with
				// DateTime.Parse under the same culture.
				return (this.InputControl as DateTimePicker).Value.ToString();
			}
			else if (this.InputControl is TextBox)
			{
				return (this.InputControl as TextBox).Text;
			}
			else if (this.InputControl is ComboBox)
			{
				ComboBox cb = this.InputControl as ComboBox;
				// Any ComboBox for a SingleOption, or any DropDownList, yields its index as text.
				// For example, the third item gives "2", and no selection gives "-1".
				if (Param.Type == TagManager.ExternalDB.ParameterType.SingleOption || cb.DropDownStyle == ComboBoxStyle.DropDownList)
					return cb.SelectedIndex.ToString();
				else
					return cb.Text;
			}
			else if (this.InputControl is CheckedListBox)
			{
				// Encodes the checked items from CheckedIndices as a bit mask in which index i adds
				// 2^i. For example, items 0 and 2 give 1 + 4 = 5.
				CheckedListBox clb = this.InputControl as CheckedListBox;
				int sum = 0;
				for (int i = 0; i < clb.Items.Count; i++)
					if (clb.CheckedIndices.Contains(i))
						sum += 1 << i;
				return sum.ToString();
			}
			else if (this.InputControl is CheckBox)
			{
				return (this.InputControl as CheckBox).Checked.ToString();
			}
			return null;
		}

		/// <summary>
		/// Set the value of the input control based on the string passed
		/// </summary>
		/// <param name="val"></param>
		public void SetValue(string val)
		{
			if (this.InputControl is DateTimePicker)
			{
				(this.InputControl as DateTimePicker).Checked = true;
				(this.InputControl as DateTimePicker).Value = DateTime.Parse(val);
			}
			else if (this.InputControl is TextBox)
			{
				(this.InputControl as TextBox).Text = val;
			}
			else if (this.InputControl is ComboBox)
			{
				ComboBox cb = this.InputControl as ComboBox;
				if (Param.Type == TagManager.ExternalDB.ParameterType.SingleOption || cb.DropDownStyle == ComboBoxStyle.DropDownList)
					cb.SelectedIndex = Int32.Parse(val);
				else
					cb.Text = val;
			}
			else if (this.InputControl is CheckedListBox)
			{
				// This reverses the mask: 5 is binary 101, so indices 0 and 2 are checked again.
				// Every item is set, so unset bits end up unchecked.
				int sum = Int32.Parse(val);
				CheckedListBox clb = this.InputControl as CheckedListBox;
				clb.SelectedIndices.Clear();
				for (int i = 0; i < clb.Items.Count; i++)
					clb.SetItemChecked(i, (sum & 1 << i) > 0);
			}
			else if (this.InputControl is CheckBox)
			{
				(this.InputControl as CheckBox).Checked = Boolean.Parse(val);
			}
		}

		// check for validation errors and display the results in the end label column
		public bool ValidateInput(bool show_error = false)
		{
			// Resets the look first. lblName takes lblValid's fore colour and the text is cleared,
			// so an earlier red Invalid or Required state does not carry over.
			this.lblName.ForeColor = this.lblValid.ForeColor;
			this.lblValid.Text = "";

			if (HasInput())
			{
				if (Param.ValidateInput(GetInputValue()))
				{				
					// The leading spaces leave room for the status image, which the label aligns
					// to the left.
					this.lblValid.Text = "      " + Param.Footnote;
					this.lblValid.Image = Resources.on;
					return true;
				}
				else
				{					
					// While the control has focus, an invalid value shows only the footnote with
					// no icon. The red Invalid state appears on a later check once focus has gone,
					// such as the LostFocus handler.
					if (this.InputControl.Focused)
					{
						this.lblValid.Text = "      " + Param.Footnote;
						this.lblValid.Image = null;
					}
					else
					{
						this.lblName.ForeColor = System.Drawing.Color.Red;						
						this.lblValid.Image = Resources.off;
						this.lblValid.Text = "      Invalid";
					}
				}
			}
			else
			{
				Param.ValidateInput(null); // run with an invalid response to get the footnote (eg. from RE values)
				// Required turns red only when show_error is true. Ordinary change and focus
				// events leave an empty required field neutral, with its footnote.
				if (Param.Required & show_error)
				{					
					this.lblName.ForeColor = System.Drawing.Color.Red;
					this.lblValid.Image = Resources.off;
					this.lblValid.Text = "      Required";
				}
				else
				{
					this.lblValid.Text = "      " + Param.Footnote;
					this.lblValid.Image = null;
				}
			}
			// Every path except valid, non-empty input returns false, and that includes an empty
			// optional field.
			return false;			
		}
	}

}
