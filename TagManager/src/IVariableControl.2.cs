using System;

namespace TagManager {
	/// <summary>
	/// Describes a label and value pair control. Text is the label on the left and Value is the
	/// editable box on the right; ValueChanged is raised only by changes to Value.
	/// </summary>
	public interface IVariableControl {

		/// <summary>
		/// Gets or sets the text of the variable box (the left box)
		/// </summary>
		string Text { get; set; }

		/// <summary>
		/// Gets or sets the value of the right hand box
		/// </summary>
		string Value { get; set; }

		/// <summary>
		/// Sets or resets the bold formatting of the text boxes
		/// </summary>
		bool Bold { get; set; }

		/// <summary>
		/// Sets or resets the error mode of the control (red text)
		/// </summary>
		bool Error { get; set; }

		/// <summary>
		/// Occurs when the Value part of the control is changed
		/// </summary>
		event EventHandler ValueChanged;
	}
}
