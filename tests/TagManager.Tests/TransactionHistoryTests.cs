/*
 * Drives the main window through a full NLIS flow with the region set to Australia. In the wizard
 * it checks that Next shows only once the workspace holds a tag. It then saves a Tag Bucket
 * transaction straight to the database, resumes it from History, saves it for later again and
 * deletes it. The checks confirm that the second save updates the existing row with a single Saved
 * log entry, and that deleting removes the row from both the store and the list. In the finally
 * block the region goes back to Global, which the other Main window tests rely on.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TagManager.Entities;
using TagManager.ExternalDB;
using Xunit;

namespace TagManager.Tests
{
    [Collection("Main window")]
    public class TransactionHistoryTests
    {
        /// <summary>
        /// Clicks a context-menu item by name, then pumps messages so its handler's effects reach
        /// the controls before the next check.
        /// </summary>
        static void Menu(ListView list, string item)
        {
            list.ContextMenuStrip.Items[item].PerformClick();
            Application.DoEvents();
        }

        [Fact]
        public void SavedTransactionResumedFromHistoryIsSavedInPlaceThenDeleted()
        {
            FrmMain main = MainWindow.Start();
            MainWindow.Click("Options");
            // Switching the region makes the current registry the NLIS one, which the wizard and
            // CurrentDatabase below use.
            MainWindow.Find<ComboBox>(MainWindow.Page(), "cmbRegion").SelectedIndex = (int)Region_code.Australia;
            Application.DoEvents();
            try
            {
                // A tag added by hand to an empty workspace on the Select Tags step brings Next.
                MainWindow.Click("NlisTransaction");
                Control wizard = MainWindow.Page();
                Assert.IsType<CtrlTransactions>(wizard);
                ListView transactions = MainWindow.Find<ListView>(wizard, "listTransactions");
                transactions.Items.Cast<ListViewItem>().First(i => ((ITransaction)i.Tag).Name == "Producer Transfer").Selected = true;
                Button next = MainWindow.Find<Button>(wizard, "btnNext");
                next.PerformClick();
                MainWindow.Answer(() => MainWindow.Find<Button>(main, "btnClearAll").PerformClick());
                // Clearing the workspace leaves no tags, and Next hides.
                Assert.False(next.Visible);
                MainWindow.Find<Button>(main, "btnAddTag").PerformClick();
                Assert.True(next.Visible);
                next.PerformClick();
                Assert.Equal(Resource_Labels.ctrlNLIS_enter_step_Enter_Details, MainWindow.Find<Label>(wizard, "lblTitle").Text);
                MainWindow.Find<Button>(wizard, "btnCancel").PerformClick();

                IExternalDatabase nlis = ExternalDatabaseManager.Instance.CurrentDatabase;
                // Remembered credentials fill the wizard's fields again when it resumes.
                foreach (var p in new[] { "Username", "Password", "Email" })
                    Assert.True(nlis.Params.First(x => x.Name == p).ValidateInput(p == "Email" ? "a@b.com" : "user1"));
                // Stored so that the resumed wizard can fill these fields again.
                nlis.SaveRememberedValues();

                ITransaction bucket = nlis.Transactions.First(t => t.Name == "Tag Bucket");
                bucket.NewInstance();
                Assert.True(bucket.Params.First(p => p.Name == "PIC").ValidateInput("3ZAB1234"));
                // Loading with no tags still builds an instance, which is saved without being
                // sent; its Id marks the row to find in History.
                bucket.LoadData(new TagRead[0]);
                DatabaseManager.Instance.SaveTransaction(bucket.InstanceData);
                int id = bucket.InstanceData.Id;
                // Counted after the first save, so a resave that added a new row would show up as
                // one extra.
                int rows = DatabaseManager.Instance.GetTransactionList().Count;

                MainWindow.Click("History");
                ListView list = MainWindow.Find<ListView>(MainWindow.Page(), "listTransactions");
                list.Items.Cast<ListViewItem>().Single(i => ((Transaction)i.Tag).Id == id).Selected = true;
                Menu(list, "transaction_menu_resume");

                // The wizard is on its confirm step; saving for later again updates the same row.
                Assert.Same(wizard, MainWindow.Page());
                MainWindow.Find<CheckBox>(wizard, "chkSave").Checked = true;
                Assert.Equal(Resource_Labels.Save, next.Text);
                next.PerformClick();
                // Pumps messages for up to 100 waits of 50 ms, about 5 seconds, until the button
                // text changes to Finished.
                for (int i = 0; i < 100 && next.Text != Resource_Labels.ctrlNLIS_change_step_Finished; i++)
                {
                    System.Threading.Thread.Sleep(50);
                    Application.DoEvents();
                }
                Assert.Equal(Resource_Labels.ctrlNLIS_change_step_Finished, next.Text);
                Assert.Equal(rows, DatabaseManager.Instance.GetTransactionList().Count);
                // One Saved log entry on the same id shows that the resave wrote to the existing
                // transaction.
                Assert.Equal(1, DatabaseManager.Instance.GetTransaction(id).Log.Count(l => l.Message == Resource_Labels.Saved));
                next.PerformClick();

                MainWindow.Click("History");
                list = MainWindow.Find<ListView>(MainWindow.Page(), "listTransactions");
                list.Items.Cast<ListViewItem>().Single(i => ((Transaction)i.Tag).Id == id).Selected = true;
                // The delete goes through Answer; afterwards both the store and the list have one
                // row fewer.
                MainWindow.Answer(() => Menu(list, "transaction_menu_delete"));
                Assert.DoesNotContain(DatabaseManager.Instance.GetTransactionList(), t => t.Id == id);
                Assert.Equal(rows - 1, list.Items.Count);
            }
            finally
            {
                // The other tests of this window expect no registry (no lookup column).
                MainWindow.Click("Options");
                MainWindow.Find<ComboBox>(MainWindow.Page(), "cmbRegion").SelectedIndex = (int)Region_code.Global;
                Application.DoEvents();
            }
        }
    }
}
