/*
 * Keeps parameter values in the registry under reg, either as one named value or as a
 * most-recent-first history of up to ten entries in a subkey named after the parameter. SaveValue
 * builds the history from LoadValues, so password entries are decrypted on read and encrypted
 * again on write.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using TagManager.ExternalDB;

namespace TagManager
{
    public class StoreParametersRegistry : IStoreParameters
    {
        /// <summary>
        /// Root key that holds each parameter's value or history subkey; values are set and deleted
        /// on it directly.
        /// </summary>
        private RegistryKey reg;

        public void SaveValue(Parameter param, string value)
        {
            if (param.Remember == ParameterRememberOption.One)
            {
                if (param.Type == ParameterType.Password)
                    value = Security.Encrypt(value);

                reg.SetValue(param.Name, value);                
            }
            else if (param.Remember == ParameterRememberOption.Multiple)
            {
                RegistryKey key;
                if (reg.GetSubKeyNames().Contains(param.Name))
                    key = reg.OpenSubKey(param.Name, true);
                else
                    key = reg.CreateSubKey(param.Name);

                // Moves the saved value to the front without duplicates, e.g. history [a, b, c]
                // saved with b becomes [b, a, c], then trims it to ten.
                var li = new List<string>(LoadValues(param));
                li.RemoveAll(x => x == value);
                li.Insert(0, value);
                
                while (li.Count > 10)
                    li.RemoveAt(10);

                for (int i = 0; i < li.Count; i++)
                {
                    // Every entry is encrypted again here because LoadValues returned them
                    // decrypted.
                    if (param.Type == ParameterType.Password)
                        li[i] = Security.Encrypt(li[i]);

                    key.SetValue(i.ToString(), li[i]);
                }

                key.Close();
            }
        }

        public void DeleteValue(Parameter param)
        {
            if (param.Remember == ParameterRememberOption.One)
            {
                reg.DeleteValue(param.Name);
            }
            else if (param.Remember == ParameterRememberOption.Multiple)
            {
                // Removes the history subkey together with all its numbered values.
                reg.DeleteSubKeyTree(param.Name);
            }
        }

        public string[] LoadValues(Parameter param)
        {
            var v = new List<string>();

            if (param.Remember == ParameterRememberOption.One)
            {
                var val = reg.GetValue(param.Name);
                if (val is string)
                    v.Add((string)val);
            }
            else if (param.Remember == ParameterRememberOption.Multiple)
            {
                var key = reg.OpenSubKey(param.Name);

                if (key == null)
                    return new string[0];

                // Reads the slot names "0" to "9" that SaveValue writes, skipping slots that are
                // missing or not strings.
                for (int i = 0; i < 10; i++)
                {
                    var val = key.GetValue(i.ToString());
                    if (val is string)
                        v.Add((string)val);
                }

                key.Close();
            }

            if (param.Type == ParameterType.Password)
            {
                for (int i = 0; i < v.Count; i++)
                {
                    try
                    {
                        v[i] = Security.Decrypt(v[i]);
                    }
                    catch
                    {
                        // An entry that fails to decrypt is dropped, and the index steps back so
                        // the entry shifted into this slot is still checked.
                        v.RemoveAt(i);
                        i--;
                    }
                }
            }

            return v.ToArray();
        }

        public void ReplaceValues(Parameter param, string[] values)
        {
            // This store gives callers a NotSupportedException for replacing a whole list.
            throw new NotSupportedException();
        }
    }
}
