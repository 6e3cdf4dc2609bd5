using System;
using System.Collections.Generic;

namespace TagManager.ExternalDB
{
    public enum ParameterRememberOption
    {
        None,       // Don't remember
        One,        // Remember one value
        Multiple    // Remember multiple values
    }

    /// <summary>
    /// One input for a database or transaction. It holds either a single validated InputValue or a
    /// tag column index, never both: ValidateInput and AssignColumn each clear the other.
    /// </summary>
    public class Parameter
    {
        // Name of the parameter
        public string Name { get; set; }

        // Optional footnote puts in brackets after parameter name
        public string Footnote { get; set; }

        // Per-tag flag
        // If set this parameter is specified on a per-tag basis and
        // the header portion entry box is not shown.
        public bool PerTag { get; set; }

        // Spectify if this parameter should be displayed / input prior to a generating a transaction
        public bool PerTransaction { get; set; }

        // Specify if this parameter is required to be provided
        public bool Required { get; set; }

        public bool Advanced { get; set; }

        // Specify if this parameter should be pre-filled with the GLOBAL user preferences
        public bool Prefill { get; set; }

        public bool ImportExport { get; set; }

        // Specify if this parameter should be remembered
        public ParameterRememberOption Remember { get; set; }

        public bool Hidden { get; set; }

        // Type of
        public ParameterType Type { get; set; }

        // Options of the type, for singlechoice only
        public string[] Options { get; set; }

        // the validated user input value, if empty this value has per-tag values and defers to the InstanceTags array
        // Only used for Per-Transaction and Global values
        public string InputValue { get; private set; }

        // the tag column that this parameter is to be stored in, when per-tag
        // This value only applies to loading data
        public int Column { get; private set; }

        // Values previously stored
        public string[] RememberedValues { get; protected set; }

        // All options, options + stored values
        public string[] AllOptions
        {
            get
            {
                List<string> options = new List<string>();
                if (Options != null) options.AddRange(Options);
                // Remembered values are offered as extra choices only for text parameters; for
                // other types only Options are listed.
                if (Type == ParameterType.Text && RememberedValues != null)
                    options.AddRange(RememberedValues);
                return options.ToArray();
            }
        }

        // Whether this has a value... 
        public bool HasInput
        {
            get
            {
                // True for a single entered value, or for a per-tag parameter already mapped to a
                // column.
                return (InputValue != null || (PerTag && Column >= 0));
            }
        }

        public Parameter()
            : base()
        {
            Type = ParameterType.Text;
            Options = null;
            PerTag = false;
            PerTransaction = false;
            Required = false;
            Advanced = false;
            Prefill = false;
            // Unlike the other flags, this defaults to true.
            ImportExport = true;
            Remember = ParameterRememberOption.None;
            Hidden = false;
            InputValue = null;
            Column = -1;
        }

        protected virtual string InputFilter(string input)
        {
            return input;
        }

        // Test if a string is valid input for this parameter
        // Check if the suggested value is valid, and if so stores it
        public bool ValidateInput(string input)
        {
            Column = -1;
            // The filter runs before validation. A null result is accepted and clears the value
            // without calling IsValid.
            input = InputFilter(input);
            if (input == null || IsValid(input))
            {
                this.InputValue = input;
                return true;
            }
            else
                return false;
        }

        public void AssignColumn(int column)
        {
            InputValue = null;
            Column = column;
        }

        public virtual bool IsValid(string input) { return true; }

        public virtual bool IsVisible() { return true; }

        // The name to store / load the parameters under
        public virtual string StorageName { get { return Name; } }

        // Save the remembered argument
        public virtual void SaveRememberedValue(IStoreParameters store, string value) 
        {
            store.SaveValue(this, value);
            LoadRememberedValues(store);
        }

        public virtual void DeleteRememberedValue(IStoreParameters store)
        {
            if (Remember != ParameterRememberOption.One)
                return;
            store.DeleteValue(this);
            LoadRememberedValues(store);
        }

        public virtual void ReplaceRememberedValues(IStoreParameters store, string[] values)
        {
            if (Remember != ParameterRememberOption.Multiple)
                return;
            store.ReplaceValues(this, values);
            LoadRememberedValues(store);
        }

        // Reload the remembered value
        public virtual void LoadRememberedValues(IStoreParameters store)
        {
            RememberedValues = store.LoadValues(this);
            // With Prefill, the first stored value becomes the current input, overwriting anything
            // entered before the reload.
            if (Prefill && RememberedValues.Length > 0)
            {
                InputValue = RememberedValues[0];                
            }
        }
    }
}
