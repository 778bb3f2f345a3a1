/*
 * Entity Framework context with one DbSet per table. DbAdapter creates it from the configured
 * MicroPhocusEntities connection string, with a data folder substituted into that string.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Common;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    public partial class MicroPhocusEntities : DbContext
    {
        public MicroPhocusEntities(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Passing true makes the context dispose the given connection when the context itself is
        /// disposed.
        /// </summary>
        public MicroPhocusEntities(DbConnection connection)
            : base(connection, true)
        {
        }

        /// <summary>
        /// Reads the connection string named MicroPhocusEntities from the application
        /// configuration.
        /// </summary>
        public MicroPhocusEntities()
            : base("name=MicroPhocusEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Refuses to build the model from the classes, so the connection string must supply
            // the model metadata.
            throw new UnintentionalCodeFirstException();
        }

        public DbSet<BatchDetail> BatchDetails { get; set; }
        public DbSet<Configuration> Configurations { get; set; }
        public DbSet<EpochConfiguration> EpochConfigurations { get; set; }
        public DbSet<Metadata> Metadatas { get; set; }
        public DbSet<ReportDetail> ReportDetails { get; set; }
        public DbSet<Histogram> Histograms { get; set; }
        public DbSet<Epoch> Epoches { get; set; }
        public DbSet<Logger> Loggers { get; set; }
        public DbSet<LatestLoggerData> LatestLoggerDatas { get; set; }
        public DbSet<DrivebyConfiguration> DrivebyConfigurations { get; set; }
        public DbSet<Pipe> Pipes { get; set; }
        public DbSet<Comment> Comments { get; set; }
        public DbSet<BroadcastConfiguration> BroadcastConfigurations { get; set; }
        public DbSet<DeploymentRecord> DeploymentRecords { get; set; }
    }
}
