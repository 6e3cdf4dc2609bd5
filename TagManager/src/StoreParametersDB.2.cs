/*
 * Keeps per-parameter value lists in the database under the subkey given at construction, one
 * Settings record per parameter StorageName. Every method first reads that record through
 * DatabaseManager.Instance, and the write methods then save or delete it. Password values are
 * encrypted with Security.Encrypt before saving and decrypted by LoadValues. SaveValue reuses
 * LoadValues so that stored passwords are not encrypted a second time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TagManager.ExternalDB;
using TagManager.Entities;

namespace TagManager
{
    public class StoreParametersDB : IStoreParameters
    {
        /// <summary>
        /// Subkey combined with each parameter's StorageName to find its Settings record.
        /// </summary>
        private string key;
        public StoreParametersDB(string subkey)
        {
            this.key = subkey;
        }

        public void SaveValue(Parameter param, string value)
        {
            Settings values = DatabaseManager.Instance.GetParameterValues(key, param.StorageName);
            // Stored password entries are encrypted, so they are replaced by decrypted copies
            // before being re-encrypted below; entries that fail to decrypt are lost here.
            if (values.UserValues == null)
                values.UserValues = new List<string>();
            else if (param.Type == ParameterType.Password)
                values.UserValues = new List<string>(LoadValues(param));

            // For Remember options other than One and Multiple, the existing list is saved without
            // the new value.
            if (param.Remember == ParameterRememberOption.One)
            {
                values.UserValues.Clear();
                values.UserValues.Add(value);
            }
            else if (param.Remember == ParameterRememberOption.Multiple)
            {
                // Keeps the most recent value first with no duplicates, capped at ten: with [a, b,
                // c] and value b, the list becomes [b, a, c].
                List<string> newlist = new List<string>(values.UserValues);
                newlist.RemoveAll(x => x == value);
                newlist.Insert(0, value);

                while (newlist.Count > 10)
                    newlist.RemoveAt(10);
                values.UserValues = newlist;
            }

            if (param.Type==ParameterType.Password)
            {
                for (int i = 0; i < values.UserValues.Count; i++)
                    values.UserValues[i] = Security.Encrypt(values.UserValues[i]);
            }

            DatabaseManager.Instance.SaveParameterValues(values);
        }

        public void DeleteValue(Parameter param)
        {
            Settings values = DatabaseManager.Instance.GetParameterValues(key,param.StorageName);
            // When no values are stored, nothing is deleted.
            if (values.UserValues == null)
                return;

            DatabaseManager.Instance.DeleteParameterValues(values);
        }

        public void ReplaceValues(Parameter param, string[] values)
        {
            Settings v = DatabaseManager.Instance.GetParameterValues(key,param.StorageName);
            // The previous list is discarded, not merged with the new values.
            v.UserValues = new List<string>(values);

            if (param.Type == ParameterType.Password)
            {
                for (int i = 0; i < v.UserValues.Count; i++)
                    v.UserValues[i] = Security.Encrypt(v.UserValues[i]);
            }

            DatabaseManager.Instance.SaveParameterValues(v);
        }

        public string[] LoadValues(Parameter param)
        {
            Settings values = DatabaseManager.Instance.GetParameterValues(key,param.StorageName);

            if (values.UserValues == null)
                return new string[] { };

            List<string> result = new List<string>(values.UserValues);

            if (param.Type==ParameterType.Password)
            {
                for (int i = 0; i < result.Count; i++)
                {
                    try
                    {
                        result[i] = Security.Decrypt(result[i]);
                    }
                    catch
                    {
                        // Entries that fail to decrypt are dropped, and the decrement keeps i on
                        // the entry that shifted into this slot.
                        result.RemoveAt(i);
                        i--;
                    }
                }
            }

            return result.ToArray();
        }
    }
}
