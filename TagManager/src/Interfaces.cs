/*
 * Supplies small value types shared across the UI: region codes paired with display labels, and
 * event arguments for reporting progress and success.
 */
using System;
using System.Windows.Forms;

namespace TagManager
{
    struct RegionName
    {
        public RegionName(Region_code a, string b)
        {
            Code = a;
            Name = b;
        }
        public Region_code Code;
        public string Name;

        /// <summary>
        /// Labels are fetched once, when the struct's static data is initialized, so a later
        /// language change does not update them.
        /// </summary>
        public static readonly RegionName[] Regions = new RegionName[]{
            new RegionName(Region_code.Global,	        LangManager.GetLabel("Update_Region_Global")),
            new RegionName(Region_code.Australia,	    LangManager.GetLabel("Update_Region_Australia")),
            new RegionName(Region_code.NewZealand,	    LangManager.GetLabel("Update_Region_NewZealand")),
            };
    }
    public class ProgressEventArgs : EventArgs
    {
        public int Total { get; private set; }
        public int Complete { get; private set; }
        /// <summary>
        /// Integer division rounds down: 1 complete of 3 total gives 33.
        /// </summary>
        public int Percentage { get { return 100 * Complete / Total; } }

        public ProgressEventArgs(int complete, int total)
        {
            Total = total;
            Complete = complete;
        }
    }
    public class ResultEventArgs : EventArgs
    {
        public bool Successful { get; private set; }
        public ResultEventArgs(bool success)
        {
            Successful = success;
        }
    }
}
