/*
 * Builds an Entity Framework ObjectContext over SQLite from a code-first model. The static
 * constructor registers the SQLite provider configuration, maps three entity classes with their
 * keys, compiles the model once and keeps only its metadata workspace. Each instance wraps that
 * shared workspace around a new SqliteConnection and exposes one ObjectSet per entity class, which
 * the data layer queries and adds to.
 */
using System.Configuration;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration.Conventions;
using Microsoft.Data.Sqlite;
using Stubs;

namespace CEntities
{
    public class CDBEntities : ObjectContext
    {
        private static readonly MetadataWorkspace workspace;

        static CDBEntities()
        {
            // The model is built below with the invariant name that this configuration registers,
            // so this must run first.
            DbConfiguration.SetConfiguration(new SqliteConfiguration());
            var builder = new DbModelBuilder();
            // Without this, tables would be looked up under pluralized class names, while the test
            // SQL uses L_LuckyNumConfig as the table name.
            builder.Conventions.Remove<PluralizingTableNameConvention>();
            builder.Entity<L_LuckyNumConfig>().HasKey(p => p.ConfigID);
            builder.Entity<v_L_LuckyNumConfig>().HasKey(p => p.ConfigID);
            // The key is composite because many rows share one ConfigID: a configuration 5 with
            // numbers 3 and 7 gives the keys (5,3) and (5,7).
            builder.Entity<v_L_LuckyNum>().HasKey(p => new { p.ConfigID, p.Number });
            // Passing the provider and the manifest token directly lets Build run without opening
            // a database.
            var model = builder.Build(new DbProviderInfo(SqliteConfiguration.InvariantName, "ISO8601")).Compile();
            // This context exists only to produce the MetadataWorkspace; every instance reuses
            // that workspace rather than rebuilding the model.
            workspace = model.CreateObjectContext<ObjectContext>(new SqliteConnection()).MetadataWorkspace;
        }

        /// <summary>
        /// If the config file has no "CDBEntities" entry, the indexer yields null and reading
        /// ConnectionString throws.
        /// </summary>
        public CDBEntities()
            : this(ConfigurationManager.ConnectionStrings["CDBEntities"].ConnectionString)
        {
        }

        /// <summary>
        /// The true argument makes the EntityConnection own the SqliteConnection, so disposing the
        /// context also disposes the SQLite connection.
        /// </summary>
        public CDBEntities(string connectionString)
            : base(new EntityConnection(workspace, new SqliteConnection(connectionString), true))
        {
            // The parameterless CreateObjectSet<T>() calls below look up entity sets in the
            // default container, so this name must be set before them.
            DefaultContainerName = "CodeFirstContainer";
            L_LuckyNumConfig = CreateObjectSet<L_LuckyNumConfig>();
            v_L_LuckyNumConfig = CreateObjectSet<v_L_LuckyNumConfig>();
            v_L_LuckyNum = CreateObjectSet<v_L_LuckyNum>();
        }

        public ObjectSet<L_LuckyNumConfig> L_LuckyNumConfig { get; }
        public ObjectSet<v_L_LuckyNumConfig> v_L_LuckyNumConfig { get; }
        public ObjectSet<v_L_LuckyNum> v_L_LuckyNum { get; }

        /// <summary>
        /// AddObject only marks the entity as Added; nothing reaches the database until SaveChanges
        /// runs.
        /// </summary>
        public void AddToL_LuckyNumConfig(L_LuckyNumConfig luckyNumConfig)
        {
            L_LuckyNumConfig.AddObject(luckyNumConfig);
        }
    }

    /// <summary>
    /// The only entity class with IsDel; the tests show that a soft delete sets it to 1 and hides
    /// the row from the configuration listings.
    /// </summary>
    public class L_LuckyNumConfig
    {
        public int ConfigID { get; set; }
        public int SubjectID { get; set; }
        public int ActionID { get; set; }
        public int BNumber { get; set; }
        public int ENumber { get; set; }
        public int StepSize { get; set; }
        public int Direction { get; set; }
        public int Mode { get; set; }
        public int IsDel { get; set; }
    }

    public class v_L_LuckyNumConfig
    {
        public int ConfigID { get; set; }
        public int SubjectID { get; set; }
        public int ActionID { get; set; }
        public int BNumber { get; set; }
        public int ENumber { get; set; }
        public int StepSize { get; set; }
        public int Direction { get; set; }
        public int Mode { get; set; }
    }

    /// <summary>
    /// One row per number of a configuration; the tests insert these rows into L_LuckyNum with raw
    /// SQL and read them back through this class.
    /// </summary>
    public class v_L_LuckyNum
    {
        public int ConfigID { get; set; }
        public int Number { get; set; }
    }
}
