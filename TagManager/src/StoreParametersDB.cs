/*
 * Keeps the values a user enters for external-database parameters in the local settings table,
 * filed under the subkey given at construction and the parameter's storage name. Each method loads
 * the current record through DatabaseManager, changes its value list, and then saves or deletes
 * it. Password values are encrypted before saving and decrypted on loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TagManager
{
    public class StoreParametersDB : ExternalDB.IStoreParameters
    {
        /// <summary>
        /// Subkey shared by every parameter this instance handles; it keeps one source's values
        /// apart from another's.
        /// </summary>
        private string key;

        public StoreParametersDB(string subkey) : base()
        {
            this.key = subkey;
        }

        public void SaveValue(ExternalDB.Parameter param, string value)
        {
            var pvals = DatabaseManager.Instance.GetParameterValues(key, param.StorageName);
            if (pvals.UserValues == null)
            {
                pvals.UserValues = new List<string>();
            }

            // One keeps only the latest value. Multiple keeps a history with the most recent
            // first: equal entries are removed, the value goes to the front and the list is cut to
            // ten. Example: ["b","a"] after saving "a" becomes ["a","b"]. The history is read
            // back in plain text, so stored passwords are encrypted once, not again.
            if (param.Remember == ExternalDB.ParameterRememberOption.One)
            {
                pvals.UserValues.Clear();
                pvals.UserValues.Add(value);
            }
            else if (param.Remember == ExternalDB.ParameterRememberOption.Multiple)
            {
                List<string> values = new List<string>(LoadValues(param));
                values.RemoveAll(x => x == value);
                values.Insert(0, value);
                while (values.Count > 10)
                {
                    values.RemoveAt(10);
                }
                pvals.UserValues = values;
            }

            if (param.Type == ExternalDB.ParameterType.Password)
            {
                for (int ix = 0; ix < pvals.UserValues.Count; ix++)
                {
                    pvals.UserValues[ix] = TagManager.Security.Encrypt(pvals.UserValues[ix]);
                }
            }
            
            DatabaseManager.Instance.SaveParameterValues(pvals);
        }

        public void DeleteValue(ExternalDB.Parameter param)
        {
            var pvals = DatabaseManager.Instance.GetParameterValues(key, param.StorageName);
            // With nothing stored there is nothing to delete, so the unsaved placeholder is never
            // passed on to Delete.
            if (pvals.UserValues == null)
            {
                return;
            }

            DatabaseManager.Instance.DeleteParameterValues(pvals);
        }

        public void ReplaceValues(ExternalDB.Parameter param, string[] values)
        {
            var pvals = DatabaseManager.Instance.GetParameterValues(key, param.StorageName);
            // The whole stored list is replaced by the given values in their given order.
            pvals.UserValues = new List<string>(values); ;
            if (param.Type == ExternalDB.ParameterType.Password)
            {
                for (int ix = 0; ix < pvals.UserValues.Count; ix++)
                {
                    pvals.UserValues[ix] = TagManager.Security.Encrypt(pvals.UserValues[ix]);
                }
            }
            
            DatabaseManager.Instance.SaveParameterValues(pvals);
        }

        public string[] LoadValues(ExternalDB.Parameter param)
        {
            var pvals = DatabaseManager.Instance.GetParameterValues(key, param.StorageName);
            if (pvals.UserValues == null)
            {
                return new string[0];
            }

            List<string> values = new List<string>(pvals.UserValues);

            if (param.Type == ExternalDB.ParameterType.Password)
            {
                for (int ix = 0; ix < values.Count; ix++)
                {
                    try
                    {
                        values[ix] = TagManager.Security.Decrypt(values[ix]);
                    }
                    catch
                    {
                        // A value that fails to decrypt is dropped, and ix steps back so the
                        // element that slides into its place is still checked.
                        values.RemoveAt(ix);
                        ix--;
                    }
                }
            }

            return values.ToArray();
        }
    }
}
