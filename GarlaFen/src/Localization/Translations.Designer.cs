/*
 * Strongly typed access to the Translations resource (manifest name
 * GarlaFen.Localization.Translations), in the form the resource designer writes.
 */
namespace GarlaFen.Localization {
    using System;

    internal class Translations {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Translations() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GarlaFen.Localization.Translations", typeof(Translations).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string AFX100_BluetoothSettings {
            get {
                return ResourceManager.GetString("AFX100_BluetoothSettings", resourceCulture);
            }
        }

        internal static string AFX100_ReaderSettings {
            get {
                return ResourceManager.GetString("AFX100_ReaderSettings", resourceCulture);
            }
        }

        internal static string Adjust_Bluetooth_settings_to_connect_to_XR3000BT_msg {
            get {
                return ResourceManager.GetString("Adjust_Bluetooth_settings_to_connect_to_XR3000BT_msg", resourceCulture);
            }
        }

        internal static string Are_you_sure_you_want_to_continue {
            get {
                return ResourceManager.GetString("Are_you_sure_you_want_to_continue", resourceCulture);
            }
        }

        internal static string Computer {
            get {
                return ResourceManager.GetString("Computer", resourceCulture);
            }
        }

        internal static string Configure_the_reader_to_connect_to_a_computer_in_Slave_mode {
            get {
                return ResourceManager.GetString("Configure_the_reader_to_connect_to_a_computer_in_Slave_mode", resourceCulture);
            }
        }

        internal static string Factory_Defaults {
            get {
                return ResourceManager.GetString("Factory_Defaults", resourceCulture);
            }
        }

        internal static string Format_File_System {
            get {
                return ResourceManager.GetString("Format_File_System", resourceCulture);
            }
        }

        internal static string Getting_reader_information {
            get {
                return ResourceManager.GetString("Getting_reader_information", resourceCulture);
            }
        }

        internal static string GprPlus_Group_Advanced_Settings {
            get {
                return ResourceManager.GetString("GprPlus_Group_Advanced_Settings", resourceCulture);
            }
        }

        internal static string GprPlus_Group_Basic_Settings {
            get {
                return ResourceManager.GetString("GprPlus_Group_Basic_Settings", resourceCulture);
            }
        }

        internal static string HprLite_Group_Advanced_Settings {
            get {
                return ResourceManager.GetString("HprLite_Group_Advanced_Settings", resourceCulture);
            }
        }

        internal static string HprLite_Group_Basic_Settings {
            get {
                return ResourceManager.GetString("HprLite_Group_Basic_Settings", resourceCulture);
            }
        }

        internal static string LPR_Group_Bluetooth_Settings {
            get {
                return ResourceManager.GetString("LPR_Group_Bluetooth_Settings", resourceCulture);
            }
        }

        internal static string LPR_Group_Reader_Settings {
            get {
                return ResourceManager.GetString("LPR_Group_Reader_Settings", resourceCulture);
            }
        }

        internal static string RS3x0_default_ID_code_format {
            get {
                return ResourceManager.GetString("RS3x0_default_ID_code_format", resourceCulture);
            }
        }

        internal static string RS4x_maintenance_formatting_msg {
            get {
                return ResourceManager.GetString("RS4x_maintenance_formatting_msg", resourceCulture);
            }
        }

        internal static string Reader_Information {
            get {
                return ResourceManager.GetString("Reader_Information", resourceCulture);
            }
        }

        internal static string Set_ID_code_format_to {
            get {
                return ResourceManager.GetString("Set_ID_code_format_to", resourceCulture);
            }
        }

        internal static string Set_ID_code_format_used_in_Uruguay {
            get {
                return ResourceManager.GetString("Set_ID_code_format_used_in_Uruguay", resourceCulture);
            }
        }

        internal static string Set_equivalent_settings_used_with_RS320_RS340HD_readers {
            get {
                return ResourceManager.GetString("Set_equivalent_settings_used_with_RS320_RS340HD_readers", resourceCulture);
            }
        }

        internal static string Set_reader_to_Factory_defaults {
            get {
                return ResourceManager.GetString("Set_reader_to_Factory_defaults", resourceCulture);
            }
        }

        internal static string Set_to_default_format_RS320_RS340 {
            get {
                return ResourceManager.GetString("Set_to_default_format_RS320_RS340", resourceCulture);
            }
        }

        internal static string This_configuration_prepare_the_reader_to_Zebra_printer_msg {
            get {
                return ResourceManager.GetString("This_configuration_prepare_the_reader_to_Zebra_printer_msg", resourceCulture);
            }
        }

        internal static string Zebra_Printer {
            get {
                return ResourceManager.GetString("Zebra_Printer", resourceCulture);
            }
        }

        internal static string digits {
            get {
                return ResourceManager.GetString("digits", resourceCulture);
            }
        }

        internal static string format_to_ISO_246316 {
            get {
                return ResourceManager.GetString("format_to_ISO_246316", resourceCulture);
            }
        }

        internal static string with_timestamp {
            get {
                return ResourceManager.GetString("with_timestamp", resourceCulture);
            }
        }
    }
}
