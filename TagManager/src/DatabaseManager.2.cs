/*
 * Keeps a single NHibernate session factory over a SQLite file and uses it to store and query tag
 * groups, tag reads, transactions and settings. The factory is built once in the private
 * constructor, which first creates or updates the database schema. After that, each public method
 * opens its own short-lived session, plus a transaction when it writes, so returned entities are
 * detached once the call ends. The cascade convention at the bottom of the file is applied to
 * every mapping, so saving or deleting one entity also saves or deletes the entities it references
 * or holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using TagManager.Entities;
using NHibernate;
using FluentNHibernate.Mapping;
using NHibernate.Tool.hbm2ddl;
using NHibernate.Linq;
using FluentNHibernate.Automapping;
using NHibernate.Criterion;

namespace TagManager
{
    public sealed class DatabaseManager
    {
        /// <summary>
        /// Created when the type is initialised, so the database is opened and its schema prepared
        /// then. If that fails, the exception surfaces as a TypeInitializationException on first
        /// use.
        /// </summary>
        private static readonly DatabaseManager instance = new DatabaseManager();
        public static DatabaseManager Instance
        {
            get
            {
                return DatabaseManager.instance;
            }
        }
        private string db_file;
        private ISessionFactory session_factory = null;

        DatabaseManager()
        {
            // This is a relative path, resolved against the process's current working directory,
            // so the database location depends on where the program is started.
            db_file = @"Data\etm.db";

            // ExposeConfiguration runs BuildSchema before the factory is built, so the schema
            // exists before any session is opened. Entity mappings and the cascade conventions are
            // picked up by scanning the assembly.
            session_factory = Fluently.Configure()
                .Database(SQLiteConfiguration.Standard.UsingFile(db_file))
                .Mappings(m => m.FluentMappings.AddFromAssemblyOf<TagRead>()
                .Conventions.AddFromAssemblyOf<CascadeAllConvention>())
                .ExposeConfiguration(BuildSchema)
                .BuildSessionFactory();
        }

        /// <summary>
        /// The file check decides between two paths. If the file exists, SchemaUpdate alters it to
        /// match the mappings and both echoes and runs the script. If it does not exist,
        /// SchemaExport creates the full schema from scratch.
        /// </summary>
        private void BuildSchema(NHibernate.Cfg.Configuration config)
        {
            if (File.Exists(db_file))
            {
                var schemaUpdate = new SchemaUpdate(config);
                schemaUpdate.Execute(true,true);
            }
            else
            {
                // The folder is only created on this branch, because SQLite cannot create a
                // database file inside a missing directory.
                if (!System.IO.Directory.Exists("Data")) System.IO.Directory.CreateDirectory("Data");

                var schemaExport = new SchemaExport(config);
 
                // this NHibernate tool takes a configuration (with mapping info in)
                // and exports a database schema from it
                schemaExport.Create(true, true);
            }
        }

        /// <summary>
        /// Builds an automapping model over the entity assembly, limited by
        /// ETMAutomappingConfiguration, with the same cascade conventions added.
        /// </summary>
        private AutoPersistenceModel CreateAutomappings()
        {
            return AutoMap.AssemblyOf<TagRead>(new ETMAutomappingConfiguration())
                .Conventions.AddFromAssemblyOf<CascadeAllConvention>(); ;
        }

        /// <summary>
        /// Opens and immediately disposes a session as a connectivity check, and any exception
        /// becomes false. Errors from building the factory happen earlier, in the constructor, and
        /// are not caught here.
        /// </summary>
        public bool Initialise()
        {
            try
            {
                ISessionFactory sessionFactory = session_factory;
                using (var session = sessionFactory.OpenSession())
                {
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns groups newest first by SaveDate, capped at max_count, which defaults to
        /// unlimited. A NOT IN subquery drops every TagGroup whose Id matches a Transaction Id.
        /// Unlike GetTagGroupWithTags, this does not initialise Tags.
        /// </summary>
        public IList<TagGroup> ListTagGroups(int max_count=Int32.MaxValue)
        {
            using (var session = session_factory.OpenSession())
            {
                var transactionQuery = QueryOver.Of<Transaction>()
                .Select(x => x.Id);

                IList<TagGroup> list = session.QueryOver<TagGroup>()
                                    .WithSubquery.WhereProperty(x => x.Id)
                                        .NotIn(transactionQuery)
                                    .OrderBy(x => x.SaveDate).Desc
                                    .Take(max_count).List();
                return list;
            }
        }

        /// <summary>
        /// Get returns null for an unknown id, so the Tags access then throws. Initialize loads the
        /// collection while the session is still open, so the caller can read it after return.
        /// </summary>
        public TagGroup GetTagGroupWithTags(int id)
        {
            using (var session = session_factory.OpenSession())
            {
                TagGroup file = session.Get<TagGroup>(id);
                NHibernateUtil.Initialize(file.Tags);
                return file;
            }
        }

        /// <summary>
        /// TagCount is taken from the list at save time, so 3 tags give TagCount 3, and SaveDate is
        /// stamped now. The tags are attached to group.Tags so the cascade saves them with the
        /// group. If anything throws, the transaction is disposed without a commit and the
        /// exception propagates.
        /// </summary>
        public bool AddTagGroup(string name, string[] fields, IList<TagRead> tags, DateTime? created=null)
        {
            using (ISession session = session_factory.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                var group = new TagGroup() 
                { 
                    Name = name, 
                    FieldNames = fields, 
                    CreateDate = created,
                    SaveDate = DateTime.Now,
                    TagCount = tags.Count
                };

                foreach (TagRead tag in tags) group.Tags.Add(tag);

                session.SaveOrUpdate(group);
                transaction.Commit();
                return true;
            }

        }

        /// <summary>
        /// Refreshes SaveDate and recomputes TagCount from the current Tags before the save, so the
        /// stored count matches the collection. SaveOrUpdate inserts a new entity and updates an
        /// existing one.
        /// </summary>
        public bool AddTagGroup(TagGroup file)
        {
            using (ISession session = session_factory.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            { 
                    file.SaveDate = DateTime.Now;
                    file.TagCount = file.Tags.Count;
                    session.SaveOrUpdate(file);
                    transaction.Commit();

                    return true;
            }
        }

        /// <summary>
        /// Because of the cascade-all convention, the group's child entities are deleted along with
        /// it.
        /// </summary>
        public bool DeleteTagGroup(TagGroup group)
        {
            using (ISession session = session_factory.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                session.Delete(group);
                transaction.Commit();

                return true;
            }
        }

        /// <summary>
        /// Target type for AliasToBean, so its property names must match the column aliases in the
        /// SQL below.
        /// </summary>
        private struct RFIDFieldDataRecord
        {
            public long RFID { get; set; }
            public DateTime Timestamp { get; set; }
            public string FieldData { get; set; }
        }

        /// <summary>
        /// The SQL joins every read of this rfid to its field data, keeping the entry whose index
        /// matches the position of the named field in that group's FieldNames. The latest row is
        /// chosen in memory. For reads at 10:00 with "A" and 11:00 with "B", the result is "B". The
        /// method returns null when no rows match.
        /// </summary>
        public string LatestFieldValue(long rfid, string field)
        {
            using (var session = session_factory.OpenSession())
            {
                String sql = "SELECT r.RFID as RFID, r.Timestamp as Timestamp, " +
                            "d.FieldData as FieldData " +
                            "FROM TagRead as r left outer join FieldData as d " +
                            "on r.Id = d.TagRead_id " +
                            "inner join FieldNames as n " +
                            "on (n.FieldName = :FieldName) " +
                            "   and (n.TagGroup_id = r.TagGroup_id) " +
                            "   and (n.TagGroup_index = d.TagRead_index) " +
                            "WHERE r.RFID = :RFID";
                IList<RFIDFieldDataRecord> fieldvals = session.CreateSQLQuery(sql)
                    .AddScalar("RFID", NHibernateUtil.Int64)
                    .AddScalar("Timestamp", NHibernateUtil.DateTime)
                    .AddScalar("FieldData", NHibernateUtil.String)
                    .SetParameter("FieldName", field)
                    .SetParameter("RFID", rfid)
                    .SetResultTransformer(NHibernate.Transform.Transformers
                    .AliasToBean<RFIDFieldDataRecord>()).List<RFIDFieldDataRecord>();

                if (fieldvals.Count > 0)
                {
                    RFIDFieldDataRecord rec = fieldvals.OrderByDescending(x => x.Timestamp).First();
                    return rec.FieldData;
                }
                else
                    return null;

            }
        }

        /// <summary>
        /// The count runs in the database, and the result is true when at least one read has this
        /// RFID.
        /// </summary>
        public bool TagExists(Int64 rfid)
        {
            using (var session = session_factory.OpenSession())
                return session.Query<TagRead>().Where(x => x.RFID == rfid).Count() > 0;
        }

        /// <summary>
        /// Flattens the FieldNames of every group and removes duplicates. For example, groups [a,b]
        /// and [b,c] give a, b, c, in no guaranteed order.
        /// </summary>
        public IList<String> GetAllFieldNames()
        {
            using (var session = session_factory.OpenSession())
            {
                return (from t in session.Query<TagGroup>() from f in t.FieldNames select f).Distinct().ToList();
            }
        }

        /// <summary>
        /// Same ordering and limit as ListTagGroups, but without excluding any rows.
        /// </summary>
        public IList<Transaction> GetTransactionList(int max_count = Int32.MaxValue)
        {
            using (var session = session_factory.OpenSession())
            {
                IList<Transaction> list = session.QueryOver<Transaction>()
                                    .OrderBy(x => x.SaveDate).Desc
                                    .Take(max_count).List();
                return list;
            }
        }
        public Transaction GetTransaction(int id)
        {
            using (var session = session_factory.OpenSession())
            {
                // As in GetTagGroupWithTags, an unknown id leaves file null, and Tags is loaded
                // before the session closes.
                Transaction file = session.Get<Transaction>(id);
                NHibernateUtil.Initialize(file.Tags);
                return file;
            }
        }

        /// <summary>
        /// Follows the same stamping and counting steps as AddTagGroup(TagGroup), applied to a
        /// transaction.
        /// </summary>
        public bool SaveTransaction(Transaction t)
        {
            using (ISession session = session_factory.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                    t.SaveDate = DateTime.Now;
                    t.TagCount = t.Tags.Count;
                    session.SaveOrUpdate(t);
                    transaction.Commit();
                    return true;
            }
        }

        public bool DeleteTransaction(Transaction t)
        {
            using (ISession session = session_factory.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                    session.Delete(t);
                    transaction.Commit();
                    return true;
            }
        }

        /// <summary>
        /// Returns the first row matching both key and name. If none matches, it returns a new,
        /// unsaved Settings with UserValues null, which SaveParameterValues will insert.
        /// </summary>
        public Settings GetParameterValues(string key, string name)
        {
            using (var session = session_factory.OpenSession())
            {
                IList<Settings> list = session.QueryOver<Settings>()
                .Where(x => x.Key == key && x.Name == name)
                .List();

                if (list.Count > 0)
                {
                    return list[0];
                }

            }
            return new Settings() { Key = key, Name = name, UserValues=null };
        }

        /// <summary>
        /// SaveOrUpdate inserts an entity that has not been saved yet and updates one that has.
        /// </summary>
        public void SaveParameterValues(Settings pvals)
        {
            using (ISession session = session_factory.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                session.SaveOrUpdate(pvals);
                transaction.Commit();
            }
        }

        public void DeleteParameterValues(Settings pvals)
        {
            using (ISession session = session_factory.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                session.Delete(pvals);
                transaction.Commit();
            }
        }
    }

    /// <summary>
    /// Only types whose namespace is exactly TagManager.Entities are automapped, so types in
    /// sub-namespaces are excluded.
    /// </summary>
    class ETMAutomappingConfiguration : DefaultAutomappingConfiguration
    {
        public override bool ShouldMap(Type type)
        {
            return type.Namespace == "TagManager.Entities";
        }
    }

    /// <summary>
    /// Applies cascade-all to one-to-one, one-to-many and many-to-one mappings. Saves and deletes
    /// therefore spread both down into collections and up through references.
    /// </summary>
    class CascadeAllConvention : FluentNHibernate.Conventions.IReferenceConvention, FluentNHibernate.Conventions.IHasManyConvention, FluentNHibernate.Conventions.IHasOneConvention
    {
        public void Apply(FluentNHibernate.Conventions.Instances.IOneToOneInstance instance)
        {
            instance.Cascade.All();
        }

        public void Apply(FluentNHibernate.Conventions.Instances.IOneToManyCollectionInstance instance)
        {
            instance.Cascade.All();
        }

        public void Apply(FluentNHibernate.Conventions.Instances.IManyToOneInstance instance)
        {
            instance.Cascade.All();
        }
    }
}
