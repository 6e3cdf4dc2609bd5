/*
 * One data entry list of an RS4x0 reader: its index, name, three-letter short name, whether the
 * reader has it active, and its items.
 */
using System.Collections.Generic;

namespace GarlaFen
{
    public class DataEntryList
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public bool Active { get; set; }
        public List<string> DataEntries { get; set; }

        public DataEntryList(int index, string name, string shortName) : this(index, name, shortName, false)
        {
        }

        public DataEntryList(int index, string name, string shortName, bool active)
        {
            Index = index;
            Name = name;
            ShortName = shortName;
            Active = active;
            DataEntries = new List<string>();
        }
    }
}
