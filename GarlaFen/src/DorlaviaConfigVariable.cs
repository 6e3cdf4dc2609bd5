/*
 * A configuration variable of the Dorlavia/Valbelio text-protocol readers, as listed by the
 * reader's "vl" command (see DorlaviaProtocolBasic). Copies get their own option table, so
 * translating a copy's options leaves the cached original as it is.
 */
using System.Collections.Generic;

namespace GarlaFen
{
    public class DorlaviaConfigVariable : ConfigVariable
    {
        public DorlaviaConfigVariable(int id, ConfigVariableType type, long min, long max, string group, string name, string value)
        {
            _id = id;
            _type = type;
            _min = min;
            _max = max;
            _group = group;
            _name = name;
            _value = _oldvalue = value;
            if (_type == ConfigVariableType.Enumerate) _options = new Dictionary<int, string>();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public DorlaviaConfigVariable(DorlaviaConfigVariable copy)
        {
            _id = copy._id;
            _type = copy._type;
            _min = copy._min;
            _max = copy._max;
            _group = copy._group;
            _name = copy._name;
            _value = copy._value;
            _oldvalue = copy._oldvalue;
            if (copy._options != null) _options = new Dictionary<int, string>(copy._options);
        }

        /// <summary>
        /// Copies the variable into the given group
        /// </summary>
        public static DorlaviaConfigVariable CopyToGroup(DorlaviaConfigVariable src, string group)
        {
            DorlaviaConfigVariable var = new DorlaviaConfigVariable(src);
            var._group = group;
            return var;
        }

        /// <summary>Add an option to an enumeration; a duplicate index keeps the first text.</summary>
        public void AddOption(int Index, string Option)
        {
            if (_type == ConfigVariableType.Enumerate)
            {
                if (!_options.ContainsKey(Index)) _options.Add(Index, Option);
            }
        }
    }
}
