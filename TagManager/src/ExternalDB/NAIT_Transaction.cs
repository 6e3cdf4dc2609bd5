/*
 * Sends NAIT requests as SOAP 1.1 messages and holds the NAIT account settings those requests
 * need. NAITTransaction is the base class for NAIT transactions. Its soap_transaction wraps a body
 * with username and password headers taken from the NAIT database and sends it to the selected
 * server. It also turns proxy-authentication errors and SOAP faults into exceptions, then
 * deserializes the reply body as T. NAIT is a single shared database object that exposes its
 * parameters as typed properties and lists the NAIT transactions. NAIT_Number_Parameter accepts a
 * NAIT number only if its last digit matches a weighted check digit.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using System.Windows.Forms;
using System.Net;

namespace TagManager.ExternalDB
{
	public abstract class NAITTransaction : ITransaction
	{
		public NAITTransaction(NAIT db) : base(db) 
		{
            Icon = Properties.Resources.nait_128;
        }

        /// <summary>
        /// The action names the SOAP operation, and the body must be serializable into the message.
        /// The call either returns the deserialized reply or throws, so callers such as Submit only
        /// need a try/catch.
        /// </summary>
        protected T soap_transaction<T>(string action, object body)
        {
            System.ServiceModel.Channels.Message request = System.ServiceModel.Channels.Message.CreateMessage(MessageVersion.Soap11, action, body);
            // Credentials are read from the NAIT parameters each time a message is built, so a
            // changed username or password takes effect on the next call.
            request.Headers.Add(MessageHeader.CreateHeader("UserName", "http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ((NAIT)Database).NAIT_Username));
            request.Headers.Add(MessageHeader.CreateHeader("Password", "http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ((NAIT)Database).NAIT_Password));
            
            // The server chosen in the NAIT Server parameter is used; its URL scheme sets the
            // binding's security.
            NAITSchema.ExternalClient client = new NAITSchema.ExternalClient(((NAIT)Database).NAIT_Server_URL);
            System.ServiceModel.Channels.Message result;
            try
            {
                send_message("Connecting...");
                client.Open();
                send_message("Sending...");
                result = client.Operation(request);
                client.Close();   
            } 
            catch (Exception ex) when (ex is WebException || ex.InnerException is WebException)
            {
                // The filter has already guaranteed that one of these two casts finds a
                // WebException.
                WebException e = ex as WebException ?? (WebException)ex.InnerException;
                if (e.Response is HttpWebResponse)
	            {              
                    // A 407 response, which may arrive wrapped in a communication exception, is
                    // rewrapped with a hint about proxy settings; every other error is rethrown
                    // unchanged.
                    if (((HttpWebResponse)e.Response).StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                        throw new Exception("A proxy authentication error has occured, enter proxy settings in the Options screen.", e);
	            }
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
            finally
            {
                // Runs on success and failure alike. A client left open or faulted by a failed
                // Open or Operation is aborted, while one that closed normally is left alone.
                if (client.State != CommunicationState.Closed) client.Abort();
            }

            send_message("Decoding...");
            if (result.IsFault)
            {
                XmlDictionaryReader reader = result.GetReaderAtBodyContents();
                string reason = "Unknown error from server.";
                // The reader starts at the first body element. If that element is a fault, it
                // steps inside, skips to the faultstring sibling and uses its text as the
                // exception message; any other body keeps the generic message.
                if (reader.Name.Contains("Fault"))
                {
                    reader.ReadStartElement();
                    reader.ReadToNextSibling("faultstring");
                    reason = reader.ReadElementString();
                }
                throw new Exception(reason);
            } 
            return result.GetBody<T>();
        }
	}

    public class NAIT : IExternalDatabase
    {
        public enum PICAType { Farmer = 0, Processor = 1 };

        protected Parameter nait_user;
        protected Parameter nait_password;
        protected Parameter nait_user_type;
        protected Parameter nait_server;

        /// <summary>
        /// Entries follow the order of the NAIT Server options (AnimalTraceCSI, UAT1, UAT2, Local).
        /// The array is rebuilt on each read, so a change to the local address setting is picked up
        /// without a restart.
        /// </summary>
        private string[] server_urls
        {
            get
            {
                return new string[] {"https://animaltracecsi.nait.co.nz/External.svc",
                    "https://animaltracecsi-uat.nait.co.nz/External.svc" , "https://animaltracecsi-uat2.nait.co.nz/External.svc",
                    Properties.Settings.Default.NAIT_Local_Address};
            }
        }

        public static NAIT Instance { get { return instance; } }
        /// <summary>
        /// The private constructor and this static initializer make Instance the only NAIT object.
        /// </summary>
        private static NAIT instance = new NAIT();
        private NAIT()
        {
            Name = "NAIT";
            Icon = Properties.Resources.nait_64;
            nait_user = new Parameter()
            {
                Name = "Username",
                Advanced = true,
                PerTransaction = true,
                Prefill = true,
                Required = true,
                ImportExport = false,
                Remember = ParameterRememberOption.Multiple
            };
            nait_password = new Parameter()
            {
                Name = "Password",
                Type = ParameterType.Password,
                Advanced = true,
                PerTransaction = true,
                Prefill = true,
                Required = true,
                ImportExport = false,
                Remember = ParameterRememberOption.One
            };
            nait_user_type = new Parameter()
            {
                Name = "PICA Type",
                Type = ParameterType.SingleOption,
                Options = new string[] { "Farmer/Saleyard", "Meat Processor" },
                ImportExport = false,
                Remember = ParameterRememberOption.One,
                Prefill = true,
                Required = true
            };
            nait_server = new Parameter()
            {
                Name = "NAIT Server",
                Type = ParameterType.SingleOption,
                Options = new string[] { "AnimalTraceCSI", "UAT1", "UAT2", "Local" },
                ImportExport = false,
                Hidden = true,
                Advanced = true
            };
            Params = new Parameter[]{nait_user_type, nait_user, nait_password, nait_server};
            Property = new NAIT_Number_Parameter(this) 
            { 
                Name = "NAIT Number" 
            };
            AnimalIDKey = null;
            // Each transaction is built with this database. NAITKill appears only when PICA_Type
            // is Processor.
            Transactions = new ITransaction[]
            {
                new NAITMovement(this),
                new NAITAnimalRegistration(this),       
                new NAITKill(this),
                new NAITUpdateAnimal(this),
                new NAITReplaceTag(this)
            };
        }
        

        public string NAIT_Username
        {
            get { return nait_user.InputValue; }
        }

        public string NAIT_Password
        {
            get { return nait_password.InputValue; }
        }

        public PICAType PICA_Type
        {
            // The stored value is an option index, so "1" maps to Processor. A missing or
            // non-numeric value falls back to Farmer instead of throwing.
            get { try { return (PICAType)Int32.Parse(nait_user_type.InputValue); } catch { return PICAType.Farmer; } }
        }

        public string NAIT_Server_URL
        {
            get
            {
                int option;
                string[] urls = server_urls;
                // An index outside the list, such as -1 for typed text, also selects the production
                // server.
                if (!Int32.TryParse(nait_server.InputValue, out option) || option < 0 || option >= urls.Length)
                    option = 0;
                return urls[option];
            }
        }
    }

    public class NAIT_Number_Parameter : PropertyParameter
    {
        public NAIT_Number_Parameter(IExternalDatabase database) : base(database) { }

        public override bool IsValid(string input)
        {
            // A value that matches one of the parameter's fixed options is accepted without the
            // numeric check.
            if ((Options != null) && (Options.Contains(input)))
                return true;

            // The length is checked on the raw input, before UnnamedValue takes its Key.
            if (input.Length < 4)
                return false;

            input = UnnamedValue(input).Key;

            int number;
            // Int32.TryParse limits the number to Int32 range; a sign or blank, which it would
            // accept, is refused first since every character is read as a digit below.
            if (input.Any(c => c < '0' || c > '9') || !Int32.TryParse(input, out number))
                return false;

            // Starting from the second-last digit and moving left, digits are weighted 3, 1, 3,
            // and so on. For "1236", the digits 3, 2 and 1 give 9 + 2 + 3 = 14, and 10 minus 4
            // gives a check digit of 6, which matches the last digit.
            bool two = true;
            int Sum = 0, digit, check;
            for (int i = input.Length - 2; i >= 0; i--)
            {
                digit = int.Parse(input.Substring(i, 1));
                if (two == true)
                {
                    Sum = Sum + (digit * 3);
                    two = false;
                }
                else
                {
                    Sum = Sum + digit;
                    two = true;
                }
            }
            // When the sum is a multiple of 10, this gives 10, which is folded to 0 so it can
            // match a single digit.
            check = 10 - (Sum % 10);
            if (check == 10)
            {
                check = 0;
            }
            return (check == Int32.Parse(input.Substring(input.Length - 1)));           
        }
    }
}
