/*
 * Opens a SQLite database file named UCloud.sqlite in the folder of this assembly and runs SQL
 * text over one open connection, creating the tables from an embedded script when the file has
 * none. SQLConnection keeps one current command and reader; each Execute call replaces them, so a
 * reader returned earlier stops being usable once another query runs. Dispose closes the
 * connection and releases the last pair, logging failures instead of throwing them.
 * SyncFolderCloud holds a config id, cloud id, path and cloud name as plain properties.
 */
using System;
using System.Reflection;
using System.IO;
using System.Data.SQLite;


namespace sqlLite
{
    internal sealed class SQLConnection : IDisposable
    {
        /// <summary>
        /// The {0} placeholder receives the assembly folder; pooling lets up to ten physical
        /// connections be reused.
        /// </summary>
        private static readonly string ConnectionString = "Data Source={0}\\UCloud.sqlite; Version=3;Pooling=True;Max Pool Size=10;";

        private readonly SQLiteConnection _SQLConnection;
        private SQLiteCommand _SQLCommand;
        private SQLiteDataReader _SQLReader;
        public SQLConnection()
        {
            var assemblyFolder = Path.GetDirectoryName(Assembly.GetAssembly(typeof(SQLConnection)).Location);
            _SQLConnection = new SQLiteConnection(string.Format(ConnectionString, assemblyFolder));
            // The connection must be open before CreateSchema, whose table count query runs on it.
            _SQLConnection.Open();
            CreateSchema();
        }

        /// <summary>
        /// A new database has no tables yet: it gets the schema that ships in this assembly.
        /// </summary>
        private void CreateSchema()
        {
            using (var tables = new SQLiteCommand("select count(*) from sqlite_master where type = 'table'", _SQLConnection))
            {
                // Any table counts as an existing schema: a count of 3 returns here, and only a
                // count of 0 runs the script.
                if (Convert.ToInt64(tables.ExecuteScalar()) > 0)
                    return;
            }
            using (var reader = new StreamReader(typeof(SQLConnection).Assembly.GetManifestResourceStream("sqlLite.Schema.sql")))
            {
                // The whole script is sent as one command text, so every statement in it runs
                // through this single call.
                ExecuteNonQuery(reader.ReadToEnd());
            }
        }
        public SQLiteDataReader ExecuteReader(string query)
        {
            // Each call releases the previous command and reader before it replaces them; Dispose
            // releases the last pair.
            if (_SQLReader != null) _SQLReader.Dispose();
            if (_SQLCommand != null) _SQLCommand.Dispose();
            _SQLCommand = new SQLiteCommand(query, _SQLConnection);
            // The returned reader is the one stored in _SQLReader, so the next Execute call or
            // Dispose closes it under the caller.
            _SQLReader = _SQLCommand.ExecuteReader();
            return _SQLReader;
        }

        public int ExecuteNonQuery(string query)
        {
            if (_SQLReader != null) _SQLReader.Dispose();
            if (_SQLCommand != null) _SQLCommand.Dispose();
            _SQLCommand = new SQLiteCommand(query, _SQLConnection);
            // The result is the row count that the provider reports for the statement.
            return _SQLCommand.ExecuteNonQuery();
        }

        public void Dispose()
        {
            if (_SQLConnection == null)
                return;
            // Each release step has its own try block, so one failure still lets the later steps
            // run.
            try
            {
                _SQLConnection.Close();
            }
            catch (Exception x)
            {
                JalbeNix.Common.log.Instance.Warning("SQL connection close: ", x.Message);
            }
            try
            {
                _SQLConnection.Dispose();
            }
            catch (Exception x)
            {
                JalbeNix.Common.log.Instance.Warning("SQL connection dispose: ", x.Message);
            }

            try
            {
                if (_SQLCommand != null)
                {
                    _SQLCommand.Dispose();
                }
            }
            catch (Exception x)
            {
                JalbeNix.Common.log.Instance.Warning("SQL command dispose: ", x.Message);
            }
            try
            {
                if (_SQLReader != null)
                {
                    _SQLReader.Dispose();
                }
            }
            catch (Exception x)
            {
                JalbeNix.Common.log.Instance.Warning("SQL reader dispose: ", x.Message);
            }
          
        }       
    }
    public class SyncFolderCloud {
        private int _configID;
        public int configID { get { return this._configID; } set { this._configID = value; } }
        private int _cloudID;
        private string _path;
        private string _cloudName;
        public int cloudID { get { return this._cloudID; } set { this._cloudID = value; } }
        
        public string path { get { return this._path; } set { this._path = value; } }
        public string cloudName { get { return this._cloudName; } set { this._cloudName = value; } }

        public SyncFolderCloud()
        {           
        }
       
    }
}
