/*
 * Sends a report query for every tag device held on one PIC and loads each returned device into
 * the tag list, with optional detail columns. load_instance must run first: it writes the SOAP
 * request into xmldoc_memory, and Submit sends those bytes and parses the reply. The eight Boolean
 * show_ parameters are read twice in Submit. First they choose which column headers go into
 * FieldNames. Then they choose which child values of each device record are copied into that tag's
 * FieldData. The grid is cleared only when the reply holds a results group.
 */
namespace TagManager.ExternalDB
{
    using System;
    using System.Collections.Generic;
    using Entities;
    using System.Xml;
    using System.IO;

    public sealed class NLISTagBucket : NLISTransaction, IDisposable
    {
        /// <summary>
        /// Holds the UTF-8 request that load_instance writes and Submit reads. Dispose releases it.
        /// </summary>
        private MemoryStream xmldoc_memory;

        /// <summary>
        /// The PIC whose devices are reported. Its value is the only nlis:param in the query.
        /// </summary>
        private NLIS_PIC_Parameter param_pic;

        /// <summary>
        /// When true, the matching response element is kept as a column. The same pattern holds for
        /// every show_ field below.
        /// </summary>
        private Parameter show_nlisid;

        private Parameter show_transferDate;

        private Parameter show_issueDate;

        private Parameter show_lt;

        private Parameter show_TagEUStatus;

        private Parameter show_VisualID;

        private Parameter show_Status;

        private Parameter show_Active;

        /// <summary>
        /// Also used as the prefix of every SummaryText this class writes.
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

        #region Construction & Destruction

        public NLISTagBucket(NLIS nlis)
            : base(nlis)
        {
            this.Name = "Tag Bucket";
            // Tags for this transaction are created from the report response in Submit, not taken
            // from an input list.
            this.UsesTags = false;

            param_pic = new NLIS_PIC_Parameter(this.Database)
            {
                Name = "PIC",
                PerTransaction = true,
                Required = true
            };

            show_nlisid = new Parameter()
            {
                Name = "NLIS ID",
                Type = ParameterType.Boolean,
                PerTransaction = true,
                Required = true
            };

            show_transferDate = new Parameter()
            {
                Name = "Transfer Date",
                Type = ParameterType.Boolean,
                PerTransaction = true,
                Required = true
            };

            show_issueDate = new Parameter()
            {
                Name = "Issue Date",
                Type = ParameterType.Boolean,
                PerTransaction = true,
                Required = true
            };

            show_lt = new Parameter()
            {
                Name = "Lifetime Traceability",
                Type = ParameterType.Boolean,
                PerTransaction = true,
                Required = true
            };

            show_TagEUStatus = new Parameter()
            {
                Name = "EU Status",
                Type = ParameterType.Boolean,
                PerTransaction = true,
                Required = true
            };

            show_VisualID = new Parameter()
            {
                Name = "Visual ID",
                Type = ParameterType.Boolean,
                PerTransaction = true,
                Required = true
            };

            show_Status = new Parameter()
            {
                Name = "Status",
                Type = ParameterType.Boolean,
                PerTransaction = true,
                Required = true
            };

            show_Active = new Parameter()
            {
                Name = "Active",
                Type = ParameterType.Boolean,
                PerTransaction = true,
                Required = true
            };

            this.Params = new Parameter[] { param_pic, show_nlisid, show_transferDate, show_issueDate, show_lt, show_TagEUStatus, show_VisualID, show_Status, show_Active };
        }

        public void Dispose()
        {
            // The buffer exists only after load_instance has run, so it may still be null here.
            if (xmldoc_memory != null) xmldoc_memory.Dispose();
        }

        #endregion

        #region Transaction Methods

        public override bool IsVisible()
        {
            NLIS.NLISUserType user_type = this.Database.NLIS_UserType;
            return user_type == NLIS.NLISUserType.Producer || user_type == NLIS.NLISUserType.Processor;
        }

