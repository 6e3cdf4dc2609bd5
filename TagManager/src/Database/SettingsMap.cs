/*
 * Maps the Settings entity to the "Settings" table, storing UserValues as an ordered list of
 * strings whose rows are deleted along with their owner.
 */
using FluentNHibernate.Mapping;

using TagManager.Entities;
using TagManager.ExternalDB;
using FluentNHibernate;

namespace TagManager.Database {
public class SettingsMap : ClassMap<Settings> {
    public SettingsMap() {
        Table("Settings");

        Id(x => x.Id);
        Map(x => x.Key);
        Map(x => x.Name);

        HasMany(x => x.UserValues)
            .Cascade.AllDeleteOrphan()
            .AsList(index => index.Column("Settings_index"))
            .Element("SettingsValues");
    }
}
}
