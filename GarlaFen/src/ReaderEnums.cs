/*
 * Enumerations shared by the reader protocols and by TagManager.
 */
namespace GarlaFen
{
    /// <summary>
    /// Kind of a tag reading. One set serves the reader library (first block) and the names
    /// TagManager's grid, import and display code use (second block); every member has its own
    /// value, because TagManager stores it in its database.
    /// </summary>
    public enum eTagType
    {
        Unknown = 0,
        HDX = 1,
        FDXB = 2,
        HDXIND = 3,
        FDXBIND = 4,
        FDXA = 5,
        AVID = 6,
        TRV = 7,

        FDX = 8,
        INVALID = 9,
        BHDX = 10,
        IHDX = 11,
        MANUAL = 12,
        eHDXTag = 13,
        eFDXTag = 14,
        FDXB_UK = 15,
        FDX_Other = 16,
        HDX_Other = 17,
        Format01FDXA = 18,
        Format03FDXB = 19,
        Format61Avid = 20,
        FormatUnknown = 21,
        Default = 22,
    }

    /// <summary>
    /// Kind of a reader configuration variable. The first block is this library's own set (also
    /// the one CtrlConfigureReader.2 switches on); the second block holds the names
    /// CtrlConfigureReader switches on, each the same kind as its counterpart, in the order of the
    /// two switches.
    /// </summary>
    public enum ConfigVariableType
    {
        Unknown,
        Boolean,
        ByteSignedRange,
        ByteUnsignedRange,
        IntSignedRange,
        Bytes,
        Enumerate,
        String,
        MaskedByte,
        FilterList,
        GsmPlan,
        ByteArray,
        MACAddress,

        READONLY,
        BOOLEAN = Boolean,
        MAN8N = ByteSignedRange,
        MAN16N = ByteUnsignedRange,
        MAN32N = IntSignedRange,
        MANHEX = Bytes,
        MANCOMB = Enumerate,
        MANSTRING = String,
        MANMASKED = MaskedByte,
    }

    /// <summary>
    /// What the reader signals when a tag read during a compare session is (not) in the uploaded
    /// session. The values follow the upload dialog's alert list; readers are sent value + 1.
    /// </summary>
    public enum CompareAction
    {
        Both = 0,
        Found = 1,
        NotFound = 2,
        None = 3,
    }

    /// <summary>
    /// Variable numbers the RS4x0 presets write with "vw &lt;id&gt; &lt;value&gt;". Language (300)
    /// and the other plain numbers are used as ints.
    /// </summary>
    public enum ConfigVariableID
    {
        RS300_BTAddress = 200,
        RS300_ID_Construct = 201,
        RS300_extract_read_only = 202,
        RS300_retag = 203,
        RS300_aux = 204,
        RS300_aux_ISO_CC = 205,
        RS300_aux_pos_code = 206,
        RS300_aux_prepend_len = 207,
        RS300_aux_strip_len = 208,
        RS300_aux_prepend_cfg = 209,
        RS300_aux_hex_or_dec = 210,
        RS300_rdrep = 211,
        RS300_clock_display = 212,
        RS300_retag_data_type = 213,
        RS300_reserved_1 = 214,
        RS300_LPR_operating_mode = 215,
        RS300_PAN_ID = 216,
        RS300_PAN_role = 217,
        bluetooth_secpincode = 218,
    }

    /// <summary>
    /// The leading underscores are there because C# identifiers cannot start with a digit.
    /// </summary>
    public enum RfidDisplayFormat
    {
        _15Digit,
        _16Digit,
        _27Digit,
        Hex
    }

    // ReaderSettings enums: each value already sits inside its mask (ReaderSettings.cs).

    /// <summary>IdCodeFormat bits 0-2.</summary>
    public enum InitialCharacterValues
    {
        None = 0x0000,
        L = 0x0001,
        G = 0x0002,
        X = 0x0003,
        Sharp = 0x0004,
    }

    /// <summary>IdCodeFormat bits 3, 4 and 7.</summary>
    public enum RecordDelimiterCharacterValues
    {
        Comma = 0x0000,
        Semicolon = 0x0008,
        Space = 0x0010,
        Tabulator = 0x0018,
    }

    /// <summary>IdCodeFormat bits 5-6.</summary>
    public enum TagTypeIdentifierValues
    {
        None = 0x0000,
        Valbelio = 0x0020,
        Tiris = 0x0040,
    }

    /// <summary>IdCodeFormat bits 12-13.</summary>
    public enum SendDuplicatesNew
    {
        DoNotSend = 0x0000,
        Send = 0x1000,
        SendReRead = 0x2000,
    }

    /// <summary>IdCodeMemorySetings bits 4-7.</summary>
    public enum SearchDuplicatesLevel
    {
        Last = 0x00,
        Last25 = 0x10,
        Last50 = 0x20,
        Last75 = 0x30,
        Last100 = 0x40,
        Last200 = 0x50,
        Last500 = 0x60,
        Last1000 = 0x70,
        All = 0x80,
    }
}
