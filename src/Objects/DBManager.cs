/*
 * Wraps a single SQLite connection to a database bundled in streaming assets. The constructor
 * first copies the bundled file to the AR resource path when it is missing there or its MD5
 * differs, then opens a connection to that copy. GetText runs a query on that connection and
 * returns one string. LazyInstance gives a shared instance built on first use, so for that
 * instance the copy and the open happen once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;
using ValroBex.Foundation;

namespace ValroBex.Objects
{
    public class DBManager
    {
        public static Lazy<DBManager> LazyInstance = new Lazy<DBManager>();
        private IDbConnection _databaseConnection;
        private IDbCommand _databaseCommand;
        private string _databasePath;
        private string _connectionPath;
        private string _dbDestination;
        private readonly string _databaseName = "ObjectDetails.db";

        public DBManager()
        {
            // CopyDatabaseToPersistentData overwrites this, so the connection uses the copied file
            // rather than this streaming-assets path.
            _databasePath = string.Format("{0}/{1}", Application.streamingAssetsPath, _databaseName);

            CopyDatabaseToPersistentData();
            
            _connectionPath = string.Format("URI=file:{0}", _databasePath);
            DebugHelper.Log($"Connection path {_connectionPath}");

            _databaseConnection = new SqliteConnection(_connectionPath);
            _databaseConnection.Open();
        }

        public string GetText(string sqlCommand)
        {
            return GetText(sqlCommand, null);
        }

        public string GetText(string sqlCommand, IDictionary<string, object> parameters)
        {
            // Reopens after CloseConnection so the shared instance can keep being used.
            if (_databaseConnection.State == ConnectionState.Closed)
            {
                _databaseConnection.Open();
            }

            if (_databaseConnection.State == ConnectionState.Open)
            {
                _databaseCommand = _databaseConnection.CreateCommand();
                _databaseCommand.CommandText = sqlCommand;
                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        var dbParameter = _databaseCommand.CreateParameter();
                        dbParameter.ParameterName = parameter.Key;
                        dbParameter.Value = parameter.Value;
                        _databaseCommand.Parameters.Add(dbParameter);
                    }
                }
                using IDataReader reader = _databaseCommand.ExecuteReader();
                string text = string.Empty;
                // Only the first column of the last row read is returned. With no rows the result
                // is the empty string.
                while (reader.Read())
                {
                    text = reader.GetString(0);
                }

                reader.Close();
                _databaseCommand.Dispose();
                return text;
            }

            return string.Empty;
        }

        public void CloseConnection()
        {
            if (_databaseConnection.State == ConnectionState.Open)
            {
                _databaseConnection.Close();
            }
        }

        private void CopyDatabaseToPersistentData()
        {
            string data_path = Path.Combine(Application.streamingAssetsPath, _databaseName);
            // WWW needs a URL, so a bare path gets a file scheme. Paths that already carry a
            // scheme are left as they are.
            if (!data_path.Contains("://"))
            {
                data_path = "file://" + data_path;
            }
            _databasePath =
                Path.Combine(AssetBundleHelper.GetARResourcePath(), _databaseName);
            WWW reader = new WWW(data_path);
            // Blocks the calling thread until the bundled bytes are loaded.
            while (!reader.isDone)
            {
            }

            // Writes the file when the copy is absent or its MD5 differs from the bundled bytes,
            // so an updated bundled database replaces the old copy.
            if (!File.Exists(_databasePath) || File.Exists(_databasePath) &&
                AssetBundleHelper.CalculateMD5(_databasePath) != AssetBundleHelper.CalculateMD5(reader.bytes))
            {
                if (!Directory.Exists(Path.GetDirectoryName(_databasePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_databasePath));
                }

                File.WriteAllBytes(_databasePath, reader.bytes);
            }
        }
    }
}
