using FluentNHibernate.Mapping;
using TagManager.Entities;

namespace TagManager.Database {
public class TagReadMap : ClassMap<TagRead> {
    public TagReadMap() {

        Id(x => x.Id);
        // TagType is mapped, so it is kept when a read is saved and loaded again.
        Map(x => x.TagType);
        Map(x => x.RFID);
        Map(x => x.Timestamp);

        // Field values keep their order through TagRead_index and are deleted together with the
        // read.
        HasMany(x => x.FieldData)
            .Cascade.AllDeleteOrphan()
            .AsList(index => index.Column("TagRead_index"))
            .Element("FieldData");
    }
}
}
