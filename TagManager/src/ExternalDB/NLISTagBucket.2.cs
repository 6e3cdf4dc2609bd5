/*
 * Runs an NLIS report query for every device on one PIC and turns the reply into tags with
 * selected columns. load_instance must run before Submit: it writes the SOAP query into a memory
 * stream this class owns, and Submit sends those bytes, then parses the reply. The eight Boolean
 * show parameters choose which reply elements become tag fields. Column names are added in
 * field_params order, while values follow the reply's element order, so the two line up only when
 * the service sends fields in that order. Results go to InstanceData with a short SummaryText, and
 * on failure SummaryText carries the error text instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;

namespace TagManager.ExternalDB
{
    /// <summary>
    /// Disposable because it holds the query stream from load_instance until Submit has sent it.
    /// </summary>
    public sealed class NLISTagBucket : NLISTransaction, IDisposable
    {
        // Parameters
        NLIS_PIC_Parameter param_pic;
        /// <summary>
        /// Each show_ flag is a required per-transaction Boolean; when true, the matching reply
        /// element is copied into each tag's FieldData.
        /// </summary>
        Parameter show_nlisid;
        Parameter show_transferDate;
        Parameter show_issueDate;
        Parameter show_lt;
        Parameter show_TagEUStatus;
        Parameter show_VisualID;
        Parameter show_Status;
        Parameter show_Active;

        /// <summary>
        /// Processor users see the query labelled as their PIC holdings, every other user type sees
        /// Tag Bucket; this label prefixes every SummaryText.
        /// </summary>
        public override string DisplayedName
        {
            get
            {
                if (Database.NLIS_UserType == NLIS.NLISUserType.Processor)
                    return "PIC Holdings";
                else
                    return "Tag Bucket";
            }
        }

        // Operational fields
        MemoryStream xmldoc_memory = null;

        // Constructor
        public NLISTagBucket(NLIS nlis)
            : base(nlis)
        {

            Name = "Tag Bucket";
            UsesTags = false;

            // The PIC is the only value the query sends, so it is required and asked for on each
            // transaction.
            param_pic = new NLIS_PIC_Parameter(Database);
            param_pic.Name = "PIC";
            param_pic.PerTransaction = true;
            param_pic.Required = true;
            show_nlisid = new Parameter();
            show_nlisid.Name = "NLIS ID";
            show_nlisid.Type = ParameterType.Boolean;
            show_nlisid.PerTransaction = true;
            show_nlisid.Required = true;
            show_transferDate = new Parameter();
            show_transferDate.Name = "Transfer Date";
            show_transferDate.Type = ParameterType.Boolean;
            show_transferDate.PerTransaction = true;
            show_transferDate.Required = true;
            show_issueDate = new Parameter();
            show_issueDate.Name = "Issue Date";
            show_issueDate.Type = ParameterType.Boolean;
            show_issueDate.PerTransaction = true;
            show_issueDate.Required = true;
            show_lt = new Parameter();
            show_lt.Name = "Lifetime Traceability";
            show_lt.Type = ParameterType.Boolean;
            show_lt.PerTransaction = true;
            show_lt.Required = true;
            show_TagEUStatus = new Parameter();
            show_TagEUStatus.Name = "EU Status";
            show_TagEUStatus.Type = ParameterType.Boolean;
            show_TagEUStatus.PerTransaction = true;
            show_TagEUStatus.Required = true;
            show_VisualID = new Parameter();
            show_VisualID.Name = "Visual ID";
            show_VisualID.Type = ParameterType.Boolean;
            show_VisualID.PerTransaction = true;
            show_VisualID.Required = true;
            show_Status = new Parameter();
            show_Status.Name = "Status";
            show_Status.Type = ParameterType.Boolean;
            show_Status.PerTransaction = true;
            show_Status.Required = true;
            show_Active = new Parameter();
            show_Active.Name = "Active";
            show_Active.Type = ParameterType.Boolean;
            show_Active.PerTransaction = true;
            show_Active.Required = true;


            // The PIC comes first, followed by the eight show flags in the same order as
            // field_params in Submit.
            Params = new Parameter[] { param_pic, show_nlisid, show_transferDate, show_issueDate, show_lt, show_TagEUStatus, show_VisualID, show_Status, show_Active };
        }

        /// <summary>
        /// Does nothing when load_instance never ran, since the stream is then still null.
        /// </summary>
        public void Dispose()
        {
            if (xmldoc_memory != null)
                xmldoc_memory.Dispose();
        }

        /// <summary>
        /// Only User and Processor accounts are offered this transaction; any other user type hides
        /// it.
        /// </summary>
        public override bool IsVisible()
        {
            if (Database.NLIS_UserType == NLIS.NLISUserType.User || Database.NLIS_UserType == NLIS.NLISUserType.Processor)
                return true;

            return false;
        }

        // Submit a transaction to application
        public override bool Submit()
        {
            // load_instance must have built the query stream before Submit is called.
            Debug.Assert(xmldoc_memory != null);

            // Setup progress
            send_message("Uploading...");
            send_progress(0, -1);
            // SuccessCount and Complete are reset first, so any early return or exception leaves
            // the instance marked incomplete.
            InstanceData.SuccessCount = null;
            InstanceData.Complete = false;

            Byte[] result;
            // Submit SOAP transaction
            try
            {
                // ToArray returns the whole stream content regardless of position, and it still
                // works after load_instance closed the writer and with it the MemoryStream.
                result = soap_transaction(xmldoc_memory.ToArray());
            }
            catch (Exception e2)
            {
                // Return error
                SummaryText = "Error:\r\n" + e2.Message;
                // A transport failure puts only the exception message in the summary and leaves
                // the tag grid untouched.
                return false;
            }

            // Setup progress
            send_message("Processing response...");
            send_progress(1, 1);

            // Defined parameters in order
            Parameter[] field_params = { show_nlisid, show_transferDate, show_issueDate, show_lt, show_TagEUStatus, show_VisualID, show_Status, show_Active };
            // A name is added for each enabled flag in this order; for example, with only NLIS ID
            // and Status enabled, FieldNames gains those two names in that order.
            foreach (Parameter param in field_params)
            {
                if (InstanceData.GetParamBool(param))
                {
                    InstanceData.FieldNames.Add(param.Name);
                }
            }

            // Parse the XML response to reload the animal fields
            XmlTextReader xml_source = new XmlTextReader(new MemoryStream(result));
            // Resolvers are cleared on both reader and document so the reply cannot make them
            // fetch external DTDs or entities.
            xml_source.XmlResolver = null;

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(xml_source);
            // A report-results group marks a successful query; without one, control goes to the
            // error branch below.
            XmlNodeList elements = document.GetElementsByTagName("nlis:report-results-grp");
            if (elements.Count > 0)
            {
                // Existing grid content is cleared before the report's tags are added.
                FrmMain.Instance.TagGrid.ClearTagsGrid(true, true);

                // Contains a list of sob-elements
                elements = elements.Item(0).ChildNodes;
                int cnt = elements.Count;
                // Overwritten by each MessageText across all records, so only the last one reaches
                // the summary.
                string message_text = null;
                // Each child of the results group is one record; index i is the record number,
                // and a record's fields go to the tag created from its own rfid.
                for (int i = 0; i < cnt; i++)
                {
                    XmlNode item = elements[i];

                    XmlNodeList details = item.ChildNodes;
                    // Reset for each record so its fields can never attach to the previous
                    // record's tag.
                    TagManager.Entities.TagRead record_tag = null;
                    foreach (XmlNode node in details)
                    {
                        // Until the record's rfid has been read there is no tag to hold its
                        // fields, so only the message is taken from such nodes.
                        if (record_tag == null && node.Name != "rfid" && node.Name != "MessageText")
                            continue;

                        // The rfid element must come before the other fields of its record,
                        // because the later branches write to the tag created by this Add.
                        if (node.Name == "rfid")
                        {
                            TagManager.Entities.TagRead tag = new Entities.TagRead();
                            tag.RFID = (Int64)RFIDTag.FromString(node.InnerText, RFIDTag.RFIDParseMode.FullTagRightAligned);
                            // The timestamp is when the reply was processed, since the report
                            // carries no read time here.
                            tag.Timestamp = DateTime.Now;
                            tag.FieldData = new List<string>();
                            // Every rfid element adds a tag, whatever the show flags are set to.
                            InstanceData.Tags.Add(tag);
                            record_tag = tag;
                        }
                        else if (node.Name == "nlisid")
                        {
                            // Each field is kept only when its flag is set; for example, with NLIS
                            // ID and Status on, a record yields two FieldData values.
                            if (InstanceData.GetParamBool(show_nlisid))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "transferDate")
                        {
                            if (InstanceData.GetParamBool(show_transferDate))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "issueDate")
                        {
                            if (InstanceData.GetParamBool(show_issueDate))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "lt")
                        {
                            if (InstanceData.GetParamBool(show_lt))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "TagEUStatus")
                        {
                            if (InstanceData.GetParamBool(show_TagEUStatus))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "VisualID")
                        {
                            if (InstanceData.GetParamBool(show_VisualID))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "Status")
                        {
                            if (InstanceData.GetParamBool(show_Status))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "Active")
                        {
                            // Active
                            if (InstanceData.GetParamBool(show_Active))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "MessageText")
                        {
                            message_text = node.InnerText;
                        }
                    }

                    // Update progress
                    send_progress(i, elements.Count);
                }

                // For example, twelve rfid records give "Tag Bucket:\r\n12 tags reported", plus a
                // line with the last service message when one was sent.
                SummaryText = DisplayedName + ":\r\n" + InstanceData.Tags.Count + " tags reported";
                if (message_text != null)
                    SummaryText += "\r\n" + message_text;

                // Complete becomes true only on this path; the error branch and any parse
                // exception leave it false.
                InstanceData.Complete = true;
            }
            else
            {
                SummaryText = DisplayedName + " Failed:\r\n";

                // Failre
                elements = document.GetElementsByTagName("nlis:error");
                if (elements.Count > 0)
                {
                    XmlNode item = elements.Item(0);
                    XmlNodeList details = item.ChildNodes;
                    foreach (XmlNode node in details)
                    {
                        // Each description of the first nlis:error is appended straight after the
                        // header, with no separator between them.
                        if (node.Name == "nlis:description")
                            SummaryText += node.InnerText;
                    }
                }
                // Failure is returned even when no nlis:error exists; the summary is then just the
                // header line.
                return false;
            }

            // Successful submit
            return true;
        }

        // Compose Network Transfer Data upload file
        protected override bool load_instance()
        {
            // Each call builds a new query stream, and Submit sends whichever one was built last.
            xmldoc_memory = new MemoryStream();
            XmlTextWriter xml_writer = new XmlTextWriter(xmldoc_memory, System.Text.UnicodeEncoding.UTF8);
            xml_writer.WriteStartDocument();

            // DEAL HEADER
            Database.GenerateSOAPHeader(xml_writer);
            // Body is opened after the database's header and closed before its footer, so the
            // elements those two calls write surround it.
            xml_writer.WriteStartElement("SOAP-ENV:Body");
            xml_writer.WriteStartElement("nlis:Query");

            // The query asks for the all-devices report as XML, returned inside the SOAP response
            // itself.
            xml_writer.WriteElementString("nlis:query-type", "report");
            xml_writer.WriteElementString("nlis:sub-type", "All devices on property");
            // Specify XML as the output type
            xml_writer.WriteElementString("nlis:output-type", "xml");
            // Pass back response via soap.  Other options allow email, FTP etc
            xml_writer.WriteElementString("nlis:delivery-method", "soap");

            // Open Paramater Block
            xml_writer.WriteStartElement("nlis:report-instance-grp");
            xml_writer.WriteStartElement("nlis:parameter-list-grp");
            // The report's only parameter is this instance's PIC value.
            xml_writer.WriteElementString("nlis:param", InstanceData.GetPropertyParam(param_pic));
            // The four EndElement calls close parameter-list, report-instance, Query and Body in
            // that order, which must match the starts above for the footer to land correctly.
            xml_writer.WriteEndElement();

            // Close Params + Query
            xml_writer.WriteEndElement();
            xml_writer.WriteEndElement();

            // DEAL FOOTER
            xml_writer.WriteEndElement();
            Database.GenerateSOAPFooter(xml_writer);

            xml_writer.Flush();
            // Flush before Close so every buffered byte reaches the memory stream before Submit
            // reads it.
            xml_writer.Close();

            // Title of transaction progress 
            SummaryText = DisplayedName + ":\r\nfor " + InstanceData.GetParam(param_pic);
            // The summary names the PIC so progress shows which property is being queried; Submit
            // later replaces it.
            return true;
        }
    }
}
