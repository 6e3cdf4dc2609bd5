using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using TagManager.Properties;

namespace TagManager
{
    /// <summary>
    /// Event arguments of DownloadComplete event.
    /// </summary>
    public class DownloadCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Gets a value indicating whether the download was successful.
        /// </summary>
        public bool Successful { get; private set; }
        /// <summary>
        /// Gets the download filename.
        /// </summary>
        public string Filename { get; private set; }
        /// <summary>
        /// Gets the error message.
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// Creates an instance of DownloadCompleteEventArgs.
        /// </summary>
        /// <param name="success">Indicate whether the download was successful.</param>
        /// <param name="filename">The download filename.</param>
        /// <param name="err">The error message.</param>
        public DownloadCompleteEventArgs(bool success, string filename, string err)
        {
            Successful = success;
            Filename = filename;
            Error = err;
        }
    }

    /// <summary>
    /// Automatic software updater.
    /// </summary>
    public class SoftwareUpdater
    {
        private string softwarename;
        private string download_uri;
        private string download_filename;
        private IComparer<string> version_compare;
        private string current_ver;

        /// <summary>
        /// Gets a value indicating whether the software should try to check for updates.
        /// </summary>
        /// <returns>True if the software should check for updates, false otherwise.</returns>
        public static bool TimeToCheck()
        {
            Update_freq checkatruntime = Settings.Default.Application_Update;
            if (checkatruntime == Update_freq.Update_Always) return true;
            if (checkatruntime == Update_freq.Update_Never) return false;

            DateTime now = DateTime.Now;
            DateTime lastcheck = Settings.Default.Updates_LastCheck;

            bool due;
            if (checkatruntime == Update_freq.Update_Weekly)
                due = now.Subtract(lastcheck).TotalDays >= 7;
            else
                // Monthly
                due = now.Subtract(lastcheck).TotalDays >= 30;
            // The date moves on only when a check is due, so launches in between keep the period running.
            if (due)
                Settings.Default.Updates_LastCheck = now;
            return due;
        }

        /// <summary>
        /// Download progress event.
        /// </summary>
        public event System.Net.DownloadProgressChangedEventHandler Progress;
        /// <summary>
        /// Download complete event.
        /// </summary>
        public event EventHandler<DownloadCompleteEventArgs> DownloadComplete;

        /// <summary>
        /// Instantiates a new automated software update.
        /// </summary>
        /// <param name="software_name">Name of the software that want to be updated.</param>
        /// <param name="current_version">Actual software version.</param>
        /// <param name="version_rank">Comparer used to compare versions.</param>
        public SoftwareUpdater(string software_name, string current_version, IComparer<string> version_rank)
        {
            this.softwarename = software_name;
            this.current_ver = current_version;
            this.version_compare = version_rank;
        }

        /// <summary>
        /// Tries to find an update online.
        /// </summary>
        /// <param name="update">Object that will contain the update information if found.</param>
        /// <returns>True if a newer version was found, false otherwise.</returns>
        public bool FindUpdate(out UpdateInformation update)
        {
            update = new UpdateInformation();

            string page;
            try
            {
                WebClient client = new WebClient();
                page = client.DownloadString(Settings.Default.Updates_Address + softwarename + "/versions.txt");

                StringReader page_read = new StringReader(page);
                if (page_read.ReadLine().Trim() != softwarename + "Update") return false;

                update.Version = page_read.ReadLine().Trim();
                update.FileUri = page_read.ReadLine().Trim();
                update.Message = page_read.ReadToEnd();

                return version_compare.Compare(update.Version, current_ver) > 0;
            }
            catch (Exception ex)
            {
                update.Message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Download the file that contains the update.
        /// </summary>
        /// <param name="uri">Address of the file to download.</param>
        public void StartDownload(string uri)
        {
            download_uri = uri;
            download_filename = Path.GetTempFileName();

            WebClient client = new WebClient();
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
            client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(client_DownloadFileCompleted);
            client.DownloadFileAsync(new Uri(uri), download_filename);
        }

        /// <summary>
        /// Helper class to store information about an update.
        /// </summary>
        public struct UpdateInformation
        {
            /// <summary>
            /// Gets or sets the version number of the update.
            /// </summary>
            public string Version { get; set; }
            /// <summary>
            /// Gets or sets the address of the file containing the update.
            /// </summary>
            public string FileUri { get; set; }
            /// <summary>
            /// Gets or sets a message that contains the description of the update.
            /// </summary>
            public string Message { get; set; }
        }

        private void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                string newname = download_filename.Substring(0, download_filename.LastIndexOf('.'));
                newname += download_uri.Substring(download_uri.LastIndexOf('.'));
                File.Move(download_filename, newname);
                DownloadComplete.Invoke(this, new DownloadCompleteEventArgs(true, newname, string.Empty));
                return;
            }
            DownloadComplete.Invoke(this, new DownloadCompleteEventArgs(false, download_filename, e.Error.Message));
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Progress.Invoke(this, e);
        }
    }
}
