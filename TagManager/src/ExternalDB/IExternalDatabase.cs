/*
 * Base for an external database. It holds its parameters and transactions, and moves remembered
 * parameter values to and from a store named after the database. LoadRememberedValues fills every
 * parameter that remembers anything. SaveRememberedValues skips parameters bound to an import
 * column and saves any non-empty input. For a single-value parameter with empty input, it deletes
 * the stored value instead.
 */
namespace TagManager.ExternalDB
{
    using System.Drawing;

    public abstract class IExternalDatabase
    {
        public string Name { get; protected set; }

        public Image Icon { get; protected set; }

        public Parameter[] Params { get; protected set; }

        public PropertyParameter Property { get; protected set; }

        public string AnimalIDKey { get; protected set; }
        
        public ITransaction[] Transactions { get; protected set; }
        
        public void LoadRememberedValues()
        {
            foreach (Parameter p in this.Params)
            {
                if (p.Remember == ParameterRememberOption.None) continue;
                p.LoadRememberedValues(this.GetParameterStore());
            }
        }

        public void SaveRememberedValues()
        {
            foreach (Parameter p in this.Params)
            {
                // Values taken from an import column vary per tag, so they are never saved.
                if (p.Remember == ParameterRememberOption.None || p.Column >= 0) continue;
	            if (!string.IsNullOrEmpty(p.InputValue))
	            {
		            p.SaveRememberedValue(this.GetParameterStore(), p.InputValue);
	            }
	            else if (p.Remember == ParameterRememberOption.One)
	            {
		            p.DeleteRememberedValue(this.GetParameterStore());
	            }
            }
        }

        public IStoreParameters GetParameterStore()
        {
            // A new store object is created on every call, keyed by Name.
            return new StoreParametersDB(this.Name);   
        }
    }
}
