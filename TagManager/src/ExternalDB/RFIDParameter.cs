/*
 * Accepts only text that parses, right-aligned at any length, to an RFID tag other than
 * RFIDTag.Empty.
 */
using GarlaFen;
namespace TagManager.ExternalDB
{
    public class RFIDParameter : Parameter
    {
        public override bool IsValid(string input)
        {
            return RFIDTag.FromString(input, RFIDTag.RFIDParseMode.AnyLengthRightAligned) != RFIDTag.Empty;
        }
    }
}
