using System;
using System.Linq;

namespace TagManager.ExternalDB {
    /// <summary>
    /// Types of parameters that can be provided and asked for by the external system
    /// </summary>
    public enum ParameterType {
        /// <summary>
        /// The members have no explicit values, so their order fixes their numbers. If these are
        /// stored or sent to another system, new members should go at the end.
        /// </summary>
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

    /// <summary>
    /// Interface for passing data across from TagManager to an external system to save/load stored
    /// parameters.  The implementor must be able to perform CRUD operations on any given Parameter object
    /// </summary>
    public interface IStoreParameters {
        /// <summary>
        /// Load and return values for the specific parameter, or null if no previous values are saved
        /// </summary>
        /// <param name="param">Identifying information to use to search for any saved values</param>
        /// <returns>An array of values previously saved, or null if no values exist for this parameter</returns>
        string[] LoadValues(Parameter param);

        /// <summary>
        /// Saves a value for the specified parameter. This will be overwritten by future saves to this same value,
        /// or depending on settings, it may be saved in addition to previously saved values
        /// </summary>
        void SaveValue(Parameter param, string value);
        
        /// <summary>
        /// Deletes the most recently saved value, which could be the only saved value.
        /// </summary>
        void DeleteValue(Parameter param);

        /// <summary>
        /// Permanently replaces any saved values with the ones given. The values array should be either null
        /// or blank indicating no values at the end of this method invocation.
        /// </summary>
        void ReplaceValues(Parameter param, string[] values);
    }

    /// <summary>
    /// How the implementor must treat multiple parameter values to be saved. None will not save any values,
    /// One will forget any older values and replace the existing ones, and Multiple will hold onto all the
    /// values and be able to retrieve a list of them.
    /// </summary>
    public enum ParameterRememberOption {
        /// <summary>
        /// None means LoadValues returns null for the parameter. One keeps at most one value, with
        /// each SaveValue replacing the one before. Multiple adds to a list, so DeleteValue removes
        /// only the most recent entry.
        /// </summary>
        None,
        One,
        Multiple
    }
}
