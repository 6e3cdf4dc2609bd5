/*
 * Optional abilities a reader protocol may offer beside ReaderProtocol. TagManager tests a
 * connected reader with "is" against these to decide which pages and buttons it shows.
 */
using System;
using System.Collections.Generic;

namespace GarlaFen
{
    /// <summary>
    /// A firmware part of a reader that can be re-programmed.
    /// </summary>
    public interface IReaderReprogram
    {
        string Name { get; }
        string FolderName { get; }
        string GetCurrentVersion();
        string GetCurrentBtVersion();
        string GetCurrentBtHw();
        IComparer<string> VersionComparer();
        bool StartReprogram(string filename);
    }

    public interface IReaderClock
    {
        bool GetClock(ref DateTime dt);
        bool SetClock(DateTime dt);
    }

    public interface IReaderDeleteFile
    {
        bool DeleteFile(ReaderFile file);
    }

    public interface IFileUpload
    {
        object UploadFile(string name, string[] field_names, TagRead[] tags);
        int UploadUserfieldsMax { get; }
        int UploadUserfieldsMaxLength { get; }
        int UploadFilenameMaxLength { get; }
        bool CanCompareSessions { get; }
        /// <summary>
        /// file_id is typed object, the same type UploadFile returns.
        /// </summary>
        bool CompareSession(object file_id, CompareAction alert);
    }

    public interface IReaderConfig
    {
        /// <summary>
        /// DorlaviaProtocolBasic's GetVariables sends "vl", replaces its variable cache with the
        /// parsed list and throws when the reply lacks the final "OK"; GetBasicVariables there
        /// lists only while that cache is empty.
        /// </summary>
        IList<ConfigVariable> GetVariables();
        IList<ConfigVariable> GetBasicVariables();
        bool GetVariable(ConfigVariable var);
        /// <summary>
        /// In DorlaviaProtocolBasic this overload sends "vr &lt;id&gt;" and returns false, with
        /// value left empty, unless the reply is "OK(...)"; the other overload changes Value only
        /// on success.
        /// </summary>
        bool GetVariable(int id, out string value);
        /// <summary>
        /// For an enumeration the Dorlavia implementation sends only the leading digits of Value,
        /// then copies the value into a cached variable with the same ID.
        /// </summary>
        bool SetVariable(ConfigVariable var);
        string GroupName(string group_id);
        /// <summary>
        /// Serialise writes the same line form the "vl" listing uses, so Deserialise reads it back;
        /// Deserialise throws FormatException when the line has too few columns or does not parse.
        /// </summary>
        string Serialise(ConfigVariable var);
        ConfigVariable Deserialise(string txt);
        /// <summary>
        /// DorlaviaProtocolBasic offers no formats here: an empty array, and ApplyFormat returns
        /// false.
        /// </summary>
        ConfigIdCodeFormat[] GetAvailableFormats();
        bool ApplyFormat(ConfigIdCodeFormat id);
    }

    public interface IReaderBluetooth
    {
        string BluetoothAddress { get; }
        void BluetoothReset();
        Dictionary<string, string> BluetoothDiscover();
        bool BluetoothPower { get; set; }
        bool BluetoothActive { get; }
    }

    public interface IReaderLocalizable
    {
        string GetLanguage();
        void SetLanguage(string language);
    }

    public interface IReaderProfiles
    {
        string[] GetProfileList();
        bool LoadProfile(string idx);
        bool SaveProfile(string name);
        bool DeleteProfile(string name);
    }

    public interface IDataEntryList
    {
        List<DataEntryList> GetDataEntryListHeaders();
        bool CreateDataEntryList(DataEntryList list);
        List<string> ReadDataEntryList(int liste_index);
        bool AddDataEntryItem(int liste_index, string item);
        bool ClearDataEntryLists();
        bool SetActiveDataEntryLists(int[] active_list);
        bool DataEntryEnabled { get; set; }
    }

    public interface ISessionNames
    {
        List<string> GetSessionNames();
        bool AddSessionName(string item);
        bool ClearSessionNames();
    }

    public interface IConfigurator
    {
        void start_configurator();
    }
}
