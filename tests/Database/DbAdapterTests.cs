/*
 * Tests the database layer against a SQLite file in a fresh temporary data folder for each test.
 * It saves an entity graph through one adapter and reads it back through another. It also checks
 * the version row, the upgrade of an older file, the no-op on a current file, and pipe material
 * names. Execute writes straight to the file with plain SQLite commands, outside the adapter, to
 * set a bad version or build an old schema by hand. Dispose releases pooled connections and
 * finalizers before deleting the folder.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Xunit;

namespace MicroPhocus.Tests.Database
{
	/// <summary>
	/// DbAdapter on a real SQLite file in a temporary data folder, as the program opens it.
	/// </summary>
	public class DbAdapterTests : IDisposable
	{
		private readonly string m_Folder;

		public DbAdapterTests()
		{
			m_Folder = Path.Combine(Path.GetTempPath(), "mpdb-" + Guid.NewGuid().ToString("N"));
			// This is set before any database call, so every file lands in this folder.
			DbAdapter.SetDataPath(m_Folder);
		}

		public void Dispose()
		{
			SQLiteConnection.ClearAllPools();
			GC.Collect();
			GC.WaitForPendingFinalizers();
			if (Directory.Exists(m_Folder))
				Directory.Delete(m_Folder, true);
		}

		private string DbFile => Path.Combine(m_Folder, "MicroPhocusDB.sl3");

		private void Execute(string sql, params object[] values)
		{
			using (var con = new SQLiteConnection("data source=" + DbFile))
			{
				con.Open();
				using (var cmd = new SQLiteCommand(sql, con))
				{
					for (int i = 0; i < values.Length; i++)
						cmd.Parameters.AddWithValue("@p" + i, values[i]);
					cmd.ExecuteNonQuery();
				}
			}
		}

		[Fact]
		public void GetNewAdapter_CreatesTheDatabase_AndStoresEntitiesWithTheirRelations()
		{
			DateTime start = new DateTime(2024, 3, 1, 2, 0, 0);
			long firstEpochId;
			using (var db = DbAdapter.GetNewAdapter())
			{
				var config = new Configuration { guid = 7, name = "Night", duration = 900, max_seconds_histogram = 60 };
				config.EpochConfigurations.Add(new EpochConfiguration { start_time = start, Threshold = 8 });
				config.DrivebyConfiguration = new DrivebyConfiguration { start_time = start, end_time = start.AddHours(4), interval = 5, days = 127, enabled = true };
				config.BroadcastConfiguration = new BroadcastConfiguration { report_time = start, transmission_length = 7, host_phone = "0123" };
				var logger = new Logger { serial = 0x1A2B, phone = "555", latitude = 51.5f, Configuration = config };
				// Two epochs a day apart share the configuration. Their histograms hold bins i,
				// 256 and -1, which checks that values above a byte and below zero survive
				// storage.
				for (int i = 0; i < 2; i++)
				{
					var epoch = new Epoch { start_date_time = start.AddDays(i), Configuration = config, temperature = 12.5f, epoch_result_code = 3 };
					epoch.Histograms.Add(new Histogram { timestamp = start.AddDays(i), ListOfBins = new[] { i, 256, -1 } });
					logger.Epoches.Add(epoch);
				}
				logger.Comments.Add(new Comment { timestamp = start, comment_text = "near valve" });
				logger.DeploymentRecords.Add(new DeploymentRecord { timestamp = start, battery_voltage = 3.6f });
				logger.BatchDetails.Add(new BatchDetail { description = "Street" });
				logger.ReportDetails.Add(new ReportDetail { type = 1, end_date = start });
				db.Loggers.Add(logger);
				db.Pipes.Add(new Pipe { pipe_material = (byte)Pipe.PipeMaterials.PVC, length = 12.5f });
				db.LatestLoggerDatas.Add(new LatestLoggerData { logger_serial = 0x1A2B, latest_lcf = 40 });
				// SaveChanges writes the whole graph reached from the added logger and fills
				// generated ids, as the next assert checks.
				db.SaveChanges();
				firstEpochId = logger.Epoches.Min(e => e.id);
				Assert.True(firstEpochId > 0);
			}
			Assert.True(File.Exists(DbFile));

			// A second adapter reads from the file, not from the first adapter's memory.
			using (var db = DbAdapter.GetNewAdapter())
			{
				Logger logger = db.Loggers.Single();
				// Serial 0x1A2B shows as upper-case hex.
				Assert.Equal("1A2B", logger.SerialTitle);
				Assert.Equal(51.5f, logger.latitude);
				Assert.Equal("Night", logger.Configuration.name);
				Assert.Equal(8, logger.Configuration.EpochConfigurations.Single().Threshold);
				Assert.Equal(127, logger.Configuration.DrivebyConfiguration.days);
				Assert.Equal("0123", logger.Configuration.BroadcastConfiguration.host_phone);
				Epoch[] epochs = logger.Epoches.OrderBy(e => e.start_date_time).ToArray();
				Assert.Equal(2, epochs.Length);
				Assert.Equal(firstEpochId, epochs[0].id);
				Assert.Equal(start.AddDays(1), epochs[1].start_date_time);
				// The stored result code 3 reads back as LOG_EPOCH_RESULT_LOW_BAT.
				Assert.Equal(Epoch.ReportCode.LOG_EPOCH_RESULT_LOW_BAT, epochs[0].ReportCodeEnum);
				// Both epochs resolve to the one configuration instance loaded by this adapter.
				Assert.Same(logger.Configuration, epochs[1].Configuration);
				Assert.Equal(new[] { 1, 256, -1 }, epochs[1].Histograms.Single().ListOfBins);
				Assert.Equal("near valve", logger.Comments.Single().comment_text);
				Assert.Equal(3.6f, logger.DeploymentRecords.Single().battery_voltage);
				Assert.Same(logger, logger.DeploymentRecords.Single().Logger1);
				Assert.Same(logger, db.BatchDetails.Single(b => b.description == "Street").Loggers.Single());
				Assert.Same(logger, db.ReportDetails.Single().Loggers.Single());
				Assert.Equal(12.5f, db.Pipes.Single().length);
				// Looked up by key, with the logger serial given as a long.
				Assert.Equal(40, db.LatestLoggerDatas.Find(0x1A2BL).latest_lcf);
			}
		}

		[Fact]
		public void GetDatabaseVersion_ReadsTheVersionRow_AndGivesZeroForABadOne()
		{
			// A fresh data folder reports version 1.0.0.0.
			Assert.Equal(new Version(1, 0, 0, 0), DbAdapter.GetDatabaseVersion());

			Execute("UPDATE metadata SET value = @p0 WHERE entry_name = 'version'", "one");
			// A value that is not a version string gives new Version(), that is 0.0.
			Assert.Equal(new Version(), DbAdapter.GetDatabaseVersion());
		}

		[Fact]
		public void IsDatabaseUpdateRequired_UpgradesAnOlderFile_KeepingItsRows()
		{
			// The folder must exist before Execute, because SQLite creates the file but not its
			// folder.
			Directory.CreateDirectory(m_Folder);
			// Builds a version 0.9 file by hand, whose loggers table lacks later columns such as
			// logger_type.
			Execute("CREATE TABLE metadata (id INTEGER PRIMARY KEY AUTOINCREMENT, entry_name nvarchar, value nvarchar)");
			Execute("INSERT INTO metadata (entry_name, value) VALUES (@p0, @p1)", "version", "0.9");
			Execute("CREATE TABLE loggers (serial INTEGER PRIMARY KEY, phone nvarchar)");
			Execute("INSERT INTO loggers (serial, phone) VALUES (@p0, @p1)", 0x42, "555");

			// The call upgrades the file and still returns false.
			Assert.False(DbAdapter.IsDatabaseUpdateRequired(m_Folder));

			Assert.Equal(new Version(1, 0, 0, 0), DbAdapter.GetDatabaseVersion());
			using (var db = DbAdapter.GetNewAdapter())
			{
				Logger logger = db.Loggers.Single();
				Assert.Equal(0x42, logger.serial);
				Assert.Equal("555", logger.phone);
				// The kept row reads 0 in the added logger_type column.
				Assert.Equal(0, logger.logger_type);
			}
			string resources = Path.Combine(m_Folder, "Resources");
			// A backup copy is left in Resources, and no working copy remains there.
			Assert.True(File.Exists(Path.Combine(resources, "MicroPhocusDBBackup.sl3")));
			Assert.False(File.Exists(Path.Combine(resources, "MicroPhocusDB.sl3")));
		}

		[Fact]
		public void IsDatabaseUpdateRequired_LeavesACurrentFileAlone()
		{
			using (var db = DbAdapter.GetNewAdapter())
			{
				db.Loggers.Add(new Logger { serial = 5 });
				db.SaveChanges();
			}

			// A file already at the current version gets no backup, and its rows are unchanged.
			Assert.False(DbAdapter.IsDatabaseUpdateRequired(m_Folder));

			Assert.False(File.Exists(Path.Combine(m_Folder, "Resources", "MicroPhocusDBBackup.sl3")));
			using (var db = DbAdapter.GetNewAdapter())
				Assert.Equal(5, db.Loggers.Single().serial);
		}

		[Fact]
		public void Pipe_NamesMaterialsInTheOrderOfTheEnum()
		{
			// The list is indexed by enum value, so each name sits at its material's number.
			var materials = Pipe.GetMaterials();

			Assert.Equal(Enum.GetValues(typeof(Pipe.PipeMaterials)).Length, materials.Count);
			Assert.Equal("PVC", materials[(int)Pipe.PipeMaterials.PVC]);
			Assert.Equal(materials[(int)Pipe.PipeMaterials.SteelConcreteLined], new Pipe { pipe_material = (byte)Pipe.PipeMaterials.SteelConcreteLined }.GetMaterialName());
			// A pipe made with no material set gives a single space.
			Assert.Equal(" ", new Pipe().GetMaterialName());
		}
	}
}
