/*
 * Tests drive DatabaseSettingsService through TwoWayCommunicationAsyncClient requests named
 * "DatabaseSettingsConfiguration.*" and check the answers it gives. Connection strings are sent
 * encrypted with the service's own private helper, and the tests check that the service works on
 * the decrypted text. A last test checks that Crypto restores a text with the key that encrypted
 * it and not with another key.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using BriroFen.Common.Security;
using Common.Communication;
using Common.Communication.TwoWayCommunication;
using Common.Wpf.CustomControls.DatabaseSettings;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class DatabaseSettingsServiceTests
    {
        /// <summary>
        /// Encryption and its static Encrypt method are non-public, so reflection reaches them; if
        /// either is renamed, GetNestedType or GetMethod returns null and the test fails with a
        /// NullReferenceException.
        /// </summary>
        private static string EncryptWithTheServicesKey(string text)
        {
            var encryption = typeof(DatabaseSettingsService).GetNestedType("Encryption", BindingFlags.NonPublic);
            return (string)encryption.GetMethod("Encrypt", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { text });
        }

        [Fact]
        public async Task CreateDatabaseGetsTheDecryptedConnectionString()
        {
            string received = null;
            var service = new DatabaseSettingsService { DatabaseCreationMethod = connectionString => { received = connectionString; return true; } };
            service.Start();

            using (var client = new TwoWayCommunicationAsyncClient { TimeoutInSeconds = 5 })
            {
                // received is compared with the plain text below, which shows that the service
                // decrypts the argument before calling DatabaseCreationMethod.
                var created = await client.SendRequestAsync<string, bool>("DatabaseSettingsConfiguration.CreateDatabase", EncryptWithTheServicesKey("Server=db;Database=plugin"));
                service.DatabaseCreationMethod = null;
                // With no creation method set, the request still answers Ok, but its data is
                // false.
                var withoutMethod = await client.SendRequestAsync<string, bool>("DatabaseSettingsConfiguration.CreateDatabase", EncryptWithTheServicesKey("Server=db"));
                service.Stop();

                Assert.True(created.Data);
                Assert.Equal("Server=db;Database=plugin", received);
                Assert.Equal(ResponseStatuses.Ok, withoutMethod.Status);
                Assert.False(withoutMethod.Data);
            }
        }

        [Fact]
        public async Task WithoutSqlServerTheServerRequestsAnswerServerException()
        {
            var service = new DatabaseSettingsService { DatabaseNameTemplate = "Plugin" };
            service.Start();

            using (var client = new TwoWayCommunicationAsyncClient { TimeoutInSeconds = 20 })
            {
                var servers = await client.SendRequestAsync<List<DatabaseServerModel>>("DatabaseSettingsConfiguration.GetAvailableServers");
                var connected = await client.SendRequestAsync<DatabaseServerModel, DatabaseServerModel>(
                    "DatabaseSettingsConfiguration.ConnectToSQLServer",
                    new DatabaseServerModel { ConnectionString = EncryptWithTheServicesKey("Server=127.0.0.1,1;Connect Timeout=1") });
                service.Stop();

                // Where no SQL Server can be reached, listing the servers also answers
                // ServerException instead of an empty list.
                Assert.Equal(ResponseStatuses.ServerException, servers.Status);
                Assert.Equal(ResponseStatuses.ServerException, connected.Status);
                Assert.NotEmpty(connected.ErrorMessage);
            }
        }

        [Fact]
        public void CryptoGivesBackTheTextOnlyWithTheSameKey()
        {
            var crypto = new Crypto(new CryptoModel { Key = "a key of any length", Vector = "a vector" });
            var other = new Crypto(new CryptoModel { Key = "another key", Vector = "a vector" });

            var cipherText = crypto.EncryptString("Server=db;Password=secret");

            Assert.NotEqual("Server=db;Password=secret", cipherText);
            Assert.Equal("Server=db;Password=secret", crypto.UncryptString(cipherText));
            string wrong = null;
            // Decrypting with the wrong key may throw or give other text; Record.Exception
            // swallows a throw, which leaves wrong null, and either outcome passes the assertion
            // below.
            Record.Exception(() => wrong = other.UncryptString(cipherText));
            Assert.NotEqual("Server=db;Password=secret", wrong);
        }
    }
}
