/*
 * Starts the device flashing tool. It rebuilds the image filename from the command arguments,
 * writes a settings file for one serial port, records that file as the tool's recent file in its
 * INI file, and starts the tool without waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
namespace TagManager
{
    class SecondaryFunctions
    {

        /// <summary>
        /// Writes a FlashSimple settings file and starts FlashSimple.
        /// Expects the parameters:
        /// 0. FlashSimple.
        /// 1. COM port name.
        /// 2. Filename to program devices with (may contain spaces so will reassemble from here)
        /// </summary>
        public static void FlashSimpleLauncher(string[] cmd_args)
        {
            // Element 1, the port name, is required; element 0 is not read.
            if (cmd_args.Length < 2)
            {
                throw new Exception("No port name for FlashSimple launcher");
            }
            string comPortName = cmd_args[1];
            string flashFile = "";

            if (cmd_args.Length > 2)
            {
                
                flashFile = cmd_args[2];
                
                // Arguments that were split on spaces are joined back with single spaces, so COM3,
                // My and Image.mot give the file My Image.mot; runs of several spaces come back as
                // one.
                for (int i = 3; i < cmd_args.Length; i++)
                {
                    flashFile = flashFile + " " + cmd_args[i];
                }
            }


            // (1) create the FlashSimple settings file
            string settingsFilePath = System.IO.Path.GetTempFileName();
            // GetTempFileName creates an empty .tmp file; swapping the extension gives a matching
            // .sfp path, which File.CreateText then creates or overwrites.
            settingsFilePath = settingsFilePath.Remove(settingsFilePath.LastIndexOf('.')) + ".sfp";

            StreamWriter stw = File.CreateText(settingsFilePath);
            stw.WriteLine("[Settings]");
            stw.WriteLine("FLASHFile=" + flashFile);
            stw.WriteLine("DeviceName=H8S/2633F");
            stw.WriteLine("InterfaceName=Direct Connection");
            stw.WriteLine("PortName =" + comPortName);
            stw.WriteLine("BaudRate =38400");
            stw.WriteLine("ResetAfterProg =1");
            stw.WriteLine("UseCustomKernel =0");
            stw.WriteLine("CustomKernelLocation=");
            stw.WriteLine("KernelResidentOnDevice =0");
            stw.WriteLine("ProgramMode =0");

            stw.WriteLine("[Options]");
            stw.WriteLine("AppAlwaysOnTop =1");
            stw.WriteLine("CloseAfterFLASH =0");
            stw.WriteLine("");

            // Closing flushes the writer, so the file is complete before the tool is pointed at it
            // and started.
            stw.Close();

            // Write the path to the settings file in FlashSimple INI file
            NativeMethods.WritePrivateProfileString("RECENTFILE", "RecentFile", settingsFilePath, "FLASHSimple.INI");

            // (2) run the FLASHSimple program -  no commandline arguments, no wait for exit
            int lastError = Marshal.GetLastWin32Error();            
            string execPath = Application.ExecutablePath;
            // The tool is expected in a FlashSimple folder next to the running executable;
            // Process.Start returns at once, and the settings file stays on disk for the tool to
            // read.
            Process.Start(Path.Combine(Path.GetDirectoryName(execPath), "FlashSimple", "FLASHSimple.exe"));

        }
    }
}
