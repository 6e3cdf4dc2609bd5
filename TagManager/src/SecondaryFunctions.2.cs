/*
 * Starts the bundled flash programmer from command-line arguments. It writes a settings file
 * naming the serial port and firmware file, records that file's path in the programmer's INI file,
 * then launches the programmer from a subfolder beside this application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Allflex;
using TagManager.Settings;
using TagManager.Interfaces;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace TagManager
{
    class SecondaryFunctions
    {
        public static void FlashSimpleLauncher(string[] args)
        {
            if (args.Length < 2)
                throw new Exception("No port name for FlashSimple launcher");

            string port = args[1];
            string file = "";

            // Arguments from index 2 on are rejoined with single spaces, which rebuilds a firmware
            // path that the command line split at its spaces. With no such arguments, the file is
            // empty.
            if (args.Length > 2)
            {
                file = args[2];
                for (int i = 3; i < args.Length; i++)
                    file += " " + args[i];
            }

            string settings_file = Path.GetTempFileName();
            // Keeps the temporary name but swaps the extension, so tmp1A2.tmp becomes tmp1A2.sfp.
            settings_file = settings_file.Remove(settings_file.LastIndexOf('.')) + ".sfp";

            StreamWriter stw = File.CreateText(settings_file);
            stw.WriteLine("[Settings]");
            stw.WriteLine("FLASHFile=" + file);
            stw.WriteLine("DeviceName=H8S/2633F");
            stw.WriteLine("InterfaceName=Direct Connection");
            stw.WriteLine("PortName =" + port);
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
            stw.Close();

            bool ret = NativeMethods.WritePrivateProfileString("RECENTFILE", "RecentFile", settings_file, "FLASHSimple.INI");
            int error = Marshal.GetLastWin32Error();

            string flasher_path = System.Windows.Forms.Application.ExecutablePath;
            // Replaces the executable's own file name with the flasher's relative path under the
            // application folder.
            flasher_path = flasher_path.Remove(flasher_path.LastIndexOf('\\')) + @"\FlashSimple\FLASHSimple.exe";

            Process.Start(flasher_path);
        }
    }
}
