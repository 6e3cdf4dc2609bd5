/*
 * Defines a load/unload contract for forms, plus enums for update frequency, region and RFID
 * display format.
 */
using System.Windows.Forms;

namespace TagManager
{
    interface ITagManagerForm
    {
        void Loaded();
        bool Unload();
    }

    public enum Update_freq
    {
        Update_Never,
        Update_Weekly,
        Update_Monthly,
        Update_Always
    }

    public enum Region_code
    {
        Global,
        Uruguay,
        USA,
        Australia,
        NewZealand
    }

    public enum RfidDisplayFormat
    {
        _15Digit,
        _16Digit,
        _27Digit,
        Hex,
    }
}
