/*
 * Checks the connection classes against the test project's configuration: each exposes its
 * expected connection string, the connections they hand out open on the named database, and
 * SerializationTools round-trips non-ASCII text through UTF-8.
 */
using System.Data.SqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Misadex.DataConn.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void ConfiguredConnectionComesFromTheCallersConfig()
        {
            Assert.Equal("server=127.0.0.1;database=Northwind;uid=appuser;pwd=test", Connection.DBConnectString);
            Assert.Equal("server=dbserver.example;database=YellowBase;Integrated Security=SSPI", Connection.YellowBaseConnStr);
            // The test calls Open itself, so DB must hand back a connection not yet opened, which
            // the caller owns and disposes.
            using (SqlConnection conn = Connection.DB)
            {
                conn.Open();
                Assert.Equal("Northwind", conn.Database);
            }
        }

        [Fact]
        public void FixedConnectionsOpenOnTheirDatabases()
        {
            Assert.Equal("server=dbserver.example;database=Northwind_bi;uid=biuser;pwd=test", BIConn.DBConnectString);
            Assert.Equal("server=dbserver.example;database=search;uid=searchuser;pwd=test", SearchConn.DBConnectString);
            using (SqlConnection bi = BIConn.DB)
            using (SqlConnection search = SearchConn.DB)
            {
                bi.Open();
                search.Open();
                Assert.Equal("Northwind_bi", bi.Database);
                Assert.Equal("search", search.Database);
            }
        }

        [Fact]
        public void SerializationRoundTripsNonAsciiText()
        {
            byte[] bytes = SerializationTools.StringToUTF8ByteArray("Blåbær – ß");
            // Ten characters make 15 bytes: six ASCII at one byte each, å, æ and ß at two, and the
            // dash at three, so any single-byte encoding would fail this count.
            Assert.Equal(15, bytes.Length);
            Assert.Equal("Blåbær – ß", SerializationTools.UTF8ByteArrayToString(bytes));
        }
    }
}
