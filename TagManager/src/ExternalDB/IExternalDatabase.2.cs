using System;
using System.Drawing;

namespace TagManager.ExternalDB
{
    /// <summary>
    /// Base for an external database: holds its global parameters and transactions, and persists
    /// remembered parameter values under the database Name.
    /// </summary>
    public abstract class IExternalDatabase
    {
        // Name of external database
        public string Name { get; protected set; }
        // Icon
        public Image Icon { get; protected set; }
        // Global parameters
        public Parameter[] Params { get; protected set; }
        // The Property parameter
        public PropertyParameter Property { get; protected set; }
        // A parameter containing the 'ID' for external animals
        public string AnimalIDKey { get; protected set; }

        // Array of transactions
        public ITransaction[] Transactions { get; protected set; }

        // Reload the remembered values
        public void LoadRememberedValues()
        {
            foreach (Parameter param in Params)
            {
                if (param.Remember != ParameterRememberOption.None)
                    param.LoadRememberedValues(GetParameterStore());
            }
        }

        // Save the remember-worthy arguments
        public void SaveRememberedValues()
        {
            // Copy parameters that are to be remembered
            foreach (Parameter param in Params)
            {
                // Only parameters entered as one value are saved. A parameter mapped to a tag
                // column has Column >= 0 and no single value, so it is skipped.
                if (param.Remember != ParameterRememberOption.None && param.Column < 0) 
                {
                    // Validate
                    if (!string.IsNullOrEmpty(param.InputValue))
                    {
                        // An empty value deletes the stored entry for single-value parameters.
                        // With Multiple, an empty value leaves earlier entries in place.
                        param.SaveRememberedValue(GetParameterStore(), param.InputValue);
                    }
                    else if (param.Remember == ParameterRememberOption.One)
                    {
                        // Value now empty, delete it
                        param.DeleteRememberedValue(GetParameterStore());
                    }
                }
            }
        }

        // Get Store Parameters Object
        public IStoreParameters GetParameterStore()
        {
            // A new store is created on every call, keyed by Name, so each database's remembered
            // values stay separate.
            return new StoreParametersDB(Name);
        }
    }
}
