/*
 * Runs NLIS and NAIT registry jobs end to end against local stub servers written in Python, each
 * with one tag that is taken and one that is refused. A class fixture starts the servers on free
 * ports before the tests, points the local-address settings at them and logs both registries in.
 * Afterwards it kills the servers, restores the addresses and sets the server choice back to index
 * 0. Every job goes through Send, which picks the account type from a prefix on the job name,
 * builds the request through RegistryTests.Run, submits it and resets the type. The tests share
 * the NLIS.Instance and NAIT.Instance singletons and belong to the "Main window" collection, so
 * xUnit never runs them in parallel with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using TagManager.Entities;
using TagManager.ExternalDB;
using Xunit;
using RFIDTag = GarlaFen.RFIDTag;

namespace TagManager.Tests
{
    /// <summary>
    /// Starts both registry stand-ins (stubs/) on free ports and points the local-server settings
    /// and the server choices at them; everything is put back afterwards.
    /// </summary>
    public class RegistryStandIns : IDisposable
    {
        /// <summary>
        /// One process per stub started by Start; Dispose kills each one.
        /// </summary>
        readonly List<Process> servers = new List<Process>();
        /// <summary>
        /// Field initializers run before the constructor body, so these hold the addresses from
        /// before the fixture changed them; Dispose writes them back.
        /// </summary>
        readonly string nlis_address = Properties.Settings.Default.NLIS_Local_Address;
        readonly string nait_address = Properties.Settings.Default.NAIT_Local_Address;

        public RegistryStandIns()
        {
            // Start returns only once its server accepts connections, so the address is live
            // before any job is sent to it.
            Properties.Settings.Default.NLIS_Local_Address = "http://127.0.0.1:" + Start("nlis") + "/soap/upload.aspx";
            Properties.Settings.Default.NAIT_Local_Address = "http://127.0.0.1:" + Start("nait") + "/External.svc";
            // Login sets values through each parameter's validation, so if the list refuses a
            // server index the fixture fails at once.
            RegistryJobTests.Login(NLIS.Instance, "NLIS Server", "2", "test");
            RegistryJobTests.Login(NAIT.Instance, "NAIT Server", "3", "test");
        }

        /// <summary>
        /// Gets a free port, launches the named stub script on it and returns the port once a
        /// connection succeeds.
        /// </summary>
        int Start(string name)
        {
            // Port 0 makes the OS choose a free port; the listener is stopped straight away so
            // that the script can bind that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs from the test binaries' folder until a parent contains stubs; trimming the
            // trailing slash matters because GetDirectoryName of "a/b/" returns "a/b", which would
            // loop forever.
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            string script = Path.Combine(dir, "stubs", name, name + "_standin.py");
            // Starts python3 from the PATH directly, with the script path and a --port argument.
            servers.Add(Process.Start(new ProcessStartInfo("python3", script + " --port " + port) { UseShellExecute = false }));

            // Up to 100 tries 100 ms apart, about 10 seconds, before the fixture gives up.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // Connecting throws SocketException until the script is listening; a
                    // successful connect is closed at once.
                    new TcpClient("127.0.0.1", port).Close();
                    return port;
                }
                catch (SocketException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            throw new Exception(name + " stand-in did not start");
        }

        public void Dispose()
        {
            // Kill does not wait for the process to exit; the settings are then restored, and both
            // registries go back to server index 0 with the working password.
            foreach (Process p in servers)
                p.Kill();
            Properties.Settings.Default.NLIS_Local_Address = nlis_address;
            Properties.Settings.Default.NAIT_Local_Address = nait_address;
            RegistryJobTests.Login(NLIS.Instance, "NLIS Server", "0", "test");
            RegistryJobTests.Login(NAIT.Instance, "NAIT Server", "0", "test");
        }
    }

    /// <summary>
    /// Every registry job sent to the stand-ins as the wizard runs it; a tag ending in 13 is
    /// refused by the stand-in, the other is taken.
    /// </summary>
    [Collection("Main window")]
    public class RegistryJobTests : IClassFixture<RegistryStandIns>
    {
        /// <summary>
        /// Ok ends in 12 and is taken; Refused ends in 13 and is refused, so every job reports one
        /// success and one failure.
        /// </summary>
        const string Ok = "982000000000012", Refused = "982000000000013";

        /// <summary>
        /// Sets the server choice, user name and password through validated parameters; only NLIS
        /// also gets an Email value.
        /// </summary>
        internal static void Login(IExternalDatabase db, string server, string index, string password)
        {
            RegistryTests.Set(db.Params, server, index);
            RegistryTests.Set(db.Params, "Username", "test");
            RegistryTests.Set(db.Params, "Password", password);
            if (db is NLIS)
                RegistryTests.Set(db.Params, "Email", "a@b.com");
        }

        /// <summary>
        /// Runs a job as the wizard does under the account type that shows it: a name starting with
        /// ! under type 1 (Third Party, Meat Processor), with + under type 2 (Abattoir), else type 0.
        /// </summary>
        static ITransaction Send(IExternalDatabase db, string type, string name, string[] columns, TagRead[] tags, params string[] name_values)
        {
            // The type is reset to 0 before the prefix is read, so nothing carries over from an
            // earlier job; for example "!Kill" sets PICA Type to 1 and then runs the job named
            // "Kill".
            RegistryTests.Set(db.Params, type, "0");
            if (name.StartsWith("!"))
                RegistryTests.Set(db.Params, type, "1");
            else if (name.StartsWith("+"))
                RegistryTests.Set(db.Params, type, "2");
            // The prefix is stripped before the lookup; First throws if no transaction has that
            // name.
            ITransaction t = db.Transactions.First(x => x.Name == name.TrimStart('!', '+'));
            RegistryTests.Run(t, columns, tags, name_values);
            // Submit's return value is ignored; callers judge the outcome from SummaryText and the
            // tags' fields.
            t.Submit();
            // Reset again afterwards, because the parameters belong to the shared singleton and
            // the next test would otherwise inherit the type.
            RegistryTests.Set(db.Params, type, "0");
            return t;
        }

        static ITransaction Nlis(string name, string[] columns, TagRead[] tags, params string[] name_values)
        {
            return Send(NLIS.Instance, "Account Type", name, columns, tags, name_values);
        }

        static ITransaction Nait(string name, string[] columns, TagRead[] tags, params string[] name_values)
        {
            return Send(NAIT.Instance, "PICA Type", name, columns, tags, name_values);
        }

        /// <summary>
        /// Two reads with the same column fields, Ok first and Refused second; OneOfTwo relies on
        /// this order when it indexes Tags[0] and Tags[1].
        /// </summary>
        static TagRead[] Tags(params string[] fields)
        {
            return new[] { RegistryTests.Tag(Ok, fields), RegistryTests.Tag(Refused, fields) };
        }

        /// <summary>One of the two tags taken, the refused one carrying the stand-in's reason.</summary>
        static void OneOfTwo(ITransaction t)
        {
            const string reason = "not registered";
            // The last field of each tag holds that tag's result text, so only the refused tag's
            // field may contain the reason.
            Assert.True(1 == t.InstanceData.SuccessCount, t.SummaryText);
            Assert.Contains("1 successful", t.SummaryText);
            Assert.Contains("1 failed", t.SummaryText);
            Assert.DoesNotContain(reason, t.InstanceData.Tags[0].FieldData.Last());
            Assert.Contains(reason, t.InstanceData.Tags[1].FieldData.Last());
        }

        [Fact]
        public void NlisTransfers()
        {
            // The first run takes the other PIC, 3BCDE002, from each tag through the "PI2 buyer"
            // column; the Third Party run gives it as the PIC To parameter and adds the signatory
            // details.
            OneOfTwo(Nlis("Producer Transfer", new[] { "PI2 buyer" }, Tags("3BCDE002"),
                "Movement Date", "2026-03-04", "PIC From", "3ABCD007"));
            OneOfTwo(Nlis("!Producer Transfer", new string[0], Tags(), "Movement Date", "2026-03-04",
                "PIC From", "3ABCD007", "PIC To", "3BCDE002", "Authorisation Level", "0", "First Name", "A",
                "Surname", "B", "Disclaimer Accepted", "True"));
            // The request, with the password in it, is not left on disk.
            Assert.False(System.IO.File.Exists(System.Windows.Forms.Application.UserAppDataPath + "\\nlis_upload_temp.xml"));
        }

        [Fact]
        public void NlisKills()
        {
            // Kill runs under account type 0; Processor Kill needs type 2 and takes a kill date,
            // PIC and chain number in place of movement fields.
            OneOfTwo(Nlis("Kill", new string[0], Tags(), "Movement Date", "2026-03-04", "PIC From", "3ABCD007"));
            OneOfTwo(Nlis("+Processor Kill", new string[0], Tags(), "Kill Date", "2026-03-04", "PIC", "3ABCD007", "Chain Number", "7"));
        }

        [Fact]
        public void NlisTagReplacement()
        {
            // Each tag's one field is its old RFID; the new tag ending in 22 is taken and Refused
            // is refused.
            OneOfTwo(Nlis("Tag Replacement", new[] { "Old RFID" }, new[] {
                RegistryTests.Tag("982000000000022", "982000000000021"), RegistryTests.Tag(Refused, "982000000000031") },
                "Date", "2026-03-04"));
        }

        [Fact]
        public void NlisReportsShowWhatWasTransferred()
        {
            // Moves both tags to 3QQQQ039 first so that the reports have something to show; the
            // outcome of this transfer itself is not checked.
            Nlis("Producer Transfer", new string[0], Tags(), "Movement Date", "2026-03-04", "PIC From", "3ABCD007", "PIC To", "3QQQQ039");

            // With PIC the only output chosen, each tag's last field is its reported PIC: 3QQQQ039
            // for the tag that moved and empty for the refused one.
            ITransaction beast = Nlis("Beast Report", new string[0], Tags(), "PIC", "True", "NLIS ID", "False", "EU Status", "False");
            Assert.Equal("3QQQQ039", beast.InstanceData.Tags[0].FieldData.Last());
            Assert.Equal("", beast.InstanceData.Tags[1].FieldData.Last());

            MainWindow.Start();
            // Tag Bucket starts with no tags and fills InstanceData.Tags from what the server
            // reports for PIC 3QQQQ039.
            ITransaction bucket = Nlis("Tag Bucket", new string[0], new TagRead[0], "PIC", "3QQQQ039", "NLIS ID", "True",
                "Transfer Date", "False", "Issue Date", "False", "Lifetime Traceability", "False", "EU Status", "False",
                "Visual ID", "False", "Status", "False", "Active", "False");
            Assert.Contains("1 tags reported", bucket.SummaryText);
            // Only Ok was moved there, so it is the single tag reported; RFIDTag prints it with
            // spaces, which are removed before the comparison.
            Assert.Equal(Ok, ((RFIDTag)bucket.InstanceData.Tags.Single().RFID).ToString().Replace(" ", ""));
        }

        [Fact]
        public void NaitMovementAndKill()
        {
            // The movement reads its source number from each tag through the "NA1 from" column.
            OneOfTwo(Nait("Animal Movement", new[] { "NA1 from" }, Tags("10009"), "Date", "2026-03-04", "Move Type", "0", "To NAIT Number", "1236"));
            // The ! prefix runs Kill under PICA Type 1, with the processor's number given as a
            // parameter.
            OneOfTwo(Nait("!Kill", new string[0], Tags(), "Kill Date", "2026-03-04", "Animal Type", "0",
                "Slaughter", "0", "Disposal Method", "2", "NAIT From", "1236", "NAIT of Processor", "10009"));
        }

        [Fact]
        public void NaitAnimalRecords()
        {
            OneOfTwo(Nait("Tag Replacement", new[] { "Old RFID" }, new[] {
                RegistryTests.Tag(Ok, "982000000000021"), RegistryTests.Tag(Refused, "982000000000031") }, "Reason", "0"));
            // The three dates exclude each other on parameters every run shares, so the others are cleared.
            ITransaction update = Nait("Update Animal", new string[0], Tags(), "Missing date", null, "Found date", null,
                "Date of Death", "2026-03-04", "Slaughter", "1", " Disposal Method", "0", "NAIT Number", "1236");
            OneOfTwo(update);
            // The NAIT request is the serialized body contract, so the date appears as the text of
            // an XML element.
            Assert.Contains("DateOfDeath>2026-03-04<", RegistryTests.Request(update));
            // Cleared after the run so that later runs sharing these parameters do not send a date
            // of death.
            RegistryTests.Set(update.Params, "Date of Death", null);
            OneOfTwo(Nait("Animal Registration", new string[0], Tags(), "Registration Date", "2026-03-04", "Animal Type", "1", "NAIT Number", "10009"));
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            // The finally block restores the working password even when an assertion fails,
            // because every test in the class shares the fixture's login.
            try
            {
                Login(NLIS.Instance, "NLIS Server", "2", "wrong");
                Login(NAIT.Instance, "NAIT Server", "3", "wrong");
                ITransaction transfer = Nlis("Producer Transfer", new string[0], Tags(), "Movement Date", "2026-03-04",
                    "PIC From", "3ABCD007", "PIC To", "3BCDE002");
                // NLIS puts the refusal in the summary and leaves the instance incomplete; for
                // NAIT only the summary is checked.
                Assert.Contains("Invalid user name or password", transfer.SummaryText);
                Assert.False(transfer.InstanceData.Complete);
                Assert.Contains("Login failed", Nait("Animal Movement", new string[0], Tags(), "Date", "2026-03-04", "Move Type", "0",
                    "From NAIT Number", "10009", "To NAIT Number", "1236").SummaryText);
            }
            finally
            {
                Login(NLIS.Instance, "NLIS Server", "2", "test");
                Login(NAIT.Instance, "NAIT Server", "3", "test");
            }
        }
    }
}
