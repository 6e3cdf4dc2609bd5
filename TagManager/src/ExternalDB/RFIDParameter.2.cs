/*
 * Accepts input only when parsing any length, right-aligned, gives something other than
 * RFIDTag.Empty.
 */
namespace TagManager.ExternalDB
{
    // Describes an RFID tag
    public class RFIDParameter : Parameter
    {
        public override bool IsValid(string input)
        {
            return (RFIDTag.FromString(input, RFIDTag.RFIDParseMode.AnyLengthRightAligned) != RFIDTag.Empty);
        }
    }
}
