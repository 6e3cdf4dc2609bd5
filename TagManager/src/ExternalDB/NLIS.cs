/*
 * Defines the NLIS database as a single shared object. It holds the account type, username,
 * password, email and server settings, a PIC property parameter and six transaction kinds. It also
 * defines the input parameters that those transactions check. A request must be framed by
 * GenerateSOAPHeader, which leaves the envelope open, and GenerateSOAPFooter, which closes it.
 * soap_transaction then posts the bytes to the URL picked by the server setting. Property codes
 * are checked against patterns and weighted checksums chosen by their first character, and several
 * parameter classes show or hide themselves based on other parameters' input.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Windows.Forms;
using GarlaFen;

namespace TagManager.ExternalDB
{
	public class SingleOptionConditional_Parameter : Parameter
	{
		private Parameter animal_type;
		private int condition;

		public SingleOptionConditional_Parameter(Parameter select, int cond)
		{
			this.animal_type = select;
			this.condition = cond;
		}

		public override bool IsVisible()
		{
			int result = -1;

			// Visible only while the controlling parameter is itself visible and its input parses
			// to the given option index, so hiding the controller also hides this one; with cond 1
			// it shows only when the selector holds "1", and empty or non-numeric input keeps it
			// hidden.
			if (animal_type.IsVisible() && int.TryParse(animal_type.InputValue, out result))
				return (result == condition);
			return false;
		}
	}

	public class PropertyParameter : Parameter
	{
		private string database_name;

		public PropertyParameter(IExternalDatabase database)
		{
			this.database_name = database.Name;
			// Multiple lets several property codes be remembered, and the StorageName below is the
			// same for every property parameter, whichever database built it.
			this.Remember = ParameterRememberOption.Multiple;
		}

		public override string StorageName
		{
			get { return "Location"; }
		}

		/// <summary>
		/// Splits a value of the form CODE "Name" at the first space-quote pair after position 0
		/// and trims spaces and quotes from the name, so 3ABCD123 "Home" gives key 3ABCD123 and
		/// value Home; input without that pair, or null, comes back whole as the key with an empty
		/// name.
		/// </summary>
		public static System.Collections.Generic.KeyValuePair<string, string> UnnamedValue(string input)
		{
			if (input != null)
			{
				int split_point = input.IndexOf(" \"");

				if (split_point > 0)
					return new System.Collections.Generic.KeyValuePair<string, string>(
						input.Substring(0, split_point),
						input.Substring(split_point + 2).Trim(new char[] { ' ', '"' }));
			}
			return new System.Collections.Generic.KeyValuePair<string, string>(input, "");
		}

		/// <summary>
		/// Reverse of UnnamedValue: appends the name in quotes after a space, or returns the code
		/// alone when the name is null or empty.
		/// </summary>
		public static string NamedValue(string input, string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				return input + " \"" + name + "\"";
			}
			else
				return input;
		}

		public override void SaveRememberedValue(IStoreParameters store, string value)
		{
			// Ignore values that would have been automatically populated.
			foreach (string o in this.AllOptions)
			{
				// Only codes are compared, so a value is not remembered when its code equals any
				// option's code, even if the quoted names differ.
				if (UnnamedValue(o).Key == UnnamedValue(value).Key)
					return;
			}

			base.SaveRememberedValue(store, value);
		}
	}

	/// <summary>
	/// Shared by the members of one mutually exclusive set; each member adds itself when it is
	/// constructed.
	/// </summary>
	public class ParameterGroup
	{
		System.Collections.Generic.List<Parameter> _params = new System.Collections.Generic.List<Parameter>();
		public void AddMember(Parameter p)
		{
			_params.Add(p);
		}

		/// <summary>
		/// The asking member passes itself as ignoring, so its own input never hides it.
		/// </summary>
		public bool AnyInput(Parameter ignoring)
		{
			foreach (Parameter p in _params)
			{
				if (p != ignoring && p.HasInput)
					return true;
			}

			return false;
		}
	}

	public class MutuallyExclusiveParameter : Parameter
	{
		ParameterGroup _group;

		public MutuallyExclusiveParameter(ParameterGroup group)
		{
			this._group = group;
			this._group.AddMember(this);
		}

		public override bool IsVisible()
		{
			// Once another member of the group has input this one hides, so only one of the set
			// can be filled at a time; clearing that input shows the others again.
			return !_group.AnyInput(this);
		}
	}

	public abstract class NLISTransaction : ITransaction
	{
		public NLISTransaction(NLIS nlis)
			: base(nlis)
		{
			Icon = TagManager.Properties.Resources.NLIS_113;
		}

		public new NLIS Database
		{
			get { return (NLIS)base.Database; }
		}

		protected byte[] soap_transaction(byte[] tx)
		{
			byte[] response = null;
			// Assumes Database is an NLIS object; any other database makes this cast throw.
			string url = ((NLIS)Database).NLIS_Server_URL;

			// UploadFile takes a path, so the request bytes go through a fixed file in the user's
			// application data folder, overwritten on each call.
			FileStream fs = File.Create(Application.UserAppDataPath + "\\nlis_upload_temp.xml");
			fs.Write(tx, 0, tx.Length);
			fs.Close();

			WebClient w = new WebClient();
			w.Headers["Content-Type"] = "text/xml";

			try
			{
				// Returns the raw response bytes from the live or stage URL.
				response = w.UploadFile(url, fs.Name);
			}
			catch (WebException web_e)
			{
				// Only a 407 response becomes a message pointing to the proxy options, with the
				// original kept as inner exception; every other failure is rethrown unchanged.
				if (web_e.Response is HttpWebResponse 
					&& ((HttpWebResponse)web_e.Response).StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
				{
					throw new Exception("A proxy authentication error has occured, enter proxy settings in the Options screen.", web_e);
				}
				throw;
			}
			finally
			{
				w.Dispose();
				File.Delete(fs.Name);
			}

			return response;
		}
	}

	public class NLIS : IExternalDatabase
	{
		public enum NLISUserType { Producer, ThirdParty, Processor, Saleyard };
		/// <summary>
		/// Built once when the type initialises; the constructor is private, so parameters and
		/// transactions exist only in this one object.
		/// </summary>
		static NLIS instance = new NLIS();
		public static NLIS Instance
		{
			get { return instance; }
		}

		Parameter nlis_user;
		Parameter nlis_password;
		Parameter nlis_email;
		Parameter nlis_user_type;
		Parameter nlis_server;

		/// <summary>
		/// Indexed by the NLIS Server option, where 0 is Live, 1 is Stage site and 2 is the local
		/// address from the settings.
		/// </summary>
		string[] server_urls
		{
			get
			{
				return new string[]{
					"https://www.nlis.mla.com.au/soap/upload.aspx",
					"https://uat.nlis.mla.com.au/soap/upload.aspx",
					TagManager.Properties.Settings.Default.NLIS_Local_Address,
				};
			}
		}

		private NLIS()
		{
			this.Name = "NLIS";
			this.Icon = TagManager.Properties.Resources.NLIS_64;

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
				Name="Email",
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

			// Hidden from the user; NLIS_Server_URL falls back to the Live URL when this input is
			// not an option's number.
			nlis_server = new Parameter {
				Name = "NLIS Server",
				Type = ParameterType.SingleOption,
				Options = new string[] { "Live", "Stage site", "Local" },
				ImportExport = false,
				Hidden = true,
				Advanced = true
			};

			this.Params = new Parameter[]{
				nlis_user_type,
				nlis_user,
				nlis_password,
				nlis_email,
				nlis_server
			};

			// The PIC is held apart from Params as the database's property parameter.
			this.Property = new NLIS_PIC_Parameter(this) { Name = "PIC" };
			this.AnimalIDKey = "NLIS ID";

			// Each transaction is handed this object, which soap_transaction expects to find as
			// its Database.
			this.Transactions = new ITransaction[]{
				new NLISTransfer(this),
				new NLISTagBucket(this),
				new NLISBeastReport(this),
				new NLISReplaceTag(this),
				new NLISKill(this),
				new NLISDeceasedTransfer(this)
			};
		}

		public NLISUserType NLIS_UserType
		{
			get
			{
				try
				{
					// Parses the stored option index: 0 Producer, 1 Third Party and 2 Abattoir,
					// which maps to Processor; empty or non-numeric input gives Producer instead
					// of throwing.
					return (NLISUserType)int.Parse(nlis_user_type.InputValue);
				}
				catch
				{
					return NLISUserType.Producer;
				}
			}
		}

		public string NLIS_Server_URL
		{
			get 
			{
				// If the setting is invalid for some reason, default it silently to the first option.
				int nlis_server_index;
				string[] urls = server_urls;
				if (!int.TryParse(this.nlis_server.InputValue, out nlis_server_index)
					|| nlis_server_index < 0 || nlis_server_index >= urls.Length)
					nlis_server_index = 0;

				return urls[nlis_server_index]; 
			}
		}

		/// <summary>
		/// Writes the Header with the login group and creation stamp, then leaves the Envelope
		/// element open for the caller's Body; GenerateSOAPFooter must follow to close it, and the
		/// result is always true.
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

			// Both stamps come from one clock reading so they cannot disagree across midnight;
			// they are local time.
			DateTime now = DateTime.Now;

			string str = now.ToString("yyyyMMdd");
			xwriter.WriteElementString("nlis:create-date", str);

			str = now.ToString("HHmmss");
			xwriter.WriteElementString("nlis:create-time", str);

			xwriter.WriteEndElement();

			return true;
		}

		public bool GenerateSOAPFooter(XmlTextWriter xwriter)
		{
			// Footer.
			xwriter.WriteEndElement();

			return true;
		}
	}

	public class NLIS_PIC_Parameter : PropertyParameter
	{
		public NLIS_PIC_Parameter(IExternalDatabase database)
			: base(database)
		{ }

		protected override string InputFilter(string input)
		{
			if (string.IsNullOrEmpty(input))
				return input;

			System.Collections.Generic.KeyValuePair<string, string> kv = UnnamedValue(input);
			// Upper-cases the code but keeps the name as typed, so 3abcd123 "Home" becomes
			// 3ABCD123 "Home".
			return NamedValue(kv.Key.ToUpper(), kv.Value);
		}

		/// <summary>
		/// Accepts the word deceased in any case. Otherwise the code part, with any quoted name
		/// stripped, must be exactly 8 characters, match the pattern chosen by its first character
		/// and pass that prefix's checksum.
		/// </summary>
		public override bool IsValid(string input)
		{
			// This length test counts the quoted name too; the exact check on the bare code
			// follows below.
			if (input.Length < 8)
			{
				return false;
			}

			if (string.Compare(input, "deceased", true) == 0)
			{
				return true;
			}
			input = UnnamedValue(input).Key;

			if (input.Length != 8)
			{
				return false;
			}

			string pattern = "";

			// Every pattern spans exactly 8 characters, so the unanchored match below can only
			// succeed on the whole code.
			switch (input[0])
			{
				case '3':
					{
						pattern = @"3[A-Z]{4}\d{3}";
						break;
					}
				case 'V':
					{
						pattern = @"V[A-Z]{3}\d{4}";
						break;
					}
				case 'N':
				case 'S':
					{
						pattern = @".[A-K]\d{6}";
						break;
					}
				case 'M':
				case 'Q':
				case 'T':
				case 'W':
					{
						pattern = @".[A-K][A-Z]{2}\d{4}";
						break;
					}
				case 'A':
					// A and E codes get no pattern or checksum and return here.
					return (input == "AAAAAAAA");
				case 'E':
					{
						if (input == "EEEEEEEE")
							return true;

						string str1 = input.Substring(0, 4);
						string str2 = input.Substring(4);

						int result = -1;

						// An E code other than EEEEEEEE must start EUAB or EUSY, and its last four
						// characters must parse as an integer.
						if (int.TryParse(str2, out result) && (str1 == "EUAB" || str1 == "EUSY"))
							return true;
						else return false;
					}
				default:
					return false;
			}

			// A Z in second place is accepted at once, before any regex or checksum runs.
			if (input[1] == 'Z')
				return true;

			System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(pattern);
			if (!r.Match(input).Success)
				return false;

			switch (input[0])
			{
				case '3':
				case 'M':
				case 'Q':
				case 'V':
					// Prefixes 3, M, Q and V checksum all 8 characters from zero, with offset 55
					// turning A into 65 - 55 = 10. Codes starting 3 must divide by 23 and the rest
					// by 11.
					return validate_pic(input, 0, 0, 55, input[0] == '3' ? 23 : 11);
				case 'N':
					return validate_pic(input, 12, 1, 55, 11);
				case 'S':
					// N and S skip the first character and seed the sum instead; with offset 0 a
					// letter adds its full character code.
					return validate_pic(input, 6, 1, 0, 11);
				case 'W':
					// For W the seed is built from characters 1 to 3, doubling before each. A adds
					// 10, B to L add 0 to 10, M to W add 0 to 10 and X to Z add 0 to 2. WAAA gives
					// 87, 184, 378, 766, and the four digits are checked from 766.
					int start_value = 87;
					for (int i = 1; i < 4; i++)
					{
						start_value <<= 1;
						if (input[i] <= 'A')
							start_value += 10;
						else if (input[i] < 'M')
							start_value += input[i] - 66;
						else if (input[i] < 'X')
							start_value += input[i] - 77;
						else
							start_value += input[i] - 88;
					}
					return validate_pic(input, start_value, 4, 0, 11);
				case 'T':
					return validate_nt_pic (input);
				default:
					return false;
			}
		}

		/// <summary>
		/// Doubles the running value before adding each character from start_pos, digits by their
		/// value and others by code minus ascii_offset, and passes when the total divides by
		/// divisor; seed 0 with digits 1, 2 goes 0, 1, 4.
		/// </summary>
		public bool validate_pic(string pic, int start_value, int start_pos, int ascii_offset, int divisor)
		{
			for (int i = start_pos; i < pic.Length; i++)
			{
				start_value <<= 1;
				if (char.IsDigit(pic[i]))
					start_value += (pic[i] - '0');
				else
					start_value += (pic[i] - ascii_offset);
			}

			return (start_value % divisor == 0);
		}

		public bool validate_nt_pic(string pic)
		{
			// Sums a letter value, a letter-pair value and weighted digits; for the letter, A adds
			// 90, B 0, C 9 and so on up to 81 for K.
			int nrp_value = 0;

			// Check first character against illegal and range.
			if (pic[1] < 'A' || pic[1] > 'K')
				return false;

			// Convert first character.
			if (pic[1] == 'A')
				nrp_value += 90;
			else
				nrp_value += (9 * (pic[1] - 66));

			// Convert second and third characters.
			string check = pic.Substring(2, 2);
			switch (check)
			{
				case "AS":
					nrp_value += 179;
					break;
				case "DG":
					nrp_value += 94;
					break;
				case "BT":
					nrp_value += 84;
					break;
				case "VR":
					nrp_value += 164;
					break;
				default:	// All other combinations are illegal.
					return false;
			}

			// Weights 1 << (7 - p) give 8, 4, 2, 1 for positions 4 to 7, so digits 1, 0, 0, 1 add
			// 9.
			for (int p = 4; p < 8; p++)
				nrp_value += (1 << (7 - p)) * (pic[p] - '0');

			return (nrp_value % 11 == 0);
		}
	}



	public class NLIS_VendorDec_Parameter : Parameter
	{
		public override bool IsValid(string input)
		{
			// Any input up to 16 characters passes, empty included.
			return input.Length <= 16;
		}
	}

	public class NLIS_ID_Or_RFID_Parameter : Parameter
	{
		/// <summary>
		/// Records which form the last accepted input had; a rejected input leaves it unchanged, so
		/// IsNlisId is meaningful only right after IsValid returns true.
		/// </summary>
		bool was_nlisid = false;
		public bool IsNlisId { get { return was_nlisid; } }
		public override bool IsValid(string input)
		{
			// Anything that parses as a full RFID tag number is accepted first and marked as not
			// an NLIS ID.
			if (RFIDTag.FromString(input, RFIDTag.RFIDParseMode.FullTagRightAligned) != RFIDTag.Empty)
			{
				was_nlisid = false;
				return true;
			}

			// Otherwise the input must look like an NLIS ID: 15 or 16 characters, characters 8 and
			// 9 from fixed letter sets and the last four characters an integer.
			if (input.Length < 15 || input.Length > 16)
				return false;

			if (!"XELDGMKQBR".Contains(input[8]))
				return false;

			if (!"BCEFSTKLA".Contains(input[9]))
				return false;

			int result = -1;
			if (!int.TryParse(input.Substring(input.Length - 4), out result))
				return false;

			was_nlisid = true;
			return true;
		}
	}

	public class NLIS_Chain_Number_Parameter : Parameter
	{
		public override bool IsValid(string input)
		{
			bool valid = false;
			int result = -1;
			
			// Empty means not given and is valid; otherwise the number must be 0 to 99.
			if (input.Length == 0)
				valid = true;
			else if (int.TryParse(input, out result) && result >= 0 && result <= 99)
				valid = true;

			return valid;
		}
	}

	public class NLIS_Operator_Number_Parameter : Parameter
	{
		public override bool IsValid(string input)
		{
			bool valid = false;
			System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"[a-zA-Z0-9]{1,3}");

			// A failed match has length 0, so empty input passes; otherwise the first run of up to
			// three letters or digits must cover the whole input, so ab- and abcd both fail.
			if (r.Match(input).Length == input.Length && input.Length <= 3)
				valid = true;

			return valid;
		}
	}
}
