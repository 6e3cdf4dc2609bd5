/*
 * Gives the shared firmware updater the GPR+ USB identifiers. Its static methods need no connected
 * reader: one opens the bootloader dialog and the other checks for a HIDClass device with those
 * identifiers.
 */
using System;
using HIDBootLoader;
using USB;

namespace GarlaFen
{
	public class ValbelioGprPlusSWUpdate : ValbelioSWUpdate
	{
		override public string FolderName { get { return "GprPlus"; } }
		const int m_vid = 0x25E5;
		const int m_pid = 0x0001;

		internal override uint VID { get { return m_vid; } }
		internal override uint PID { get { return m_pid; } }

		public ValbelioGprPlusSWUpdate(ValbelioGprPlus unit)
			: base(unit) { }

		public static Boolean ForceReprogram(String filename)
		{
			using (Form1 dlg = new Form1(m_vid, m_pid, true))
			{
				dlg.filename = filename;

				return dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK;
			}
		}

		public static Boolean ReadyToReprogram()
		{
			USBClass.DeviceProperties upProps = new USBClass.DeviceProperties();
			return USBClass.GetUSBDevice(m_vid, m_pid, ref upProps, false, "HIDClass");
		}
	}
}
