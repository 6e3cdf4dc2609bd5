/*
 * Holds one configuration variable's identifier, group, type, numeric bounds, name, current and
 * previous value, and optional enumerated options in protected fields that subclasses fill.
 * Outside code can only read these, except Name, Value and ConfigValue. By default Value and
 * ConfigValue read and write the same string.
 */
using System;
using System.Collections.Generic;

namespace GarlaFen
{
    public abstract class IConfigVariable
    {
        /// <summary>
        /// Typed as object, so any kind of key can identify the variable.
        /// </summary>
        protected object _id;
        protected string _group;
        protected ConfigVariableType _type;
        protected long _min;
        protected long _max;
        protected string _name;
        protected string _value;
        /// <summary>
        /// OldValue only reads this, so it stays null unless a subclass assigns it.
        /// </summary>
        protected string _oldvalue;

        /// <summary>
        /// Options hands out this same dictionary, so callers can change its entries.
        /// </summary>
        protected Dictionary<int, string> _options = null;

        /// <summary>
        /// Tests only the type, not whether _options holds entries.
        /// </summary>
        public bool IsEnumerate
        {
            get
            {
                return (_type == ConfigVariableType.Enumerate);
            }
        }

        public object ID
        {
            get
            {
                return (_id);
            }
        }

        public string Group
        {
            get
            {
                return (_group);
            }
        }

        public ConfigVariableType Type
        {
            get
            {
                return (_type);
            }
        }

        public long Min
        {
            get
            {
                return (_min);
            }
        }

        public long Max
        {
            get
            {
                return (_max);
            }
        }

        public string Name
        {
            get
            {
                return (_name);
            }
            set
            {
                _name = value;
            }
        }

        public string OldValue
        {
            get
            {
                return (_oldvalue);
            }
        }

        public string Value
        {
            get
            {
                return (_value);
            }
            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// Virtual, so a subclass can give it different behaviour from Value.
        /// </summary>
        public virtual string ConfigValue
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public Dictionary<int, string> Options
        {
            get
            {
                return (_options);
            }
        }
    }
}
