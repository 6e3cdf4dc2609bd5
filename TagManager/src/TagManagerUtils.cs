using System;
using System.Linq;

namespace TagManager {
	/// <summary>
	/// Specifies when to update the tag database (used in the settings file)
	/// Order must NOT change - required by preferences file compatibility
	/// </summary>
	public enum Update_freq { Update_Never,Update_Weekly,Update_Monthly,Update_Always };

    /// <summary>
    /// Specifies the possible columns in the tag grid - this is mainly used when exporting to eID, and the column
    /// types are forced to specific types that can later be mapped eID fields
    /// </summary>
    public enum TagGridColumns {
        /// <summary>
        /// These values are column indices in the grid and are also used as positions in the
        /// GetTags columns array. Changing them shifts every export mapping.
        /// </summary>
        Group = 0,
        Index = 1,
        Checkbox = 2,
        RFID = 3,
        Lookup = 4,
        Timestamp = 5,
        TagType = 6,
        /// <summary>
        /// User-defined fields start at this index, so the first user field is column 7. Any new
        /// fixed column has to be placed before it, and this value raised by one.
        /// </summary>
        UserFieldStart = 7,
    }

	/// <summary>
	/// Specifies the available geographic regions for RFID tag compliance
	/// </summary>
	public enum Region_code { Global,Uruguay,USA,Australia,NewZealand }
}
