using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TagManager.Entities;
using TagManager.ExternalDB;
using Xunit;
using RFIDTag = GarlaFen.RFIDTag;

namespace TagManager.Tests
{
    public class RegistryTests
    {
        static long Rfid(string digits)
        {
            return RFIDTag.FromString(digits, RFIDTag.RFIDParseMode.FullTagRightAligned);
        }

        static TagRead Tag(string digits, params string[] fields)
        {
            return new TagRead { RFID = Rfid(digits), Timestamp = DateTime.Now, FieldData = new List<string>(fields) };
        }

        static void Set(IEnumerable<Parameter> ps, string name, string value)
        {
            Assert.True(ps.First(p => p.Name == name).ValidateInput(value), name);
        }

        static ITransaction Find(IExternalDatabase db, string name)
        {
            return db.Transactions.First(t => t.Name == name);
        }

        /// <summary>The request a transaction's LoadData built: its SOAP bytes (NLIS) or its body
        /// contract (NAIT), as text.</summary>
        static string Request(ITransaction t)
        {
            for (Type type = t.GetType(); type != null; type = type.BaseType)
            {
                var f = type.GetField("xmldoc_memory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (f != null)
                    return Encoding.UTF8.GetString(((MemoryStream)f.GetValue(t)).ToArray());
                f = type.GetField("request", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (f != null)
                {
                    object body = f.GetValue(t);
                    var ms = new MemoryStream();
                    new DataContractSerializer(body.GetType()).WriteObject(ms, body);
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            throw new InvalidOperationException("no request field");
        }

        static string Run(ITransaction t, string[] columns, TagRead[] tags, params string[] name_values)
        {
            t.NewInstance();
            t.MatchColumnNames(columns);
            for (int i = 0; i < name_values.Length; i += 2)
                Set(t.Params, name_values[i], name_values[i + 1]);
            t.LoadData(tags);
            return Request(t);
        }

        [Fact]
        public void PicCheck()
        {
            var pic = new NLIS_PIC_Parameter(NLIS.Instance);
            Assert.True(pic.IsValid("3ABCD007"));
            Assert.True(pic.IsValid("3ABCD007 \"Home\""));
            Assert.False(pic.IsValid("3ABCD008"));
            Assert.False(pic.IsValid("3ABC1007"));
            Assert.True(pic.IsValid("deceased"));
            Assert.True(pic.ValidateInput("3abcd007"));
            Assert.Equal("3ABCD007", pic.InputValue);
        }

        [Fact]
        public void NaitNumberCheck()
        {
            var nait = new NAIT_Number_Parameter(NAIT.Instance);
            Assert.True(nait.IsValid("1236"));
            Assert.True(nait.IsValid("10009 \"Farm\""));
            Assert.False(nait.IsValid("1234"));
            Assert.False(nait.IsValid("123"));
            Assert.False(nait.IsValid("-1236"));
            Assert.False(nait.IsValid(" 1236"));
            Assert.False(nait.IsValid("+1236"));
        }

        [Fact]
        public void NlisRequestsAreBuiltFromTags()
        {
            var nlis = NLIS.Instance;
            TagRead[] tags = { Tag("982000000000001", "3BCDE002"), Tag("982000000000002", "3BCDE002") };
            string[] rfids = tags.Select(x => ((RFIDTag)x.RFID).ToString()).ToArray();

            Set(nlis.Params, "Account Type", "0");
            string transfer = Run(Find(nlis, "Producer Transfer"), new[] { "PI2 buyer" }, tags,
                "Movement Date", "2026-03-04", "PIC From", "3ABCD007");
            Assert.Contains("<nlis:buyer-pic>3BCDE002</nlis:buyer-pic>", transfer);
            Assert.Contains("<nlis:pic>3ABCD007</nlis:pic>", transfer);

            string beast = Run(Find(nlis, "Beast Report"), new string[0], tags, "PIC", "True", "NLIS ID", "True", "EU Status", "False");

            string deceased = Run(Find(nlis, "Kill"), new string[0], tags, "Movement Date", "2026-03-04", "PIC From", "3ABCD007");
            Assert.Contains("<nlis:buyer-pic>DECEASED</nlis:buyer-pic>", deceased);

            TagRead[] replaced = { Tag("982000000000001", "982000000000011"), Tag("982000000000002", "982000000000012") };
            string replace = Run(Find(nlis, "Tag Replacement"), new[] { "Old RFID" }, replaced, "Date", "2026-03-04");
            Assert.Contains("<nlis:old-rfid>" + ((RFIDTag)Rfid("982000000000012")).ToString() + "</nlis:old-rfid>", replace);
            // The column bound in the run before is not kept when the grid has no such column.
            Assert.Throws<Exception>(() => Run(Find(nlis, "Tag Replacement"), new string[0], replaced, "Date", "2026-03-04"));

            string bucket = Run(Find(nlis, "Tag Bucket"), new string[0], new TagRead[0], "PIC", "3ABCD007");
            Assert.Contains("<nlis:param>3ABCD007</nlis:param>", bucket);

            Set(nlis.Params, "Account Type", "2");
            string kill = Run(Find(nlis, "Processor Kill"), new string[0], tags, "Kill Date", "2026-03-04", "PIC", "3ABCD007", "Chain Number", "7");
            Assert.Contains("<nlis:chain-number>7</nlis:chain-number>", kill);
            Set(nlis.Params, "Account Type", "0");

            foreach (string request in new[] { transfer, beast, deceased, replace, kill })
                foreach (string rfid in rfids)
                    Assert.Contains("rfid>" + rfid + "</nlis:", request);
        }

        [Fact]
        public void NaitRequestsAreBuiltFromTags()
        {
            var nait = NAIT.Instance;
            TagRead[] tags = { Tag("982000000000001", "10009"), Tag("982000000000002", "1236") };
            string[] rfids = tags.Select(x => ((RFIDTag)x.RFID).ToString()).ToArray();

            Set(nait.Params, "PICA Type", "0");
            string movement = Run(Find(nait, "Animal Movement"), new[] { "NA1 from" }, tags,
                "Date", "2026-03-04", "Move Type", "0", "To NAIT Number", "1236");
            Assert.Contains("SendingNAITNumber>10009<", movement);
            Assert.Contains("ReceivingNAITNumber>1236<", movement);

            TagRead[] replaced = { Tag("982000000000001", "982000000000011"), Tag("982000000000002", "982000000000012") };
            string replace = Run(Find(nait, "Tag Replacement"), new[] { "Old RFID" }, replaced, "Reason", "1");
            Assert.Contains("ReplacementTagID>" + rfids[1] + "<", replace);
            Assert.Contains("TagReplacementReason>TD<", replace);

            string update = Run(Find(nait, "Update Animal"), new string[0], tags, "Missing date", "2026-03-04", "NAIT Number", "1236");
            Assert.Contains("MissingDate>2026-03-04<", update);

            string registration = Run(Find(nait, "Animal Registration"), new string[0], tags,
                "Registration Date", "2026-03-04", "Animal Type", "1", "NAIT Number", "10009 \"Farm\"");
            Assert.Contains("NAITNumber>10009<", registration);

            Set(nait.Params, "PICA Type", "1");
            string kill = Run(Find(nait, "Kill"), new string[0], tags, "Kill Date", "2026-03-04", "Animal Type", "1",
                "Slaughter", "1", " Disposal Method", "1", "NAIT From", "1236", "NAIT of Processor", "10009");
            Assert.Contains("DisposalMethod>E<", kill);
            Set(nait.Params, "PICA Type", "0");

            foreach (string request in new[] { movement, update, registration, kill })
                foreach (string rfid in rfids)
                    Assert.Contains("NAITRFID>" + rfid + "<", request);
        }

        [Fact]
        public void TransferResultsMatchTagsSentInOtherOrder()
        {
            // A local answer that echoes each rfid of the request in order, one result group each.
            var listener = new HttpListener();
            int port = 18000 + new Random().Next(1000);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var server = new Thread(() =>
            {
                var ctx = listener.GetContext();
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                var reply = new StringBuilder("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:nlis=\"x\"><SOAP-ENV:Body>");
                foreach (Match m in Regex.Matches(body, "<nlis:rfid>([^<]*)</nlis:rfid>"))
                    reply.Append("<nlis:p2ptransfer-results-grp><nlis:status>Success</nlis:status><nlis:message-grp><nlis:text>" + m.Groups[1].Value + "</nlis:text></nlis:message-grp></nlis:p2ptransfer-results-grp>");
                reply.Append("</SOAP-ENV:Body></SOAP-ENV:Envelope>");
                byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString());
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            });
            server.Start();

            var nlis = NLIS.Instance;
            Properties.Settings.Default.NLIS_Local_Address = "http://127.0.0.1:" + port + "/soap/upload.aspx";
            Set(nlis.Params, "NLIS Server", "2");
            Set(nlis.Params, "Account Type", "0");
            TagRead[] tags = { Tag("982000000000001", "3BCDE002"), Tag("982000000000002", "3QQQQ039"), Tag("982000000000003", "3BCDE002") };
            ITransaction transfer = Find(nlis, "Producer Transfer");
            Run(transfer, new[] { "PI2 buyer" }, tags, "Movement Date", "2026-03-04", "PIC From", "3ABCD007");

            bool sent = transfer.Submit();
            server.Join();
            listener.Stop();
            Set(nlis.Params, "NLIS Server", "0");

            Assert.True(sent, transfer.SummaryText);
            Assert.Equal(3, transfer.InstanceData.SuccessCount);
            foreach (TagRead tag in transfer.InstanceData.Tags)
                Assert.Equal(((RFIDTag)tag.RFID).ToString(), tag.FieldData.Last());
        }
    }
}
