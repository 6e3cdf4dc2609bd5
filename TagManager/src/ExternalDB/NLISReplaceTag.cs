/*
 * Sends NLIS tag replacements. load_instance writes a complete SOAP envelope into a memory buffer,
 * pairing each scanned new tag with the old tag or NLIS ID from an assigned column. Submit posts
 * that buffer and reads the XML reply back into per-tag results. The buffer is owned by this
 * object and released in Dispose, so load_instance must run before Submit. A server-level error
 * puts its description in the summary; otherwise result groups are matched to tags by position.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using TagManager.Entities;
using RFIDTag = GarlaFen.RFIDTag;

namespace TagManager.ExternalDB
{
    public sealed class NLISReplaceTag : NLISTransaction, IDisposable
    {
        MemoryStream xmldoc_memory;
        Parameter param_date;
        NLIS_ID_Or_RFID_Parameter param_old_tags;

        public NLISReplaceTag(NLIS nlis) : base(nlis)
        {
            Name = "Tag Replacement";
            UsesTags = true;

            param_date = new Parameter()
            {
                Name = "Date",
                Type = ParameterType.Date,
                PerTransaction = true,
                Required = true
            };
            param_old_tags = new NLIS_ID_Or_RFID_Parameter()
            {
                Name = "Replaced Tag",
                PerTag = true,
            };

            Params = new Parameter[] { param_date, param_old_tags };
        }

        public void Dispose()
        {
            if (xmldoc_memory != null)
                xmldoc_memory.Dispose();
        }

        /// <summary>
        /// Offered to every NLIS user type except Processor.
        /// </summary>
        public override bool IsVisible()
        {
            return ((NLIS)Database).NLIS_UserType != NLIS.NLISUserType.Processor;
        }

        /// <summary>
        /// Only the first header containing RFID or TAG, in any case, becomes the old-tag column;
        /// later matches are ignored.
        /// </summary>
        protected override void CheckColumnNames(string[] user_fields)
        {
            for (int i = 0; i < user_fields.Length; i++)
            {
                string field = user_fields[i].ToUpper();
                if (field.Contains("RFID") || field.Contains("TAG"))
                {
                    param_old_tags.AssignColumn(i);
                    return;
                }
            }
        }

        protected override bool load_instance()
        {
            xmldoc_memory = new MemoryStream();

            SummaryText = DisplayedName + ":\r\n" + InstanceData.Tags.Count.ToString() + " animals\r\n";

            XmlTextWriter soapWriter = new XmlTextWriter(xmldoc_memory, System.Text.Encoding.UTF8);
            soapWriter.Formatting = Formatting.Indented;

            soapWriter.WriteStartDocument();

            //Add the SOAP Header
            ((NLIS)Database).GenerateSOAPHeader(soapWriter);

            // SOAP Body - start
            soapWriter.WriteStartElement("SOAP-ENV:Body");

            // SOAP Method - start
            soapWriter.WriteStartElement("nlis:ReplacedTag");

            // The date is written as year, month and day digits with no separators.
            soapWriter.WriteElementString("nlis:replace-date", InstanceData.GetParamDate(param_date).ToString("yyyyMMdd"));

            int i_old_tag = param_old_tags.Column;
            // Without an assigned old-tag column no new tag can be paired, so the load stops with
            // an error.
            if (i_old_tag < 0) throw new Exception("Replacement tag column is required.");
            foreach (TagRead tag in InstanceData.Tags)
            {
                RFIDTag rfid = (RFIDTag)tag.RFID;
                soapWriter.WriteStartElement("nlis:replacedtag-grp");
                string old_tag = tag.FieldData[i_old_tag].ToString();
                // One bad old tag aborts the whole envelope, naming the new tag in the tag display
                // format.
                if (!param_old_tags.IsValid(old_tag))
                    throw new Exception("Invalid replacement tag for tag " + rfid.ToString(Properties.Settings.Default.Tag_Display_Format));
                // IsNlisId is read right after IsValid checks this tag's value; an NLIS ID is sent
                // as entered, while an RFID is re-parsed right-aligned and re-formatted.
                if (param_old_tags.IsNlisId)
                    soapWriter.WriteElementString("nlis:nlisid", old_tag);
                else
                    soapWriter.WriteElementString("nlis:old-rfid", RFIDTag.FromString(old_tag, RFIDTag.RFIDParseMode.FullTagRightAligned).ToString());

                soapWriter.WriteElementString("nlis:new-rfid", rfid.ToString());

                soapWriter.WriteEndElement();
            }

            // SOAP Method - end
            soapWriter.WriteEndElement();

            // SOAP Body - end
            soapWriter.WriteEndElement();

            //Add the SOAP Footer
            ((NLIS)Database).GenerateSOAPFooter(soapWriter);

            soapWriter.Flush();
            // Closing the writer also closes the memory stream, but MemoryStream.ToArray still
            // returns its bytes in Submit.
            soapWriter.Close();

            return true;
        }

        public override bool Submit()
        {
            send_message("Uploading...");
            send_progress(0, -1);

            InstanceData.SuccessCount = 0;
            InstanceData.Complete = false;

            byte[] resultBuf;
            try
            {
                // This overload takes the raw envelope bytes and returns the raw reply bytes.
                resultBuf = soap_transaction(xmldoc_memory.ToArray());
            }
            catch (Exception ex)
            {
                // Exceptions are generally sane human-readable
                SummaryText = ex.Message;
                return false;
            }

            send_message("Processing Response...");
            send_progress(1, 1);

            InstanceData.FieldNames.Add("Result");
            int result_col = InstanceData.FieldNames.Count - 1;
            SummaryText = DisplayedName + ":\r\n";
            XmlTextReader ru = new XmlTextReader(new MemoryStream(resultBuf));
            // A null resolver keeps the reader from fetching external DTDs or entities named in
            // the reply.
            ru.XmlResolver = null;
            XmlDocument resultDoc = new XmlDocument();
            resultDoc.Load(ru);

            XmlNodeList resultNodes = resultDoc.GetElementsByTagName("nlis:error");
            // A server error rejects the batch: only the first description is shown, no per-tag
            // results are added and Complete stays false, yet true is returned.
            if (resultNodes.Count > 0)
            {
                resultNodes = resultNodes.Item(0).ChildNodes;
                foreach (XmlNode node in resultNodes)
                {
                    if (node.Name == "nlis:description")
                    {
                        SummaryText += node.InnerText;
                        break;
                    }
                }
            }
            else
            {
                resultNodes = resultDoc.GetElementsByTagName("nlis:replacedtag-results-grp");
                // The i-th result group is taken to belong to Tags[i].
                int i = 0;
                foreach (XmlNode node in resultNodes)
                {
                    foreach (XmlNode cnode in node.ChildNodes)
                    {
                        if (cnode.Name == "nlis:status")
                        {
                            // The status adds this tag's Result entry: OK on Success, otherwise
                            // the status text.
                            if (cnode.InnerText == "Success")
                            {
                                InstanceData.SuccessCount++;
                                InstanceData.Tags[i].FieldData.Add("OK");
                            }
                            else
                                InstanceData.Tags[i].FieldData.Add((cnode.InnerText));
                        }
                        else if (cnode.Name == "nlis:message-grp")
                        {
                            foreach (XmlNode msgnode in cnode.ChildNodes)
                            {
                                if (msgnode.Name == "nlis:text")
                                {
                                    // A message text replaces that entry, so a failure shows the
                                    // server's message; the status entry must already have been
                                    // added earlier in the same group.
                                    InstanceData.Tags[i].FieldData[result_col] = msgnode.InnerText;
                                    break;
                                }
                            }
                        }
                    }
                    i++;
                }

                SummaryText += InstanceData.SuccessCount + " successful\r\n";
                // Failed counts every tag not marked Success, including tags that got no result
                // group.
                SummaryText += (InstanceData.Tags.Count - InstanceData.SuccessCount) + " failed\r\n";
                InstanceData.Complete = true;
            }
            ru.Close();
            return true;
        }
    }
}
