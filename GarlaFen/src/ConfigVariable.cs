/*
 * Defines the configuration data model and a few shared helpers. ConfigVariable is an abstract
 * base holding an identifier, group, type, numeric range, display name, current and previous
 * string values and an optional map of numbered options. ConfigIdCodeFormat is an immutable preset
 * record, and PredefinedConfigs builds a fixed catalog of these presets once from localized text
 * and returns the same instances every time. VersionStringCompare orders dotted version strings
 * numerically, part by part, after cutting each string at its first comma.
 */
using GarlaFen.Localization;
using System;
using System.Collections.Generic;

namespace GarlaFen
{
    public abstract class ConfigVariable
    {
        /// <summary>
        /// True only when _type is Enumerate; presumably the case where Options supplies the
        /// allowed values.
        /// </summary>
        public bool IsEnumerate { get { return _type == ConfigVariableType.Enumerate; } }

        /// <summary>
        /// The base constructor assigns none of these fields, so each stays at its default (null, 0
        /// or the enum's zero value) until a derived class sets it.
        /// </summary>
        protected object _id;
        public object ID { get { return _id; } }
        protected string _group;
        public string Group { get { return _group; } }
        protected ConfigVariableType _type;
        public ConfigVariableType Type { get { return _type; } }
        /// <summary>
        /// Numeric bounds for the variable; the base class stores them but never checks Value
        /// against them.
        /// </summary>
        protected long _min, _max;
        public long Min { get { return _min; } }
        public long Max { get { return _max; } }
        protected string _name;
        public string Name { get { return _name; } set { _name = value; } }


        /// <summary>
        /// Only a derived class can write _oldvalue, because OldValue has no setter.
        /// </summary>
        protected string _value, _oldvalue;
        public string OldValue { get { return _oldvalue; } }

        public string Value { get { return _value; } set { _value = value; } }

        /// <summary>
        /// By default this reads and writes the same _value as Value, so the two stay identical
        /// unless a derived class overrides it.
        /// </summary>
        public virtual string ConfigValue
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Stays null unless a derived class fills it, so callers of Options must handle null.
        /// </summary>
        protected Dictionary<int, string> _options = null;
        public Dictionary<int, string> Options { get { return _options; } }
        /// <summary>
        /// Protected, so only derived classes can create a ConfigVariable.
        /// </summary>
        protected ConfigVariable() { }

    }


    /// <summary>
    /// Immutable description of one preset: all fields are readonly and set once in the
    /// constructor.
    /// </summary>
    public class ConfigIdCodeFormat
    {
        //Formats
        public readonly int id;
        public readonly string name;
        public readonly string description_en;
        public readonly string example;
        /// <summary>
        /// Category number used by the catalog below: 0 for factory defaults, 1 for ID code
        /// formats, 2 for device presets, 3 for country presets.
        /// </summary>
        public readonly int group;

        /// <summary>
        /// The second text argument, desc1, is stored as description_en.
        /// </summary>
        public ConfigIdCodeFormat(int id, string name, string desc1, string example, int group)
        {
            this.id = id;
            this.name = name;
            this.description_en = desc1;
            this.example = example;
            this.group = group;
        }
    }

    /// <summary>
    /// The static readonly fields are built from Translations once, when the class is first used,
    /// so later changes to the values Translations returns do not reach these presets.
    /// </summary>
    public static class PredefinedConfigs
    {
        //Standard

