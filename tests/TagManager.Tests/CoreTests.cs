/*
 * Tests for the tag workspace model, the shared DatabaseManager, FileStorage import and export,
 * recent files and remembered parameters. They run against the real singleton store and temporary
 * files. The helpers build TagRead values with one fixed timestamp and groups whose TagCount
 * matches their tags. Load drives TagGridModel.LoadTags, swapping in a busy box that does not
 * touch the main window. While the load runs, a timer answers any modal prompt, so no test waits
 * for a user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GarlaFen;
using TagManager.Entities;
using Xunit;
using TagRead = TagManager.Entities.TagRead;

namespace TagManager.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// A fixed whole-second time, so round-trip tests can compare timestamps for exact
        /// equality.
        /// </summary>
        static readonly DateTime When = new DateTime(2026, 3, 4, 10, 20, 30);

        /// <summary>
        /// Converts tag text to the long that TagRead.RFID holds, so assertions compare numbers
        /// rather than one display format.
        /// </summary>
        static long Rfid(string text)
        {
            return RFIDTag.FromString(text, true);
        }

        /// <summary>
        /// The field values are given in column order and become FieldData. Every tag gets the same
        /// timestamp, When.
        /// </summary>
        static TagRead Tag(string rfid, params string[] fields)
        {
            return new TagRead { RFID = Rfid(rfid), Timestamp = When, FieldData = new List<string>(fields) };
        }

        /// <summary>
        /// TagCount is set from the array length, so it matches Tags when the group is passed to
        /// LoadTags.
        /// </summary>
        static TagGroup Group(string name, string[] fields, params TagRead[] tags)
        {
            return new TagGroup { Name = name, FieldNames = fields.ToList(), Tags = tags.ToList(), TagCount = tags.Length };
        }

        static string TempFile(string ext)
        {
            // A GUID name keeps repeated or parallel runs from sharing a file. The extension is
            // kept last, so callers pick the file type.
            return Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N") + ext);
        }

        /// <summary>The model's busy box, without centring itself on the main window (which would build it).</summary>
        class BusyBox : MsgBoxProgress
        {
            public BusyBox() : base("Tag Workspace", "", true) { }
            protected override void OnShown(EventArgs e) { }
        }

        /// <summary>LoadTags, answering the duplicate prompt (a modal box) with the given button.</summary>
        static void Load(TagGridModel model, TagGroup file, DialogResult answer = DialogResult.No)
        {
            // The private field is found by name. If msg_box is renamed, GetField returns null and
            // SetValue throws a NullReferenceException, failing every test that loads.
            typeof(TagGridModel).GetField("msg_box", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(model, new BusyBox());
            // This is a Windows Forms timer, so it ticks only while a message loop runs, such as
            // the one a modal box starts inside LoadTags. Every 100 ms it sets the given answer on
            // each modal form, which closes it.
            var timer = new Timer { Interval = 100 };
            // ToList takes a snapshot first, because setting DialogResult closes forms and so
            // changes OpenForms during the loop.
            timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.DialogResult = answer; };
            timer.Start();
            // Stopping the timer in finally keeps it from answering modal boxes shown by later
            // tests, even when LoadTags throws.
            try { model.LoadTags(file, false); }
            finally { timer.Stop(); }
        }

        [Fact]
        public void TagGroupIsSavedListedOpenedAndDeletedInTheDatabase()
        {
            // A unique name keeps this group apart from rows that other runs left in the shared
            // database. It also lets Single below find exactly one match.
            string name = "Paddock " + Guid.NewGuid().ToString("N");
            TagRead hdx = Tag("982 000123456789", "450");
            hdx.TagType = eTagType.HDX;
            // Only the first tag is marked HDX. The second keeps the default type, so the type
            // check below shows per-tag storage.
            Assert.True(DatabaseManager.Instance.AddTagGroup(name, new[] { "Weight" }, new List<TagRead> { hdx, Tag("982 000123456790", "470") }));

            TagGroup listed = DatabaseManager.Instance.ListTagGroups().Single(g => g.Name == name);
            Assert.Equal(2, listed.TagCount);
            TagGroup opened = DatabaseManager.Instance.GetTagGroupWithTags(listed.Id);
            Assert.Equal(new[] { "Weight" }, opened.FieldNames);
            // Index 1 is checked for the second tag's number and field, so tag order must survive
            // saving and reopening.
            Assert.Equal(Rfid("982 000123456790"), opened.Tags[1].RFID);
            Assert.Equal("470", opened.Tags[1].FieldData[0]);
            Assert.Equal(eTagType.HDX, opened.Tags[0].TagType);

            DatabaseManager.Instance.DeleteTagGroup(listed);
            Assert.DoesNotContain(DatabaseManager.Instance.ListTagGroups(), g => g.Name == name);
        }

        [Theory]
        [InlineData(".csv")]
        [InlineData(".xls")]
        [InlineData(".xlsx")]
        public void WorkspaceIsExportedAndImportedBack(string ext)
        {
            // Without a parent window the model can still build and export tables.
            var model = new TagGridModel(null);
            model.AddTagsField("Weight");
            model.AddTag("Pen 1", Tag("982 000123456789", "450"));
            string file = TempFile(ext);
            TagGroup workspace = model.GetTags(true, null, true);
            // A read with no time (as a reader session may hold) and a value holding the list separators.
            workspace.Tags.Add(new TagRead { RFID = Rfid("982 000123456790"), FieldData = new List<string> { "4,5;6" } });
            if (ext == ".csv")
                FileStorage.SaveSession_CSV(workspace, file);
            else
                FileStorage.SaveSession_Excel(workspace, file);

            // Only the .xls output is checked for a fixed four-byte start. This shows that the
            // older binary layout is written for that name, not merely the extension.
            if (ext == ".xls")
                Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, File.ReadAllBytes(file).Take(4));
            TagGroup back = FileStorage.ImportFile(file).Single();
            Assert.Equal(new[] { "Weight" }, back.FieldNames);
            Assert.Equal(new[] { Rfid("982 000123456789"), Rfid("982 000123456790") }, back.Tags.Select(t => t.RFID));
            // The first tag's time and field must come back unchanged in all three formats.
            Assert.Equal(When, back.Tags[0].Timestamp);
            Assert.Equal("450", back.Tags[0].FieldData[0]);
            // The time-less read must come back null, not as a default date. Its value holding a
            // comma and a semicolon must come back as one field, so neither separator may split
            // it.
            Assert.Null(back.Tags[1].Timestamp);
            Assert.Equal("4,5;6", back.Tags[1].FieldData[0]);
            File.Delete(file);
        }

        [Fact]
        public void CombinedCsvSplitsIntoGroupsOnTitleLines()
        {
            var model = new TagGridModel(null);
            model.AddTag("Pen A", Tag("982 000000000001"));
            model.AddTag("Pen A", Tag("982 000000000002"));
            model.AddTag("Pen B (north)", Tag("982 000000000003"));
            model.AddTag("Pen C, east", Tag("982 000000000004"));
            string file = TempFile(".csv");
            // All groups go into one file, and ImportFile must split it back into groups. The
            // names include parentheses and a comma, which the title lines must carry intact.
            FileStorage.SaveSessions_CombinedCsv(model.GetTagGroups(true, null, true), file);

            TagGroup[] back = FileStorage.ImportFile(file);
            // Group order and names survive, including the comma in "Pen C, east". The tag counts
            // are 2, 1 and 1, as added.
            Assert.Equal(new[] { "Pen A", "Pen B (north)", "Pen C, east" }, back.Select(g => g.Name));
            Assert.Equal(new[] { 2, 1, 1 }, back.Select(g => g.Tags.Count));
            File.Delete(file);
        }

        [Fact]
        public void SpreadsheetImportFindsHeaderAndColumnsAndSkipsBlankRows()
        {
            string file = TempFile(".xlsx");
            var book = new NPOI.XSSF.UserModel.XSSFWorkbook();
            var sheet = book.CreateSheet("Sheet1");
            // A title cell in row 0 puts the header at row 1, so the import must look past the
            // first row for it.
            sheet.CreateRow(0).CreateCell(0).SetCellValue("Farm report");
            // The null entry leaves sheet row 3 blank between the two data rows. The columns are
            // in an unusual order, the tag number has no space, and the timestamp is text in the
            // current culture's format.
            string[][] rows = { new[] { "Weight", "EID number", "Timestamp" }, new[] { "450", "982000000000001", When.ToString() }, null, new[] { "470", "982000000000002", When.ToString() } };
            for (int r = 0; r < rows.Length; r++)
                if (rows[r] != null)
                {
                    var row = sheet.CreateRow(r + 1);
                    for (int c = 0; c < rows[r].Length; c++)
                        row.CreateCell(c).SetCellValue(rows[r][c]);
                }
            using (var fs = File.Create(file))
                book.Write(fs);

            TagGroup back = FileStorage.ImportFile(file).Single();
            // Only Weight becomes a user field. The EID and Timestamp columns must be recognised
            // as the tag number and the read time.
            Assert.Equal(new[] { "Weight" }, back.FieldNames);
            Assert.Equal(new[] { Rfid("982 000000000001"), Rfid("982 000000000002") }, back.Tags.Select(t => t.RFID));
            // The second tag, found after the blank row, keeps its value and time, so the blank
            // row is skipped rather than ending the import.
            Assert.Equal("470", back.Tags[1].FieldData[0]);
            Assert.Equal(When, back.Tags[1].Timestamp);
            File.Delete(file);
        }

        [Fact]
        public void RecentFilesKeepTheNewestFirstAndAreTrimmed()
        {
            // The recent list persists between runs, so it is emptied first for the counts below
            // to hold.
            FileStorage.RemoveRecentFiles(FileStorage.RecentFiles().ToArray());
            for (int i = 1; i <= 11; i++)
                FileStorage.AddRecentFile("f" + i);
            // Re-adding f3 moves it to the front without duplicating it. Eleven names are then
            // expected, newest first: f3, f11, f10.
            FileStorage.AddRecentFile("f3");
            Assert.Equal(new[] { "f3", "f11", "f10" }, FileStorage.RecentFiles().Take(3));
            Assert.Equal(11, FileStorage.RecentFiles().Count);

            // The twelfth distinct name is expected to cut the list to 10.
            FileStorage.AddRecentFile("f12");
            Assert.Equal(10, FileStorage.RecentFiles().Count);
            // Removing the newest entry leaves f3 at the front again.
            FileStorage.RemoveRecentFiles(new[] { "f12" });
            Assert.Equal("f3", FileStorage.RecentFiles()[0]);
        }

        [Fact]
        public void RememberedPasswordsAreStoredEncryptedAndReadBack()
        {
            // The key "Core tests" is also read directly from DatabaseManager below.
            var store = new StoreParametersDB("Core tests");
            var password = new ExternalDB.Parameter { Name = "Password", Type = ExternalDB.ParameterType.Password, Remember = ExternalDB.ParameterRememberOption.Multiple };
            // An empty replacement clears values saved by earlier runs, so the expected list holds
            // only this test's two values.
            store.ReplaceValues(password, new string[0]);
            store.SaveValue(password, "secret1");
            store.SaveValue(password, "secret2");

            // Values are returned newest first.
            Assert.Equal(new[] { "secret2", "secret1" }, store.LoadValues(password));
            // The raw stored values must not contain the plain text, so SaveValue has to store
            // something other than what LoadValues returns.
            Assert.DoesNotContain("secret1", DatabaseManager.Instance.GetParameterValues("Core tests", "Password").UserValues);
        }

        [Fact]
        public void GridParsesTypedTagTextAndType()
        {
            var model = new TagGridModel(null);
            model.AddManualTag("Workspace");
            // _gridTableData is keyed by group name, and the manual row is its first row.
            var row = model._gridTableData["Workspace"].Rows[0];
            // An unspaced 15-digit number and a lowercase type are typed into the cells. GetTags
            // must parse both into the RFID long and eTagType.HDX.
            row[TagGridModel.RFID] = "982000123456789";
            row[TagGridModel.TagType] = "hdx";

            TagRead t = model.GetTags(true, null, false).Tags.Single();
            Assert.Equal(Rfid("982 000123456789"), t.RFID);
            Assert.Equal(eTagType.HDX, t.TagType);
        }

        [Fact]
        public void WorkspaceRowsAndUserColumnsAreDeleted()
        {
            var model = new TagGridModel(null);
            model.AddTagsField("Weight");
            model.AddTagsField("Sex");
            model.AddTagsField("Note");
            model.AddTag("Pen", Tag("982 000000000001", "450", "F", ""));
            model.AddTag("Pen", Tag("982 000000000002", "470", "M", ""));
            model.AddTag("Pen", Tag("982 000000000003", "480", "F", ""));

            // sorted on the field removed, as a grid sorted on its header is
            model._gridTableData["Pen"].DefaultView.Sort = "Sex";
            // Column 7 is taken to be Sex, as the sort comment above and the surviving columns
            // indicate. Removing it must not fail while the view is sorted on it.
            model.RemoveUserField(7);
            // Rows 0 and 2 are deleted, which leaves the second tag.
            model.delete_rows("Pen", new[] { 0, 2 });
            // Note holds only empty strings, so it is dropped here, leaving Weight as the only
            // user column.
            model.RemoveEmptyColumns(true);

            TagRead t = model.GetTags(false, null, false).Tags.Single();
            Assert.Equal(Rfid("982 000000000002"), t.RFID);
            Assert.Equal(new[] { "Weight" }, model.GetColumnNames(true));
            Assert.Equal(new[] { "470" }, t.FieldData);
            // The remaining row is expected to carry Index 1 after the deletions.
            Assert.Equal(1, (int)model._gridTableData["Pen"].Rows[0][TagGridModel.Index]);
        }

        [Fact]
        public void LoadMatchesFileColumnsToUserFieldsByName()
        {
            var model = new TagGridModel(null);
            model.AddTagsField("Weight");
            model.AddTagsField("Sex");
            // The file's columns are Sex, a blank name, Weight and Weight.
            Load(model, Group("Pen", new[] { "Sex", "", "Weight", "Weight" }, Tag("982 000000000001", "F", "", "450", "460")));

            // the blank column had no data and is dropped; the repeated name gets a column of its own
            Assert.Equal(new[] { "Weight", "Sex", "Weight" }, model.GetColumnNames(true));
            // FieldData follows the model's column order. The first Weight takes 450 and the extra
            // Weight column takes 460.
            Assert.Equal(new[] { "450", "F", "460" }, model.GetTags(true, null, false).Tags.Single().FieldData);
        }

        [Fact]
        public void LoadFlagsDuplicatesAndRemovesThemOnYes()
        {
            var model = new TagGridModel(null);
            // The same number appears twice in one group. Answering No keeps both, so all three
            // rows stay and only that number is flagged.
            Load(model, Group("Pen", new string[0], Tag("982 000000000001"), Tag("982 000000000002"), Tag("982 000000000001")), DialogResult.No);
            Assert.True(model.isTagDuplicate("982 000000000001"));
            Assert.False(model.isTagDuplicate("982 000000000002"));
            Assert.Equal(3, model.TagCount(false));

            // Loading ...002 again makes four rows with two repeated numbers. Answering Yes is
            // expected to leave two rows in a single group.
            Load(model, Group("Pen 2", new string[0], Tag("982 000000000002")), DialogResult.Yes);
            Assert.Equal(2, model.TagCount(false));
            Assert.Equal(1, model.GroupCount());
        }
    }
}
