/*
 * Runs the program's reader jobs end to end against the reader at COM7 in the folder named by
 * MONO_REGISTRY_PATH. The main window is started first because it receives the reader's events.
 * StandIn holds the shared steps: it connects the active reader from inside that folder, pumps
 * messages while polling for a condition, fills the reader memory with sessions, writes tag reads
 * into the control fifo, and builds a workspace model whose busy box never shows. The reader's
 * memory, clock and settings carry over between tests, so most tests first clear or set what they
 * later check, and Dispose removes every device afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GarlaFen;
using TagManager.Entities;
using Xunit;
using TagRead = TagManager.Entities.TagRead;

namespace TagManager.Tests
{
    /// <summary>
    /// The reader stand-in (stubs/reader) that run-tests.sh starts: its folder holds COM7 (the
    /// pty), the registry folder (MONO_REGISTRY_PATH) and the live-read fifo.
    /// </summary>
    internal static class StandIn
    {
        /// <summary>
        /// Dir is the parent of the registry folder. TrimEnd drops a trailing slash first, because
        /// GetDirectoryName of "a/b/" returns "a/b" rather than "a". MONO_REGISTRY_PATH must be set
        /// before StandIn is first used; a null value fails at type initialisation.
        /// </summary>
        public static readonly string Dir = Path.GetDirectoryName(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH").TrimEnd('/'));

        /// <summary>Mono opens COM7 as ./COM7; other tests move the working directory.</summary>
        public static T InDir<T>(Func<T> step)
        {
            // The working directory is process-wide. The old one is restored in finally even when
            // step throws, and threads running other tests see the change while step runs.
            string old = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Dir);
            try { return step(); }
            finally { Directory.SetCurrentDirectory(old); }
        }

        /// <summary>The active reader, connected as the connect window does when none is.</summary>
        public static ValbelioRS420Plus Reader(bool fresh = false)
        {
            // Reconnects when asked, or when there is no active device, no connection or a dropped
            // one; the null-conditional chain turns any missing link into false.
            ReaderManager rm = ReaderManager.Instance;
            if (fresh || !(rm.ActiveDevice?.Connection?.Connected ?? false))
            {
                while (rm.DeviceCount > 0) rm.RemoveDevice();
                // All devices are removed first, so the new connection is the only one. The
                // connect runs inside Dir so the port opens as ./COM7, at the bit rate from
                // settings.
                Assert.True(InDir(() => rm.TestNewConnection(new ReaderCom("COM7", Properties.Settings.Default.COM_BitRate))));
            }
            // Assert.IsType both checks the device class and returns it typed, so a different
            // reader fails here and not later.
            return Assert.IsType<ValbelioRS420Plus>(rm.ActiveDevice);
        }

        /// <summary>The reader reads a tag (written to the stand-in's control fifo).</summary>
        public static void Read(string tag)
        {
            // Opening a fifo for writing blocks until the other end has it open for reading.
            // Disposing the stream closes the write end after each tag.
            using (var fifo = new FileStream(Path.Combine(Dir, "reader-control"), FileMode.Open, FileAccess.Write))
            {
                // Each tag is one newline-terminated ASCII line, e.g. "982 000123456789\n".
                byte[] line = System.Text.Encoding.ASCII.GetBytes(tag + "\n");
                fifo.Write(line, 0, line.Length);
            }
        }

        /// <summary>Pumps messages until done() or the timeout.</summary>
        public static bool Wait(Func<bool> done, int ms = 10000)
        {
            // Polls every 20 ms with DoEvents, so timers and BeginInvoke callbacks on this thread
            // keep running while it waits.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
            // done() is checked once more after the loop, so a condition met right at the deadline
            // still counts; callers assert this result.
            return done();
        }

        /// <summary>A fresh reader memory holding the given sessions (name, field names, tags).</summary>
        public static ReaderFile[] Sessions(ValbelioRS420Plus reader, params (string name, string[] fields, GarlaFen.TagRead[] tags)[] sessions)
        {
            // Clearing memory first makes the returned list hold only these sessions, in upload
            // order. No sessions at all leaves the reader empty, which the upload and live tests
            // rely on.
            Assert.True(reader.ClearMemory());
            // A null result from UploadFile fails the test at the session that was not stored.
            foreach (var s in sessions) Assert.NotNull(reader.UploadFile(s.name, s.fields, s.tags));
            return reader.GetFileList();
        }

        /// <summary>
        /// Builds a library tag read from text such as "982 000000000001", parsed by
        /// RFIDTag.FromString, with the given time and field values.
        /// </summary>
        public static GarlaFen.TagRead Tag(string rfid, DateTime when, params string[] fields)
        {
            return new GarlaFen.TagRead(RFIDTag.FromString(rfid), when, fields);
        }

        /// <summary>The workspace model with its busy box kept off the main window.</summary>
        public static TagGridModel Workspace()
        {
            var model = new TagGridModel(null);
            // The private msg_box field is swapped by reflection for a box that never shows, so
            // loading tags opens nothing on the main window. If the field is renamed, GetField
            // returns null and SetValue throws.
            typeof(TagGridModel).GetField("msg_box", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(model, new QuietBusyBox());
            return model;
        }

        /// <summary>
        /// Derives from the workspace's busy box, so the msg_box field still accepts it.
        /// </summary>
        private class QuietBusyBox : MsgBoxProgress
        {
            public QuietBusyBox() : base("Tag Workspace", "", true) { }
            /// <summary>
            /// In Windows Forms the base OnShown raises the Shown event, so the empty override also
            /// keeps Shown handlers from running.
            /// </summary>
            protected override void OnShown(EventArgs e) { }
        }
    }

    // The main window, as the program has it, gets the reader's events; it lives until the collection ends.
    [Collection("Main window")]
    public class ReaderJobTests : IDisposable
    {
        /// <summary>
        /// One fixed timestamp for every tag, so times read back from the reader can be compared
        /// for equality.
        /// </summary>
        static readonly DateTime When = new DateTime(2026, 3, 4, 10, 20, 30);

        public ReaderJobTests()
        {
            // xUnit makes a new instance for each test, so this runs before every test; the window
            // itself is created only on the first call, and later calls reuse it.
            MainWindow.Start();
        }

        // No connection is left open: its ping thread would keep the test domain from unloading.
        public void Dispose()
        {
            while (ReaderManager.Instance.DeviceCount > 0) ReaderManager.Instance.RemoveDevice();
        }

        /// <summary>
        /// Clears the remembered port and all devices so the search has to scan. It then checks
        /// that COM7 was stored and that the reader is found again from the last connection.
        /// </summary>
        [Fact]
        public void Port_search_finds_the_reader_on_the_listed_port_and_remembers_it()
        {
            while (ReaderManager.Instance.DeviceCount > 0) ReaderManager.Instance.RemoveDevice();
            // With an empty port setting the search has to find COM7 itself; the later assert
            // checks that the setting was written.
            Properties.Settings.Default.COM_Port = "";
            // The connection threads end at once (no clock step still running when the test disconnects).
            Properties.Settings.Default.APP_sync_clock = false;
            var window = new FrmConnection();
            // The window's only Label carries the connection status; Single fails if the window
            // gains another label.
            Label status = window.Controls.OfType<Label>().Single();
            Assert.True(StandIn.InDir(() =>
            {
                // The setup and the wait both run inside Dir, so any port opened during the search
                // resolves ./COM7 there.
                window.StartConnnectionSetup(true, true, false);
                return StandIn.Wait(() => status.Text.StartsWith(Resource_Labels.Connected_to_Reader_));
            }));
            Assert.Equal("COM7", Properties.Settings.Default.COM_Port);
            Assert.Equal("RS430-00042", ReaderManager.Instance.ActiveDevice.DeviceID);

            // Disconnect, then the last connection is tried again.
            ReaderManager.Instance.RemoveDevice();
            Assert.Null(ReaderManager.Instance.ActiveDevice);
            // ReconnectLastConnection also needs Dir as the working directory. The lambda returns
            // Wait's bool only to fit InDir's Func, and the assert after it checks the device.
            StandIn.InDir(() => { ReaderManager.Instance.ReconnectLastConnection(); return StandIn.Wait(() => ReaderManager.Instance.ActiveDevice != null); });
            Assert.IsType<ValbelioRS420Plus>(ReaderManager.Instance.ActiveDevice);
        }

        [Fact]
        public void Wifi_dialog_finds_the_reader_by_its_broadcast_and_connects_it()
        {
            // A fresh serial connection comes first, so two devices exist once the wifi one
            // connects.
            ReaderProtocol serial = StandIn.Reader(fresh: true);
            using (var dialog = new FrmDeviceWifi())
            {
                dialog.Show();
                ListBox found = dialog.Controls.OfType<ListBox>().Single();
                // The dialog's only ListBox fills from received broadcasts and is polled for up to
                // 20 seconds, twice the default wait.
                Assert.True(StandIn.Wait(() => found.Items.Count > 0, 20000));
                Assert.Equal("RS430 WiFi 00042", found.Items[0].ToString());
                // Connect is found by its resource text, not by a control name.
                dialog.Controls.OfType<Button>().Single(b => b.Text == Resource_Labels.m_buttConnect_Text_Connect).PerformClick();
                Assert.True(StandIn.Wait(() => dialog.DialogResult == DialogResult.OK));
            }
            // The active device is now the wifi one, and it reports the same device ID as the
            // serial reader.
            Assert.IsType<ReaderWifi>(ReaderManager.Instance.ActiveDevice.Connection);
            Assert.Equal("RS430-00042", ReaderManager.Instance.ActiveDevice.DeviceID);

            // The serial reader, no longer the active one, loses its link: only it is removed.
            serial.Disconnect();
            // Only the disconnected serial device is dropped: the count is one, and the wifi
            // device stays active.
            Assert.Equal(1, ReaderManager.Instance.DeviceCount);
            Assert.IsType<ReaderWifi>(ReaderManager.Instance.ActiveDevice.Connection);
            ReaderManager.Instance.RemoveDevice();
            Assert.Null(ReaderManager.Instance.ActiveDevice);
        }

        /// <summary>
        /// Runs once with clock sync on and once with it off. The clock is first set wrong on the
        /// current connection, then a fresh connection is made under the setting.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Clock_is_set_on_connect_only_when_the_setting_asks(bool sync)
        {
            // A time far from now, so "within two minutes of now" can only hold if connecting set
            // the clock.
            DateTime wrong = new DateTime(2021, 1, 2, 3, 4, 5);
            Assert.True(StandIn.Reader().SetClock(wrong));
            // The setting is saved here and restored in finally, so later tests keep the value
            // they had.
            bool setting = Properties.Settings.Default.APP_sync_clock;
            Properties.Settings.Default.APP_sync_clock = sync;
            try
            {
                DateTime clock = DateTime.MinValue;
                Assert.True(StandIn.Reader(fresh: true).GetClock(ref clock));
                // Both cases allow two minutes of slack. With sync the clock must be near now;
                // without it, near the wrong time, which has only advanced while the test ran. The
                // clock value is the failure message.
                Assert.True(Math.Abs((clock - (sync ? DateTime.Now : wrong)).TotalMinutes) < 2, clock.ToString());
            }
            finally { Properties.Settings.Default.APP_sync_clock = setting; }
        }

        [Fact]
        public void Sessions_are_listed_and_downloaded_into_the_workspace()
        {
            ValbelioRS420Plus reader = StandIn.Reader();
            ReaderFile[] files = StandIn.Sessions(reader,
                ("Farm A", new[] { "Weight", "Lot" }, new[] { StandIn.Tag("982 000000000001", When, "450", "L1"), StandIn.Tag("982 000000000002", When, "470", "L2") }),
                ("Market", new string[0], new[] { StandIn.Tag("982 000000000003", When) }));

            Assert.Equal(new[] { "Farm A", "Market" }, files.Select(f => f.Name));
            Assert.Equal(new int?[] { 2, 1 }, files.Select(f => f.Count));
            // Field names come back cut, "Weight" as "Wei"; a group built with null tags still
            // takes its names from the file entry.
            Assert.Equal("Wei, Lot", TagGroup.FromReader(files[0], null).FieldNamesCSV());

            // As the reader memory page downloads: each session as its own group of the workspace.
            TagGridModel workspace = StandIn.Workspace();
            // Each file is read from the reader and loaded as its own group, so the two sessions
            // give 2 + 1 = 3 tags.
            foreach (ReaderFile file in files)
                workspace.LoadTags(TagGroup.FromReader(file, reader.GetFile(file)), false);

            Assert.Equal(3, workspace.TagCount(false));
            TagGroup farm = workspace.GetTagGroups(false).Single(g => g.Name == "Farm A");
            Assert.Equal(new[] { "Wei", "Lot" }, farm.FieldNames.Take(2));
            // Tags keep their upload order, so index 1 is Farm A's second tag. Its numeric RFID is
            // compared as a long.
            Assert.Equal((long)RFIDTag.FromString("982 000000000002"), farm.Tags[1].RFID);
            Assert.Equal(new[] { "470", "L2" }, farm.Tags[1].FieldData.Take(2));
            Assert.Equal(When, farm.Tags[1].Timestamp);
        }

        [Fact]
        public void Sort_mode_lists_the_sessions_and_a_double_click_loads_one_into_the_workspace()
        {
            StandIn.Sessions(StandIn.Reader(),
                ("Farm A", null, new[] { StandIn.Tag("982 000000000001", When) }),
                ("Market", null, new[] { StandIn.Tag("982 000000000002", When), StandIn.Tag("982 000000000003", When) }));
            // Empties the main window's workspace so the tag count after the double-click starts
            // from zero.
            FrmMain.Instance.TagGrid.ClearTagsGrid(true, true);

            MainWindow.Click("Sort");
            // The Sort page's only grid lists the sessions; Wait lets the page fill it from the
            // reader.
            DataGridView sessions = MainWindow.Page().Controls.OfType<DataGridView>().Single();
            Assert.True(StandIn.Wait(() => sessions.Rows.Count == 2));
            Assert.Equal("Market", sessions.Rows[1].Cells[0].Value);
            Assert.Equal(2, sessions.Rows[1].Cells[1].Value);

            MainWindow.Answer(() =>
            {
                // OnCellDoubleClick is protected, so it is invoked by reflection with column 0,
                // row 1 (Market), as a user's double-click would raise it. The wait stays inside
                // Answer so any dialog the load opens is answered.
                typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sessions, new object[] { new DataGridViewCellEventArgs(0, 1) });
                Assert.True(StandIn.Wait(() => FrmMain.Instance.TagGrid.TagCount(false) == 2));
            });
            // The workspace was empty, so Single checks that only the Market session was loaded.
            TagGroup market = FrmMain.Instance.TagGrid.GetTagGroups(false).Single();
            Assert.Equal("Market", market.Name);
            Assert.Equal((long)RFIDTag.FromString("982 000000000003"), market.Tags[1].RFID);
        }

        [Fact]
        public void Workspace_is_uploaded_as_a_session_with_the_chosen_columns_and_compare_alert()
        {
            ValbelioRS420Plus reader = StandIn.Reader();
            // With no sessions, this only empties the reader memory.
            StandIn.Sessions(reader);
            TagGridModel workspace = StandIn.Workspace();
            // Fields are added in the order Weight, Note, Lot, and each tag's FieldData lines up
            // with that order.
            workspace.AddTagsField("Weight");
            workspace.AddTagsField("Note");
            workspace.AddTagsField("Lot");
            workspace.AddTag("Pen 1", new TagRead { RFID = RFIDTag.FromString("982 000123456789"), Timestamp = When, FieldData = new List<string> { "450", "x", "L1" } });
            workspace.AddTag("Pen 1", new TagRead { RFID = RFIDTag.FromString("982 000123456790"), Timestamp = When, FieldData = new List<string> { "470", "y", "L2" } });

            // As the page uploads what the upload dialog chose: columns Weight and Lot, alert "Found".
            TagGroup chosen = workspace.GetTags(true, new[] { true, false, true }, false);
            // Workspace reads become library reads: the long RFID is cast to RFIDTag and the field
            // list becomes an array.
            var reads = chosen.Tags.Select(t => new GarlaFen.TagRead((RFIDTag)t.RFID, t.Timestamp, t.FieldData.ToArray())).ToArray();
            object session = reader.UploadFile("Pen 1", chosen.FieldNames.ToArray(), reads);
            Assert.NotNull(session);
            // Comparing against the uploaded session also makes it the current file, which the
            // next assert checks.
            Assert.True(reader.CompareSession(session, CompareAction.Found));

            Assert.Equal(session, reader.CurrentFileID());
            Assert.True(reader.GetVariable(312, out string alert));
            // The reader holds the alert as the enum value plus one, so its text starts with that
            // number.
            Assert.StartsWith(((int)CompareAction.Found + 1).ToString(), alert);
            ReaderFile file = reader.GetFileList().Single();
            Assert.Equal("Pen 1", file.Name);
            GarlaFen.TagRead[] back = reader.GetFile(file);
            // Tags, field values and timestamps come back from the reader unchanged.
            Assert.Equal(reads.Select(r => r.Tag), back.Select(r => r.Tag));
            Assert.Equal(new[] { "470", "L2" }, back[1].Fields.Take(2));
            Assert.Equal(When, back[1].Timestamp);

            // An alert left unchosen in the dialog turns the reader's alert off.
            using (var options = new frmUploadOptions(new[] { "Weight" }, reader))
                Assert.True(reader.CompareSession(session, options.CompareAction));
            // The options dialog, built but never shown, gave its CompareAction with no alert
            // chosen; the reader's alert now starts with None plus one.
            Assert.True(reader.GetVariable(312, out alert));
            Assert.StartsWith(((int)CompareAction.None + 1).ToString(), alert);
        }

        [Fact]
        public void Delete_removes_the_chosen_session_and_delete_all_empties_the_reader()
        {
            ValbelioRS420Plus reader = StandIn.Reader();
            ReaderFile[] files = StandIn.Sessions(reader, ("Alpha", null, new[] { StandIn.Tag("982 000000000001", When) }),
                ("Bravo", null, new[] { StandIn.Tag("982 000000000002", When) }));
            // Deleting the first file leaves only Bravo, and ClearMemory then removes the rest.
            Assert.True(reader.DeleteFile(files[0]));
            Assert.Equal("Bravo", reader.GetFileList().Single().Name);
            Assert.True(reader.ClearMemory());
            Assert.Empty(reader.GetFileList());
        }

        [Fact]
        public void Live_reads_are_reported_and_kept_in_the_reader_session()
        {
            ValbelioRS420Plus reader = StandIn.Reader();
            // Memory is emptied first, so the live session is the only file and its count holds
            // only the live reads.
            StandIn.Sessions(reader);
            var lines = new List<string>();
            // Each read's tag text is added to lines. The same List.Add delegate is detached in
            // finally, so later reads do not reach this list.
            reader.LiveTag += lines.Add;
            reader.StartLiveRecording();
            try
            {
                System.Threading.Thread.Sleep(500); // the listener empties the buffer when it starts
                StandIn.Read("982 000123456789");
                StandIn.Read("982 000123456790");
                Assert.True(StandIn.Wait(() => lines.Count == 2));
            }
            finally { reader.StopLiveRecording(); reader.LiveTag -= lines.Add; }
            Assert.Equal(new[] { "982 000123456789", "982 000123456790" }, lines);
            // Both reads are also stored in the reader's single session.
            Assert.Equal(2, reader.GetFileList().Single().Count);
        }

        [Fact]
        public void Configuration_is_read_changed_and_saved_and_loaded_as_arconfig()
        {
            ValbelioRS420Plus reader = StandIn.Reader();
            // Factory defaults first, so values left by earlier tests do not carry into the
            // variable list.
            Assert.True(reader.ApplyFormat(PredefinedConfigs.FactoryDefaults()));
            IList<ConfigVariable> all = reader.GetVariables();
            IList<ConfigVariable> basic = reader.GetBasicVariables();
            Assert.NotEmpty(basic);
            Assert.True(basic.Count < all.Count);

            // Apply: the changed value is written and reads back.
            ConfigVariable volume = all.Single(v => (int)v.ID == 329);
            // Volume (variable 329) is set to "1" and read back by its ID to confirm the write.
            volume.Value = "1";
            Assert.True(reader.SetVariable(volume));
            Assert.True(reader.GetVariable(329, out string read));
            Assert.Equal("1", read);

            // Save as the page does (device ID, software version, one line per variable) ...
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".arconfig");
            // The first line is the device ID with trailing spaces trimmed and the second the
            // software version; then comes one Serialise line per variable.
            File.WriteAllLines(file, new[] { reader.DeviceID.TrimEnd(), reader.SoftwareVersion }.Concat(reader.GetVariables().Select(reader.Serialise)));
            // ... and load it back: each line gives the variable its saved value.
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(reader.SoftwareVersion.TrimEnd(), lines[1]);
            // Lines after the two header lines deserialise back to variables in the same ID order.
            List<ConfigVariable> loaded = lines.Skip(2).Select(reader.Deserialise).ToList();
            Assert.Equal(all.Select(v => v.ID.ToString()), loaded.Select(v => v.ID.ToString()));
            Assert.Equal("1", loaded.Single(v => (int)v.ID == 329).Value);
            ConfigVariable language = loaded.Single(v => (int)v.ID == 300);
            Assert.Equal(ConfigVariableType.Enumerate, language.Type);
            Assert.Equal("French(fr)", language.Options[2]);

            // The page's Load: a line that does not parse asks whether to go on (Yes), and the
            // line after it is still loaded.
            File.WriteAllLines(file, new[] { lines[0], lines[1], "not a variable", lines.Single(l => l.StartsWith("329,")) });
            // Volume goes to 4 on the reader, so the page shows 1 only if Load took the value from
            // the file.
            volume.Value = "4";
            Assert.True(reader.SetVariable(volume));
            MainWindow.Click("ReaderConfig");
            Control page = MainWindow.Page();
            // The ReaderConfig page builds a control per variable, named by its ID; waiting for
            // "329" makes sure the page is filled before Load.
            Assert.True(StandIn.Wait(() => page.Controls.Find("329", true).Length == 1));
            using (var name = new Timer { Interval = 50 })
            {
                // The file dialog's name box.
                name.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal)) foreach (ComboBox c in f.Controls.OfType<ComboBox>().Where(c => c.DropDownStyle == ComboBoxStyle.DropDown)) c.Text = file; };
                // Every 50 ms the timer types the file path into the editable combo box of any
                // modal dialog, while Answer presses the dialog's accept button and the Yes of the
                // parse question.
                name.Start();
                MainWindow.Answer(MainWindow.Find<Button>(page, "btnLoad").PerformClick);
            }
            // The file is deleted before the check; the control shows 1 even though the unparsable
            // line came before that line.
            File.Delete(file);
            Assert.Equal("1", ((IVariableControl)page.Controls.Find("329", true).Single()).Value);
        }

        [Fact]
        public void Firmware_update_from_the_maintenance_window_downloads_and_sends_the_reader_to_its_bootloader()
        {
            StandIn.Reader();
            string boot = Path.Combine(StandIn.Dir, "boot-command");
            // The boot command file is removed so only this test's write can satisfy the final
            // check.
            File.Delete(boot);
            MainWindow.Click("ReaderConfig");
            Control page = MainWindow.Page();
            Assert.True(StandIn.Wait(() => page.Controls.Find("btnMaintenance", true).Length == 1));
            // The update address is saved so it can be put back once the update is done.
            string address = Properties.Settings.Default.Updates_Address;
            using (var server = new UpdateServer())
            using (var answer = new Timer { Interval = 200 })
            {
                // The local UpdateServer offers one RF board firmware, and the settings then point
                // updates at it.
                server.Offer("ValbelioRS430RfBoard", "1.0.4", "rf_1.0.4.bin", "RF board");
                Properties.Settings.Default.Updates_Address = server.Address;
                // Update in the maintenance window (once), then Install, then OK once the reprogram
                // attempt has closed the connection.
                bool updating = false;
                answer.Tick += (s, e) =>
                {
                    // Only enabled modal forms are looked at, so a window waiting behind another
                    // dialog is not pressed.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Enabled).ToList())
                    {
                        Button next = null;
                        // The maintenance window's update button is pressed only on the first tick
                        // that sees it. updating then stays true, so later ticks leave that window
                        // alone.
                        if (f is frmReaderMaintenance && !updating)
                            next = f.Controls.Find("panel", true).Single().Controls[0].Controls.OfType<Button>().Single();
                        else if (f is FrmSoftwareUpdate)
                        {
                            Button install = MainWindow.Find<Button>(f, "mU_buttInstall");
                            // Install while it is visible and enabled. Once the reprogram attempt
                            // has removed the active device, OK; otherwise nothing on this tick.
                            next = install.Visible && install.Enabled ? install : ReaderManager.Instance.ActiveDevice == null ? MainWindow.Find<Button>(f, "okButton") : null;
                        }
                        updating |= f is frmReaderMaintenance;
                        // BeginInvoke queues the click, so a modal dialog that it opens does not
                        // block inside the timer tick.
                        if (next != null && next.Enabled) f.BeginInvoke(new Action(next.PerformClick));
                    }
                };
                answer.Start();
                // Maintenance runs inside Dir, so any reconnect opens ./COM7 there; the wait ends
                // when a device is active again.
                Assert.True(StandIn.InDir(() =>
                {
                    MainWindow.Find<Button>(page, "btnMaintenance").PerformClick();
                    return StandIn.Wait(() => ReaderManager.Instance.ActiveDevice != null);
                }));
                Properties.Settings.Default.Updates_Address = address;
            }
            // The reader records the exact boot command it received. The main window must be
            // enabled again once the dialogs have closed.
            Assert.Equal("boot rf -comm\n", File.ReadAllText(boot));
            Assert.True(FrmMain.Instance.Enabled);
        }

        [Fact]
        public void Preset_formats_are_offered_in_their_groups_and_one_is_applied()
        {
            ValbelioRS420Plus reader = StandIn.Reader();
            ConfigIdCodeFormat[] formats = reader.GetAvailableFormats();
            // Formats come in groups 0 to 3, and each group is present at least once.
            Assert.Equal(new[] { 0, 1, 2, 3 }, formats.Select(f => f.group).Distinct().OrderBy(g => g));

            Assert.True(reader.ApplyFormat(PredefinedConfigs._16digit()));
            Assert.True(reader.GetVariable((int)ConfigVariableID.RS300_rdrep, out string value));
            Assert.Equal("2 (Numeric)", value);
        }

        [Fact]
        public void Profile_is_saved_loaded_and_deleted()
        {
            ValbelioRS420Plus reader = StandIn.Reader();
            // Old profiles are deleted first. List entries read as index,"name", and the part
            // before the comma is passed; a null list counts as none.
            foreach (string p in reader.GetProfileList() ?? new string[0]) reader.DeleteProfile(p.Split(',')[0]);
            ConfigVariable volume = reader.GetVariables().Single(v => (int)v.ID == 329);
            volume.Value = "2";
            Assert.True(reader.SetVariable(volume));
            // Saved at volume 2 and then changed to 5, so loading the profile must bring back 2.
            Assert.True(reader.SaveProfile("Quiet"));
            volume.Value = "5";
            Assert.True(reader.SetVariable(volume));

            string[] profiles = reader.GetProfileList();
            Assert.Equal(new[] { "0,\"Quiet\"" }, profiles);
            // LoadProfile takes the index part, "0", while DeleteProfile below takes the name.
            Assert.True(reader.LoadProfile(profiles[0].Split(',')[0]));
            Assert.True(reader.GetVariable(329, out string value));
            Assert.Equal("2", value);
            Assert.True(reader.DeleteProfile("Quiet"));
            // With no profiles left, the list comes back null, not empty.
            Assert.Null(reader.GetProfileList());
        }

        [Fact]
        public void Data_entry_lists_are_written_as_the_dialog_saves_them_and_read_back()
        {
            ValbelioRS420Plus reader = StandIn.Reader();
            // frmDataEntry's OK: clear, create each list, mark the ticked ones, switch data entry on.
            Assert.True(reader.ClearDataEntryLists());
            // Two lists, with indexes 0 and 1. Each short code is the first three letters
            // upper-cased, e.g. "Treatments" gives "TRE".
            foreach (var (i, name, items) in new[] { (0, "Treatments", new[] { "Vaccine", "Wormer" }), (1, "Paddocks", new[] { "North" }) })
            {
                var list = new DataEntryList(i, name, name.Substring(0, 3).ToUpper());
                list.DataEntries.AddRange(items);
                Assert.True(reader.CreateDataEntryList(list));
            }
            // Only index 1, Paddocks, is marked active, so the headers read back as false, true.
            Assert.True(reader.SetActiveDataEntryLists(new[] { 1 }));
            reader.DataEntryEnabled = true;

            List<DataEntryList> headers = reader.GetDataEntryListHeaders();
            Assert.Equal(new[] { "Treatments", "Paddocks" }, headers.Select(h => h.Name));
            Assert.Equal(new[] { false, true }, headers.Select(h => h.Active));
            Assert.Equal(new[] { "Vaccine", "Wormer" }, reader.ReadDataEntryList(headers[0].Index));
            Assert.True(reader.DataEntryEnabled);
        }

        [Fact]
        public void Custom_session_names_are_replaced_and_read_back()
        {
            ValbelioRS420Plus reader = StandIn.Reader();
            // Names are cleared first, so the reader returns exactly the two added, in the order
            // they were added.
            Assert.True(reader.ClearSessionNames());
            Assert.True(reader.AddSessionName("Weaners"));
            Assert.True(reader.AddSessionName("Heifers 2"));
            Assert.Equal(new[] { "Weaners", "Heifers 2" }, reader.GetSessionNames());
        }
    }
}