        private readonly static ConfigIdCodeFormat FactoryDefaults_format =
            new ConfigIdCodeFormat(0, Translations.Factory_Defaults, Translations.Set_reader_to_Factory_defaults, "", 0);
        /// <summary>
        /// The factory-default variants differ only in the model suffix appended to the name; the
        /// description, empty example and group 0 are the same for all of them.
        /// </summary>
        private readonly static ConfigIdCodeFormat FactoryDefaults_6000_format =
            new ConfigIdCodeFormat(0, Translations.Factory_Defaults + "(6000)", Translations.Set_reader_to_Factory_defaults, "", 0);
        private readonly static ConfigIdCodeFormat FactoryDefaults_8030_format =
            new ConfigIdCodeFormat(0, Translations.Factory_Defaults + "(8030/50)", Translations.Set_reader_to_Factory_defaults, "", 0);
        private readonly static ConfigIdCodeFormat FactoryDefaults_9030_format =
            new ConfigIdCodeFormat(0, Translations.Factory_Defaults + "(9030/50)", Translations.Set_reader_to_Factory_defaults, "", 0);
        private readonly static ConfigIdCodeFormat FactoryDefaults_9060_format =
            new ConfigIdCodeFormat(0, Translations.Factory_Defaults + "(9060)", Translations.Set_reader_to_Factory_defaults, "", 0);

        //ID code formats
        private readonly static ConfigIdCodeFormat _15digit_format =
            new ConfigIdCodeFormat(0, "15 " + Translations.digits, Translations.Set_ID_code_format_to + " 15 " + Translations.digits, "999000012345678", 1);
        /// <summary>
        /// The example strings show the expected output for each format; for instance, the 16-digit
        /// example puts a space after the 3-digit country code.
        /// </summary>
        private readonly static ConfigIdCodeFormat _16digit_format =
            new ConfigIdCodeFormat(0, "16 " + Translations.digits, Translations.Set_ID_code_format_to + " 16 " + Translations.digits, "999 000012345678", 1);
        private readonly static ConfigIdCodeFormat _27digit_format =
            new ConfigIdCodeFormat(0, "27 " + Translations.digits, Translations.Set_ID_code_format_to + " 27 " + Translations.digits, "A 00000 0 0982 000079862582", 1);
        private readonly static ConfigIdCodeFormat _hex_format =
            new ConfigIdCodeFormat(0, "hex format", Translations.Set_ID_code_format_to + " hex", "8000F9C0075BCD15", 1);
        private readonly static ConfigIdCodeFormat _iso_time_format =
            new ConfigIdCodeFormat(0, "ISO 24631-6 " + Translations.with_timestamp, Translations.format_to_ISO_246316 + " (" + Translations.with_timestamp + ")", "(STX)11040009990000123456781208311840", 1);
        private readonly static ConfigIdCodeFormat _iso_notime_format =
            new ConfigIdCodeFormat(0, "ISO 24631-6", Translations.format_to_ISO_246316, "(STX)1104000999000012345678", 1);
        private readonly static ConfigIdCodeFormat _rs3x0_default_format =//This fixes a bug in format settings for RS320/340, so it not really a standard format, but rather a idcodeformat that should be used with RS320s
            new ConfigIdCodeFormat(0, Translations.RS3x0_default_ID_code_format, Translations.Set_to_default_format_RS320_RS340, "LA FRA 000012345678", 1);
        //New predefined settings
        private readonly static ConfigIdCodeFormat _computer_format =
            new ConfigIdCodeFormat(1, Translations.Computer, Translations.Configure_the_reader_to_connect_to_a_computer_in_Slave_mode, "", 2);
        /// <summary>
        /// These presets, along with the computer and Zebra printer presets, are created with id 1;
        /// every other preset uses id 0.
        /// </summary>
        private readonly static ConfigIdCodeFormat _tru_test15_format =
            new ConfigIdCodeFormat(1, "Tru-Test XR3000BT - 15 " + Translations.digits, Translations.Adjust_Bluetooth_settings_to_connect_to_XR3000BT_msg, "999000012345678", 2);
        private readonly static ConfigIdCodeFormat _tru_test16_format =
            new ConfigIdCodeFormat(1, "Tru-Test XR3000BT - 16 " + Translations.digits, Translations.Adjust_Bluetooth_settings_to_connect_to_XR3000BT_msg, "999 000012345678", 2);
        private readonly static ConfigIdCodeFormat _zebra_printer_format =
            new ConfigIdCodeFormat(1, Translations.Zebra_Printer, Translations.This_configuration_prepare_the_reader_to_Zebra_printer_msg, "", 2);
        /// <summary>
        /// Country presets use group 3.
        /// </summary>
        private readonly static ConfigIdCodeFormat _country_uruguay_format =
            new ConfigIdCodeFormat(0, "Uruguay", Translations.Set_ID_code_format_used_in_Uruguay, "#858000012345678", 3);
        private readonly static ConfigIdCodeFormat _country_us_format =
            new ConfigIdCodeFormat(0, "US Standard Configuration", Translations.Set_equivalent_settings_used_with_RS320_RS340HD_readers, "999000012345678", 3);

