/*
 * Stores parameter values in the registry key held in reg. A parameter remembered as One is kept
 * as a single named value. One remembered as Multiple gets a subkey with values named "0" to "9",
 * newest first. Passwords are encrypted on write and decrypted on read, and SaveValue builds its
 * new list from LoadValues, so it works on plaintext.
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
        private RegistryKey reg;

        public void SaveValue(Parameter param, string value)
        {
            if (param.Remember == ParameterRememberOption.One)
            {
                if(param.Type == ParameterType.Password)
                {
                    value = Security.Encrypt(value);
                }
                reg.SetValue(param.Name, value);
            }
            else if (param.Remember == ParameterRememberOption.Multiple)
            {
                RegistryKey key;
                // Opened writable because SetValue needs write access to the subkey.
                if (reg.GetSubKeyNames().Contains(param.Name))
                {
                    key = reg.OpenSubKey(param.Name, true);
                }
                else
                {
                    key = reg.CreateSubKey(param.Name);
                }

                // LoadValues returns decrypted text, so the duplicate check compares plaintext.
                // For example, with ten values stored and a new one, the insert makes eleven and
                // the loop drops index 10, the oldest.
                List<string> values = new List<string>(LoadValues(param));
                values.RemoveAll(x => x == value);
                values.Insert(0, value);
                while (values.Count > 10)
                {
                    values.RemoveAt(10);
                }

                for (int i = 0; i < values.Count; ++i)
                {
                    // Every entry is encrypted again, since all of them came back decrypted from
                    // LoadValues.
                    if (param.Type == ParameterType.Password)
                    {
                        values[i] = Security.Encrypt(values[i]);
                    }
                    key.SetValue(i.ToString(), values[i]);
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
                // Removes the subkey together with all its numbered values.
                reg.DeleteSubKeyTree(param.Name);
            }
        }

        public string[] LoadValues(Parameter param)
        {
            List<string> values = new List<string>();

            if (param.Remember == ParameterRememberOption.One)
            {
                object data = reg.GetValue(param.Name);

                if (data is string)
                {
                    values.Add((string)data);
                }
            }
            else if (param.Remember == ParameterRememberOption.Multiple)
            {
                RegistryKey key = reg.OpenSubKey(param.Name);

                if (key == null)
                {
                    return new string[] { };
                }

                // Reads only slots 0 to 9, and a missing slot is skipped rather than ending the
                // read.
                for (int i = 0; i < 10; ++i)
                {
                    object data = key.GetValue(i.ToString());

                    if (data is string)
                    {
                        values.Add((string)data);
                    }
                }
                key.Close();
            }

            if (param.Type == ParameterType.Password)
            {
                for (int i = 0; i < values.Count; ++i)
                {
                    // An entry that fails to decrypt is dropped, and i steps back so the entry
                    // that moves into its place is still checked. With three entries where the
                    // second fails, the third moves to index 1 and is decrypted next.
                    try
                    {
                        values[i] = Security.Decrypt(values[i]);
                    }
                    catch
                    {
                        values.RemoveAt(i);
                        --i;
                    }
                }
            }

            return values.ToArray();
        }

        public void ReplaceValues(Parameter param, string[] values)
        {
            // Always throws, so lists can't be replaced as a whole through this store.
            throw new NotSupportedException();
        }
    }
}
