/*
 * Sends livestock records to the NAIT animal-trace SOAP service. NAIT holds the shared login, PICA
 * type and server choice as parameters and lists the transactions. Each transaction gathers its
 * own parameters, builds a request from the scanned tags in load_instance and sends it in Submit.
 * Every send goes through soap_transaction, which adds the username and password headers, posts to
 * the chosen server and either throws with the fault text or returns the typed body. Results come
 * back keyed by each record's 1-based position in the request, so load_instance must run first and
 * must list records in InstanceData.Tags order.
 */
using NAITSchema;
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using TagManager.Entities;
using TagManager.Forms;

namespace TagManager.ExternalDB
{
    /// <summary>
    /// Base for the NAIT transactions; credentials and server URL are read from the shared NAIT
    /// instance at send time, not when the transaction is built.
    /// </summary>
    public abstract class NAITTransaction : ITransaction
    {
        public NAITTransaction(NAIT db) : base(db)
        {
            Icon = Properties.Resources.nait_128;
        }

        /// <summary>
        /// T must be the response contract type for the given action, because the reply body is
        /// deserialized straight into it; the request body object is serialized by
        /// Message.CreateMessage.
        /// </summary>
        protected T soap_transaction<T>(string action, object body)
        {
            Message call = Message.CreateMessage(MessageVersion.Soap11, action, body);
            // Credentials travel as SOAP headers rather than transport authentication, so every
            // call re-reads the current Username and Password parameter values.
            call.Headers.Add(MessageHeader.CreateHeader("UserName", "http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ((NAIT)Database).NAIT_Username));
            call.Headers.Add(MessageHeader.CreateHeader("Password", "http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ((NAIT)Database).NAIT_Password));

            ExternalClient client = new ExternalClient();
            // The endpoint is set on each call from the NAIT Server parameter, so a changed server
            // option takes effect on the next send.
            client.Endpoint.Address = new EndpointAddress(((NAIT)Database).NAIT_Server_URL);

            Message response;
            try
            {
                send_message("Connecting...");
                client.Open();

                send_message("Sending...");
                // Operation is a single generic message-in, message-out call; the action string
                // chosen by the caller selects what the server does.
                response = client.Operation(call);
                client.Close();
            }
            catch (CommunicationException ce)
            {
                // Only an HTTP 407, which arrives wrapped in a communication exception, is reworded
                // to point the user at proxy settings; every other exception reaches the caller
                // unchanged.
                System.Net.WebException we = ce.InnerException as System.Net.WebException;
                if (we != null && we.Response is System.Net.HttpWebResponse &&
                    ((System.Net.HttpWebResponse)we.Response).StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
                {
                    throw new Exception("A proxy authentication error has occured, enter proxy settings in the Options screen.", we);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                if (client.State != CommunicationState.Closed) client.Abort();
            }

            send_message("Decoding...");
            if (response.IsFault)
            {
                XmlDictionaryReader reader = response.GetReaderAtBodyContents();
                string fault_message = "Unknown error from server.";
                // A SOAP 1.1 fault body starts with a Fault element; the reader steps inside it
                // and skips forward to faultstring, and any other body keeps the generic text.
                if (reader.Name.Contains("Fault"))
                {
                    reader.ReadStartElement();
                    reader.ReadToNextSibling("faultstring");
                    fault_message = reader.ReadElementString();
                }

                throw new Exception(fault_message);
            }
            else
            {
                // A body that does not match T throws here, and the caller shows that message like
                // any other send error.
                return response.GetBody<T>();
            }
        }
    }

    public class NAIT : IExternalDatabase
    {
        /// <summary>
        /// Single shared instance created eagerly; the private constructor means every transaction
        /// reads the same parameters.
        /// </summary>
        private static NAIT instance = new NAIT();
        public static NAIT Instance { get { return instance; } }

        /// <summary>
        /// Values equal the index of the PICA Type options, so the stored option index casts
        /// directly: 0 is Farmer/Saleyard, 1 is Meat Processor.
        /// </summary>
        public enum PICAType { Farmer = 0, Processor = 1 };
        protected Parameter nait_user, nait_password, nait_user_type;
        protected Parameter nait_server;

        /// <summary>
        /// Indexed by the NAIT Server option, so this array must stay in the same order as that
        /// parameter's options list.
        /// </summary>
        private readonly string[] server_urls =
        {
            "https://animaltracecsi.nait.co.nz/External.svc",
            "https://animaltracecsi-uat.nait.co.nz/External.svc",
            "https://animaltracecsi-uat2.nait.co.nz/External.svc",
        };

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
                Options = new string[]
                {
                    "Farmer/Saleyard",
                    "Meat Processor"
                },
                ImportExport = false,
                Remember = ParameterRememberOption.One,
                Prefill = true,
                Required = true
            };
            nait_server = new Parameter()
            {
                Name = "NAIT Server",
                Type = ParameterType.SingleOption,
                Options = new string[]
                {
                    "AnimalTraceCSI",
                    "UAT1",
                    "UAT2",
                },
                ImportExport = false,
                Hidden = true,
                Advanced = true,
            };

            Params = new Parameter[] { nait_user_type, nait_user, nait_password, nait_server };
            Property = new NAIT_Number_Parameter(this) { Name = "NAIT Number" };
            AnimalIDKey = null;

            // Each transaction receives this instance, so its credentials and server come from the
            // shared parameters above.
            Transactions = new ITransaction[]
            {
                new NAITMovement(this),
                new NAITAnimalRegistration(this),
                new NAITKill(this),
                new NAITUpdateAnimal(this),
                new NAITReplaceTag(this)
            };
        }

        public string NAIT_Username { get { return nait_user.InputValue; } }
        public string NAIT_Password { get { return nait_password.InputValue; } }
        public PICAType PICA_Type
        {
            get
            {
                try
                {
                    // InputValue holds the selected option index as text; a missing or non-numeric
                    // value falls back to Farmer instead of throwing.
                    return (PICAType)int.Parse(nait_user_type.InputValue);
                }
                catch
                {
                    return PICAType.Farmer;
                }
            }
        }
        public string NAIT_Server_URL
        {
            get
            {
                int server_ind = 0;
                // An unset or non-numeric option falls back to index 0, the first URL.
                if (!int.TryParse(nait_server.InputValue, out server_ind))
                {
                    server_ind = 0; // Live server
                }
                return server_urls[server_ind];
            }
        }
    }

    public class NAIT_Number_Parameter : PropertyParameter
    {
        public NAIT_Number_Parameter(IExternalDatabase database) : base(database) { }

        /// <summary>
        /// Any listed option passes outright; otherwise the value needs at least 4 characters, a
        /// numeric key, and a final digit equal to the check digit computed from the rest. For
        /// 1236: 3x3 + 2x1 + 1x3 = 14, 10 - 4 = 6, which matches the last digit, so it passes.
        /// </summary>
        public override bool IsValid(string input)
        {
            // From http://www.nait.co.nz/Secure/ShowParent.aspx?iPageID=667&iPublicationID=2 validation section
            if ((Options != null) && (Options.Contains(input))) return true;

            // The length test runs on the raw input; the numeric test and checksum below run on
            // the key that UnnamedValue returns.
            if (input.Length < 4) return false;
            input = UnnamedValue(input).Key;
            int temp;
            // Non-numeric keys and keys too large for an int are rejected here.
            if (!int.TryParse(input, out temp)) return false;
            bool twos = true;
            int total_val = 0;
            // Starts at the second-last digit because the last one is the check digit; twos begins
            // true, so that first digit gets weight 3 and the weights then alternate 1, 3, 1.
            for (int i = (input.Length - 2); i >= 0; i--)
            {
                int digit = int.Parse(input.Substring(i, 1));
                if (twos)
                {
                    total_val += (digit * 3);
                    twos = false;
                }
                else
                {
                    total_val += digit;
                    twos = true;
                }
            }
            // A sum ending in 0 gives 10 here, which is folded to 0.
            int check_digit = 10 - (total_val % 10);
            if (check_digit == 10) check_digit = 0;

            return (check_digit == int.Parse(input.Substring(input.Length - 1)));
        }
    }

    /// <summary>
    /// Kill and death report: one KillRecord per scanned tag, all sharing the date, animal type,
    /// disposal method and both NAIT numbers entered for the transaction.
    /// </summary>
    public class NAITKill : NAITTransaction
    {
        NAITSchema.KillUploadRequest request;
        private Parameter kill_date, animal_type, slaughter;
        private SingleOptionConditional_Parameter disposal_slaughter;
        private SingleOptionConditional_Parameter disposal_nonslaughter;

        private NAIT_Number_Parameter nait_from, nait_processor;

        public NAITKill(NAIT nait) : base(nait)
        {
            Name = "Kill";
            UsesTags = true;

            kill_date = new Parameter()
            {
                Name = "Kill Date",
                Type = ParameterType.Date,
                PerTransaction = true,
                Required = true
            };
            animal_type = new Parameter()
            {
                Name = "Animal Type",
                Type = ParameterType.SingleOption,
                Options = new string[]
                {
                    "Cattle",
                    "Deer"
                },
                PerTransaction = true,
                Required = true
            };
            slaughter = new Parameter()
            {
                Name = "Slaughter",
                Type = ParameterType.SingleOption,
                Options = new string[]
                {
                    "Slaughter",
                    "Death Non Slaughter",
                },
                PerTransaction = true,
                Required = true
            };
            // Tied to option 0 of the slaughter parameter.
            disposal_slaughter = new SingleOptionConditional_Parameter(slaughter, 0)
            {
                Name = "Disposal Method",
                Type = ParameterType.SingleOption,
                Options = new string[]
                {
                    "Home Kill",
                    "Disposed at a NAIT Location",
                    "Meat Processor - for human",
                    "Meat Processor - for pet food",
                    "Animal Rendering Facility"
                },
                PerTransaction = true,
                Required = true
            };
            // Tied to option 1 of the slaughter parameter; the leading space keeps its name
            // different from the other disposal parameter's name.
            disposal_nonslaughter = new SingleOptionConditional_Parameter(slaughter, 1)
            {
                Name = " Disposal Method",
                Type = ParameterType.SingleOption,
                Options = new string[]
                {
                    "Disposed at a NAIT Location",
                    "Animal Rendering Facility"
                },
                PerTransaction = true,
                Required = true
            };
            nait_from = new NAIT_Number_Parameter(Database)
            {
                Name = "NAIT From",
                PerTransaction = true,
                Required = true
            };
            nait_processor = new NAIT_Number_Parameter(Database)
            {
                Name = "NAIT of Processor",
                PerTransaction = true,
                Required = true
            };

            Params = new Parameter[] { kill_date, animal_type, slaughter, disposal_slaughter, disposal_nonslaughter, nait_from, nait_processor };
        }

        public override bool IsVisible()
        {
            // Kill reports are offered only when Meat Processor is the chosen PICA type.
            return ((NAIT)Database).PICA_Type == NAIT.PICAType.Processor;
        }

        protected override bool load_instance()
        {
            request = new NAITSchema.KillUploadRequest();
            request.KillRecords = new ListOfKillRecord();
            // This pre-send description is replaced by the result summary once Submit runs.
            SummaryText = DisplayedName + ":\r\n" + InstanceData.Tags.Count.ToString() + " animals\r\n";

            string date_str = InstanceData.GetParamDate(kill_date).ToString("yyyy-MM-dd");
            // Option 0 (Cattle) sends C and option 1 (Deer) sends D.
            string atype_str = "C";
            if (InstanceData.GetParamInt(animal_type) == 1) atype_str = "D";
            bool is_slaughter = (InstanceData.GetParamInt(slaughter) == 0);
            string disposal_str;
            int disposal_ind = InstanceData.GetParamInt(is_slaughter ? disposal_slaughter : disposal_nonslaughter);
            // For slaughter the option index becomes a letter counted from A: index 0 (Home Kill)
            // gives A, index 2 gives C, index 4 gives E.
            if (is_slaughter)
                disposal_str = Char.ConvertFromUtf32(65 + disposal_ind);
            else
            {
                // For non-slaughter, index 0 maps to B and any other index to E.
                if (disposal_ind == 0) disposal_str = "B";
                else disposal_str = "E";

            }

            // Records are added in tag order, which Submit relies on to map results back by
            // position.
            foreach (TagRead tag in InstanceData.Tags)
            {
                KillRecord kill = new KillRecord();
             
                kill.KillDate = date_str;
                kill.NAITRFID = tag.RFID.ToString();
                kill.AnimalType = atype_str;
                kill.Slaughter = is_slaughter;
                kill.DisposalMethod = disposal_str;
                // int.Parse throws if either entered NAIT number is not a plain integer.
                kill.NAITNumberSentFrom = int.Parse(InstanceData.GetPropertyParam(nait_from));
                kill.MeatProcessorNAITNumber = int.Parse(InstanceData.GetPropertyParam(nait_processor));
                request.KillRecords.Add(kill);
            }            

            return true;
        }

        public override bool Submit()
        {
            //send message template initial
            send_message("Uploading...");
            send_progress(0, -1);
            
              // Reset before sending so that a failed call leaves Complete false and SuccessCount
              // at zero.
              InstanceData.SuccessCount = 0;
              InstanceData.Complete = false;

              KillUploadResponse response = null;
              try
              {
                  response = soap_transaction<KillUploadResponse>("KillUpload", request);
              }
              catch (Exception ex)
              {
                  // Any send or fault error fails the whole batch: no per-tag results are added
                  // and false is returned.
                  SummaryText = "Error:\r\n" + ex.Message;
                  return false;
              }

              //send message template result
              send_message("Processing response...");
              send_progress(1, 1);
             // Adds one Result column; each tag then receives one entry, either the server's error
             // text or OK.
             InstanceData.FieldNames.Add("Result");
              foreach (ErrorKillRecord err in response.ErrorKillRecords)
              {
                  // SubmittedRecordSequenceNumber is 1-based in request order, so record 1 maps to
                  // Tags[0].
                  InstanceData.Tags[err.SubmittedRecordSequenceNumber - 1].FieldData.Add(err.ErrorDesc);
              }
              foreach (SuccessKillRecord succ in response.SuccessKillRecords)
              {
                  InstanceData.Tags[succ.SubmittedRecordSequenceNumber - 1].FieldData.Add("OK");
                 InstanceData.SuccessCount++;
              }
              SummaryText = " Kill Complete:\r\n" + response.SuccessKillRecords.Count.ToString() + " successful\r\n" + response.ErrorKillRecords.Count.ToString() + " failed";
              InstanceData.Complete = true;
              return true;
        }
    }

    /// <summary>
    /// Movement upload whose From and To NAIT numbers may differ from tag to tag.
    /// </summary>
    public class NAITMovement : NAITTransaction
    {
        NAITSchema.MovementUploadRequest request;
        private Parameter move_date;
        private Parameter move_type;

        private NAIT_Number_Parameter nait_from, nait_to;

        public NAITMovement(NAIT owner) : base(owner)
        {
            Name = "Animal Movement";
            UsesTags = true;

            move_date = new Parameter()
            {
                Name = "Date",
                Type = ParameterType.Date,
                PerTransaction = true,
                Required = true
            };
            move_type = new Parameter()
            {
                Name = "Move Type",
                PerTransaction = true,
                Type = ParameterType.SingleOption,
                Options = new string[]
                {
                    "Sending",
                    "Receiving"
                },
                Prefill = true,
                Required = true
            };
            nait_from = new NAIT_Number_Parameter(Database)
            {
                Name = "From NAIT Number",
                PerTag = true,
                PerTransaction = true,
                Required = true
            };
            nait_to = new NAIT_Number_Parameter(Database)
            {
                Name = "To NAIT Number",
                PerTag = true,
                PerTransaction = true,
                Required = true
            };

            Params = new Parameter[] { move_date, move_type, nait_from, nait_to };
        }

        /// <summary>
        /// Headers starting with NA1 feed the From number and NA2 the To number, ignoring case; for
        /// example, a header "na1 farm" sets From.
        /// </summary>
        protected override void CheckColumnNames(string[] user_fields)
        {
            for (int i = 0; i < user_fields.Length; i++)
            {
                string field = user_fields[i];
                if (field.StartsWith("NA1", StringComparison.OrdinalIgnoreCase))
                    nait_from.AssignColumn(i);
                else if (field.StartsWith("NA2", StringComparison.OrdinalIgnoreCase))
                    nait_to.AssignColumn(i);
            }
        }

        protected override bool load_instance()
        {
            request = new NAITSchema.MovementUploadRequest();
            request.Movements = new ListOfMovements();
            SummaryText = "Movement:\r\n" + InstanceData.Tags.Count.ToString() + " animals\r\n";
            string f_nait = null, t_nait = null;
            string date_str = InstanceData.GetParamDate(move_date).ToString("yyyy-MM-dd");
            // Option 0 (Sending) puts the date in DateSent and Receiving puts it in DateReceived;
            // the other date is left unset.
            bool is_sending = (InstanceData.GetParamInt(move_type) == 0);

            // Values are read per tag through these wrappers, so each Movement can carry different
            // NAIT numbers.
            ColumnAssignableParam from_nait_num = new ColumnAssignableParam(InstanceData, nait_from);
            ColumnAssignableParam to_nait_num = new ColumnAssignableParam(InstanceData, nait_to);
            foreach (TagRead tag in InstanceData.Tags)
            {
                Movement mov = new Movement();
                if (is_sending)
                    mov.DateSent = date_str;
                else
                    mov.DateReceived = date_str;
                mov.NAITRFID = tag.RFID.ToString();
                mov.SendingNAITNumber = from_nait_num.GetValue(tag);
                // Records the first From number for the summary, then switches to Multiple once
                // any tag differs; From numbers 1236, 1236, 5678 give Multiple.
                if (f_nait == null)
                    f_nait = mov.SendingNAITNumber;
                else if (f_nait != "Multiple" && f_nait != mov.SendingNAITNumber)
                    f_nait = "Multiple";

                mov.ReceivingNAITNumber = to_nait_num.GetValue(tag);
                // Same summary rule for the To number.
                if (t_nait == null)
                    t_nait = mov.ReceivingNAITNumber;
                else if (t_nait != "Multiple" && t_nait != mov.ReceivingNAITNumber)
                    t_nait = "Multiple";

                request.Movements.Add(mov);
            }
            SummaryText += "From " + f_nait + "\r\nTo " + t_nait;
            return true;
        }

        public override bool Submit()
        {
            //send message template initial
            send_message("Uploading...");
            send_progress(0, -1);

            InstanceData.SuccessCount = 0;
            InstanceData.Complete = false;

            MovementUploadResponse response = null;
            try
            {
                response = soap_transaction<MovementUploadResponse>("MovementUpload", request);
            }
            catch (Exception ex)
            {
                SummaryText = "Error:\r\n" + ex.Message;
                // On failure no Result column is added and Complete stays false.
                return false;
            }

            //send message template result
            send_message("Processing response...");
            send_progress(1, 1);
            InstanceData.FieldNames.Add("Result");
            // Errors and successes are matched to tags by their 1-based position in the request.
            foreach (ErrorMovementUpload err in response.ErrorMovementUpload)
            {
                InstanceData.Tags[err.SubmittedRecordSequenceNumber - 1].FieldData.Add(err.ErrorDesc);
            }
            foreach (SuccessMovementUpload succ in response.SuccessMovementUpload)
            {
                InstanceData.Tags[succ.SubmittedRecordSequenceNumber - 1].FieldData.Add("OK");
                InstanceData.SuccessCount++;
            }
            SummaryText = "Movement complete:\r\n" + response.SuccessMovementUpload.Count.ToString() + " successful\r\n" + response.ErrorMovementUpload.Count.ToString() + " failed";
            InstanceData.Complete = true;
            return true;

        }
    }
}
