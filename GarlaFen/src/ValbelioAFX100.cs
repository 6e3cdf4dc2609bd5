/*
 * Drives the AFX-100 reader over the legacy text protocol. The clock goes through single-letter
 * parameters. Configuration variables are read with "+vr" and written with "+vw", and read values
 * are kept in the vars cache so later lookups by ID skip the device. GetBasicVariables fills that
 * cache on first use and returns grouped copies, and firmware update is offered only over USB.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GarlaFen.Localization;

namespace GarlaFen
{
	public class ValbelioAFX100 : ValbelioLegacyProtocol, IReaderClock, IReaderConfig
	{
		#region ReaderProtocol properties
		public override string ProtocolName { get { return "Valbelio AFX-100"; } }

		protected override bool test_connection(ReaderConnection connection)
		{
			string reply;
			// The device counts as an AFX-100 only if the reply to "V" contains that name.
			if (!connection.Command("V\r", 500, out reply, 250)) return false;
			if (reply.Contains("Valbelio AFX-100")) return true;
			return false;
		}

		public override object CurrentFileID() { return null; }
		public override String DeviceID
		{
			get
			{
				string response;
				// A reply without a '-' yields null; otherwise its leading and trailing dashes are
				// trimmed off.
				if (!_connection.Command("+Serial\r", 500, out response, 250)) return null;
				if (response.Contains("-"))
				{
					return response.Trim('-');
				}
				return null;
			}
		}
		public override String DeviceName { get { return "Valbelio AFX-100"; } }
		#endregion 

		#region IReaderClock
		public Boolean GetClock(ref DateTime dt)
		{
			string d = GetParam("d");
			string t = GetParam("t");
			// GetParam also returns an empty string when its command fails, so no clock is read in
			// that case.
			if (t == String.Empty || d == String.Empty) return false;
			// The date has a two-digit year with "20" put in front of it, and the separators are
			// dropped. For time "12:34:56" the digits "123456" give 12, 34 and 56.
			d = d.Trim().Replace("/", "");
			if (d.Length < 6) return false;
			t = t.Replace(":", "");
			if (t.Length < 6) return false;
			dt = new DateTime(int.Parse("20" + d.Substring(0, 2)), int.Parse(d.Substring(2, 2)), int.Parse(d.Substring(4, 2)), int.Parse(t.Substring(0, 2)), int.Parse(t.Substring(2, 2)), int.Parse(t.Substring(4, 2)));
			return true;
		}

		public Boolean SetClock(DateTime dt)
		{
			string d = dt.ToString("yyMMdd");
			string t = dt.ToString("HHmmss");
			// SetParam returns the device's echo after "D-" or "T-". With separators removed it
			// must equal the digits sent, or the write counts as failed.
			if (SetParam("D", d).Replace("/", "") != d) { connection_error(); return false; }
			if (SetParam("T", t).Replace(":", "") != t) { connection_error(); return false; }
			return true;
		}

		#endregion


		#region IReaderConfig
		protected List<ConfigVariable> vars = new List<ConfigVariable>();
		protected Dictionary<String, String> group_names = null;

		/// <summary>
		/// Each ID must be in the AFX100ConfigVariable table, or its constructor throws during
		/// GetVariables.
		/// </summary>
		readonly List<int> basic_var_ids = new List<int>(new Int32[] { 0x04, 0xC8, 0xC9, 0xCA, 0xCC, 0xCD, 0xCE });
		readonly List<int> bluetooth_var_ids = new List<int>(new Int32[] { });

		public virtual IList<ConfigVariable> GetVariables()
		{
			// A fresh list empties the cache, so GetVariable below queries the device for every
			// ID.
			if (vars != null) { vars.Clear(); }
			vars = new System.Collections.Generic.List<ConfigVariable>();
			group_names = new Dictionary<string, string>();
			string val;
			foreach (int varId in basic_var_ids)
			{
				GetVariable(varId, out val);
			}
			return vars;
		}

		public IList<ConfigVariable> GetBasicVariables()
		{
			if (vars == null || vars.Count < 1) GetVariables();
			List<ConfigVariable> ret = new List<ConfigVariable>();
			foreach (AFX100ConfigVariable var in vars)
			{
				// Each entry is cast to AFX100ConfigVariable, so vars must hold only that type.
				// Copies are returned, so setting their group leaves the cached variables as they
				// were.
				if (basic_var_ids.Contains((int)var.ID)) ret.Add(AFX100ConfigVariable.CopyToGroup(var, Translations.AFX100_ReaderSettings));
				else if (bluetooth_var_ids.Contains((int)var.ID)) ret.Add(AFX100ConfigVariable.CopyToGroup(var, Translations.AFX100_BluetoothSettings));
			}
			return ret;
		}

		#region Variables
		public Boolean GetVariable(ConfigVariable var)
		{
			string reply;
			string request = "+vr " + var.ID.ToString() + "\r";
			try
			{
				if (_connection.Command(request, 2000, out reply, 250))
				{
					if (reply.Trim().StartsWith("OK"))
					{
						// Remove(0, 3) drops "OK" and the character after it, then trailing ')'
						// are trimmed; "OK 1" gives "1".
						var.Value = reply.Remove(0, 3).Trim(')');
						return true;
					}
				}
			}
			catch (Exception ex) { connection_error(); throw new Exception("GetVariable() response error " + ex.Message); }
			return false;
		}

		public Boolean GetVariable(int varId, out string value)
		{
			string reply;
			string request = "+vr " + varId.ToString() + "\r";

			ConfigVariable var;
			if (vars != null)
			{
				var = vars.Find(n => (int)n.ID == varId);
				if (var != null) { value = var.Value; return true; }
			}

			try
			{
				if (_connection.Command(request, 2000, out reply, 250))
				{
					reply = reply.Trim();
					if (reply.Trim().StartsWith("OK"))
					{
						// The constructor turns an enumerated index into "index (label)", which is
						// what value receives.
						AFX100ConfigVariable var2 = new AFX100ConfigVariable(varId, reply.Remove(0, 3).Trim(')'));
						value = var2.Value;
						vars.Add(var2);
						return true;
					}
				}
			}
			catch (Exception ex) { connection_error(); throw new Exception("GetVariable() response error " + ex.Message); }
			value = String.Empty;
			return false;
		}

		public Boolean SetVariable(ConfigVariable var)
		{
			string reply;
			string value = var.Value;
			if (var.Type == ConfigVariableType.Enumerate)
			{
				// For an enumeration only the first run of digits is sent, so "1 (Left-handed)" is
				// written as "1" and the request becomes "+vw 201 1\r".
				Regex reg = new Regex(@"([0-9]{1,})");
				Match m = reg.Match(var.Value);
				if (reg.IsMatch(var.Value)) value = m.Groups[0].Value;
			}
			string request = "+vw " + var.ID.ToString() + " " + value + "\r";

			int idValue = -1;
			if (vars != null && vars.Count > 0)
			{
				foreach (ConfigVariable v in vars)
				{
					if (v.ID.Equals(var.ID))
					{
						// If several cached entries share the ID, the last one's index is kept.
						idValue = vars.IndexOf(v);
					}
				}
			}
			try
			{
				if (_connection.Command(request, 2000, out reply, 500))
				{
					if (!reply.Trim().StartsWith("OK")) return false;
					// The cache is updated only after the device accepts the write.
					if (idValue != -1) vars[idValue].Value = var.Value;
					return true;
				}
			}
			catch (Exception ex) { connection_error(); throw new Exception("SetVariable() response error " + ex.Message); }
			return false;
		}


		public String GroupName(string group_id)
		{
			throw new NotImplementedException("groupName");
		}

		public String Serialise(ConfigVariable var)
		{
			return null;
		}

		public ConfigVariable Deserialise(string txt)
		{
			return null;
		}
		#endregion
		#region Configs
		public ConfigIdCodeFormat[] GetAvailableFormats()
		{
			ConfigIdCodeFormat[] CIF = { PredefinedConfigs._iso_time() };
			return CIF;
		}

		public bool ApplyFormat(ConfigIdCodeFormat id)
		{
			// Only the FactoryDefaults configuration sends "+Default", and it returns true without
			// checking the reply; any other format returns false.
			if (id == PredefinedConfigs.FactoryDefaults())
			{
				string reply;
				_connection.Command("+Default\r", 1500, out reply, 250);
				return true;
			}
			return false;
		}
		#endregion
		#endregion

		#region IReprogram
		public override IReaderReprogram[] Updateables()
		{
			if (_connection is ValbelioAFX100USB) { return new IReaderReprogram[] { new ValbelioAFX100SWUpdate(this) }; }
			return new IReaderReprogram[] { };
		}
		#endregion
		public void EnterBootloader()
		{
			// Sends the bootloader command without waiting for a reply.
			_connection.Send(">Boot\r");
		}
	}
}
