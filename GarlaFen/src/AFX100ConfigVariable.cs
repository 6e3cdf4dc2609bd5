/*
 * Builds AFX-100 configuration variables from a fixed table keyed by device ID, which gives each
 * one's name, type, range and, for enumerations, its option labels. The constructor looks up the
 * ID and stores enumerated values as "index (label)". The copy constructor and CopyToGroup make a
 * duplicate that differs only in its display group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarlaFen
{
	public class AFX100ConfigVariable : ConfigVariable
	{
		/// <summary>
		/// One table row; the position of each label in options is the value sent to the device.
		/// </summary>
		protected struct VarInfo
		{
			public Int32 varId;
			public String name;
			public ConfigVariableType type;
			public Int64 min;
			public Int64 max;
			public string[] options;
		}

		protected string _location;

		#region ConfigVariable properties

		public string Location { get { return _location; } }
		#endregion


		/// <summary>
		/// Labels are indexed by position, so for Enumerate rows max equals the array length minus
		/// one.
		/// </summary>
		protected static readonly String[] languages = { "English", "Français", "Espanõl", "Português" };
		protected static readonly String[] keypad = { "Right-handed", "Left-handed" };
		protected static readonly String[] temperature_unit = { "°F", "°C" };
		protected static readonly String[] id_code_format = { "ISO 24631-6 with timestamp", "ISO 24631-6 without timestamp", "15 Digits" };

		protected static readonly List<VarInfo> AFX100_VAR_LIST = new List<VarInfo> {
			new VarInfo {varId = 0x04, name = "Buzzer"				, type = ConfigVariableType.Boolean		, min = 0L, max = 1L},
			new VarInfo {varId = 0xC8, name = "Vibrator"			, type = ConfigVariableType.Boolean		, min = 0L, max = 1L},
			new VarInfo {varId = 0xC9, name = "Keypad"				, type = ConfigVariableType.Enumerate	, min = 0L, max = 1L , options = keypad},
			new VarInfo {varId = 0xCA, name = "Language"			, type = ConfigVariableType.Enumerate	, min = 0L, max = 3L , options = languages},
			new VarInfo {varId = 0xCB, name = "Wireless Sync"		, type = ConfigVariableType.Boolean		, min = 0L, max = 1L},
			new VarInfo {varId = 0xCC, name = "ID Code Format"		, type = ConfigVariableType.Enumerate	, min = 0L, max = 2L , options = id_code_format},
			new VarInfo {varId = 0xCD, name = "Temperature Transmission", type = ConfigVariableType.Boolean	, min = 0L, max = 1L},
			new VarInfo {varId = 0xCE, name = "Temperature Unit"	, type = ConfigVariableType.Enumerate	, min = 0L, max = 1L , options = temperature_unit},
			 
		};

		public AFX100ConfigVariable(int var, string value)
		{
			// var must be one of the table IDs; otherwise FindIndex returns -1 and the list
			// indexer throws.
			int index = AFX100_VAR_LIST .FindIndex(n => n.varId == var);
			VarInfo varInfo = AFX100_VAR_LIST[index];

			this._id = var;
			this._location = String.Empty;
			this._group = String.Empty;
			this._type = varInfo.type;
			this._min = varInfo.min;
			this._max = varInfo.max;
			this._name = varInfo.name;
			this._value = this._oldvalue = value;

			if (_type == ConfigVariableType.Enumerate)
			{
				// AddOption only accepts options while _type is Enumerate, so _type must be set
				// before this point.
				_options = new Dictionary<int, string>();
				for (int i = 0; i < varInfo.options.Length; i++) AddOption(i, varInfo.options[i]);

				// A bare index from the device becomes "index (label)", and a value that already
				// has both parentheses is kept. For example, Keypad (0xC9) with value "1" becomes
				// "1 (Left-handed)". A non-numeric value, or an index with no option, throws here.
				if (!value.Contains("(") || !value.Contains(")"))
				{
					int val = Int32.Parse(value);
					this._value = this._oldvalue = value + " (" + _options[val] + ")";
				}
			}
		}

		/// <summary>
		///  Copy constructor
		/// </summary>
		/// <param name="src"></param>
		public AFX100ConfigVariable(AFX100ConfigVariable src)
		{
			_group = src._group;
			_id = src._id;
			_location = src._location;
			_max = src._max;
			_min = src._min;
			_name = src._name;
			_oldvalue = src._oldvalue;
			_options = src.Options;
			_type = src._type;
			_value = src._value;
		}

		/// <summary>
		/// Copies the variable into the given group
		/// </summary>
		/// <param name="src"></param>
		/// <param name="group"></param>
		/// <returns></returns>
		public static AFX100ConfigVariable CopyToGroup(AFX100ConfigVariable src, string group)
		{
			AFX100ConfigVariable var = new AFX100ConfigVariable(src);
			var._group = group;
			return var;
		}
		/// <summary>Add an option to:</summary>
		/// <param name="Index">Index variable</param>
		/// <param name="Option">Add the desired option</param>
		public void AddOption(int Index, string Option)
		{
			if (_type == ConfigVariableType.Enumerate)
			{
				// A repeated index is ignored, so the first label given for it is kept.
				if (!_options.ContainsKey(Index)) _options.Add(Index, Option);
			}
		}
	}
}
