/*
 * A user-set transaction value that holds either typed input or an import column index for per-tag
 * values, never both at once. ValidateInput clears Column and AssignColumn clears InputValue.
 * Subclasses narrow acceptance and visibility by overriding InputFilter, IsValid and IsVisible.
 * Remembered values live in an IStoreParameters store and are reloaded after every save, delete or
 * replace, so RememberedValues and Prefill stay in step with the store.
 */
namespace TagManager.ExternalDB
{
    using System.Collections.Generic;
    using GarlaFen;

    public class Parameter
    {
        public string Name { get; set; }

        public ParameterType Type { get; set; }

        public string[] Options { get; set; }

        public string Footnote { get; set; }

        /// <summary>
        /// Is this parameter specified for each individual tag?
        /// </summary>
        public bool PerTag { get; set; }

        /// <summary>
        /// Is this parameter specified for the whole transaction?
        /// </summary>
        public bool PerTransaction { get; set; }

        public bool Required { get; set; }

        public bool Advanced { get; set; }

        public bool Prefill { get; set; }

        public bool ImportExport { get; set; }

        public ParameterRememberOption Remember { get; set; }

        public bool Hidden { get; set; }

        /// <summary>
        /// Null means no typed value is set.
        /// </summary>
        public string InputValue { get; private set; }

        /// <summary>
        /// -1 means no import column is assigned.
        /// </summary>
        public int Column { get; private set; }

        public string[] RememberedValues { get; protected set; }

        /// <summary>
        /// Fixed options come first, followed by remembered values for Text parameters only.
        /// Options {"A"} with remembered {"B"} give {"A","B"} for Text and {"A"} for any other
        /// type.
        /// </summary>
        public string[] AllOptions
        {
            get
            {
                List<string> list = new List<string>();
                if (Options != null) list.AddRange(Options);
                if (ParameterType.Text == Type && RememberedValues != null) list.AddRange(RememberedValues);
                return list.ToArray();
            }
        }

        public bool HasInput
        {
            get
            {
                // A column counts only for PerTag parameters. A column on a parameter that is not
                // PerTag is not input.
                return (InputValue != null || (PerTag && Column >= 0));
            }
        }

        public Parameter()
        {
            Type = ParameterType.Text;
            Options = null;
            PerTag = false;
            PerTransaction = false;
            Required = false;
            Advanced = false;
            Prefill = false;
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

        /// <summary>
        /// Set the value of the parameter, after checking if it is valid
        /// </summary>
        /// <param name="input"></param>
        /// <returns>false if the value was not accepted</returns>
        public bool ValidateInput(string input)
        {
            // The column is cleared before validation, so a rejected value leaves no column and
            // keeps the previous InputValue. Null skips IsValid and clears the value.
            Column = -1;
            input = InputFilter(input);
            if (input == null || this.IsValid(input))
            {
                InputValue = input;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set the column that holds this parameters value
        /// </summary>
        /// <param name="column"></param>
        public void AssignColumn(int column)
        {
            InputValue = null;
            Column = column;
        }

        public virtual bool IsValid(string input)
        {
            return true;
        }

        public virtual bool IsVisible()
        {
            return true;
        }

        /// <summary>
        /// Name of this parameter for storing in the database.
        /// This will generally be the same as Name, but this is the case when variants of parameter types are used.
        /// The variant's storage name will clash if it is not identical.
        /// </summary>
        public virtual string StorageName
        {
            get { return this.Name; }
        }

        public virtual void SaveRememberedValue(IStoreParameters store, string value)
        {
            store.SaveValue(this, value);
            // Reloading refreshes RememberedValues and, with Prefill, the current input.
            this.LoadRememberedValues(store);
        }

        public virtual void DeleteRememberedValue(IStoreParameters store)
        {
            // Only single-value parameters delete. Other Remember settings leave the store
            // unchanged.
            if (Remember == ParameterRememberOption.One)
            {
                store.DeleteValue(this);
                this.LoadRememberedValues(store);
            }
        }

        public virtual void ReplaceRememberedValues(IStoreParameters store, string[] values)
        {
            if (Remember == ParameterRememberOption.Multiple)
            {
                store.ReplaceValues(this, values);
                this.LoadRememberedValues(store);
            }
        }

        public virtual void LoadRememberedValues(IStoreParameters store)
        {
            RememberedValues = store.LoadValues(this);
            // With Prefill, the first stored value replaces any current input. An empty store
            // leaves the input as it was.
            if (Prefill && RememberedValues != null && RememberedValues.Length > 0)
            {
                Column = -1;
                InputValue = RememberedValues[0];
            }
        }
    }
}
