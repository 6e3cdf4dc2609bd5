/*
 * Drives an RS430-family reader over its open connection: reading the cached "ri" info lines,
 * setting the clock and running two firmware update paths. Both update paths send a boot command,
 * pause, and close the connection so an external tool can open the port. They then run that tool,
 * wait for it to exit and delete the temporary files. The RF path reuses the port name of the
 * closed connection. The main-board path writes a Tcl script and searches WMI for the bootloader's
 * serial port, because the port can change after the reboot. Updateables picks which of the two
 * paths a connection type offers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using GarlaFen.Localization;
using HIDBootLoader;

namespace GarlaFen
{
    public class ValbelioRS420Plus : ValbelioRS4x0
    {
        #region Constructors
        #endregion

        #region Public Functions
        public bool ProgramRfFirmware(string artifact)
        {
            if (_connection == null)
            {
                return false;
            }

            // The port name is read before Close so the external tool can be pointed at the same
            // port.
            string com_port = _connection.Name;
            string baud = "9600";
            string timeout = "25000";

            // Create a temporary log file
            string log_file;

            try
            {
                log_file = Path.GetTempFileName();
            }
            catch
            {
                return false;
            }

            // The value of this send becomes the method's result when every later step succeeds.
            bool test = _connection.Send("boot rf -comm\r"); //No response expected here - rf board reboots into bootloader waiting for file transfer.

            Thread.Sleep(500);
            // A serial port can be open in only one process, so this connection must release it
            // before the tool below can use it.
            _connection.Close();

            Thread.Sleep(500);
            // Example: port COM5 and artifact C:\fw.bin give -com=COM5 -baud=9600 -timeout=25000
            // -log="<temp path>" -artifact="C:\fw.bin". The quotes keep paths with spaces together
            // as one argument.
            string arguments = string.Format("-com={0} -baud={1} -timeout={2} -log=\"{3}\" -artifact=\"{4}\"", com_port, baud, timeout, log_file, artifact);

            try
            {
                // Blocks the calling thread until the tool exits, so the whole transfer runs
                // inside this call.
                using (var process = Process.Start("ezbl_comm.exe",arguments))
                {
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        test = false;
                    }
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Failed to program RF board. Error:" + e);
                try { File.Delete(log_file); } catch { }
                return false;
            }

            // Remove the temporary log file
            try
            {
                File.Delete(log_file);
                // The firmware artifact is deleted too, so callers must pass a file they no longer
                // need.
                File.Delete(artifact);
            }
            catch
            {
                System.Console.WriteLine("Failed to remove RS430 RF tmp firmware and log file");
                return false;
            }
            
            return test;
        }
        public string RfModuleFirmwareVersion()
        {
            // The key is the text before the colon of an "ri" reply line, trimmed as
            // refresh_ri_values stores it.
            return cached_ri_value("RF version");
        }

        /// <summary>
        /// Returns the result of the boot send unless the batch tool cannot start. If no bootloader
        /// port appears, a message box is shown and false is returned.
        /// </summary>
        public bool ProgramFirmware(string firmwarePath)
        {
            var test = _connection.Send("boot\r");
            firmwarePath = firmwarePath.Replace("\\", "/"); // may not be needed, but it can't hurt

            Thread.Sleep(500);
            _connection.Close();
            
            
            // Update the script file
            // The script writes the firmware file to the target device
            var current_path = AppDomain.CurrentDomain.BaseDirectory;
            var script_path = current_path+"sam-ba\\program.tcl";
            var nl = Environment.NewLine;
            // Tcl treats [, ] and $ specially inside double quotes, so they are escaped. Example:
            // C:\fw[1].bin becomes C:/fw[1].bin after the slash replacement, then C:/fw\[1\].bin.
            var tcl_path = firmwarePath.Replace("[", "\\[").Replace("]", "\\]").Replace("$", "\\$");
            string script =
                "global target"+nl+
                "puts \"Beging flashing firmware...\""+nl+
                "send_file {Flash} \"" + tcl_path + "\" 0x02000 0"+nl+
                "puts \"Finished programming firmware!\" ";
            // The script file in the sam-ba folder is replaced on every call, so it always names
            // the firmware path of the latest request.
            File.WriteAllText(script_path, script);

            // Wait for reader to mount to find comm port.
            const Int32 retries = 10;
            const Int32 wait_time_each = 1 * 1000; //1s

            string serPort = null;
            // Up to ten polls one second apart, so the search gives up after about ten seconds.
            for (var i = 0; i < retries; ++i)
            {
                Thread.Sleep(wait_time_each);

                try
                {
                    using (var searcher =
                           new ManagementObjectSearcher("SELECT * FROM WIN32_SerialPort"))
                    {
                        SerialPort.GetPortNames();

                        var ports = searcher.Get().Cast<ManagementBaseObject>().ToList();
                        foreach (var port in ports)
                        {
                            // The more reliable way would have been via the VendorID but it is not available here.
                            var port_id = port["DeviceID"].ToString();
                            var device_descr = port["Caption"].ToString();
                            // The port is matched by caption text. DeviceID holds the port name,
                            // such as COM7, which is passed to the batch file.
                            if (device_descr.Contains("AT91 USB to Serial Converter"))
                            {
                                serPort = port_id;
                                // Setting i to retries ends the outer loop once break leaves the
                                // inner one.
                                i = retries; //should be enough checks
                                break;
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            if (serPort == null)
            {
                string errorMsg = "Bootloader serial port could not be found. Failed to update RS430 firmware.";
                string errorCaption = "Firmware update failed";
                MessageBox.Show(errorMsg, errorCaption);
                return false;
            }

            
            try
            {
                // The detected port name is the only argument handed to the batch file, and the
                // call blocks until the batch file exits.
                using (var process = Process.Start(current_path+"sam-ba\\program_firmware.bat",serPort))
                    process.WaitForExit();                
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to program RF board. Error:"+e);
                test = false;
            }
            try
            {
                // A failed delete is only logged and does not change the result.
                File.Delete(firmwarePath);
            }
            catch {
                Console.WriteLine("Failed to remove RS430 tmp firmware file");
            }

            return test;
        }
        #endregion

        #region Private Functions

        protected override string[] UnitIds() { return unit_ids; }

        #endregion

        #region Public Properties
        public override string ProtocolName { get { return "Valbelio RS430"; } }
        /// <summary>
        /// USB and serial connections get the RF-board updater, while Bluetooth and other
        /// connections get the main-board updater. Any other connection type gets an empty array,
        /// so no update is offered.
        /// </summary>
        public override IReaderReprogram[] Updateables()
        {
            // Is a writeable Valbelio USB var?
            if (_connection is ValbelioRS420PlusUSB || _connection is ReaderCom)
            {
                return new IReaderReprogram[] {new ValbelioRS430RfSwUpdate(this)};
            }

            if (_connection is ReaderBluetooth || _connection is ReaderOthers) 
            {
                return new IReaderReprogram[] { new ValbelioRS430SwUpdate(this) };
            }

            return new IReaderReprogram[] { };
        }

        #endregion

        #region Private Variables

        private readonly string[] unit_ids = { "UNITID(RS430)" };

        #endregion

        #region Private Functions and Properties

        //this "last" refernces the last refresh of the ri command - DateTime is more like "epoch"
        private DateTime last_ri_read = DateTime.MinValue;

        /// <summary>
        /// Cached values are kept while they are younger than expiry_seconds. The default of -1
        /// never exceeds the elapsed time, so the default always re-reads. Example: an expiry of 30
        /// with the last read 10 s ago returns true without sending anything.
        /// </summary>
        protected override bool refresh_ri_values(int expiry_seconds = -1, int quiet_time = 250)
        {
            if (expiry_seconds > (DateTime.Now - last_ri_read).TotalSeconds)
            {
                return true;
            }

            // The timestamp is reset before the command, so a failed read leaves the cache marked
            // stale and the next call queries again.
            last_ri_read = DateTime.MinValue;

            ri_values.Clear();

            if (!_connection.Command(">ri\r", 500, out var response, quiet_time))
            {
                return false; // external error
            }

            // Only lines with exactly one colon are kept. For example, "RF version: 1.2" stores
            // key "RF version" with value "1.2", while a line whose value holds a second colon is
            // dropped.
            foreach (var line in response.Split('\r'))
            {

                var split = line.Split(':');
                if (split.Length == 2)
                {
                    ri_values.Add(split[0].Trim(), split[1].Trim());
                }
            }

            last_ri_read = DateTime.Now;
            return true;
        }

        protected override string get_reader_info()
        {
            if (_connection == null)
            {
                return null;
            }


            send_task_message(Translations.Getting_reader_information);
            // Uses a 3000 ms quiet time instead of 250 and returns the raw reply text, or null
            // when the command fails.
            return _connection.Command(">ri\r", 500, out var info, 3000) ? info : null;
        }

        public override bool SetClock(DateTime dt)
        {
            // Two-digit year, month and day, then 24-hour time. For example, 14:05:09 becomes
            // "140509".
            string date = dt.ToString("yyMMdd");
            string time = dt.ToString("HHmmss");

            // The date is set before the time, and each must be answered with "OK". If the time
            // step fails, the date has already been changed when the method reports the error and
            // returns false.
            if (!_connection.Command("set_date " + date + "\r", 1000, out var result, 250) || !result.Contains("OK"))
            {
                connection_error();
                return false;
            }
            result = "";
            if (!_connection.Command("set_time " + time + "\r", 1000, out result, 250) || !result.Contains("OK"))
            {
                connection_error();
                return false;
            }

            return true;
        }

        
        #endregion  
    }
}
