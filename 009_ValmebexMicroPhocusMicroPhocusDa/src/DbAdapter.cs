using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Valmebex.Utilities;
using Valmebex.MicroPhocus.MicroPhocusDatabase.Properties;
using System.Configuration;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    /// <summary>
    /// All members are static and share DataPath, which must be set through SetDataPath or
    /// IsDatabaseUpdateRequired before any other call; with it null, Path.Combine throws
    /// ArgumentNullException.
    /// </summary>
    public class DbAdapter
    {
        #region Constants

        /// <summary>
        /// Log Tag
        /// </summary>
        private const string TAG = "Sqlite DB Adapter";

        /// <summary>
        /// the sqlite database file name
        /// </summary>
        private const string databaseName = "MicroPhocusDB.sl3";

        /// <summary>
        /// In which subfolder the filename is
        /// it is found at: Resources\MicroPhocusDB
        /// </summary>
        private const string RESOURCES_FOLDER = "Resources";

        /// <summary>
        /// column number where column names are stored in a datatable
        /// </summary>
        private const int COLNAME = 0;

        /// <summary>
        /// column number where column datatype names are stored in a datatable
        /// </summary>
        private const int COLTYPE = 24;

        #endregion //Constants

        #region Members

        /// <summary>
        /// The path where the database exists
        /// </summary>
        private static string DataPath;

        #endregion //Members

        /// <summary>
        /// Default Constructor
        /// </summary>
        public DbAdapter()
        {
        }


        /// <summary>
        /// Is there a database in the data folder?
        /// </summary>
        /// <returns>
        /// True if database is found
        /// False otherwise
        /// </returns>
        static bool DatabaseExists()
        {
            if (!File.Exists(Path.Combine(DataPath, databaseName)))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Opens up the new connection to a temp database file and returns the path.
        /// Create Database in a temp location from current MicroPhocusDB
        /// This does not change MicroPhocusDB - it is the basis of any updates applied further down the track
        /// </summary>
        /// <param name="deletePrevious">
        /// whether or not to delete the previous temporary database
        /// Default: False
        /// </param>
        /// <returns>
        /// a string containing the path of the new database
        /// </returns>
        static string GetTempDBPath(bool deletePrevious = false)
        {
            // The temp copy lives in DataPath\Resources and keeps databaseName, so the same
            // connection string format can point at either folder.
            string tempFolder = Path.Combine(DataPath, RESOURCES_FOLDER);
            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }

            // Without deletePrevious an existing temp file is reused as is; the update steps rely
            // on this to share the copy that IsDatabaseUpdateRequired made fresh.
            string temp = Path.Combine(tempFolder, databaseName);

            //deletes any possible previous temp Database
            if (deletePrevious && File.Exists(temp))
            {
                File.Delete(temp);
            }

            // if there is no temporary database then...
            if ( !File.Exists(temp) )
            {
                // Writes the bundled blank database; FileMode.Create in ByteArrayToFile overwrites
                // anything left at the path.
                Log.Message(TAG, String.Format("Create temp Sqlite MicroPhocusDB @ {0}", temp));

                //get the database from this
                byte[] aDB = Properties.Files.BlankDB;

                //save it to the resources folder
                if (!ByteArrayToFile(temp, aDB))
                {
                    // The failure is only logged and the path is still returned, so callers learn
                    // of it only when they open the file.
                    Log.Message(TAG, "Error occured saving Sqlite BlankDB to Resources\\MicroPhocusDB");
                }

            }
       
            return temp;
            
        }

        /// <summary>
        /// get the adapter specified by GetTempDBPath();
        /// </summary>
        /// <param name="deletePrevious">
        /// whether or not to delete the previous temporary database
        /// </param>
        /// <returns>
        /// The Primary Database Entity connected to the temporary database location - Not the actual database
        /// </returns>
        static MicroPhocusEntities GetTempDBAdapter(bool deletePrevious = false)
        {
            // Called only to make sure the temp file exists; its returned path is not needed.
            GetTempDBPath(deletePrevious);
            // Only the folder goes into the {0} placeholder of the configured connection string,
            // so the temp file must keep databaseName to be found.
            string tempDataPath = Path.Combine(DataPath, RESOURCES_FOLDER);
            return new MicroPhocusEntities(
                string.Format(ConfigurationManager.ConnectionStrings["MicroPhocusEntities"].ConnectionString, tempDataPath));
        }

        /// <summary>
        /// get the adapter connected to the database in the data path,
        /// creating a blank database there if none exists
        /// </summary>
        /// <returns>
        /// The Primary Database Entity connected to the actual database
        /// </returns>
        public static MicroPhocusEntities GetNewAdapter()
        {
            // The connection string named MicroPhocusEntities must exist in the application
            // configuration, or this line throws.
            string dataPath = String.Format(ConfigurationManager.ConnectionStrings["MicroPhocusEntities"].ConnectionString, DataPath);

            string filename = Path.Combine(DataPath, databaseName);
            // A missing database is replaced by the bundled blank one, so callers always get a
            // file to connect to.
            if ( !File.Exists(filename) )
            {
                Log.Message(TAG, String.Format("Sqlite MicroPhocusDB does not exist @ {0}", filename));
                
                //get the sqlite database from this
                byte[] aDB = Properties.Files.BlankDB;

                //save it to the data folder
                if (!ByteArrayToFile(filename, aDB))
                {
                    Log.Message(TAG, "Error occured saving Sqlite BlankDB to MicroPhocusDB");
                }
            }

            return new MicroPhocusEntities(dataPath);
        }

        /// <summary>
        /// Determines if a database update is required based on the Database Version
        /// Metadata table is checked against the AssemblyInfo.cs
        /// </summary>
        /// <returns>
        /// True if update is required 
        /// False otherwise
        /// </returns>
        public static bool IsDatabaseUpdateRequired(string path)
        {
            // Also sets DataPath, so this call doubles as initialisation.
            DataPath = path;
            // With no database yet there is nothing to upgrade; GetNewAdapter later creates a
            // blank one.
            if (DatabaseExists())
            {
                //get the database version, which is stored as metadata
                Version current = GetDatabaseVersion();
                // Stays 0.0 if the blank copy's version cannot be read. The temp adapter deletes
                // any earlier temp file, so the version comes from a fresh blank copy that the
                // update steps then reuse.
                Version v = new Version();

                //connect to a temp database
                using (MicroPhocusEntities temp = GetTempDBAdapter(true))
                {

                    //get the version of the new database
                    try
                    {
                        // First throws when there is no "version" row and Version throws on a bad
                        // format; both end in the catch.
                        v = new Version(temp.Metadatas.First(p => p.entry_name == "version").value);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(TAG, ex);
                    }
                }
                //if the database needs updating, do that
                if (current != v)
                {
                    // Any difference, higher or lower, runs the update. True from UpdateDatabase
                    // means the file swap succeeded; schema and copy errors make it return false.
                    if (UpdateDatabase())
                    {
                        // The live file now holds the blank copy's schema and version.
                        return false; //updated successfully, no update required
                    }

                    //the update was not successful,
                    // 1. check to see if they are different at all...
                    current = GetDatabaseVersion();
                    // Re-read from the live file; true is returned only while the versions still
                    // differ.
                    if (current != v)
                    {
                        //the user really requires an update
                        return true;
                    }
                    //the previous update failed, but apparently the database versions are the same, 
                    // contintue on with no update required.
                    return false;
                }
                // no Database update required
                return false;
            }
            // no Database update required
            return false;
        }

        /// <summary>
        /// get the database version as a Version class
        /// </summary>
        /// <returns>
        /// Version containint the version of the active database
        /// </returns>
        public static Version GetDatabaseVersion()
        {
            // GetNewAdapter writes a blank database if none exists, so a missing file does not
            // make this fail.
            using (MicroPhocusEntities em = GetNewAdapter())
	        {
                string strDBVersion = string.Empty;

                try
                {
                    strDBVersion = em.Metadatas.First(p => p.entry_name == "version").value;                 
                    return new Version(strDBVersion);
                }
                catch(Exception e)
                {
                    Log.Error(TAG, String.Format("Database version number has incorrect format: '{0}'.", strDBVersion));
                    Log.Error("exception", e);
                    // 0.0 stands for any failure, missing row or bad format alike, so two
                    // unreadable versions compare equal.
                    return new Version();
                } 
	        } 
        }

        /// <summary>
        /// converts a byte array to a single file
        /// </summary>
        /// <param name="fileName">filename of new file</param>
        /// <param name="byteArray">byte array filled with file to save</param>
        /// <returns>returns true if succeeded otherwise false</returns>
        public static bool ByteArrayToFile(string fileName, byte[] byteArray)
        {
            // Only DataPath is created here, not the folder of fileName; GetTempDBPath creates the
            // Resources folder before it writes there.
            try
            {
                //create the dir if it doesn't exist
                if (!Directory.Exists(DataPath))
                {
                    Directory.CreateDirectory(DataPath);
                }

                //save the file
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    // FileMode.Create truncates an existing file, so the whole file is replaced.
                    fs.Write(byteArray, 0, byteArray.Length);
                    fs.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Every exception is logged and turned into false; nothing is thrown to the
                // caller.
                Log.Message(
                    TAG,
                    String.Format("Exception caught saving bytes to file: {0}", ex.ToString()));
            }

            return false;


        }

        /// <summary>
        /// converts an integer array to a byte array
        /// </summary>
        /// <param name="intArray">the input array of integers</param>
        /// <returns>
        /// a byte array containing the integer data
        /// </returns>
        public static byte[] IntArrayToByteArray(int[] intArray)
        {
            // Four bytes per int in the machine's byte order; on little-endian x86, {1, 256}
            // becomes 01 00 00 00 00 01 00 00.
            byte[] vBytes = new byte[intArray.Length * 4];
            System.Buffer.BlockCopy(intArray, 0, vBytes, 0, vBytes.Length);

            return vBytes;
        }

        /// <summary>
        /// converts a byte array to an integer array
        /// </summary>
        /// <param name="byteArray">the byte array of integers</param>
        /// <returns>
        /// an integer array containing the byte data
        /// </returns>
        public static int[] ByteArrayToIntArray(byte[] byteArray)
        {
            // A null array throws, and so does a length that is not a multiple of 4, e.g. 10 bytes
            // copied into an int[2] that holds only 8.
            int[] bins = new int[byteArray.Length / 4];
            System.Buffer.BlockCopy(byteArray, 0, bins, 0, byteArray.Length);

            return bins;
        }

        /// <summary>
        /// sets the path where the database exists
        /// </summary>
        /// <param name="path">the database folder</param>
        public static void SetDataPath(string path)
        {
            DataPath = path;
        }

        /// <summary>
        /// Update the Database in the data folder
        /// </summary>
        /// <returns>
        /// returns true if the update was successful
        /// returns false if the update was unsuccessful
        /// </returns>
        private static bool UpdateDatabase()
        {
            //update the schema of the old database
            List<TableSchema> newTable = new List<TableSchema>();
            // Order matters: read the blank schema from the temp copy, add missing columns to the
            // live database, copy live rows into the temp copy, then swap the temp copy in. A
            // failure in any step before the swap is logged and stops the update.
            try
            {
                //get the schema of the new table - original sqlite database without data
                GetNewTableSchema(newTable);
                UpdateOldDatabaseSchema(newTable);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, "Failed to update database", ex);
                return false;
            }

            //copy over any table data that exists in the new database too
            if (!CopyDataOverDB(newTable))
            {
                return false;
            }

            //update MicroPhocusDB with new temporary database file
            return UpdateDatabaseFile();
        }

        /// <summary>
        /// updates the sqlite database with the temporary database contents
        /// </summary>
        /// <returns>
        /// true if successful
        /// false otherwise
        /// </returns>
        private static bool UpdateDatabaseFile()
        {
            // No delete here, so the temp file holding the copied rows is used; if it were
            // missing, a blank one would be written and then copied over the live database.
            string tempDBPath = GetTempDBPath();
            string currentDBPath = Path.Combine(DataPath, databaseName);

            try
            {
                // One fixed backup name, so each update overwrites the previous backup.
                string outputPath = Path.Combine(Path.Combine(DataPath, RESOURCES_FOLDER), "MicroPhocusDBBackup.sl3");

                try
                {
                    //copy MicroPhocusDB to this BACKUP file
                    if (File.Exists(currentDBPath) && File.Exists(tempDBPath))
                    {
                        // Runs only when both files exist; otherwise nothing is copied and the
                        // method still returns true.
                        Log.Message(TAG, "Creating backup");
                        // Backup is taken before the overwrite, so a failed overwrite leaves the
                        // old data in the backup.
                        File.Copy(currentDBPath, outputPath, true);

                        Log.Message(TAG, "Overriding database");
                        //copy the temporary database over the current one
                        File.Copy(tempDBPath, currentDBPath, true);

                        Log.Message(TAG, "Deleting temp database");
                        // Collecting first lets SQLite objects that were not yet disposed release
                        // the temp file before it is deleted.
                        GC.Collect();
                        //delete the temporary database
                        File.Delete(tempDBPath);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(TAG, "Failed to Copy/Delete Database", ex);
                    File.Delete(tempDBPath);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, "An Error Occured", ex);

                //Delete the temporary database
                File.Delete(tempDBPath);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Update the old SQLite database with any new columns in any of the tables in the new database
        /// </summary>
        /// <param name="newTable">
        /// the schemas for the new updated table
        /// </param>
        private static void UpdateOldDatabaseSchema(List<TableSchema> newTable)
        {
            // Reads the live database's columns for every table named in the blank schema.
            string filename = Path.Combine(DataPath, databaseName);
            List<TableSchema> curTable = new List<TableSchema>();

            using (SQLiteConnection db = new SQLiteConnection("data source=" + filename))
            {
                //open the database
                db.Open();

                //loop through all table in the new database                
                foreach (TableSchema item in newTable)
                {
                    //get schema info for all tables
                    try
                    {
                        // Table names come from sqlite_master of the bundled blank database and
                        // are concatenated into the SQL unquoted.
                        using (SQLiteCommand dbcmd = new SQLiteCommand("SELECT * FROM " + item.TableName + "", db))
                        {

                            using (SQLiteDataReader dr = dbcmd.ExecuteReader())
                            {
                                // The reader schema is available whether or not a row was read, so
                                // empty tables work too.
                                dr.Read();

                                TableSchema t1 = new TableSchema(item.TableName);

                                for (int x = 0; x < dr.FieldCount; x++)
                                {
                                    DataTable schemaTable = dr.GetSchemaTable();
                                    string columnName = schemaTable.Rows[x].ItemArray[COLNAME].ToString();
                                    string columnType = schemaTable.Rows[x].ItemArray[COLTYPE].ToString();

                                    t1.Add(columnName, columnType);
                                }
                                curTable.Add(t1);
                            }
                        }
                    }
                    catch (Exception exec)
                    {
                        Log.Error(string.Format("Old database does not contain table [{0}]", item.TableName), exec);
                        // A table missing from the live database gets an empty schema, so each of
                        // its columns counts as missing below.
                        curTable.Add(new TableSchema(item.TableName));
                    }
                }

                //if there is a missing element, add it
                foreach (TableSchema table in newTable)
                {
                    foreach (var newColumn in table.Fields)
                    {
                        // Looked up per column; each table appears once in curTable.
                        var columnDB = (from p in curTable
                                        where p.TableName == table.TableName
                                        select p).FirstOrDefault();

                        // Columns are matched by name only; a changed type on an existing column
                        // is not applied.
                        if (columnDB != null && !columnDB.Contains(newColumn.Key))
                        {
                            try
                            {
                                // SQLite rejects ADD COLUMN NOT NULL without a non-null default.
                                // DEFAULT 0 fills existing rows, and ON CONFLICT REPLACE turns
                                // later NULL inserts into 0, which matches the non-nullable
                                // Logger.logger_type.
                                if (newColumn.Key == "logger_type") // want it add into the 3rd place, so set default value
                                {
                                    using (SQLiteCommand cmd1 = new SQLiteCommand(String.Format("ALTER TABLE {0} ADD COLUMN {1} {2}  NOT NULL ON CONFLICT REPLACE DEFAULT (0)", table.TableName, newColumn.Key, newColumn.Value), db))
                                    {
                                        cmd1.ExecuteNonQuery();
                                        // Leaves the using block, disposing the command, and skips
                                        // the plain ALTER below.
                                        continue;
                                    }
                                }


                                using (SQLiteCommand cmd = new SQLiteCommand(String.Format("ALTER TABLE {0} ADD COLUMN {1} {2}", table.TableName, newColumn.Key, newColumn.Value), db))
                                {
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any ALTER failure is taken to mean a missing table.
                                Log.Error(String.Format("TableDoes Not Exists {0} attempting to create table...", table.TableName), ex);

                                //create the table
                                try
                                {
                                    // For a missing table the first ALTER fails, and this creates
                                    // the table with that one column; the table's later columns
                                    // then succeed through ALTER in this same loop. If the table
                                    // exists and ALTER failed for another reason, this fails and
                                    // is only logged.
                                    SQLiteCommand cmd = new SQLiteCommand("create table " + table.TableName + "(" + newColumn.Key + " " + newColumn.Value + ")", db);
                                    cmd.ExecuteNonQuery();
                                }
                                catch
                                {
                                    Log.Error(String.Format("Failed Creating Table [{2}] and adding column [{0} - {1}] ", newColumn.Key, newColumn.Value, table.TableName), ex);
                                }

                            }

                        }
                    }
                }

                //close the database
                db.Close();
            }
        }

        /// <summary>
        /// get the new database schema for all tables in the new updated temporary database
        /// </summary>
        /// <param name="newTable">
        /// The array of new tables and schema to populate the table schema info for
        /// </param>
        private static void GetNewTableSchema(List<TableSchema> newTable)
        {
            // Uses the temp copy without deleting it.
            string tempDBPath = GetTempDBPath();

            using (SQLiteConnection db = new SQLiteConnection("data source=" + tempDBPath))
            {
                //open a database connection
                db.Open();

                //get the name of all the tables found in the new database
                DataTable t = GetDataTable(db);
                // Table names arrive sorted by ORDER BY 1. The Remove after this loop assumes the
                // system table sorts last; a table whose name sorts after it would be dropped
                // instead. It throws when no table was found, and a null from GetDataTable throws
                // here.
                foreach (DataRow item in t.Rows)
                {
                    newTable.Add(new TableSchema(item.ItemArray[COLNAME].ToString()));
                }
                //remove the sqlite system tables - last 
                newTable.Remove(newTable.Last());

                //loop through all table in the new database                
                foreach (TableSchema item in newTable)
                {
                    //get schema info for all tables
                    try
                    {
                        using (SQLiteCommand dbcmd = new SQLiteCommand("SELECT * FROM " + item.TableName + "", db))
                        {

                            using (SQLiteDataReader dr = dbcmd.ExecuteReader())
                            {
                                dr.Read();

                                for (int x = 0; x < dr.FieldCount; x++)
                                {
                                    DataTable schemaTable = dr.GetSchemaTable();
                                    string columnName = schemaTable.Rows[x].ItemArray[COLNAME].ToString();
                                    string columnType = schemaTable.Rows[x].ItemArray[COLTYPE].ToString();

                                    item.Add(columnName, columnType);
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // A table whose columns cannot be read keeps no fields, so nothing is
                        // added for it and its row copy fails.
                        Log.Error(string.Format("New database does not contain table [{0}]", item.TableName), ex);
                    }
                }

                //close the db
                db.Close();
            }
        }

        /// <summary>
        /// gets the table names stored in the SQLite Database
        /// </summary>
        /// <returns>the table name and type of table</returns>
        private static DataTable GetDataTable(SQLiteConnection conn)
        {
            try
            {
                // Sorted so that the system table comes last for the removal in GetNewTableSchema.
                string sql = "SELECT name FROM sqlite_master WHERE type = 'table'" +
                    "ORDER BY 1";

                DataTable t = new DataTable();
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        using (SQLiteDataReader myReader = cmd.ExecuteReader())
                        {
                            t.Load(myReader);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(TAG, "Failed to get New DB Table Names", ex);
                }
                // A failed query returns an empty table, not null; null comes only from the outer
                // catch.
                return t;
            }
            catch (Exception ex)
            {
                Log.Error(TAG, "ERROR", ex);
                return null;
            }
        }

        /// <summary>
        /// attach the new table schema and the old table data together
        /// the old database table data will be used to populate the new database schema
        /// </summary>
        /// <param name="newTable">the new table name list to populate new fields for</param>
        private static bool CopyDataOverDB(List<TableSchema> newTable)
        {
            //connect to the new database
            using (SQLiteConnection con = new SQLiteConnection("data source=" + GetTempDBPath()))
            {
                con.Open();

                //attach the old database to the temporary database
                string currentDBPath = Path.Combine(DataPath, databaseName);

                // The path is passed as a parameter, so characters in it need no quoting in the
                // SQL.
                using (SQLiteCommand cmd = new SQLiteCommand("ATTACH @path AS CURDB", con))
                {
                    cmd.Parameters.AddWithValue("@path", currentDBPath);
                    cmd.ExecuteNonQuery();
                }

                //populate the new columns here
                string insertTableRows = "INSERT OR IGNORE INTO {0} SELECT {1} FROM CURDB.{0}";

                // Builds INSERT OR IGNORE INTO T SELECT a,b,c FROM CURDB.T for each table. With no
                // target column list, Fields must list the columns in the table's own order. Rows
                // whose key already exists in the blank copy are skipped, so the blank's row is
                // kept. Every listed column must exist in the live table, so the schema step has
                // to run first.
                foreach (TableSchema item in newTable)
                {
                    //this populates the database fields, which throws exception if database has incompatible or no table in backup
                    try
                    {
                        // A failing table stops the copy, so the update keeps the live database
                        // as it is.
                        using (SQLiteCommand cmd = new SQLiteCommand(String.Format(insertTableRows, item.TableName, item.ColumnNames), con))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        /* a table that cannot be copied stops the update so the live database is kept */
                        Log.Error(TAG, String.Format("Failed to copy table [{0}]", item.TableName), ex);
                        return false;
                    }

                }
            }
            // True only when every table was copied; a failing table returns false above.
            return true;
        }

    }
}
