/*
 * Accepts input when Match finds an address-like substring: local part, @, domain, then a 2–4
 * character ending.
 */
using System.Text.RegularExpressions;

namespace TagManager.ExternalDB
{
    // Describes an Email Address
    public class EmailParameter : Parameter
    {
        public override bool IsValid(string input)
        {
            Regex pattern = new Regex("[\\w._%+-]+@[\\w.-]+\\.\\w{2,4}");
            return pattern.Match(input).Success;
        }
    }
}
