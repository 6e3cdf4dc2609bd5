using System;
using System.Collections.Generic;
using System.Windows;
using HIDBootLoader;
using USB;

namespace GarlaFen
{
	/// <summary>
	/// This SWUpdate is bit different from normal firmware updates as it is bootloader based and the
	/// device needs to be kicked into bootloader mode by sending a command. Morover the two methods
	/// StartReprogram() and ForceReprogram() are both capable of starting reprogram because it is
	/// necessary to force reprogram if the device does not respond to bootloader command so it cannot
	/// enter bootloader on its own.
	/// </summary>
	public class ValbelioAFX100SWUpdate : IReaderReprogram
	{
		const int VID = 0x04D8;
		const int PID = 0xFBCA;

		public string Name { get { return "Firmware"; } }
		public string FolderName { get { return "AFX-100"; } }

		private ValbelioAFX100 reader = null;

		public ValbelioAFX100SWUpdate(ValbelioAFX100 unit)
		{
			reader = unit;
		}
		#region IReaderReprogram
		public string GetCurrentVersion() { return reader.SoftwareVersion; }
		public string GetCurrentBtVersion() { return reader.BluetoothVersion; }
		public IComparer<string> VersionComparer() { return new VersionStringCompare(0); }

		public bool StartReprogram(string filename)
		{
			// The serial link is released first, so the port is free while the device is in
			// bootloader mode.
			if (reader != null) reader.Disconnect(false);
			Form1 prog = new Form1(VID, PID,true);
			prog.filename = filename;
			return (prog.ShowDialog() == System.Windows.Forms.DialogResult.OK);
		}
		#endregion

		/// <summary>
		/// This path needs no connected reader, for a device that cannot be sent the bootloader
		/// command.
		/// </summary>
		public static Boolean ForceReprogram(String filename)
		{
			Form1 prog = new Form1(VID, PID,true);
			prog.filename = filename;

			return (prog.ShowDialog() == System.Windows.Forms.DialogResult.OK);
		}

		/// <summary>
		/// lookup if bootloader device is currently connected
		/// </summary>
		/// <returns>true when device found</returns>
		public static Boolean ReadyToReprogram()
		{
			USBClass.DeviceProperties upProps = new USBClass.DeviceProperties();
			return USBClass.GetUSBDevice(VID, PID, ref upProps, false, "HIDClass");
		}
	}
}
