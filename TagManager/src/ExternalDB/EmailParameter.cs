/*
 * Accepts input that contains an email-like match. The pattern is unanchored, so text around the
 * match is accepted too.
 */
using System.Text.RegularExpressions;

namespace TagManager.ExternalDB
{
    public class EmailParameter : Parameter
    {
        public override bool IsValid(string input)
        {
            Regex validMailAddress = 
                new Regex("[\\w._%+-]+@[\\w.-]+\\.\\w{2,4}");
            return validMailAddress.Match(input).Success;
        }
    }
}