        // One instance each, so ApplyFormat can compare presets with ==.
        public static ConfigIdCodeFormat FactoryDefaults() { return FactoryDefaults_format; }
        public static ConfigIdCodeFormat FactoryDefaults_6000() { return FactoryDefaults_6000_format; }
        public static ConfigIdCodeFormat FactoryDefaults_8030() { return FactoryDefaults_8030_format; }
        public static ConfigIdCodeFormat FactoryDefaults_9030() { return FactoryDefaults_9030_format; }
        public static ConfigIdCodeFormat FactoryDefaults_9060() { return FactoryDefaults_9060_format; }
        public static ConfigIdCodeFormat _15digit() { return _15digit_format; }
        public static ConfigIdCodeFormat _16digit() { return _16digit_format; }
        public static ConfigIdCodeFormat _27digit() { return _27digit_format; }
        public static ConfigIdCodeFormat _hex() { return _hex_format; }
        public static ConfigIdCodeFormat _iso_time() { return _iso_time_format; }
        public static ConfigIdCodeFormat _iso_notime() { return _iso_notime_format; }
        public static ConfigIdCodeFormat _rs3x0_default() { return _rs3x0_default_format; }
        public static ConfigIdCodeFormat _computer() { return _computer_format; }
        public static ConfigIdCodeFormat _tru_test15() { return _tru_test15_format; }
        public static ConfigIdCodeFormat _tru_test16() { return _tru_test16_format; }
        public static ConfigIdCodeFormat _zebra_printer() { return _zebra_printer_format; }
        public static ConfigIdCodeFormat _country_uruguay() { return _country_uruguay_format; }
        public static ConfigIdCodeFormat _country_us() { return _country_us_format; }
    }

    /// <summary>
    /// Compares dotted version strings (anything after a comma is ignored)
    /// </summary>
    public class VersionStringCompare : IComparer<string>
    {
        private int skip = 0;

        /// <summary>
        /// skip_digits is the number of leading dot-separated parts that Compare ignores; 0
        /// compares every part.
        /// </summary>
        public VersionStringCompare(int skip_digits = 0)
        {
            skip = skip_digits;
        }

        public int Compare(string x, string y)
        {
            // A comma is only cut when IndexOf returns more than 0, so a string that starts with a
            // comma is kept whole.
            if (x.IndexOf(',') > 0) x = x.Substring(0, x.IndexOf(','));
            if (y.IndexOf(',') > 0) y = y.Substring(0, y.IndexOf(','));

            string[] x_parts = x.Split('.');
            string[] y_parts = y.Split('.');

            // A missing part counts as 0, so "2.1" equals "2.1.0" and "2.2" is above "2.1.4".
            // The first skip parts are ignored, so with skip 1 "4.2.7" and "5.2.7" compare equal.
            for (int i = skip; i < Math.Max(x_parts.Length, y_parts.Length); i++)
            {
                // Each part goes through int.Parse, so a part that is not an integer, such as
                // "2a", makes the comparison throw.
                int x_number = i < x_parts.Length ? int.Parse(x_parts[i]) : 0;
                int y_number = i < y_parts.Length ? int.Parse(y_parts[i]) : 0;
                // Parts are compared as numbers, not text, so "1.10" is above "1.9"; the
                // difference 10 - 9 = 1 is returned, and only its sign matters to callers.
                if (x_number != y_number) return x_number - y_number;
            }
            // Reached when every compared part is equal, including when skip is at least the
            // number of parts in both strings.
            return 0;
        }
    }
}
