/*
 * Pairs each supported region code with its localized display name; Regions is filled once, when
 * the struct is first used, in the order Global, Australia, New Zealand.
 */
namespace TagManager
{
    struct RegionName
    {
        public Region_code Code;
        public string Name;

        public RegionName(Region_code c, string n) { Code = c; Name = n; }

        public static readonly RegionName[] Regions = {
            new RegionName(Region_code.Global, LangManager.GetLabel("Update_Region_Global")),
            new RegionName(Region_code.Australia,LangManager.GetLabel("Update_Region_Australia")),
            new RegionName(Region_code.NewZealand,LangManager.GetLabel("Update_Region_NewZealand"))
        };
    }
}
