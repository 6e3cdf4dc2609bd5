/*
 * Contract for loading, saving, deleting and replacing stored string values per Parameter, plus
 * enums for parameter input kinds and how many values to remember.
 */
using System;

namespace TagManager.ExternalDB
{
    public interface IStoreParameters
    {
        string[] LoadValues(Parameter param);
        void SaveValue(Parameter param, string value);
        void DeleteValue(Parameter param);
        void ReplaceValues(Parameter param, string[] values);
    }

    public enum ParameterType
    {
        Text,
        Password,
        Date,
        Time,
        DateTime,
        Boolean,
        SingleOption,
        MultiOption,
        Note
    }

    public enum ParameterRememberOption
    {
        None,
        One,
        Multiple
    }
}
