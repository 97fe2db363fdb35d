/*
 * Answers database-settings requests that arrive over a TwoWayCommunicationServer. It can list SQL
 * Server instances visible on the network, list a server's user databases whose names contain
 * DatabaseNameTemplate, and create a database through a caller-supplied delegate. Connection
 * strings arrive encrypted and are decrypted by the nested Encryption class just before use. Start
 * registers the three handlers and Stop removes all listeners. DatabaseNameTemplate and
 * DatabaseCreationMethod are read on each request.
 */
using Common.Communication.TwoWayCommunication;
using BriroFen.Common.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Text;

namespace Common.Wpf.CustomControls.DatabaseSettings
{
    public class DatabaseSettingsService
    {
        private TwoWayCommunicationServer server;
        /// <summary>
        /// Excluded by exact, case-sensitive match, so only these lowercase names are filtered out.
        /// </summary>
        private readonly List<string> systemDatabases = new List<string>() { "master", "model", "msdb", "tempdb" };

        public DatabaseSettingsService()
        {
            server = new TwoWayCommunicationServer();
        }
        /// <summary>
        /// Passes a platform server id to the communication server; the parameterless constructor
        /// uses its default.
        /// </summary>
        public DatabaseSettingsService(VideoOS.Platform.ServerId serverId)
        {
            server = new TwoWayCommunicationServer(serverId);
        }

        public string DatabaseNameTemplate { get; set; }
        /// <summary>
        /// Receives the decrypted connection string and returns whether creation succeeded. When it
        /// is null, ConnectToSQLServer reports that creation is unavailable and CreateDatabase
        /// returns false.
        /// </summary>
        public Func<string, bool> DatabaseCreationMethod { get; set; }
        public void Start()
        {
            server.ListenForRequest<List<DatabaseServerModel>>(DatabaseSettingsConfiguration.GetAvailableServers, GetAvailableServers);
            server.ListenForRequest<DatabaseServerModel, DatabaseServerModel>(DatabaseSettingsConfiguration.ConnectToSQLServer, ConnectToSQLServer);
            server.ListenForRequest<string, bool>(DatabaseSettingsConfiguration.CreateDatabase, CreateDatabase);
        }
        public void Stop()
        {
            server.StopListeningAll();
        }
        /// <summary>
        /// Builds display names from the network enumeration: server SQL01 with instance EXPRESS
        /// becomes SQL01\EXPRESS, and a blank instance name leaves just SQL01.
        /// </summary>
        private List<DatabaseServerModel> GetAvailableServers(object arg)
        {
            List<DatabaseServerModel> availableServers = new List<DatabaseServerModel>();

            DataTable dataTable = SqlDataSourceEnumerator.Instance.GetDataSources();
            foreach (DataRow row in dataTable.Rows)
            {
                StringBuilder name = new StringBuilder(row[dataTable.Columns["ServerName"]].ToString());
                string instance = row[dataTable.Columns["InstanceName"]].ToString();
                if (!String.IsNullOrWhiteSpace(instance))
                {
                    name.Append(@"\" + instance);
                }
                availableServers.Add(new DatabaseServerModel() { Name = name.ToString() });
            }
            return availableServers;
        }

        /// <summary>
        /// Resets the model's list and flag first, so if opening the connection throws, the
        /// exception leaves with IsConnected still false. The schema is read and the connection
        /// closed, then each row's first column, the database name, is checked against the system
        /// list and the template. IsConnected and CanCreateNewDatabase are set only after all that
        /// succeeds.
        /// </summary>
        private DatabaseServerModel ConnectToSQLServer(DatabaseServerModel model)
        {
            model.AvailableDatabases = new List<string>();
            model.IsConnected = false;
            using (SqlConnection connection = new SqlConnection(Encryption.Decrypt(model.ConnectionString)))
            {
                connection.Open();

                DataTable dataTable = connection.GetSchema("Databases");

                connection.Close();
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    string databaseName = dataRow[0].ToString();
                    if (!systemDatabases.Contains(databaseName) && ShouldDatabaseBeIncluded(databaseName))
                    {
                        model.AvailableDatabases.Add(databaseName);
                    }
                }
            }
            model.IsConnected = true;
            model.CanCreateNewDatabase = DatabaseCreationMethod != null;
            return model;
        }

        private bool CreateDatabase(string connectionString)
        {
            // Returns false without decrypting when no creation delegate is set.
            return DatabaseCreationMethod != null && DatabaseCreationMethod.Invoke(Encryption.Decrypt(connectionString));
        }

        private bool ShouldDatabaseBeIncluded(string databaseName)
        {
            // Plain case-sensitive substring test: template Sales keeps Sales2 and OldSales. A
            // null template throws ArgumentNullException, and an empty one keeps every database.
            return databaseName.Contains(DatabaseNameTemplate);
        }

        /// <summary>
        /// Encrypt and Decrypt each build a Crypto from the same key and vector.
        /// </summary>
        private sealed class Encryption
        {
            private static readonly string CryptoKey = "<crypto-key-placeholder>";
            private static readonly string CryptoVector = "<crypto-vector-placeholder>";

            internal static string Encrypt(string plainTextString)
            {
                Crypto crypto = new Crypto(new CryptoModel()
                {
                    Key = CryptoKey,
                    Vector= CryptoVector
                });
                return crypto.EncryptString(plainTextString);
            }

            internal static string Decrypt(string cipherText)
            {
                Crypto crypto = new Crypto(new CryptoModel()
                {
                    Key = CryptoKey,
                    Vector = CryptoVector
                });
                return crypto.UncryptString(cipherText);
            }
        }
    }
}