        public override bool Submit()
        {
            this.send_message("Uploading...");
            this.send_progress(0, -1);

            // A report has no per-tag success, so SuccessCount is left null. Complete is set to
            // true only after a results group has been parsed.
            this.InstanceData.SuccessCount = null;
            this.InstanceData.Complete = false;

            byte[] response;
            try
            {
                // ToArray still works after load_instance closed the writer, and with it the
                // MemoryStream. If the call throws, the exception message becomes the summary and
                // nothing in the grid or tag list has changed yet.
                response = this.soap_transaction(this.xmldoc_memory.ToArray());
            }
            catch (Exception ex)
            {
                this.SummaryText = "Error:\r\n" + ex.Message;
                return false;
            }

            this.send_message("Processing response...");
            this.send_progress(1, 1);
            
            #region Parse Response

            // Headers are added in this fixed order, one for each option that is ticked. For
            // example, ticking only NLIS ID and Status gives the columns "NLIS ID", "Status".
            foreach (Parameter p in new Parameter[] { show_nlisid, show_transferDate, show_issueDate, show_lt,
                                                       show_TagEUStatus, show_VisualID, show_Status, show_Active })
                if (this.InstanceData.GetParamBool(p))
                    this.InstanceData.FieldNames.Add(p.Name);

            XmlTextReader soapReader = new XmlTextReader(new MemoryStream(response));
            // With no resolver, DTDs and external entities in the reply are not fetched.
            soapReader.XmlResolver = null;
            XmlDocument soapDoc = new XmlDocument();
            soapDoc.Load(soapReader);
            // GetElementsByTagName matches the qualified name, so the reply must use the "nlis"
            // prefix for this to be found.
            XmlNodeList soapNodeList = soapDoc.GetElementsByTagName("nlis:report-results-grp");
            if (soapNodeList.Count > 0)
            {
                // Submit runs on a worker thread, so the grid is cleared on the UI thread.
                FrmMain.Instance.Invoke(new Action(() => FrmMain.Instance.TagGrid.ClearTagsGrid(true, true)));
                // Each child of the first results group is one record; its fields go to the tag
                // created from its own rfid.
                soapNodeList = soapNodeList.Item(0).ChildNodes;
                int nodeCount = soapNodeList.Count;
                string message = null;
                for (int n = 0; n < nodeCount; n++)
                {
                    TagRead record_tag = null;
                    foreach (XmlNode node in soapNodeList[n].ChildNodes)
                    {
                        // Until the record's rfid has been read there is no tag to hold its
                        // fields, so only the message is taken from such nodes.
                        if (record_tag == null && node.Name != "rfid" && node.Name != "MessageText")
                            continue;

                        // Each rfid element creates a new TagRead with an empty FieldData list,
                        // which the following detail elements fill.
                        if (node.Name == "rfid")
                        {
                            TagRead tag = new TagRead()
                            {
                                RFID = (long)GarlaFen.RFIDTag.FromString(node.InnerText, GarlaFen.RFIDTag.RFIDParseMode.FullTagRightAligned),
                                Timestamp = System.DateTime.Now,
                                FieldData = new List<string>()
                            };
                            this.InstanceData.Tags.Add(tag);
                            record_tag = tag;
                        }
                        else if (node.Name == "nlisid")
                        {
                            // Details go to the tag made from this record's rfid, so within a
                            // record, rfid must come before the detail elements.
                            if (this.InstanceData.GetParamBool(show_nlisid))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "transferDate")
                        {
                            if (this.InstanceData.GetParamBool(show_transferDate))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "issueDate")
                        {
                            if (this.InstanceData.GetParamBool(show_issueDate))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "lt")
                        {
                            if (this.InstanceData.GetParamBool(show_lt))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "TagEUStatus")
                        {
                            if (this.InstanceData.GetParamBool(show_TagEUStatus))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "VisualID")
                        {
                            if (this.InstanceData.GetParamBool(show_VisualID))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "Status")
                        {
                            if (this.InstanceData.GetParamBool(show_Status))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "Active")
                        {
                            if (this.InstanceData.GetParamBool(show_Active))
                                record_tag.FieldData.Add(node.InnerText);
                        }
                        else if (node.Name == "MessageText")
                        {
                            // Only the last MessageText seen across all records is kept, and it is
                            // appended to the summary.
                            message = node.InnerText;
                        }
                    }
                    this.send_progress(n, soapNodeList.Count);
                }
                // For example, three records read as a producer give "Tag Bucket:\r\n3 tags
                // reported".
                this.SummaryText = this.DisplayedName + ":\r\n" + this.InstanceData.Tags.Count.ToString() + " tags reported";
                if (message != null) this.SummaryText += "\r\n" + message;
                this.InstanceData.Complete = true;
            }
            else
            {
                // No results group means the query failed. The description of the first nlis:error
                // is appended, Complete stays false and false is returned.
                this.SummaryText = this.DisplayedName + " Failed:\r\n";
                soapNodeList = soapDoc.GetElementsByTagName("nlis:error");
                if (soapNodeList.Count > 0)
                {
                    foreach (XmlNode node in soapNodeList.Item(0).ChildNodes)
                    {
                        if (node.Name == "nlis:description")
                            this.SummaryText += node.InnerText;
                    }
                }
                return false;
            }

            #endregion

            return true;
        }

        protected override bool load_instance()
        {
            this.xmldoc_memory = new MemoryStream();
            // Closing this writer at the end also closes xmldoc_memory. Its bytes stay readable
            // through ToArray.
            XmlTextWriter xmldoc = new XmlTextWriter(this.xmldoc_memory, System.Text.Encoding.UTF8);

            xmldoc.WriteStartDocument();
            this.Database.GenerateSOAPHeader(xmldoc);

            xmldoc.WriteStartElement("SOAP-ENV:Body");
            xmldoc.WriteStartElement("nlis:Query");
            xmldoc.WriteElementString("nlis:query-type", "report");
            xmldoc.WriteElementString("nlis:sub-type", "All devices on property");
            xmldoc.WriteElementString("nlis:output-type", "xml");
            xmldoc.WriteElementString("nlis:delivery-method", "soap");
            xmldoc.WriteStartElement("nlis:report-instance-grp");
            xmldoc.WriteStartElement("nlis:parameter-list-grp");
            // The query carries the value from GetPropertyParam, while the summary below shows the
            // value from GetParam.
            xmldoc.WriteElementString("nlis:param", this.InstanceData.GetPropertyParam(param_pic));
            // These four calls close, in order, parameter-list-grp, report-instance-grp, Query and
            // Body. They must all be closed before the footer is written.
            xmldoc.WriteEndElement();
            xmldoc.WriteEndElement();
            xmldoc.WriteEndElement();
            xmldoc.WriteEndElement();
            
            this.Database.GenerateSOAPFooter(xmldoc);
            xmldoc.Flush();
            xmldoc.Close();

            this.SummaryText = this.DisplayedName + ":\r\nfor " + this.InstanceData.GetParam(param_pic);
            
            return true;
        }

        #endregion
    }
}
