/*
 * Reports the animals killed at a processor's PIC as one SOAP kill request, with the chain and
 * operator numbers when given. load_instance writes the whole envelope into a memory buffer, and
 * Submit posts it and matches the kill result groups to the tags in the order they were written.
 * Offered to processors only; producers and third parties report deaths with NLISDeceasedTransfer.
 */
using System;
using System.IO;
using System.Xml;
using TagManager.Entities;

namespace TagManager.ExternalDB
{
    /// <summary>
    /// Holds one kill request at a time: load_instance fills the buffer, and Submit sends it and
    /// spreads the answers over the same tags.
    /// </summary>
    public sealed class NLISKill : NLISTransaction, IDisposable
    {
        /// <summary>
        /// Submit reads this through ToArray, so load_instance must run before Submit; each
        /// load_instance replaces it, and the last one decides what is sent.
        /// </summary>
        MemoryStream xmldoc_memory;
        Parameter param_kill_date;
        NLIS_PIC_Parameter param_pic;
        NLIS_Chain_Number_Parameter param_chain;
        NLIS_Operator_Number_Parameter param_operator;

        public NLISKill(NLIS nlis) : base(nlis)
        {
            Name = "Processor Kill";
            UsesTags = true;

            param_kill_date = new Parameter()
            {
                Name = "Kill Date",
                Type = ParameterType.Date,
                PerTransaction = true,
                Required = true
            };
            // Database is the NLIS passed to the base constructor, so this per-transaction PIC
            // uses the same Location storage name and checksum rules as the database's own PIC.
            param_pic = new NLIS_PIC_Parameter(Database)
            {
                Name = "PIC",
                PerTransaction = true,
                Required = true
            };
            param_chain = new NLIS_Chain_Number_Parameter()
            {
                Name = "Chain Number",
                PerTransaction = true,
                Required = false
            };
            param_operator = new NLIS_Operator_Number_Parameter()
            {
                Name = "Operator Number",
                PerTransaction = true,
                Required = false
            };

            // Chain and operator are optional here, and both validators also accept empty input,
            // so leaving them blank passes.
            Params = new Parameter[] { param_kill_date, param_pic, param_chain, param_operator };
        }

        public void Dispose()
        {
            if (xmldoc_memory != null)
                xmldoc_memory.Dispose();
        }

        /// <summary>
        /// Shown only when the Account Type input parses to 2 (Abattoir), which NLIS_UserType maps
        /// to Processor; empty or bad input gives Producer and hides this transaction.
        /// </summary>
        public override bool IsVisible()
        {
            return Database.NLIS_UserType == NLIS.NLISUserType.Processor;
        }

        protected override bool load_instance()
        {
            xmldoc_memory = new MemoryStream();

            // This pre-upload summary shows the count and PIC; Submit overwrites it with the
            // outcome.
            SummaryText = DisplayedName + ":\r\n" + InstanceData.Tags.Count + " animals\r\nat " + InstanceData.GetParam(param_pic) + "\r\n";

            XmlTextWriter xmldoc = new XmlTextWriter(xmldoc_memory, System.Text.Encoding.UTF8);
            xmldoc.Formatting = Formatting.Indented;
            xmldoc.WriteStartDocument();
            // The Body written next lands inside the Envelope that the header leaves open, and
            // GenerateSOAPFooter closes that Envelope after the Body ends.
            Database.GenerateSOAPHeader(xmldoc);

            xmldoc.WriteStartElement("SOAP-ENV:Body");
            xmldoc.WriteStartElement("nlis:Kill");

            xmldoc.WriteElementString("nlis:kill-date", InstanceData.GetParamDate(param_kill_date).ToString("yyyyMMdd"));
            xmldoc.WriteElementString("nlis:pic", InstanceData.GetPropertyParam(param_pic));
            // Chain and operator numbers are optional and left out when not given.
            if (InstanceData.HasParam(param_chain) && InstanceData.GetParam(param_chain).Length > 0)
                xmldoc.WriteElementString("nlis:chain-number", InstanceData.GetParam(param_chain));
            if (InstanceData.HasParam(param_operator) && InstanceData.GetParam(param_operator).Length > 0)
                xmldoc.WriteElementString("nlis:operator-number", InstanceData.GetParam(param_operator));

            xmldoc.WriteStartElement("nlis:tag-list-grp");
            foreach (TagRead tag in InstanceData.Tags)
                xmldoc.WriteElementString("nlis:rfid", ((GarlaFen.RFIDTag)tag.RFID).ToString());
            xmldoc.WriteEndElement(); //nlis:tag-list-grp

            xmldoc.WriteEndElement(); //nlis:Kill
            xmldoc.WriteEndElement(); //SOAP-ENV:Body

            Database.GenerateSOAPFooter(xmldoc);
            xmldoc.Flush();
            // Closing the writer closes the memory stream too, but MemoryStream.ToArray still
            // returns the written bytes, which Submit depends on.
            xmldoc.Close();

            return true;
        }

