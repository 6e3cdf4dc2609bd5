/*
 * Starts the application: applies the saved UI language, handles the -flashsimple command line by
 * running a launcher and exiting, and otherwise upgrades settings once, installs any configured
 * proxy, warns about a second instance and runs the main form. Any exception that escapes the
 * form's message loop is shown in a message box together with its chain of inner exceptions.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using TagManager.Properties;
using System.Threading;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;

namespace TagManager
{
    static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Start(args);
        }

        public static void Start(string[] args)
        {
            string sCurrentLanguage = Settings.Default.Application_Lang_Short;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(sCurrentLanguage);
            // DefaultThreadCurrentUICulture also covers threads created later, which the
            // per-thread assignment above does not.
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(sCurrentLanguage);

            // The flashsimple mode needs at least one argument after the switch; it returns before
            // the settings upgrade, proxy setup and single-instance check.
            if (args.Length > 1)
            {
                if (args[0] == "-flashsimple")
                {
                    try
                    {
                        SecondaryFunctions.FlashSimpleLauncher(args);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }

                    return;
                }
            }

            // Upgrade copies user settings from the previously installed version; clearing the
            // flag and saving makes later launches skip this step.
            if (Settings.Default.UpgradeSettings == true)
            {
                Settings.Default.Upgrade();
                Settings.Default.UpgradeSettings = false;
                Settings.Default.Save();
            }

            //For proxies
            // https://stackoverflow.com/a/3163313/2071867
            LoadProxySettings();

            //For detect App openned or not
            bool createdNew;
            // createdNew is false when another process already owns this named mutex; choosing Yes
            // still opens another window.
            Mutex _mutex = new Mutex(true, "DorlaviaTagManager", out createdNew);
            if (!createdNew)
            {
                DialogResult _ans = MessageBox.Show(Resource_Labels.Program_Main_Tag_Manager_already_running_Msg, Resource_Labels.Tag_Manaager, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (_ans == DialogResult.No) return;
            }

            try
            {
                Application.Run(FrmMain.Instance);
            }
            catch (Exception e)
            {
                string sMessage = Resource_Labels.An_error_has_occured + ".\r\n\r\n" + e.Message + "\r\n\r\n" + e.Source + "\r\n\r\n" + e.StackTrace;
                // Appends the message of each nested inner exception, innermost last.
                while (e.InnerException != null)
                {
                    sMessage += "\r\n\r\n" + e.InnerException.Message;
                    e = e.InnerException;
                }

                MessageBox.Show(sMessage, Resource_Labels.Tag_Manager, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Keeps the mutex reachable until the form closes, so garbage collection cannot
            // release it while the app is still running.
            GC.KeepAlive(_mutex);
        }

        public static void LoadProxySettings()
        {
            // Only the host is taken from the address and the port comes from ProxyPort; an
            // unparsable or hostless address leaves the default proxy unchanged even when
            // ProxyEnable is set.
            if (!Uri.TryCreate(Settings.Default.ProxyAddress, UriKind.Absolute, out Uri address) || address.Host.Length == 0)
                return;

            if (Settings.Default.ProxyEnable)
            {
                WebProxy proxy = new WebProxy(address.Host, Settings.Default.ProxyPort);
                // The password is stored as Base64 DPAPI data bound to the current Windows user,
                // so only that user can decrypt it.
                byte[] encryptedText = Convert.FromBase64String(Settings.Default.ProxyPassword);
                byte[] decryptedText = System.Security.Cryptography.ProtectedData.Unprotect(encryptedText, null, DataProtectionScope.CurrentUser);
                proxy.Credentials = new NetworkCredential(Settings.Default.ProxyUsername, Encoding.UTF8.GetString(decryptedText));
                // Sets the process-wide default, so later WebRequest and WebClient calls go
                // through this proxy.
                WebRequest.DefaultWebProxy = proxy;
            }
        }
    }
}
