/*
 * Replaces NLIS tags by pairing each scanned tag, as the new RFID, with an old tag read from a
 * user column. load_instance writes the whole SOAP request into a memory stream, using the NLIS
 * database's header and footer. Submit sends those bytes through the inherited soap_transaction
 * and parses the XML reply. The reply either yields one overall error or a result for each tag,
 * matched to the tags by position. CheckColumnNames picks the old-tag column, and Dispose releases
 * the stream. The transaction is hidden for processor users.
 */
using System;
using System.IO;
using System.Xml;

namespace TagManager.ExternalDB
{
    public sealed class NLISReplaceTag : NLISTransaction, IDisposable
    {
        /// <summary>
        /// Holds the request produced by load_instance; Submit reads its bytes, so load_instance
        /// must run first.
        /// </summary>
        MemoryStream xmldoc_memory = null;

        Parameter param_date = null;
        NLIS_ID_Or_RFID_Parameter param_old_tags = null;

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
                PerTag = true
            };
            Params = new Parameter[] { param_date, param_old_tags };
        }

        public void Dispose()
        {
            if (xmldoc_memory != null)
                xmldoc_memory.Dispose();
        }

        public override bool IsVisible()
        {
            return ((NLIS)Database).NLIS_UserType != NLIS.NLISUserType.Processor;
        }

        protected override void CheckColumnNames(string[] user_fields)
        {
            for (int i = 0; i < user_fields.Length; i++)
            {
                string f = user_fields[i].ToUpper();
                // The first header containing RFID or TAG, in any case, becomes the old-tag
                // column, and the remaining headers are ignored.
                if ((f.Contains("RFID")) || (f.Contains("TAG")))
                {
                    param_old_tags.AssignColumn(i);
                    return;
                }
            }
        }

        protected override bool load_instance()
        {
            xmldoc_memory = new MemoryStream();
            SummaryText = DisplayedName + ":\r\n" + InstanceData.Tags.Count + " animals\r\n";

            XmlTextWriter xml = new XmlTextWriter(xmldoc_memory, System.Text.Encoding.UTF8);
            xml.Formatting = Formatting.Indented;
            xml.WriteStartDocument();
            ((NLIS)Database).GenerateSOAPHeader(xml);
            xml.WriteStartElement("SOAP-ENV:Body");
            xml.WriteStartElement("nlis:ReplacedTag");
            xml.WriteElementString("nlis:replace-date", InstanceData.GetParamDate(param_date).ToString("yyyyMMdd"));
            int replace_tag_col = param_old_tags.Column;
            // A negative column means none was assigned, and the request is abandoned before any
            // tag is written.
            if (replace_tag_col < 0)
                throw new Exception("Replacement tag column is required.");
            foreach (var t in InstanceData.Tags)
            {
                var rfid = (RFIDTag)t.RFID;
                xml.WriteStartElement("nlis:replacedtag-grp");
                string old = t.FieldData[replace_tag_col].ToString();
                if (!param_old_tags.IsValid(old))
                    throw new Exception("Invalid replacement tag for tag " + rfid.ToString(Properties.Settings.Default.Tag_Display_Format));
                // An old value that passes validation is written either as an NLIS ID as given, or
                // as an RFID re-parsed right-aligned and written in the standard RFID form.
                if (param_old_tags.IsNlisId)
                    xml.WriteElementString("nlis:nlisid", old);
                else
                    xml.WriteElementString("nlis:old-rfid", RFIDTag.FromString(old, RFIDTag.RFIDParseMode.FullTagRightAligned).ToString());
                xml.WriteElementString("nlis:new-rfid", rfid.ToString());
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
            xml.WriteEndElement();
            ((NLIS)Database).GenerateSOAPFooter(xml);
            xml.Flush();
            // Closing the writer also closes the memory stream, but MemoryStream.ToArray still
            // returns the written bytes afterwards, which Submit relies on.
            xml.Close();
            return true;
        }

        public override bool Submit()
        {
            send_message("Uploading...");
            send_progress(0, -1);
            InstanceData.SuccessCount = 0;
            InstanceData.Complete = false;    

            byte[] result;
            try
            {
                result = soap_transaction(xmldoc_memory.ToArray());
            }
            catch (Exception e)
            {
                SummaryText = e.Message;
                return false;
            }
      
            send_message("Processing Response...");
            send_progress(1, 1);

            InstanceData.FieldNames.Add("Result");
            int result_col = InstanceData.FieldNames.Count - 1;
            SummaryText = DisplayedName + ":\r\n";
            // Both the reader and the document have their resolvers set to null, so external
            // resources referenced by the reply are not fetched.
            var reader = new XmlTextReader(new MemoryStream(result));
            reader.XmlResolver = null;
            var answerDoc = new XmlDocument();
            answerDoc.XmlResolver = null;
            answerDoc.Load(reader);
            var errors = answerDoc.GetElementsByTagName("nlis:error");
            // If the reply has any error element, only the first one's description goes into the
            // summary. No tag results are written and Complete stays false, although the method
            // still returns true.
            if (errors.Count > 0)
            {
                errors = errors.Item(0).ChildNodes;
                foreach (XmlNode e in errors)
                {
                    if (e.Name == "nlis:description")
                    {
                        SummaryText += e.InnerText;
                        break;
                    }
                } 
            }
            else
            {
                errors = answerDoc.GetElementsByTagName("nlis:replacedtag-results-grp");
                int i = 0;
                // The i-th result group is applied to the i-th tag, so results depend on the
                // server returning groups in the order the tags were sent.
                foreach (XmlNode g in errors)
                {
                    foreach (XmlNode n in g.ChildNodes)
                    {
                        if (n.Name == "nlis:status")
                        {    
                            if (n.InnerText == "Success")
                            {
                                InstanceData.SuccessCount++;
                                InstanceData.Tags[i].FieldData.Add("OK");
                            }  
                            else
                            {
                                InstanceData.Tags[i].FieldData.Add(n.InnerText);
                            }
                        }
                        else if (n.Name == "nlis:message-grp")
                        {
                            // The first message text overwrites the tag's Result cell. This
                            // requires the status element to come earlier in the same group, so
                            // that the cell already exists.
                            foreach (XmlNode m in n.ChildNodes)
                            {
                                if (m.Name == "nlis:text")
                                {
                                    InstanceData.Tags[i].FieldData[result_col] = m.InnerText;
                                    break;
                                }
                            }
                        }                  
                    }
                    i++;
                }            
                // The failed count is the number of tags minus the successes, so tags without a
                // result group count as failed.
                SummaryText += InstanceData.SuccessCount + " successful\r\n";
                SummaryText += InstanceData.Tags.Count - InstanceData.SuccessCount + " failed\r\n";
                InstanceData.Complete = true;
            }
            reader.Close();
            return true;
        }
    }
}
