/*
 * Tests the software-update path against a local HTTP server, plus version comparison, update
 * timing and the FlashSimple launcher. UpdateServer starts python's http.server on a loopback port
 * and is an xUnit class fixture, so one server is shared by every test in UpdateTests. Each test
 * writes the product folder it needs through Offer. WithAddress points
 * Settings.Default.Updates_Address at a server for one call and then restores it. Private members
 * such as the version comparer, the Progress event field and the dialog's work_thread are reached
 * by reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using TagManager.Properties;
using Xunit;

namespace TagManager.Tests
{
    /// <summary>
    /// The update server stand-in: python's http.server on a free 127.0.0.1 port, serving a
    /// temporary folder that the test fills with versions.txt files.
    /// </summary>
    public sealed class UpdateServer : IDisposable
    {
        /// <summary>
        /// A GUID in the name gives each fixture its own folder, which Dispose deletes with
        /// everything in it.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "tm-upd-" + Guid.NewGuid().ToString("N"));
        public readonly string Address;
        private readonly Process server;

        public UpdateServer()
        {
            Directory.CreateDirectory(Folder);
            // A listener on port 0 gets a free port chosen by the OS. It is stopped at once so
            // that python can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = "http://127.0.0.1:" + port + "/";
            // WorkingDirectory is Folder, so a URL path such as "TagManager/versions.txt" maps to
            // the file under Folder.
            server = Process.Start(new ProcessStartInfo("python3", "-m http.server --bind 127.0.0.1 " + port)
                { WorkingDirectory = Folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Waits up to 100 × 50 ms, about 5 s, until the port accepts connections. If it never
            // does, the constructor still returns and the tests fail on their own requests.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(50); }
            }
        }

        /// <summary>Writes &lt;name&gt;/versions.txt and the file it offers.</summary>
        public void Offer(string name, string version, string file, string notes)
        {
            Directory.CreateDirectory(Path.Combine(Folder, name));
            // The package body "package <version>" lets the download test check that the right
            // file arrived.
            File.WriteAllText(Path.Combine(Folder, name, file), "package " + version);
            // Offer("TagManager", "1.0.1", "TagManagerSetup.zip", "Fixes") writes four lines:
            // "TagManagerUpdate", "1.0.1", "<Address>TagManager/TagManagerSetup.zip" and "Fixes".
            File.WriteAllText(Path.Combine(Folder, name, "versions.txt"),
                name + "Update\n" + version + "\n" + Address + name + "/" + file + "\n" + notes + "\n");
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited.
            // WaitForExit makes sure the process is gone before the folder is deleted.
            try { server.Kill(); } catch (InvalidOperationException) { }
            server.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// IClassFixture creates one UpdateServer for the class and disposes it after the last test.
    /// </summary>
    public class UpdateTests : IClassFixture<UpdateServer>
    {
        private readonly UpdateServer server;

        public UpdateTests(UpdateServer server)
        {
            this.server = server;
        }

        /// <summary>The comparer the Help menu's check hands to SoftwareUpdater.</summary>
        private static IComparer<string> AppVersionCompare()
        {
            // VersionStringCompare is a non-public type nested in FrmMain. Passing true to
            // CreateInstance also allows a non-public constructor.
            Type t = typeof(FrmMain).GetNestedType("VersionStringCompare", BindingFlags.NonPublic);
            return (IComparer<string>)Activator.CreateInstance(t, true);
        }

        private static T WithAddress<T>(string address, Func<T> check)
        {
            // Settings.Default is shared by the whole process. The finally restores the address
            // even when check throws, so one test cannot leave its address for the next.
            string old = Settings.Default.Updates_Address;
            Settings.Default.Updates_Address = address;
            try { return check(); }
            finally { Settings.Default.Updates_Address = old; }
        }

        [Fact]
        public void Update_check_offers_a_newer_version_and_downloads_its_file()
        {
            server.Offer("TagManager", "1.0.1", "TagManagerSetup.zip", "Fixes");
            var updater = new SoftwareUpdater("TagManager", "1.0.0", AppVersionCompare());
            // The lambda assigns update through out, and the compiler cannot prove that the lambda
            // ran, so the variable needs a value before it is read afterwards.
            SoftwareUpdater.UpdateInformation update = default;

            Assert.True(WithAddress(server.Address, () => updater.FindUpdate(out update)));
            Assert.Equal("1.0.1", update.Version);
            Assert.Equal(server.Address + "TagManager/TagManagerSetup.zip", update.FileUri);
            Assert.Contains("Fixes", update.Message);

            DownloadCompleteEventArgs done = null;
            var finished = new ManualResetEvent(false);
            updater.Progress += (s, e) => { };
            // The handler stores the event args and signals. WaitOne limits the wait to 10 s.
            updater.DownloadComplete += (s, e) => { done = e; finished.Set(); };
            updater.StartDownload(update.FileUri);
            Assert.True(finished.WaitOne(10000));
            Assert.True(done.Successful, done.Error);
            Assert.EndsWith(".zip", done.Filename);
            Assert.Equal("package 1.0.1", File.ReadAllText(done.Filename));
            File.Delete(done.Filename);

            // The dialog's bar takes a file over 2 GB: the updater reports 5,000 of 3,000,000,000 bytes.
            using (var dialog = new FrmSoftwareUpdate(updater, ""))
            {
                // DownloadProgressChangedEventArgs has a non-public constructor taking
                // (percentage, userState, bytesReceived, totalBytes). Invoking the Progress
                // delegate field raises the event straight to the dialog's handler. 3,000,000,000
                // is larger than int.MaxValue (2,147,483,647), and the label shows 5000 → 5 and
                // 3000000000 → 3000000 KB.
                var progress = (DownloadProgressChangedEventArgs)Activator.CreateInstance(typeof(DownloadProgressChangedEventArgs),
                    BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { 0, null, 5000L, 3000000000L }, null);
                ((DownloadProgressChangedEventHandler)typeof(SoftwareUpdater).GetField("Progress", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(updater))(updater, progress);
                Assert.Equal("5/3000000 KB", dialog.Controls.Find("lblProgress", true)[0].Text);
            }
        }

        [Fact]
        public void Update_check_finds_nothing_for_the_same_version_or_a_server_that_is_down()
        {
            server.Offer("SameVersion", "1.0.0", "setup.zip", "Nothing new");
            SoftwareUpdater.UpdateInformation update = default;

            // The version is the same, so FindUpdate returns false, yet update.Version still holds
            // the server's "1.0.0".
            Assert.False(WithAddress(server.Address, () =>
                new SoftwareUpdater("SameVersion", "1.0.0", AppVersionCompare()).FindUpdate(out update)));
            Assert.Equal("1.0.0", update.Version);

            // Port 9 (discard) has no listener here: the error text is what the dialog shows.
            Assert.False(WithAddress("http://127.0.0.1:9/", () =>
                new SoftwareUpdater("SameVersion", "1.0.0", AppVersionCompare()).FindUpdate(out update)));
            // When nothing answers, Version stays null and Message holds the error text.
            Assert.Null(update.Version);
            Assert.False(string.IsNullOrEmpty(update.Message));

            // A server that answers late, after the user closed the dialog: the check's end leaves it alone.
            var slow = new TcpListener(IPAddress.Loopback, 0);
            slow.Start();
            var dialog = new FrmSoftwareUpdate(new SoftwareUpdater("TagManager", "1.0.0", AppVersionCompare()), "");
            Thread check = null;
            // Show starts the check on work_thread. AcceptTcpClient blocks until that thread
            // connects, so the dialog is closed while the request is still open.
            TcpClient asked = WithAddress("http://127.0.0.1:" + ((IPEndPoint)slow.LocalEndpoint).Port + "/", () =>
            {
                dialog.Show();
                check = (Thread)typeof(FrmSoftwareUpdate).GetField("work_thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                return slow.AcceptTcpClient();
            });
            dialog.Close();
            // Closing the accepted connection ends the pending request. Join passing within 10 s
            // shows that the thread finished after the dialog closed.
            asked.Close();
            slow.Stop();
            Assert.True(check.Join(10000));
        }

        [Fact]
        public void Version_compare_goes_part_by_part_as_numbers_and_a_missing_part_counts_as_zero()
        {
            IComparer<string> compare = AppVersionCompare();
            // Parts are compared as numbers, so 10 > 9 even though "1.0.10" comes before "1.0.9"
            // as text.
            Assert.True(compare.Compare("1.0.10", "1.0.9") > 0);
            Assert.True(compare.Compare("1.0.9", "1.1.0") < 0);
            Assert.Equal(0, compare.Compare("1.2.3", "1.2.3"));
            Assert.Equal(0, compare.Compare("1.2", "1.2.0"));
            // The fourth part 1 is compared with the missing part of "1.2", which counts as 0, so
            // the result is positive.
            Assert.True(compare.Compare("1.2.0.1", "1.2") > 0);
            // The reader firmware updates compare the same way.
            compare = new GarlaFen.VersionStringCompare();
            // At the second part, 2 > 1 decides, and the third part is never reached.
            Assert.True(compare.Compare("2.2", "2.1.4") > 0);
            Assert.True(compare.Compare("2.1.4", "2.2") < 0);
        }

        [Fact]
        public void Check_at_start_follows_the_update_frequency_and_a_weekly_check_is_due_a_week_after_the_last()
        {
            // The settings are saved here and restored in the finally so that the rest of the run
            // is unaffected.
            Update_freq freq = Settings.Default.Application_Update;
            DateTime last = Settings.Default.Updates_LastCheck;
            try
            {
                Settings.Default.Application_Update = Update_freq.Update_Never;
                Assert.False(SoftwareUpdater.TimeToCheck());
                Settings.Default.Application_Update = Update_freq.Update_Always;
                Assert.True(SoftwareUpdater.TimeToCheck());

                Settings.Default.Application_Update = Update_freq.Update_Weekly;
                // Six days is under the weekly interval, so there is no check. The next assert
                // shows the date was left in place.
                Settings.Default.Updates_LastCheck = DateTime.Now.AddDays(-6);
                Assert.False(SoftwareUpdater.TimeToCheck());
                // A start within the week leaves the date, so the week still runs from the last check.
                Assert.True(DateTime.Now - Settings.Default.Updates_LastCheck > TimeSpan.FromDays(5));
                Settings.Default.Updates_LastCheck = DateTime.Now.AddDays(-8);
                // Eight days is past the interval, so a check is due. TimeToCheck then sets
                // Updates_LastCheck to now, so the immediate second call returns false.
                Assert.True(SoftwareUpdater.TimeToCheck());
                // The check moved the date on, so the next start within the week does not check.
                Assert.False(SoftwareUpdater.TimeToCheck());
            }
            finally
            {
                Settings.Default.Application_Update = freq;
                Settings.Default.Updates_LastCheck = last;
            }
        }

        [Fact]
        public void FlashSimple_launcher_writes_its_settings_file_and_the_tool_ini_then_fails_on_the_missing_tool()
        {
            // A temporary folder stands in for WINDIR, so the INI is written there and not into
            // the system folder.
            string windir = Path.Combine(Path.GetTempPath(), "tm-windir-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(windir);
            string old = Environment.GetEnvironmentVariable("WINDIR");
            Environment.SetEnvironmentVariable("WINDIR", windir);
            try
            {
                // The tool is looked for in a FlashSimple folder beside the program, absent here.
                Assert.Throws<System.ComponentModel.Win32Exception>(() =>
                    SecondaryFunctions.FlashSimpleLauncher(new[] { "-flashsimple", "COM7", "My", "Image.mot" }));

                string[] ini = File.ReadAllLines(Path.Combine(windir, "FLASHSimple.INI"));
                Assert.Equal("[RECENTFILE]", ini[0]);
                Assert.StartsWith("RecentFile=", ini[1]);
                // The .sfp path is taken from the RecentFile= line.
                string sfp = ini[1].Substring("RecentFile=".Length);
                Assert.EndsWith(".sfp", sfp);
                string settings = File.ReadAllText(sfp);
                // The arguments after the port, "My" and "Image.mot", are joined with a space into
                // the file name.
                Assert.Contains("FLASHFile=My Image.mot", settings);
                Assert.Contains("PortName =COM7", settings);
                File.Delete(sfp);
            }
            finally
            {
                // WINDIR is restored and the temporary folder is deleted even when an assert
                // fails.
                Environment.SetEnvironmentVariable("WINDIR", old);
                Directory.Delete(windir, true);
            }
        }
    }
}
