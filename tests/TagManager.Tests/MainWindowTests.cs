using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TagManager.Controls;
using TagManager.Entities;
using TagManager.ExternalDB;
using Xunit;

namespace TagManager.Tests
{
    /// <summary>
    /// Starts the one main window of this process (in a fresh settings folder) and answers the
    /// modal dialogs the tested jobs open: an input box gets <see cref="InputText"/>, any other
    /// dialog its accept button or Yes.
    /// </summary>
    internal static class MainWindow
    {
        public static string InputText = "";
        private static bool started;

        private static void answer_tick(object sender, EventArgs e)
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                // A dialog whose OK is still disabled (the update check) is left to finish.
                if (!f.Modal || f.Controls.Find("okButton", true).Any(b => !b.Enabled)) continue;
                if (f is FrmInputBox input) input.Response = InputText;
                if (f.AcceptButton != null) f.AcceptButton.PerformClick();
                else f.DialogResult = DialogResult.Yes;
            }
        }

        public static FrmMain Start()
        {
            if (!started)
            {
                started = true;
                string dir = Path.Combine(Path.GetTempPath(), "tm-mainui-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);

                // The update check at first start asks this machine, not the internet.
                TagManager.Properties.Settings.Default.Updates_Address = "http://127.0.0.1:9/";
                // The reader tests connect on their own.
                TagManager.Properties.Settings.Default.First_Search = false;
                Answer(() =>
                {
                    FrmMain.Instance.Show();
                    // Shown opens the update dialog at the first start; it is answered here.
                    for (int i = 0; i < 10; i++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(100);
                    }
                });
            }
            Application.DoEvents();
            return FrmMain.Instance;
        }

        /// <summary>
        /// Runs the action with the dialogs answered; other tests' dialogs are left alone.
        /// </summary>
        public static void Answer(Action action)
        {
            // A timer ticks only on the thread that made it, and the tests run on several threads.
            using (Timer answer = new Timer() { Interval = 200 })
            {
                answer.Tick += answer_tick;
                answer.Start();
                try
                {
                    action();
                }
                finally
                {
                    answer.Stop();
                }
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static void Click(string menuItem)
        {
            Find<Button>(Find<CtrlMenuBar>(Start(), "ctrlMenuBar1"), menuItem).PerformClick();
            Application.DoEvents();
        }

        public static Control Page()
        {
            return Find<SplitContainer>(Start(), "splitContainer1").Panel1.Controls.Cast<Control>().Single();
        }
    }

    /// <summary>
    /// Disposes the main window and the dialogs it owns after every test class that uses it (the
    /// "Main window" collection), on this thread; left to the finalizers at unload they lay out a
    /// window whose images are already gone.
    /// </summary>
    public class MainWindowFixture : IDisposable
    {
        public void Dispose()
        {
            // The start's port search may have connected to the reader stand-in.
            while (ReaderManager.Instance.DeviceCount > 0) ReaderManager.Instance.RemoveDevice();
            foreach (Form f in FrmMain.Instance.OwnedForms)
                f.Dispose();
            FrmMain.Instance.Dispose();
        }
    }

    [CollectionDefinition("Main window")]
    public class MainWindowCollection : ICollectionFixture<MainWindowFixture>
    {
    }

    [Collection("Main window")]
    public class MainWindowTests
    {
        [Fact]
        public void MainWindowStartsWithMenuBarAndWorkspace()
        {
            FrmMain main = MainWindow.Start();

            Assert.True(main.Visible);
            Assert.True(MainWindow.Find<CtrlMenuBar>(main, "ctrlMenuBar1").Visible);
            Assert.True(MainWindow.Find<TagGridControl>(main, "tagGridControl").Visible);
            Assert.NotNull(main.TagGrid);
        }

        [Fact]
        public void MenuItemsSwitchPagesAndSetSelectedRaisesNothing()
        {
            MainWindow.Start();
            CtrlMenuBar bar = MainWindow.Find<CtrlMenuBar>(FrmMain.Instance, "ctrlMenuBar1");
            int raised = 0;
            bar.MenuItemSelected += (s, item) => raised++;

            MainWindow.Click("Files");
            Assert.IsType<CtrlFileStorage>(MainWindow.Page());
            MainWindow.Click("Database");
            Assert.IsType<CtrlLocalDatabase>(MainWindow.Page());
            Assert.Equal(2, raised);

            bar.SetSelectedMenuItem(CtrlMenuBar.MenuItem.Options);
            Assert.Equal(2, raised);
            Assert.IsType<CtrlLocalDatabase>(MainWindow.Page());
        }

        [Fact]
        public void OptionsRegionChangeReselectsRegistryAndMenu()
        {
            MainWindow.Start();
            MainWindow.Click("Options");
            ComboBox region = MainWindow.Find<ComboBox>(MainWindow.Page(), "cmbRegion");
            Button nlis = MainWindow.Find<Button>(FrmMain.Instance, "NlisTransaction");

            region.SelectedIndex = (int)Region_code.Australia;
            Application.DoEvents();
            Assert.IsType<NLIS>(ExternalDatabaseManager.Instance.CurrentDatabase);
            Assert.True(nlis.Visible);
            Assert.Equal(ExternalDatabaseManager.Instance.CurrentDatabase.Name, nlis.Text);

            // A lookup the user set stays when the new registry has no animal key of its own.
            FrmMain.Instance.TagGrid.ClearTagsGrid();
            FrmMain.Instance.TagGrid.AddTag("Pen 1", new TagRead { RFID = 982000123456781, Timestamp = DateTime.Now, FieldData = new string[0] });
            ((TagGridModel)FrmMain.Instance.TagGrid).SetLookupField("WGT");
            region.SelectedIndex = (int)Region_code.NewZealand;
            Application.DoEvents();
            Assert.Equal("WGT", FrmMain.Instance.TagGrid.GetTags(true, null, true).FieldNames[0]);

            region.SelectedIndex = (int)Region_code.Global;
            Application.DoEvents();
            Assert.Null(ExternalDatabaseManager.Instance.CurrentDatabase);
            Assert.False(nlis.Visible);
        }

        [Fact]
        public void FilingCabinetSavesOpensAndDeletesWorkspace()
        {
            FrmMain main = MainWindow.Start();
            main.TagGrid.ClearTagsGrid();
            main.TagGrid.AddTag("Pen 1", new TagRead { RFID = 982000123456781, Timestamp = DateTime.Now, FieldData = new[] { "a" } });
            main.TagGrid.AddTag("Pen 1", new TagRead { RFID = 982000123456782, Timestamp = DateTime.Now, FieldData = new[] { "b" } });
            string name = "cabinet " + Guid.NewGuid().ToString("N");

            MainWindow.InputText = name;
            MainWindow.Answer(main.SaveToDatabase);
            TagGroup saved = DatabaseManager.Instance.ListTagGroups().Single(g => g.Name == name);
            Assert.Equal(2, saved.TagCount);

            main.TagGrid.ClearTagsGrid();
            DataGridView grid = MainWindow.Find<DataGridView>(MainWindow.Page(), "gridGroups");
            grid.ClearSelection();
            grid.Rows.Cast<DataGridViewRow>().Single(r => ((TagGroup)r.Tag).Name == name).Selected = true;
            MainWindow.Answer(MainWindow.Find<Button>(MainWindow.Page(), "btnOpen").PerformClick);
            Assert.Equal(2, main.TagGrid.TagCount(false));

            MainWindow.Answer(MainWindow.Find<Button>(MainWindow.Page(), "btnDelete").PerformClick);
            Assert.DoesNotContain(DatabaseManager.Instance.ListTagGroups(), g => g.Name == name);
        }

        [Fact]
        public void WorkspacePrintsTheReportTitleAndOnlyTheTickedRows()
        {
            FrmMain main = MainWindow.Start();
            main.TagGrid.ClearTagsGrid(true, true);
            for (int i = 1; i <= 3; i++)
                main.TagGrid.AddTag("Pen 1", new TagRead { RFID = 982000123456780 + i, Timestamp = DateTime.Now, FieldData = new string[0] });
            ((TagGridModel)main.TagGrid)._gridTableData["Pen 1"].Rows[1][TagGridModel.Select] = false;

            // The print options: ticked tags only, then Print. The preview controller keeps a printer's
            // pages off paper; with none installed (here) Print says so, and the document's pages are
            // drawn on a bitmap as a print controller would.
            PrintDocument doc = (PrintDocument)typeof(FrmMain).GetField("printdoc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
            doc.PrintController = new PreviewPrintController();
            using (Timer tick = new Timer() { Interval = 50 })
            {
                tick.Tick += (s, e) => Application.OpenForms.OfType<frmPrintOptions>().ToList().ForEach(f => f.Controls.OfType<CheckBox>().Single().Checked = true);
                tick.Start();
                MainWindow.Answer(() => main.PrintWorkspace());
            }
            Action<string, EventArgs> raise = (name, args) => typeof(PrintDocument).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(doc, new object[] { args });
            Bitmap page = new Bitmap(850, 1100);
            var print = new PrintPageEventArgs(Graphics.FromImage(page), new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), null);
            print.Graphics.Clear(Color.White);
            // Columns widened by another test ask whether to print them shrunk (Yes).
            MainWindow.Answer(() => { raise("OnBeginPrint", new PrintEventArgs()); raise("OnPrintPage", print); });
            print.Graphics.Dispose();

            // Grid lines: above the headings, above each row, and below the last.
            int[] lines = Enumerable.Range(0, 1100).Where(y => Enumerable.Range(101, 20).All(x => page.GetPixel(x, y) == page.GetPixel(101, y)) && page.GetPixel(101, y).R < 200).ToArray();
            Assert.False(print.HasMorePages);
            Assert.Equal(4, lines.Length);
            // The title and date lines above the headings.
            Assert.Contains(Enumerable.Range(100, lines[0] - 100), y => Enumerable.Range(100, 650).Any(x => page.GetPixel(x, y).R < 128));
        }

        [Fact]
        public void ClosedBusyBoxTakesALateCloseTimer()
        {
            MainWindow.Start();
            var box = new MsgBoxProgress("Tag Workspace");
            box.Show();
            box.Close();
            Exception thrown = null;

            // As a lookup fill ends, on its own thread, after the box was closed.
            var fill = new System.Threading.Thread(() => { try { box.SetCloseTimer(1); } catch (Exception e) { thrown = e; } });
            fill.Start();
            fill.Join();
            Application.DoEvents();

            Assert.Null(thrown);
        }

        [Fact]
        public void WorkspaceStillPaintsAfterAnEmptyFieldIsRemoved()
        {
            FrmMain main = MainWindow.Start();
            main.TagGrid.ClearTagsGrid(true, true);
            main.TagGrid.AddTagsField("WGT");
            main.TagGrid.AddTagsField("LOT");
            main.TagGrid.AddTag("Pen 1", new TagRead { RFID = 982000123456781, Timestamp = DateTime.Now, FieldData = new[] { "450", "" } });
            Application.DoEvents();
            // A wide column, and the group grid scrolled sideways to its last cell.
            TagGridControl workspace = MainWindow.Find<TagGridControl>(main, "tagGridControl");
            workspace.Controls.OfType<DataGridView>().Single().Columns[2].Width = 1500;
            DataGridView pen = workspace.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<DataGridView>().Single();
            pen.CurrentCell = pen.Rows[0].Cells[pen.ColumnCount - 1];
            Application.DoEvents();
            Exception painted = null;
            System.Threading.ThreadExceptionEventHandler caught = (s, e) => painted = e.Exception;
            Application.ThreadException += caught;

            // As a second download does, and the Files page before a save.
            main.TagGrid.AddTag("Pen 2", new TagRead { RFID = 982000123456782, Timestamp = DateTime.Now, FieldData = new[] { "460", "" } });
            main.TagGrid.RemoveEmptyColumns(true);
            main.Refresh();
            Application.DoEvents();
            Application.ThreadException -= caught;

            Assert.Null(painted);
            Assert.Equal(new[] { "WGT" }, main.TagGrid.GetColumnNames(true));
        }
    }
}
