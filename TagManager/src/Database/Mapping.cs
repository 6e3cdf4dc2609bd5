/*
 * Maps the entities to tables with FluentNHibernate. Tag groups own their ordered field names and
 * tag reads, and each read owns its ordered field data. Transactions are stored as a subclass of
 * TagGroup with parameter values and a log, and settings own their list of values.
 */
using FluentNHibernate.Mapping;
using TagManager.Entities;

namespace TagManager.Database
{
	public class TagGroupMap : ClassMap<TagGroup>
	{
		public TagGroupMap()
		{
			this.Id(x => x.Id);
			this.Map(x => x.Name);
			this.Map(x => x.SaveDate);
			this.Map(x => x.CreateDate);
			this.Map(x => x.TagCount);

			// Ordered lists keep an index column so positions survive reloads, AllDeleteOrphan
			// deletes rows for elements dropped from a list, and these lists load eagerly.
			this.HasMany(x => x.FieldNames)
				.AsList(index => { index.Column("TagGroup_index"); })
				.Element("FieldName")
				.Cascade.AllDeleteOrphan()
				.Not.LazyLoad();

			this.HasMany(x => x.Tags)
				.AsList(index => { index.Column("TagGroup_index"); })
				.Cascade.AllDeleteOrphan();
		}
	}

	public class TagReadMap : ClassMap<TagRead>
	{
		public TagReadMap()
		{
			this.Id(x => x.Id);
			this.Map(x => x.TagType);
			this.Map(x => x.RFID);
			this.Map(x => x.Timestamp);

			this.HasMany(x => x.FieldData)
				.AsList(index => { index.Column("TagRead_index"); })
				.Element("FieldData")
				.Cascade.AllDeleteOrphan()
				.Not.LazyLoad();
		}
	}

	public class TransactionMap : SubclassMap<Transaction>
	{
		public TransactionMap()
		{
			this.Map(x => x.DatabaseName);
			this.Map(x => x.TransactionName);
			this.Map(x => x.SuccessCount);
			this.Map(x => x.Complete);

			// Parameter values go to their own table as name and value string pairs, loaded
			// together with the transaction.
			this.HasMany(x => x.ParamValues)
				.Table("TransactionParams")
				.AsMap<string>(index => { index.Column("ParamName").Type<string>(); }, element => { element.Column("ParamValue").Type<string>(); })
				.Not.LazyLoad();
			
			this.HasMany(x => x.Log)
				.AsList(index => { index.Column("Transaction_index"); })
				.Not.LazyLoad();
		}
	}

	public class TransactionLogMap : ClassMap<TransactionLog>
	{
		public TransactionLogMap()
		{
			this.Id(x => x.Id);
			this.Map(x => x.Timestamp);
			this.Map(x => x.Message);
		}
	}

	public class SettingsMap : ClassMap<Settings>
	{
		public SettingsMap()
		{
			this.Table("Settings");
			this.Id(x => x.Id);
			this.Map(x => x.Key);
			this.Map(x => x.Name);

			this.HasMany(x => x.UserValues)
				.AsList(index => { index.Column("Settings_index"); })
				.Element("SettingsValues")
				.Cascade.AllDeleteOrphan()
				.Not.LazyLoad();
		}
	}
}
