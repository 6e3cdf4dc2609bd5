/*
 * Reports a batch of animal movements as one SOAP transfer request and marks each tag with the
 * service's reply. load_instance rejects third-party use unless the disclaimer was accepted. It
 * then groups the tags with sort_tags by buyer PIC, then seller PIC, then vendor declaration. For
 * each buyer it writes one transfer element, with one nvd-grp per seller and vendor declaration
 * pair, and stores the bytes for Submit. Submit counts every status that is not "Failure" and
 * appends message text into a "Result" column. The third-party parameters appear only to
 * third-party users.
 */
namespace TagManager.ExternalDB
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Xml;
    using System.IO;
    using TagManager.Entities;

    public class NLISTransfer : NLISTransaction, IDisposable
    {
        /// <summary>
        /// Written by load_instance and sent by Submit. It is disposed and set to null in
        /// Dispose(bool).
        /// </summary>
        private MemoryStream xmldoc_memory;

        /// <summary>
        /// The tags in the order load_instance wrote them, which is the order of the results.
        /// </summary>
        private List<TagRead> sent_tags;

        private class VendorTags : Dictionary<string /*vendor dec*/, List<TagRead>>
        {
            public IEnumerable<string> VendorDecs { get { return this.Keys; } }
        }

        private class SellerTags : Dictionary<string /*PIC From*/, VendorTags>
        {
            public IEnumerable<string> Sellers { get { return this.Keys; } }
        }

        /// <summary>
        /// Three levels of lookup: buyer PIC, then seller PIC, then vendor declaration, then the
        /// tags in that group.
        /// </summary>
        private class BuyerSellerTags : Dictionary<string /*PIC To*/, SellerTags>
        {
            public IEnumerable<string> Buyers { get { return this.Keys; } }
        }
        
        protected Parameter param_move_date;

        protected NLIS_PIC_Parameter param_pic_to;

        protected NLIS_PIC_Parameter param_pic_from;

        /// <summary>
        /// Optional. sort_tags replaces a missing value with one fixed serial, so all such tags
        /// from one seller share one nvd-grp.
        /// </summary>
        protected NLIS_VendorDec_Parameter param_vendor_dec;

        /// <summary>
        /// The chosen option's index plus one is sent as the authorisation level. "Vendor" sends 1
        /// and "Vendor and Buyer/Other" sends 3.
        /// </summary>
        protected NlisUserConditionParam param_third_party_authority;

        protected NlisUserConditionParam param_third_party_firstname;

        protected NlisUserConditionParam param_third_party_surname;

        /// <summary>
        /// A Note that only displays the warranty text and is not imported or exported. The
        /// acceptance itself is the Boolean param_third_party_disclaimer below.
        /// </summary>
        protected NlisUserConditionParam third_party_disclaimer;

        protected NlisUserConditionParam param_third_party_disclaimer;
        
        public override string DisplayedName
        {
            get
            {
                var user=this.Database.NLIS_UserType;
                if (user == NLIS.NLISUserType.ThirdParty) {
                    return "Third Party Transfer";
                } else if (user == NLIS.NLISUserType.Processor) {
                    return "Receival";
                } else {
                    return "Producer Transfer";
                }
            }
        }

        #region Construction & Destruction

        public NLISTransfer(NLIS nlis)
            : base(nlis)
        {
            this.Name = "Producer Transfer";
            this.UsesTags = true;

            param_move_date = new Parameter()
            {
                Name = "Movement Date",
                Type = ParameterType.DateTime,
                PerTransaction = true,
                Required = true
            };

            // PIC From and PIC To can be set once for the whole batch or read per tag from an
            // import column assigned in CheckColumnNames.
            param_pic_from = new NLIS_PIC_Parameter(this.Database)
            {
                Name = "PIC From",
                PerTransaction = true,
                PerTag = true,
                Required = true
            };

            param_pic_to = new NLIS_PIC_Parameter(this.Database)
            {
                Name = "PIC To",
                PerTransaction = true,
                PerTag = true,
                Required = true
            };

            param_vendor_dec = new NLIS_VendorDec_Parameter()
            {
                Name = "Vendor Dec",
                PerTransaction = true,
                PerTag = true,
                Required = false
            };

            // Option order matters, because the index plus one becomes the authorisation level
            // sent to the service.
            this.param_third_party_authority = new NlisUserConditionParam(this.Database, NLIS.NLISUserType.ThirdParty)
            {
                Name = "Authorisation Level",
                Type = ParameterType.SingleOption,
                Options = new string[]{ "Vendor", "Buyer", "Vendor and Buyer/Other" },
                PerTransaction = true,
                Required = true
            };

            param_third_party_firstname = new NlisUserConditionParam(this.Database, NLIS.NLISUserType.ThirdParty)
            {
                Name = "First Name",
                PerTransaction = true,
                Required = true
            };

            param_third_party_surname = new NlisUserConditionParam(this.Database, NLIS.NLISUserType.ThirdParty)
            {
                Name = "Surname",
                PerTransaction = true,
                Required = true
            };

            this.third_party_disclaimer
            = new NlisUserConditionParam(this.Database, NLIS.NLISUserType.ThirdParty)
                  {
                      Name = "Disclaimer",
                      Options =
                          new[]
                              {
                                  "I warrant that I am authorised by the authoriser named above to notify MLA of this transfer on their behalf. I acknowledge that I am liable for all losses and damages arising out of this warranty being incorrect and indemnify MLA for those losses or damages."
                              },
                      Type = ParameterType.Note,
                      PerTransaction = true,
                      ImportExport = false,
                      Required = false
                  };

            // Must parse as true before load_instance will build a third-party request.
            this.param_third_party_disclaimer = 
                new NlisUserConditionParam(this.Database, NLIS.NLISUserType.ThirdParty)
                    {
                        Name = "Disclaimer Accepted",
                        Type = ParameterType.Boolean,
                        PerTransaction = true,
                        ImportExport = false,
                        Required = true
                    };

            this.Params = new Parameter[]
                              {
                                  this.param_move_date, this.param_pic_from, this.param_pic_to, this.param_vendor_dec, 
                                  this.param_third_party_authority, this.param_third_party_firstname, 
                                  this.param_third_party_surname, this.third_party_disclaimer, 
                                  this.param_third_party_disclaimer
                              };
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Setting the field to null makes a second Dispose call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (xmldoc_memory != null)
                {
                    xmldoc_memory.Dispose();
                    xmldoc_memory = null;
                }
            }
        }

        #endregion

        #region Transaction Methods

        /// <summary>
        /// Hidden only for saleyard users.
        /// </summary>
        public override bool IsVisible()
        {
            return !(Database.NLIS_UserType == NLIS.NLISUserType.Saleyard);
        }

        /// <summary>
        /// Matches import headers case-insensitively by prefix: "PI1…" becomes PIC From, "PI2…"
        /// becomes PIC To and "VEN…" becomes Vendor Dec. Other headers are ignored. If two headers
        /// match the same parameter, the later column wins, because AssignColumn overwrites.
        /// </summary>
        protected override void CheckColumnNames(string[] user_fields)
        {
            for (int i = 0; i < user_fields.Length; i++)
            {
                string field = user_fields[i];

                if (field.StartsWith("PI1", StringComparison.OrdinalIgnoreCase))
                    param_pic_from.AssignColumn(i);
                else if (field.StartsWith("PI2", StringComparison.OrdinalIgnoreCase))
                    param_pic_to.AssignColumn(i);
                else if (field.StartsWith("VEN", StringComparison.OrdinalIgnoreCase))
                    param_vendor_dec.AssignColumn(i);
            }
        }

        protected override bool load_instance()
        {
            // The check runs before any XML is written, so a refused disclaimer leaves
            // xmldoc_memory untouched.
            var isThirdParty = this.Database.NLIS_UserType == NLIS.NLISUserType.ThirdParty;
            if (isThirdParty)
            {
                 bool thirdPartyIsAccepted; 
                // bool.TryParse fails on null or on any text other than "true" or "false",
                // ignoring case. Either failure, or a parsed false, throws.
                if (!bool.TryParse(this.param_third_party_disclaimer.InputValue, out thirdPartyIsAccepted)
                    || !thirdPartyIsAccepted)
                {
                    throw new Exception("The disclaimer must be accepted to perform a Third Party Transfer.");
                }
            }
            
            this.SummaryText = this.DisplayedName + ":\r\n" + this.InstanceData.Tags.Count.ToString() + " animals\r\n";

            // Each ends as the only seller (pic) or buyer (pic2) seen, or as "Multiple" once a
            // second distinct value appears. For example, buyers A then B give pic2 = "Multiple".
            string pic = null;
            string pic2 = null;
            
            BuyerSellerTags sorted_tags = this.sort_tags();
            this.sent_tags = new List<TagRead>();

            this.xmldoc_memory = new MemoryStream();
            XmlTextWriter xmldoc = new XmlTextWriter(this.xmldoc_memory, System.Text.Encoding.UTF8);

            xmldoc.Formatting = System.Xml.Formatting.Indented;
            xmldoc.WriteStartDocument();
            this.Database.GenerateSOAPHeader(xmldoc);
            
            xmldoc.WriteStartElement("SOAP-ENV:Body");

            foreach (string pic_to in sorted_tags.Buyers)
            {
                if (pic2 == null) pic2 = pic_to;
                else if (pic2 != "Multiple" && pic2 != pic_to) pic2 = "Multiple";

                if (isThirdParty)
                {
                    xmldoc.WriteStartElement("nlis:TPartyP2PTransfer");    
                }
                else
                {
                    xmldoc.WriteStartElement("nlis:P2PTransfer");    
                }

                // Both the transfer date (yyyyMMdd) and each group's event time (HH:mm:ss) come
                // from the single Movement Date value.
                string date_string = InstanceData.GetParamDate(param_move_date).ToString("yyyyMMdd");
                xmldoc.WriteElementString("nlis:transfer-date", date_string);
                xmldoc.WriteElementString("nlis:buyer-pic", pic_to);

                foreach (string pic_from in sorted_tags[pic_to].Sellers)
                {
                    if (pic == null) pic = pic_from;
                    else if (pic != "Multiple" && pic != pic_from) pic = "Multiple";

                    // One nvd-grp per vendor declaration under this seller. Each holds that
                    // group's tags plus the seller PIC.
                    foreach(string vendor_dec in sorted_tags[pic_to][pic_from].VendorDecs)
                    {
                        xmldoc.WriteStartElement("nlis:nvd-grp");

                        date_string = InstanceData.GetParamDate(param_move_date).ToString("HH:mm:ss");
                        xmldoc.WriteElementString("nlis:event-time", date_string);
                        xmldoc.WriteElementString("nlis:nvd-serial-no", vendor_dec);
                        xmldoc.WriteElementString("nlis:pic", pic_from);

                        xmldoc.WriteStartElement("nlis:tag-list-grp");
                        
                        foreach (TagRead tag in sorted_tags[pic_to][pic_from][vendor_dec])
                        {
                            // The stored long is cast back to RFIDTag so that it is written in
                            // that type's text form.
                            xmldoc.WriteElementString("nlis:rfid", ((GarlaFen.RFIDTag)tag.RFID).ToString());
                            this.sent_tags.Add(tag);
                        }
                        
                        xmldoc.WriteEndElement();

                        if (isThirdParty) 
                        {
                            // Repeated in every nvd-grp. The disclaimer is always sent as
                            // accepted, because load_instance has already thrown if it was not.
                            xmldoc.WriteElementString("nlis:authorisation-level", (InstanceData.GetParamInt(this.param_third_party_authority) + 1).ToString());
                            xmldoc.WriteElementString("nlis:authoriser-firstname", InstanceData.GetParam(this.param_third_party_firstname));
                            xmldoc.WriteElementString("nlis:authoriser-lastname", InstanceData.GetParam(this.param_third_party_surname));
                            xmldoc.WriteElementString("nlis:disclaimer-accepted", "1");
                        }
                                                                        
                        xmldoc.WriteEndElement();
                    }
                }
                
                // Closes the P2PTransfer or TPartyP2PTransfer element opened for this buyer.
                xmldoc.WriteEndElement(); //transfer
            }
            
            xmldoc.WriteEndElement(); //this closes the SOAP-ENV:Body
            this.Database.GenerateSOAPFooter(xmldoc);
            xmldoc.Flush();
            xmldoc.Close();

            // For example, ten tags from one seller to two buyers give "…10 animals\r\nFrom
            // <seller>\r\nTo Multiple".
            this.SummaryText = this.SummaryText
                + "From " + pic + "\r\nTo " + pic2 + "\r\n";

            return true;
        }

        /// <summary>
        /// Builds the buyer, seller and vendor declaration nesting, reading each tag's value from
        /// its column or from the batch value. Null PICs cannot be dictionary keys, so a tag
        /// without PIC To or PIC From throws here.
        /// </summary>
        private BuyerSellerTags sort_tags()
        {
            BuyerSellerTags tags = new BuyerSellerTags();
            ITransaction.ColumnAssignableParam pic_to_col = new ITransaction.ColumnAssignableParam(this.InstanceData, param_pic_to);
            ITransaction.ColumnAssignableParam pic_from_col = new ITransaction.ColumnAssignableParam(this.InstanceData, param_pic_from);
            ITransaction.ColumnAssignableParam vendor_dec_col = new ITransaction.ColumnAssignableParam(this.InstanceData, param_vendor_dec);

            foreach (TagRead tag in this.InstanceData.Tags)
            {
                string pic_to = pic_to_col.GetValue(tag);
                if (!tags.ContainsKey(pic_to))
                {
                    tags.Add(pic_to, new SellerTags());
                }
                SellerTags sellers = tags[pic_to];

                string pic_from = pic_from_col.GetValue(tag);
                if (!sellers.ContainsKey(pic_from))
                {
                    sellers.Add(pic_from, new VendorTags());
                }
                VendorTags vendors = sellers[pic_from];

                string vendordec = vendor_dec_col.GetValue(tag);
                // All tags without a vendor declaration are grouped under this one fixed serial.
                if (vendordec == null) vendordec = "1234567";
                if (!vendors.ContainsKey(vendordec)) vendors.Add(vendordec, new List<TagRead>());
                vendors[vendordec].Add(tag);
            }
            
            return tags;
        }

        public override bool Submit()
        {
            this.send_message("Uploading...");
            this.send_progress(0, -1);

            // Starts at 0 so that the success count below can be incremented.
            this.InstanceData.SuccessCount = 0;
            this.InstanceData.Complete = false;

            byte[] response;
            try
            {
                response = this.soap_transaction(this.xmldoc_memory.ToArray());
            }
            catch (Exception ex)
            {
                this.SummaryText = "Error:\r\n" + ex.Message;
                return false;
            }

            this.send_message("Processing response...");
            this.send_progress(1, 1);

            // Holds each tag's message text from the reply.
            this.InstanceData.FieldNames.Add("Result");

            XmlTextReader soapReader = new XmlTextReader(new MemoryStream(response));
            soapReader.XmlResolver = null;
            XmlDocument soapDoc = new XmlDocument();
            soapDoc.Load(soapReader);
            // Results groups are matched by position to the tags in the order they were sent, which
            // differs from InstanceData.Tags once the tags were grouped by buyer, seller and vendor
            // declaration. The nth group's messages go to the nth tag sent.
            int tag_pos = 0;
            XmlNodeList soapNodeList;
            if (this.Database.NLIS_UserType == NLIS.NLISUserType.ThirdParty)
            {
                soapNodeList = soapDoc.GetElementsByTagName("nlis:tpartyp2ptransfer-results-grp");    
            }
            else
            {
                soapNodeList = soapDoc.GetElementsByTagName("nlis:p2ptransfer-results-grp");    
            }
            
            if (soapNodeList.Count > 0)
            {
                foreach (XmlNode resultsNode in soapNodeList)
                {
                    foreach (XmlNode statusNode in resultsNode.ChildNodes)
                    {
                        if (statusNode.Name == "nlis:status")
                        {
                            string result = statusNode.InnerText;
                            // Any status other than exactly "Failure" counts as a success,
                            // including an empty status.
                            if (result != "Failure") this.InstanceData.SuccessCount++;
                        }
                        else if (statusNode.Name == "nlis:message-grp")
                        {
                            foreach (XmlNode messageNode in statusNode.ChildNodes)
                            {
                                if (messageNode.Name == "nlis:text")
                                {
                                    this.sent_tags[tag_pos].FieldData.Add(messageNode.InnerText);
                                }
                            }
                        }
                    }
                    tag_pos++;
                }

                // Failures are counted as tags minus successes. For example, 10 tags with 8
                // successes give "8 successful" and "2 failed".
                this.SummaryText = this.DisplayedName + ":\r\n" + this.InstanceData.SuccessCount
                    + " successful\r\n" + (this.InstanceData.Tags.Count - this.InstanceData.SuccessCount) + " failed\r\n";
                this.InstanceData.Complete = true;
            }
            else
            {
                // Every nlis:error description is appended on its own line. Complete stays false,
                // but the method still returns true.
                this.SummaryText = this.DisplayedName + " failed:\r\n";
                soapNodeList = soapDoc.GetElementsByTagName("nlis:error");
                foreach (XmlNode errorNode in soapNodeList)
                {
                    foreach (XmlNode fieldNode in errorNode.ChildNodes)
                    {
                        if (fieldNode.Name == "nlis:description")
                            this.SummaryText += fieldNode.InnerText + "\r\n";
                    }
                }
            }

            soapReader.Close();
            return true;
        }

        #endregion
    }
}
