/*
 * Runs an NLIS Beast Report query for the scanned tags and adds the chosen details (PIC, NLIS ID,
 * EU status) to each row as columns. load_instance writes the whole SOAP request into a memory
 * stream held by the instance. Submit posts those bytes, parses the XML reply and fills the rows,
 * so it needs load_instance to have run first. Dispose frees the stream.
 */
using System;
using System.IO;
using System.Xml;
using RFIDTag = GarlaFen.RFIDTag;

namespace TagManager.ExternalDB
{
    public sealed class NLISBeastReport : NLISTransaction, IDisposable
    {
        /// <summary>
        /// These are boolean switches; each one set to true adds a result column named after the
        /// parameter.
        /// </summary>
        private Parameter show_pic, show_nlisid, show_eu_status;

        public NLISBeastReport(NLIS nlis)
            : base(nlis)
        {
            Name = "Beast Report";

            UsesTags = true;

            show_pic = new Parameter() { Name = "PIC", Type = ParameterType.Boolean, Required = true, PerTransaction = true };
            show_nlisid = new Parameter() { Name = "NLIS ID", Type = ParameterType.Boolean, Required = true, PerTransaction = true };
            show_eu_status = new Parameter() { Name = "EU Status", Type = ParameterType.Boolean, Required = true, PerTransaction = true };

            Params = new Parameter[] { show_pic, show_nlisid, show_eu_status };
        }

        /// <summary>
        /// Written by load_instance and read by Submit as the raw request body.
        /// </summary>
        MemoryStream xmldoc_memory = null;

        public void Dispose()
        {
            if (xmldoc_memory != null)
                xmldoc_memory.Dispose();
        }

        public override bool IsVisible()
        {
            return ((NLIS)Database).NLIS_UserType != NLIS.NLISUserType.Processor;
        }

        protected override bool load_instance()
        {
            xmldoc_memory = new MemoryStream();

            SummaryText = DisplayedName + ":\r\n" + InstanceData.Tags.Count + " animals\r\n";

            // The request is encoded as UTF-8, and the body is wrapped in the header and footer
            // that the NLIS database object generates.
            XmlTextWriter xmldoc = new XmlTextWriter(xmldoc_memory, System.Text.Encoding.UTF8);
            xmldoc.WriteStartDocument();
            xmldoc.Formatting = Formatting.Indented;

            ((NLIS)Database).GenerateSOAPHeader(xmldoc);

            xmldoc.WriteStartElement("SOAP-ENV:Body");

            xmldoc.WriteStartElement("nlis:Query");
            xmldoc.WriteElementString("nlis:query-type", "Beast Report");

            xmldoc.WriteStartElement("nlis:tag-list-grp");
            foreach (Entities.TagRead rfid in InstanceData.Tags)
                xmldoc.WriteElementString("nlis:rfid", ((RFIDTag)rfid.RFID).ToString());
            xmldoc.WriteEndElement(); //nlis:tag-list-grp
            xmldoc.WriteEndElement(); //nlis:Query

            xmldoc.WriteEndElement(); //SOAP-ENV:Body

            ((NLIS)Database).GenerateSOAPFooter(xmldoc);

            xmldoc.Flush();

            // Closing the writer also closes the memory stream, but MemoryStream.ToArray in Submit
            // still returns the contents of a closed stream.
            xmldoc.Close();

            return true;
        }

        public override bool Submit()
        {
            send_message("Uploading...");
            send_progress(0, -1);
            InstanceData.SuccessCount = 0;
            InstanceData.Complete = false;

            byte[] res = null;
            try
            {
                res = soap_transaction(xmldoc_memory.ToArray());
            }
            catch (Exception exc)
            {
                SummaryText = exc.Message;
                return false;
            }

            send_message("Processing Response...");
            send_progress(1, 1);

            // Column names are added in Params order, and only after the upload has succeeded.
            foreach (Parameter p in Params)
                if (InstanceData.GetParamBool(p)) InstanceData.FieldNames.Add(p.Name);

            XmlTextReader reader = new XmlTextReader(new MemoryStream(res));
            // With DTDs prohibited, Load throws on any reply that declares one.
            reader.DtdProcessing = DtdProcessing.Prohibit;
            var responsedoc = new XmlDocument();
            responsedoc.Load(reader);

            // i is both the row index and the success count. The k-th beast-result is written to
            // Tags[k], so rows line up only if the reply lists beasts in request order.
            int i = 0;

            var query_result_grp = responsedoc.GetElementsByTagName("nlis:query-results-grp");
            // The results group is present only on a successful query; otherwise no rows are
            // filled, the success count stays 0 and the query counts as failed.
            if (query_result_grp.Count > 0) //no error
            {
                var beast_results = responsedoc.GetElementsByTagName("nlis:beast-result");
                foreach (XmlNode result in beast_results)
                {
                    // Values are appended in the order the reply lists its child elements, not in
                    // Params order; unrecognised elements are skipped.
                    foreach (XmlNode data in result.ChildNodes)
                        if (data.Name == "nlis:pic")
                        {
                            if (InstanceData.GetParamBool(show_pic))
                                InstanceData.Tags[i].FieldData.Add(data.InnerText);
                        }
                        else if (data.Name == "nlis:nlisid")
                        {
                            if (InstanceData.GetParamBool(show_nlisid))
                                InstanceData.Tags[i].FieldData.Add(data.InnerText);
                        }
                        else if (data.Name == "nlis:eu_status")
                            if (InstanceData.GetParamBool(show_eu_status))
                                InstanceData.Tags[i].FieldData.Add(data.InnerText);

                    i++;
                }
            }
            else
            {
                // A failed query, such as a refused login, shows the error's description.
                SummaryText = DisplayedName + " failed:\r\n";
                foreach (XmlNode node in responsedoc.GetElementsByTagName("nlis:description"))
                    SummaryText += node.InnerText + "\r\n";
                return false;
            }
            // Each beast-result counts as one success: for example, 5 results for 6 tags gives 5.
            InstanceData.SuccessCount = i;

            InstanceData.Complete = true;

            SummaryText = DisplayedName + ":\r\n" + InstanceData.SuccessCount + " successful\r\n";

            return true;
        }
    }
}
