/*
 * Adapts the shared Valbelio protocol to the GPR+ reader. Memory use is reported depending on
 * variable 306. GetBasicVariables turns the cached variables into translated copies sorted into
 * basic and advanced groups, and variables in neither ID list are left out.
 */
using System;
using System.Collections.Generic;
using GarlaFen.Localization;

namespace GarlaFen
{
	public class ValbelioGprPlus : ValbelioProtocol, IReaderClock, IReaderDeleteFile, IReaderBluetooth, IReaderLocalizable
	{
		#region ReaderProtocol properties

		public override string ProtocolName { get { return "Valbelio GPR+"; } }
		public override String MemoryLevel
		{
			get
			{
				string s;
				// Variable 306 comes from the vars cache when it is filled and from the device
				// otherwise; if it cannot be found, the level is empty.
				if (vars == null || vars.Count < 1) { if (!GetVariable(306, out s)) return String.Empty; } else
				{
					if (vars.Find(n => (int)n.ID == 306) != null) { s = vars.Find(n => (int)n.ID == 306).Value; } else return String.Empty;
				}
				// The "memory" command is used only when the value of 306 has no '1'. From an OK
				// reply, the text between the first '(' and the first ')' is returned, so "OK
				// (abc)" gives "abc".
				if (!s.Contains("1"))
				{
					String reply;
					if (!_connection.Command("memory\r", 500, out reply, 250)) { connection_error(); return String.Empty; }
					if (reply.Contains("OK")) { return reply.Substring(reply.IndexOf('(') + 1, reply.IndexOf(')') - reply.IndexOf('(') - 1); }
				}
				return String.Empty;
			}
		}
		#endregion

		#region IReader properties
		public override string[] Unit_Ids { get { return new string[] { "UNITID(GPR+)", "UNITID(UWSR+)" }; } }
		#endregion

		readonly List<int> basic_var_ids = new List<int>(new int[] { 1, 4, 303, 306, 338 });
		readonly List<int> advanced_var_ids = new List<int>(new int[] { 92, 313, 342, 331, 309, 335, 330 });

		#region IReaderConfig
		public override System.Collections.Generic.IList<ConfigVariable> GetBasicVariables()
		{
			if (vars == null || vars.Count < 1) GetVariables();
			List<ConfigVariable> ret = new List<ConfigVariable>();
			// Each entry is cast to DorlaviaConfigVariable, so the list must hold only that type.
			foreach (DorlaviaConfigVariable var in vars)
			{
				DorlaviaConfigVariable newvar = new DorlaviaConfigVariable(var);
				// The label is looked up by ID, and the name is kept when no translation exists.
				String lstr = TranslationsWrapper.GetLabel("GprPlus_Config" + newvar.ID);
				newvar.Name = lstr != null ? lstr : var.Name;

				if (var.IsEnumerate)
				{
					// This snapshot is taken before newvar.Options is cleared, so the loop keeps
					// the original entries even if both variables hold the same dictionary.
					Dictionary<int, String> tmpOptions = new Dictionary<int, string>(var.Options);

					newvar.Options.Clear();
					foreach (KeyValuePair<int, string> option in tmpOptions)
					{
						string l_option = TranslationsWrapper.GetLabel("GprPlus_Config" + newvar.ID + "_Option" + option.Key);
						if (l_option == null) l_option = option.Value;
						newvar.AddOption(option.Key, l_option);
						// A value equal to an option's raw text is rewritten as "key (label)" with
						// the translated label.
						if (newvar.Value.Equals(option.Value)) newvar.Value = option.Key + " (" + l_option + ")";
					}
				}

				if (basic_var_ids.Contains((int)var.ID)) ret.Add(DorlaviaConfigVariable.CopyToGroup(newvar, Translations.GprPlus_Group_Basic_Settings));
				else if (advanced_var_ids.Contains((int)var.ID)) ret.Add(DorlaviaConfigVariable.CopyToGroup(newvar, Translations.GprPlus_Group_Advanced_Settings));
			}
			return ret;
		}
		#endregion

		#region IReprogram
		public override IReaderReprogram[] Updateables()
		{
			if (_connection is ValbelioGprPlusUSB) { return new IReaderReprogram[] { new ValbelioGprPlusSWUpdate(this) }; }
			return new IReaderReprogram[] { };
		}
		#endregion
	}
}
