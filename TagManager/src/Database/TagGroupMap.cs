/*
 * Maps TagGroup with its scalar columns, an ordered list of field-name strings and an ordered list
 * of TagRead rows; both collections cascade deletes to orphans.
 */
using FluentNHibernate.Mapping;

using TagManager.Entities;
using TagManager.ExternalDB;
using FluentNHibernate;

namespace TagManager.Database {
public class TagGroupMap : ClassMap<TagGroup> {
    public TagGroupMap()
    {
        Id(x => x.Id);
        Map(x => x.Name);
        Map(x => x.SaveDate);
        Map(x => x.CreateDate);
        Map(x => x.TagCount);

        HasMany(x => x.FieldNames)
            .Cascade.AllDeleteOrphan()
            .AsList(index => index.Column("TagGroup_index"))
            .Element("FieldName");

        HasMany(x => x.Tags)
            .AsList(index => index.Column("TagGroup_index"))
            .Cascade.AllDeleteOrphan();
    }
}
}