        public override bool Submit()
        {
            send_message("Uploading...");
            send_progress(0, -1);

            // Reset before the upload, so a resubmit counts from zero and a failed upload leaves
            // Complete false.
            InstanceData.SuccessCount = 0;
            InstanceData.Complete = false;

            byte[] response;
            try
            {
                // Any exception, including the proxy message raised by soap_transaction, ends up
                // in the summary, and false is returned before any response parsing.
                response = soap_transaction(xmldoc_memory.ToArray());
            }
            catch (Exception ex)
            {
                SummaryText = "Error:\r\n" + ex.Message;
                return false;
            }

            send_message("Processing response...");
            send_progress(1, 1);

            // One Result column is added, and each nlis:text in a tag's message group is appended
            // to that tag's FieldData, so one tag can get several entries.
            InstanceData.FieldNames.Add("Result");

            XmlTextReader soapReader = new XmlTextReader(new MemoryStream(response));
            // A null resolver stops the reader from fetching any external DTD or entity named in
            // the response.
            soapReader.XmlResolver = null;
            XmlDocument soapDoc = new XmlDocument();
            soapDoc.Load(soapReader);

            // One result group per tag, in the order the tags were sent.
            XmlNodeList soapNodeList = soapDoc.GetElementsByTagName("nlis:kill-results-grp");
            if (soapNodeList.Count > 0)
            {
                int tag_pos = 0;
                foreach (XmlNode resultsNode in soapNodeList)
                {
                    foreach (XmlNode statusNode in resultsNode.ChildNodes)
                    {
                        if (statusNode.Name == "nlis:status")
                        {
                            // Anything but exactly "Failure" counts as success; with 5 tags and 3
                            // such statuses the summary reads 3 successful and 2 failed.
                            if (statusNode.InnerText != "Failure") InstanceData.SuccessCount++;
                        }
                        else if (statusNode.Name == "nlis:message-grp")
                        {
                            foreach (XmlNode messageNode in statusNode.ChildNodes)
                            {
                                if (messageNode.Name == "nlis:text")
                                    InstanceData.Tags[tag_pos].FieldData.Add(messageNode.InnerText);
                            }
                        }
                    }
                    tag_pos++;
                }

                SummaryText = DisplayedName + ":\r\n" + InstanceData.SuccessCount
                    + " successful\r\n" + (InstanceData.Tags.Count - InstanceData.SuccessCount) + " failed\r\n";
                InstanceData.Complete = true;
            }
            else
            {
                // With no result groups, the whole request was refused; each nlis:error
                // description is listed, Complete stays false, and Submit still returns true.
                SummaryText = DisplayedName + " failed:\r\n";
                foreach (XmlNode errorNode in soapDoc.GetElementsByTagName("nlis:error"))
                {
                    foreach (XmlNode fieldNode in errorNode.ChildNodes)
                    {
                        if (fieldNode.Name == "nlis:description")
                            SummaryText += fieldNode.InnerText + "\r\n";
                    }
                }
            }

            soapReader.Close();
            return true;
        }
    }
}
