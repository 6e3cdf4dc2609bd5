/*
 * Gives the program one shared gateway to the local SQLite store through NHibernate. The private
 * constructor builds a single session factory and creates or updates the schema on the way. Every
 * public method then opens its own short-lived session, runs one query or one committed write, and
 * disposes the session. Because sessions close before methods return, lazy collections a caller
 * needs are loaded explicitly first. Two helper classes limit automapping to the entities
 * namespace and make every association cascade all operations.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using FluentNHibernate.Cfg.Db;
using FluentNHibernate.Cfg;
using FluentNHibernate.Automapping;
using TagManager.Entities;
using NHibernate.Tool.hbm2ddl; //SchemaUpdate;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Instances;
using NHibernate;
using NHibernate.Linq;
using NHibernate.Transform;
using NHibernate.Type;
using NHibernate.Criterion;

namespace TagManager
{
    // The key thing you need to get to create a singleton in net is to use static initialisation once and then have a private constructor. 
    // This gives a thread safe implementation but with lazy instantiation of the singleton instance. 
    public sealed class DatabaseManager
    {
        /// <summary>
        /// Set by the static field initialiser, so the constructor and its schema work run once per
        /// process, before any member is reached through Instance.
        /// </summary>
        static readonly DatabaseManager instance = new DatabaseManager();
        /// <summary>
        /// The path is relative, so the database is placed under the process working directory.
        /// </summary>
        private string db_file;
        /// <summary>
        /// Built once and shared by all methods; each method opens and disposes its own session
        /// from it.
        /// </summary>
        private ISessionFactory session_factory;

        public static DatabaseManager Instance
        {
            get
            {
                return instance;
            }
        }

        private DatabaseManager()
        {
            db_file = Path.Combine("Data", "etm.db");

            // ExposeConfiguration passes the finished configuration to BuildSchema before
            // BuildSessionFactory runs, so the schema is ready before any session can open.
            session_factory = Fluently.Configure()
                        .Database(SQLiteConfiguration.Standard.UsingFile(db_file))
                        .Mappings(m => m.FluentMappings
                            .AddFromAssemblyOf<TagRead>()
                            .Conventions.AddFromAssemblyOf<CascadeAllConvention>())
                            .ExposeConfiguration(BuildSchema)
                        .BuildSessionFactory();
        }

        /// <summary>
        /// When the file exists, SchemaUpdate adds missing tables and columns and keeps the stored
        /// data. Otherwise the Data folder is created first, because SQLite cannot create a file in
        /// a missing directory, and SchemaExport builds the full schema. Both calls also print the
        /// DDL script to the console.
        /// </summary>
        private void BuildSchema(NHibernate.Cfg.Configuration config) 
        {
            if (File.Exists(db_file))
            {
                var update = new SchemaUpdate(config);
                update.Execute(true, true);
            }
            else
            {
                if (!Directory.Exists("Data"))
                {
                    Directory.CreateDirectory("Data");
                }
                var export = new SchemaExport(config);
                export.Create(true, true); //script = true to print to console
            }              
        }

        /// <summary>
        /// Builds an automapping model limited to the types ETMAutomappingConfiguration accepts,
        /// with the same cascade conventions as the fluent mappings.
        /// </summary>
        private AutoPersistenceModel CreateAutomappings()
        {
            return AutoMap.AssemblyOf<TagRead>(new ETMAutomappingConfiguration())
                           .Conventions.AddFromAssemblyOf<CascadeAllConvention>();
        }
        
        

        /// <summary>
        /// Reports whether a session can be opened: any exception becomes false, and the session is
        /// closed again at once.
        /// </summary>
        public bool Initialise()
        {
            try
            {
                using (ISession session = session_factory.OpenSession())
                {
                    return true;
                }
            }
            catch
            {
                //Unable to access the database file. 
                return false;
            }
        }

        /// <summary>
        /// Returns saved tag groups, newest SaveDate first, cut to max_count rows; the default
        /// leaves the count effectively unlimited. The NOT IN subquery drops any group whose Id
        /// equals the Id of a Transaction record.
        /// </summary>
        public IList<TagGroup> ListTagGroups(int max_count = Int32.MaxValue)
        {
            using (ISession session = session_factory.OpenSession())
            {
                var tg = QueryOver.Of<Transaction>()
                        .Select(x => x.Id);

                IList<TagGroup> p = session.QueryOver<TagGroup>()
                    .WithSubquery
                    .WhereProperty(x => x.Id)
                    .NotIn(tg)
                    .OrderBy(x => x.SaveDate).Desc
                    .Take(max_count)
                    .List<TagGroup>();

                return p;
            }
        }

        public TagGroup GetTagGroupWithTags(int id)
        {
            using (ISession session = session_factory.OpenSession())
            {
                TagGroup t = session.Get<TagGroup>(id);
                // Forces the lazy Tags collection to load while the session is still open; without
                // it, reading Tags after return would fail. An unknown id makes Get return null,
                // and this line then throws.
                NHibernateUtil.Initialize(t.Tags);
                return t;
            }
        }

        public bool AddTagGroup(String name, string[] fields, IList<TagRead> tags, DateTime? created = null)
        {
            using (ISession session = session_factory.OpenSession())
            {
                using (ITransaction t = session.BeginTransaction())
                {
                    // Stamps SaveDate with the current time and TagCount from the list; the
                    // cascade convention saves the reads together with the group. The method
                    // returns true on commit, and failures surface as exceptions, never as false.
                    TagGroup file = new TagGroup() { Name = name, FieldNames = fields, CreateDate = created, SaveDate = DateTime.Now, TagCount = tags.Count };
                    file.Tags = new List<TagRead>();

                    foreach (TagRead tag in tags)
                    {
                        file.Tags.Add(tag);
                    }

                    session.SaveOrUpdate(file);
                    t.Commit();
                    return true;
                }
            }
        }

        public bool AddTagGroup(TagGroup file)
        {
            using (ISession session = session_factory.OpenSession())
            {
                using (ITransaction t = session.BeginTransaction())
                {
                    // SaveDate and TagCount are refreshed from the group's current Tags on every
                    // save, so the stored count matches the collection at save time.
                    file.SaveDate = DateTime.Now;
                    file.TagCount = file.Tags.Count;
                    session.SaveOrUpdate(file);
                    t.Commit();
                    return true;
                }
            }
        }

        public bool DeleteTagGroup(TagGroup group)
        {
            using (ISession session = session_factory.OpenSession())
            {
                using (ITransaction t = session.BeginTransaction())
                {
                    // Cascade-all on the group's associations carries the delete on to its tags.
                    session.Delete(group);
                    t.Commit();
                    return true;
                }
            }
        }

        public string LatestFieldValue(long rfid, String field)
        {
            using (ISession session = session_factory.OpenSession())
            {
                // Joins each read of the tag to its field data and to the FieldNames row for the
                // requested name in the same group, matching the name's position in the group to
                // the data's index, so each row holds that read's value for the named field. Only
                // reads with a FieldData row at that position produce a row.
                var query = session.CreateSQLQuery("SELECT r.RFID as RFID, r.Timestamp as Timestamp, d.FieldData as FieldData " +
                    "FROM TagRead as r left outer join FieldData as d on r.Id = d.TagRead_id " +
                    "inner join FieldNames as n on (n.FieldName = :FieldName) " +
                    "   and (n.TagGroup_id = r.TagGroup_id) " +
                    "   and (n.TagGroup_index = d.TagRead_index) " +
                    "WHERE r.RFID = :RFID")
                .AddScalar("RFID", NHibernateUtil.Int64)
                .AddScalar("Timestamp", NHibernateUtil.DateTime)
                .AddScalar("FieldData", NHibernateUtil.String)
                .SetParameter("FieldName", field)
                .SetParameter("RFID", rfid)
                .SetResultTransformer(Transformers.AliasToBean<RFIDFieldDataRecord>());

                var list = query.List<RFIDFieldDataRecord>();
                
                // The newest read by Timestamp is chosen in memory. Example: a read at 10:00 with
                // "450" and one at 12:00 with "470" return "470"; with no rows the method returns
                // null.
                if (list.Count > 0)
                {
                    var r = list.OrderByDescending(x => x.Timestamp).First();
                    return r.FieldData;

                }
                return null;
            }
        }

        public Boolean TagExists(long rfid)
        {
            using (ISession session = session_factory.OpenSession())
            {
                // True when at least one stored read carries this RFID.
                var tagCount = session.Query<TagRead>().Where(x => x.RFID == rfid).Count();
                return (tagCount > 0);
            }
        }

        public IList<String> GetAllFieldNames()
        {
            using (ISession session = session_factory.OpenSession())
            {
                // Distinct field names across all groups; the query does not fix the order of the
                // result.
                var names = session.Query<TagGroup>().SelectMany(x => x.FieldNames).Distinct().ToList();
                return names;
            }
        }

        /// <summary>
        /// Target type for AliasToBean in LatestFieldValue; property names must match the SQL
        /// column aliases exactly or the values are not filled.
        /// </summary>
        struct RFIDFieldDataRecord
        {
            public long RFID { get; set; }
            public DateTime Timestamp { get; set; }
            public string FieldData { get; set; }
        }

        public IList<Transaction> GetTransactionList(int max_count = Int32.MaxValue)
        {
            using (ISession s = session_factory.OpenSession())
            {
                // Newest SaveDate first, cut to max_count.
                return s.QueryOver<Transaction>().OrderBy(x => x.SaveDate).Desc.Take(max_count).List<Transaction>();
            }
        }

        public Transaction GetTransaction(int id)
        {
            using (ISession session = session_factory.OpenSession())
            {
                Transaction t = session.Get<Transaction>(id);
                // Same pattern as GetTagGroupWithTags: Tags is loaded before the session closes,
                // and an unknown id throws here.
                NHibernateUtil.Initialize(t.Tags);
                return t;
            }
        }

        public bool SaveTransaction(Transaction t)
        {
            using (ISession session = session_factory.OpenSession())
            {
                using (ITransaction tr = session.BeginTransaction())
                {
                    // SaveDate and TagCount are refreshed on every save, updates included.
                    t.SaveDate = DateTime.Now;
                    t.TagCount = t.Tags.Count;
                    session.SaveOrUpdate(t);
                    tr.Commit();
                    return true;
                }
            }
        }

        public bool DeleteTransaction(Transaction t)
        {
            using (ISession session = session_factory.OpenSession())
            {
                using (ITransaction tr = session.BeginTransaction())
                {
                    session.Delete(t);
                    tr.Commit();
                    return true;
                }
            }
        }

        /// <summary>
        /// Returns the first stored row for this key and name, or a new unsaved Settings whose
        /// UserValues is null. Callers read null as nothing stored, and saving that object later
        /// inserts it as a new row.
        /// </summary>
        public Settings GetParameterValues(string key, string name)
        {
            using (ISession s = session_factory.OpenSession())
            {
                IList<Settings> t = s.QueryOver<Settings>().Where(x=>x.Key == key && x.Name == name).List<Settings>();

                if (t.Count > 0)
                {
                    return t[0];
                }
            }
            return new Settings() { Key = key, Name = name, UserValues = null };
        }

        public void SaveParameterValues(Settings pvals)
        {
            using (ISession session = session_factory.OpenSession())
            {
                using (ITransaction tr = session.BeginTransaction())
                {
                    // SaveOrUpdate inserts a new record or updates one that was loaded in an
                    // earlier session.
                    session.SaveOrUpdate(pvals);
                    tr.Commit();
                }
            }
        }

        public void DeleteParameterValues(Settings pvals)
        {

            using (ISession session = session_factory.OpenSession())
            {
                using (ITransaction tr = session.BeginTransaction())
                {
                    session.Delete(pvals);
                    tr.Commit();
                }
            }
        }
    }

    class ETMAutomappingConfiguration : FluentNHibernate.Automapping.DefaultAutomappingConfiguration
    {
        public override bool ShouldMap(Type type)
        {
            // Only types whose namespace is exactly TagManager.Entities are automapped; nested
            // namespaces do not match.
            return type.Namespace == "TagManager.Entities";
        }
    }

    /// <summary>
    /// Sets cascade all on every one-to-one, one-to-many and many-to-one association, so saves and
    /// deletes travel along these links without separate calls.
    /// </summary>
    class CascadeAllConvention :
    IHasOneConvention,
    IHasManyConvention,
    IReferenceConvention
    {
        public void Apply(IOneToOneInstance instance)
        {
            instance.Cascade.All();
        }

        public void Apply(IOneToManyCollectionInstance instance)
        {
            instance.Cascade.All();
        }

        public void Apply(IManyToOneInstance instance)
        {
            instance.Cascade.All();
        }
    }
}
