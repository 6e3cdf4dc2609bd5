/*
 * Sets up the NLIS external database and its parameter types. The NLIS singleton defines the
 * account parameters, the PIC property parameter and six transaction types, and it writes the SOAP
 * envelope around a transaction body. NLISTransaction posts the finished XML bytes to the server
 * URL chosen by the hidden server option. The parameter subclasses validate PICs with per-prefix
 * patterns and checksums, and also validate NLIS IDs or RFID tags, chain numbers and operator
 * numbers. PropertyParameter values may carry a display name in the form CODE "name", which
 * UnnamedValue and NamedValue split and join.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using System.Resources;
using System.Net;

using TagManager.ExternalDB;
using GarlaFen;
using TagManager.Entities;
using TagManager.Grid;
using TagManager.Database;
using TagManager.libs;
using TagManager.Properties;

using System.Linq.Expressions;
namespace TagManager.ExternalDB {
/// <summary>
/// A property code parameter whose remembered values are stored under "Location" and may have a
/// quoted name appended.
/// </summary>
public class PropertyParameter : Parameter
{
    private string database_name;
    public PropertyParameter(IExternalDatabase database) {
        database_name = database.Name;
        Remember = ParameterRememberOption.Multiple;
    }

    public override string StorageName {
        get {
            return "Location";
        }
    }

    /// <summary>
    /// Splits at the first space-plus-quote: 3ABCD123 "Home Farm" gives key 3ABCD123 and value Home
    /// Farm. If the separator is missing or at position 0, the whole input becomes the key with an
    /// empty value, and null gives a null key.
    /// </summary>
    public static KeyValuePair<string,string> UnnamedValue(string input)
    {
        if (input != null)
        {
            int pos = input.IndexOf(" \"");
            if (pos > 0)
                return new KeyValuePair<string, string>(input.Substring(0, pos), input.Substring(pos + 2).Trim(' ','"'));
        }
        return new KeyValuePair<string, string>(input, "");
    }

    /// <summary>
    /// Inverse of UnnamedValue; an empty or null name leaves the input unchanged.
    /// </summary>
    public static string NamedValue(string input, string name)
    {
        if (!string.IsNullOrEmpty(name))
            return input + " \"" + name + "\"";
        return input;
    }

    /// <summary>
    /// Skips saving when an existing option has the same code, whatever its name, so at most one
    /// remembered entry is added per code.
    /// </summary>
    public override void SaveRememberedValue(IStoreParameters store, string value) {
		foreach (string o in AllOptions) {
		    if (UnnamedValue(o).Key == UnnamedValue(value).Key)
		        return;
		}
		base.SaveRememberedValue(store, value);
	}
}
/// <summary>
/// Members register themselves when a MutuallyExclusiveParameter is constructed.
/// </summary>
public class ParameterGroup
{
    private List<Parameter> _params = new List<Parameter>();

    public void AddMember(Parameter p) {
        _params.Add(p);
    }

    /// <summary>
    /// Identity comparison excludes only the asking parameter itself, so each member sees only the
    /// input of the others.
    /// </summary>
    public bool AnyInput(Parameter ignoring) {
        foreach (Parameter p in _params)
        {
            if (!ReferenceEquals(p, ignoring) && p.HasInput)
                return true;
        }
        return false;
    }
}
public class MutuallyExclusiveParameter : Parameter
{
    private ParameterGroup _group = null;
    public MutuallyExclusiveParameter(ParameterGroup group) {
        _group = group;
        _group.AddMember(this);
    }

    /// <summary>
    /// Hidden as soon as any other member of its group has input, so only one member of the group
    /// can be filled at a time.
    /// </summary>
    public override bool IsVisible()
    {
        return ! _group.AnyInput(this);
    }
}
public abstract class NLISTransaction : ITransaction {

    public NLISTransaction(NLIS nlis) : base(nlis) {
        Icon = Resources.NLIS_113;
    }

    /// <summary>
    /// Writes the request bytes to a fixed file name in the user's application data folder,
    /// overwriting the previous upload, then uploads that file to the selected server and returns
    /// the response body. The cast to NLIS assumes the owning database is the NLIS instance.
    /// </summary>
    protected byte[] soap_transaction(byte[] tx)
    {
        byte[] result = null;

        // Save UTF-8 data for upload via WebClient
        string url = ((NLIS) Database).NLIS_Server_URL;
        FileStream file_temp = File.Create(Application.UserAppDataPath + @"\nlis_upload_temp.xml");
        file_temp.Write(tx, 0, tx.Length);
        file_temp.Close();

        // Upload via WebClient
        WebClient wClient = new WebClient();
        wClient.Headers["Content-Type"] = "text/xml";

        try {
            result = wClient.UploadFile(url, file_temp.Name);
        }
        catch (WebException ex) {
            // A 407 proxy authentication response is turned into an exception pointing to the
            // Options screen; every other WebException is rethrown unchanged.
            if (ex.Response is HttpWebResponse) {
                if ((ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                    throw new Exception("A proxy authentication error has occured, enter proxy settings in the Options screen.", ex);
            }
            throw;
        }
        finally {
            wClient.Dispose();
        }
        return result;

    }
}
public class NLIS : IExternalDatabase {
    /// <summary>
    /// Created once, when the type is first used; the private constructor keeps this the only
    /// instance.
    /// </summary>
    private static NLIS instance = new NLIS();
    public static NLIS Instance {
        get { return instance; }
    }

    private Parameter nlis_user;
    private Parameter nlis_password;
    private Parameter nlis_email;
    private Parameter nlis_user_type;
    private Parameter nlis_server;

    public enum NLISUserType
    {
        Producer = 0,
        ThirdParty = 1,
        Processor = 2,
        Saleyard = 3
    }

    private readonly string[] server_urls = new string[] {
        "https://www.nlis.mla.com.au/soap/upload.aspx",
        "https://uat.nlis.mla.com.au/soap/upload.aspx"
    };

    /// <summary>
    /// The password is remembered as a single value, while the username and email keep several
    /// values.
    /// </summary>
    private NLIS() {
        Name = "NLIS";
        Icon = Resources.NLIS_64;
        nlis_user = new Parameter {
            Name = "Username",
            Advanced = true,
            Required = true,
            Prefill = true,
            PerTransaction = true,
            Remember = ParameterRememberOption.Multiple
        };
        nlis_password = new Parameter {
            Name = "Password",
            Type = ParameterType.Password,
            Prefill = true,
            Required = true,
            Advanced = true,
            PerTransaction = true,
            Remember = ParameterRememberOption.One
        };
        nlis_email = new EmailParameter {
            Name = "Email",
            Advanced = true,
            Required = true,
            Prefill = true,
            PerTransaction = true,
            Remember = ParameterRememberOption.Multiple
        };
        nlis_user_type = new Parameter {
            Name = "Account Type",
            Type = ParameterType.SingleOption,
            Options = new string[] { "Producer", "Third Party", "Abattoir" },
            ImportExport = false,
            Remember = ParameterRememberOption.One,
            Prefill = true,
            Required = true
        };
        nlis_server = new Parameter {
            Name = "NLIS Server",
            Type = ParameterType.SingleOption,
            Options = new string[] { "Live", "Stage site" },
            ImportExport = false,
            Hidden = true,
            Advanced = true
        };

        Params = new Parameter[] {
            nlis_user_type,
            nlis_user,
            nlis_password,
            nlis_email,
            nlis_server
        };
        Property = new NLIS_PIC_Parameter(this) {
            Name = "PIC",
        };
        AnimalIDKey = "NLIS ID";

        Transactions = new ITransaction[] {
            new NLISTransfer(this),
            new NLISTagBucket(this),
            new NLISBeastReport(this),
            new NLISReplaceTag(this),
            new NLISKill(this),
            new NLISDeceasedTransfer(this),
         };
    }

    /// <summary>
    /// The stored value is the option index, so "Abattoir" at index 2 casts to Processor; an empty
    /// or non-numeric value falls back to Producer.
    /// </summary>
    public NLISUserType NLIS_UserType {
        get {
            try {
                return (NLISUserType) int.Parse(nlis_user_type.InputValue);
            }
            catch {
                return NLISUserType.Producer;
            }
        }
    }

    /// <summary>
    /// An unparseable value selects index 0, the first URL, which matches the "Live" option.
    /// </summary>
    public string NLIS_Server_URL {
        get {
            int server_index;
            if (!int.TryParse(nlis_server.InputValue, out server_index))
                server_index = 0;
            return server_urls[server_index];
        }
    }
    
    /// <summary>
    /// Opens the envelope, writes a header with the credentials and the local creation date and
    /// time, then closes only the header. The caller writes the body and must then call
    /// GenerateSOAPFooter to close the envelope.
    /// </summary>
    public bool GenerateSOAPHeader(XmlTextWriter xwriter)
    {
        xwriter.WriteStartElement("SOAP-ENV:Envelope");
        xwriter.WriteAttributeString("xmlns:SOAP-ENV", "http://schemas.xmlsoap.org/soap/envelope/");
        xwriter.WriteAttributeString("xmlns:nlis", "http://www.nlis.com.au/soap/ver2.0/nlis-soap.xsd");
        xwriter.WriteStartElement("SOAP-ENV:Header");
        xwriter.WriteStartElement("nlis:originator-grp");
        xwriter.WriteElementString("nlis:user", nlis_user.InputValue);
        xwriter.WriteElementString("nlis:password", nlis_password.InputValue);
        xwriter.WriteElementString("nlis:email", nlis_email.InputValue);
        xwriter.WriteEndElement();
        DateTime now = DateTime.Now;
        string str_date = now.ToString("yyyyMMdd");
        xwriter.WriteElementString("nlis:create-date", str_date);
        str_date = now.ToString("HHmmss");
        xwriter.WriteElementString("nlis:create-time", str_date);
        xwriter.WriteEndElement();

        return true;
    }

    /// <summary>
    /// Closes the envelope element left open by GenerateSOAPHeader.
    /// </summary>
    public bool GenerateSOAPFooter(XmlTextWriter xwriter)
    {
        // Finish xml document
        xwriter.WriteEndElement();

        return true;
    }


}
public class NLIS_PIC_Parameter : PropertyParameter {

    public NLIS_PIC_Parameter(IExternalDatabase database)
        : base(database) {
    }

    /// <summary>
    /// Upper-cases only the code part: 3abcd123 "Home" becomes 3ABCD123 "Home".
    /// </summary>
    protected override string InputFilter(string input) {
        if (string.IsNullOrEmpty(input))
            return input;
        var named = PropertyParameter.UnnamedValue(input);
        string value = NamedValue(named.Key.ToUpper(), named.Value);
        return value;
    }

    /// <summary>
    /// Accepts "deceased" in any case. Otherwise the code before any quoted name must be exactly
    /// eight characters and pass the pattern and checksum for its first character.
    /// </summary>
    public override bool IsValid(string input) {
        if (input.Length < 8)
            return false;
            
        // Particular cases
        if (string.Compare(input, "deceased", true) == 0)
            return true;
        input = PropertyParameter.UnnamedValue(input).Key;
        
        if (input.Length != 8)
            return false;

        string regex = "";
        switch (input[0]) {
            case '3': regex = @"3[A-Z]{4}\d{3}"; break;
            case 'V': regex = @"V[A-Z]{3}\d{4}"; break;
            case 'A': return (input == "AAAAAAAA");
            case 'E': {
                if (input == "EEEEEEEE")
                    return true;
                string s1 = input.Substring(0, 4);
                string s2 = input.Substring(4);
                int num;
                return int.TryParse(s2, out num) && (s1 == "EUAB" || s1 == "EUSY");
            }
				
            case 'N':
            case 'S': regex = @".[A-K]\d{6}"; break;
            case 'M':
            case 'Q':
            case 'T':
            case 'W': regex = @".[A-K][A-Z]{2}\d{4}"; break;
            default: return false;
        }
        // A 'Z' second character is accepted without any pattern or checksum check, but only for
        // prefixes that reached this point.
        if (input[1] == 'Z')
            return true;

        // check regular expresion
        Regex pic = new Regex(regex);
        if (!pic.Match(input).Success)
            return false;

        // validate checksum
        switch (input[0]) {
            case '3':
            case 'Q':
            case 'M':
                return validate_pic( input, 0, 0, 55, input[0] == '3' ? 23 : 11);

            case 'V': return validate_pic( input, 0, 0, 55, 11);
            case 'N': return validate_pic( input, 12, 1, 55, 11);
            case 'S': return validate_pic( input, 6, 1, 0, 11);

            // The W seed is built by doubling and adding a mapped value for each of characters 1
            // to 3: 'A' maps to 10, 'B'-'L' to c-66, 'M'-'W' to c-77 and higher letters to c-88.
            // For WAAB1234: 87→184→378→756, and the digits then give 1513, 3028, 6059 and 12122,
            // which is 11×1102, so it is valid.
            case 'W': // convert first char before the rest of the pic
                int start = 87;
                for (int i = 1; i < 4; ++i) {
                    start <<= 1;
                    if (input[i] <= 'A')
                        start += 10;
                    else if (input[i] < 'M')
                        start += input[i] - 66;
                    else if (input[i] < 'X')
                        start += input[i] - 77;
                    else
                        start += input[i] - 88;
                }
                return validate_pic( input, start, 4, 0, 11);

            case 'T': return validate_nt_pic(input);
            case 'O':
            case 'P':
            case 'R':
            case 'U':
            default:
                return false;
        }
    }

    /// <summary>
    /// For each character from start_pos, doubles the running value and adds the digit value, or
    /// the character code minus ascii_offset for letters (with offset 55, 'A' adds 10). The PIC is
    /// valid when the total is divisible by divisor.
    /// </summary>
    public bool validate_pic(string pic, int start_value, int start_pos, int ascii_offset, int divisor) {
        for (int i = start_pos; i < pic.Length; i++) {
            start_value <<= 1;
            if (char.IsDigit(pic[i]))
                start_value += pic[i] - 48;
            else
                start_value += pic[i] - ascii_offset;
        }
        return start_value % divisor == 0;
    }

    /// <summary>
    /// Sums a weight for the second letter ('A' is 90, 'B'-'K' is 9×(c-66)), a fixed amount for one
    /// of four letter pairs, and the four digits weighted 8, 4, 2 and 1. For TBAS1000: 0 + 179 + 8
    /// = 187 = 11×17, so it is valid.
    /// </summary>
    public bool validate_nt_pic(string pic) {
        int value = 0;
        if (pic[1] < 'A' || pic[1] > 'K')
            return false;

        if (pic[1] == 'A')
            value += 90;
        else
            value += 9 * (pic[1] - 66);

        switch (pic.Substring(2,2)) {
            case "AS": value += 179; break;
            case "DG": value += 94; break;
            case "BT": value += 84; break;
            case "VR": value += 164; break;
            default: return false;
        }

        for (int i = 4; i < 8; i++)
            value += (1 << (7 - i)) * (pic[i] - 48);

        return value % 11 == 0;
    }
}
/// <summary>
/// Accepts any input of up to 16 characters, including an empty one.
/// </summary>
public class NLIS_VendorDec_Parameter : Parameter {

    public override bool IsValid(string input) {
        return input.Length <= 16;
    }
}
public class NLIS_ID_Or_RFID_Parameter : Parameter {
    /// <summary>
    /// Set as a side effect of the last successful IsValid call; a failed call leaves the previous
    /// value unchanged, so read this only after validating the current input.
    /// </summary>
    public bool IsNlisId {
        get { return was_nlisid; }
    }

    private bool was_nlisid = false;
    public override bool IsValid(string input) {

        // Check for RFID tag (purple body tags)
        var tag = RFIDTag.FromString(input, RFIDTag.RFIDParseMode.FullTagRightAligned);
        // Input that parses as a full RFID tag is accepted before any NLIS ID check.
        if ((long)tag != (long)RFIDTag.Empty) {
            was_nlisid = false;
            return true;
        }

        // NLIS ID
        if (input.Length < 15 || input.Length > 16) // Can have leading space...
            return false;

        // Character positions are counted after any leading space.
        int offset = (input[0] == ' ') ? 1 : 0;
        // The ninth and tenth characters after any leading space must each come from a fixed set.
        if (!"XELDGMKQBR".Contains(input[8 + offset]))
            return false;
        if (!"BCEFSTKLA".Contains(input[9 + offset]))
            return false;

        int workingNum;
        // The last four characters must parse as an integer.
        if (!int.TryParse(input.Substring(input.Length - 4), out workingNum))
            return false;

        was_nlisid = true;
        return true;
    }
}
public class NLIS_Chain_Number_Parameter : Parameter {

    /// <summary>
    /// Empty input is accepted; otherwise the value must be an integer from 0 to 99.
    /// </summary>
    public override bool IsValid(string input) {
        bool valid = false;

        if (input.Length == 0) {
            valid = true;
        } else {
            int chainNumber;

            if (int.TryParse(input, out chainNumber)) {
                if (chainNumber >= 0 && chainNumber <= 99) {
                    valid = true;
                }
            }
        }

        return valid;
    }
}
public class NLIS_Operator_Number_Parameter : Parameter {

    public override bool IsValid(string input)
    {
        bool valid = false;
        string pattern = "[a-zA-Z0-9]{1,3}";
        Regex regExPattern = new Regex(pattern);
        // The first match covers the whole input only if the input is one to three letters or
        // digits. An empty input also passes, because the failed match has length 0.
        if (regExPattern.Match(input).Length == input.Length) {
            if (input.Length <= 3) {
                valid = true;
            }
        }
        return valid;
    }
}
}
