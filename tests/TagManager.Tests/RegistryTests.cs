/*
 * Provides the helpers the registry job tests are built on and checks PIC and NAIT-number
 * validation and how NLIS transfer results are matched to tags. A test case builds reads from
 * digit strings and column fields, then Run starts a new instance, maps the columns, sets
 * parameters from name/value pairs and loads the tags. Run returns the request text, which Request
 * recovers by reflection from a private field. Every parameter value passes through ValidateInput
 * and fails the test if refused. The transfer test serves one HTTP request from a thread, echoing
 * each rfid back in its result group.
 */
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
        /// <summary>
        /// Parses a full tag number, right aligned, into the long value that TagRead.RFID holds.
        /// </summary>
        static long Rfid(string digits)
        {
            return RFIDTag.FromString(digits, RFIDTag.RFIDParseMode.FullTagRightAligned);
        }

        internal static TagRead Tag(string digits, params string[] fields)
        {
            return new TagRead { RFID = Rfid(digits), Timestamp = DateTime.Now, FieldData = new List<string>(fields) };
        }

        internal static void Set(IEnumerable<Parameter> ps, string name, string value)
        {
            // ValidateInput both checks and sets the value; a false result fails with the
            // parameter's name as the message, and First throws if no parameter has that name.
            Assert.True(ps.First(p => p.Name == name).ValidateInput(value), name);
        }

        static ITransaction Find(IExternalDatabase db, string name)
        {
            return db.Transactions.First(t => t.Name == name);
        }

        /// <summary>The request a transaction's LoadData built: its SOAP bytes (NLIS) or its body
        /// contract (NAIT), as text.</summary>
        internal static string Request(ITransaction t)
        {
            // Walks from the runtime type up through its base types, because the field may be
            // declared on a base class; at each level xmldoc_memory is tried before request.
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
                    // Serializes the body with a DataContractSerializer for its own runtime type,
                    // so the element names come from its contract.
                    new DataContractSerializer(body.GetType()).WriteObject(ms, body);
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            throw new InvalidOperationException("no request field");
        }

        internal static string Run(ITransaction t, string[] columns, TagRead[] tags, params string[] name_values)
        {
            t.NewInstance();
            t.MatchColumnNames(columns);
            // name_values holds pairs, name then value; with an odd count the last name has no
            // value and indexing past the end throws.
            for (int i = 0; i < name_values.Length; i += 2)
                Set(t.Params, name_values[i], name_values[i + 1]);
            // LoadData is what builds the request, so Request can only read it after this call.
            t.LoadData(tags);
            return Request(t);
        }

        [Fact]
        public void PicCheck()
        {
            var pic = new NLIS_PIC_Parameter(NLIS.Instance);
            // A PIC may carry a quoted name after it; 3ABCD008 differs from the valid value only
            // in its last character, and 3ABC1007 has a digit where the valid one has letters.
            Assert.True(pic.IsValid("3ABCD007"));
            Assert.True(pic.IsValid("3ABCD007 \"Home\""));
            Assert.False(pic.IsValid("3ABCD008"));
            Assert.False(pic.IsValid("3ABC1007"));
            Assert.True(pic.IsValid("deceased"));
            Assert.True(pic.ValidateInput("3abcd007"));
            // ValidateInput stores the value upper-cased.
            Assert.Equal("3ABCD007", pic.InputValue);
        }

        [Fact]
        public void NaitNumberCheck()
        {
            var nait = new NAIT_Number_Parameter(NAIT.Instance);
            // 1236 and 10009 pass while 1234 of the same length fails; a sign, a leading space or
            // only three digits are all refused.
            Assert.True(nait.IsValid("1236"));
            Assert.True(nait.IsValid("10009 \"Farm\""));
            Assert.False(nait.IsValid("1234"));
            Assert.False(nait.IsValid("123"));
            Assert.False(nait.IsValid("-1236"));
            Assert.False(nait.IsValid(" 1236"));
            Assert.False(nait.IsValid("+1236"));
        }

        [Fact]
        public void TransferResultsMatchTagsSentInOtherOrder()
        {
            // A local answer that echoes each rfid of the request in order, one result group each.
            var listener = new HttpListener();
            // Picks a random port from 18000 to 18999.
            int port = 18000 + new Random().Next(1000);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var server = new Thread(() =>
            {
                // Serves exactly one request; GetContext blocks until the transfer is posted.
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
            // Tags 1 and 3 share a buyer PIC and tag 2 has another, so the request may list them
            // in a different order; the final check holds only if each result is matched back to
            // its own rfid.
            TagRead[] tags = { Tag("982000000000001", "3BCDE002"), Tag("982000000000002", "3QQQQ039"), Tag("982000000000003", "3BCDE002") };
            ITransaction transfer = Find(nlis, "Producer Transfer");
            Run(transfer, new[] { "PI2 buyer" }, tags, "Movement Date", "2026-03-04", "PIC From", "3ABCD007");

            bool sent = transfer.Submit();
            // Join waits until the reply has been written before the listener is stopped.
            server.Join();
            listener.Stop();
            // Reset before the assertions, so it happens even when one of them fails.
            Set(nlis.Params, "NLIS Server", "0");

            Assert.True(sent, transfer.SummaryText);
            Assert.Equal(3, transfer.InstanceData.SuccessCount);
            foreach (TagRead tag in transfer.InstanceData.Tags)
                Assert.Equal(((RFIDTag)tag.RFID).ToString(), tag.FieldData.Last());
        }
    }
}
