/*
 * Checks what ConnectionViewModel shows from outside: the server and database it recalls for each
 * source type, when its Databases and Cubes lists are null, the status text it reports, and its
 * caption. UnreachableServer makes every connection attempt fail, so the error paths run without a
 * real server.
 */
using System;
using SQX.DataModel;
using SQX.ViewModel;
using Xunit;

namespace SQX.Tests
{
    public class ConnectionViewModelTests
    {
        /// <summary>
        /// A named pipe to a host that does not exist: refused at once where there is no network.
        /// </summary>
        public const string UnreachableServer = "np:nosuchserver";

        [Fact]
        public void ServerAndDatabaseAreRememberedPerSourceType()
        {
            // Unique values, so a match can come only from what the first SQL dialog kept, not
            // from an earlier run or from the OLAP side.
            string server = "server-" + Guid.NewGuid();
            string database = "db-" + Guid.NewGuid();
            var sql = new ConnectionViewModel(Service.SourceType.SourceSQL);
            sql.ServerName = server;
            sql.DatabaseName = database;

            var nextSql = new ConnectionViewModel(Service.SourceType.SourceSQL);
            var olap = new ConnectionViewModel(Service.SourceType.SourceOLAP);

            Assert.Equal(server, nextSql.ServerName);
            Assert.Equal(database, nextSql.DatabaseName);
            Assert.NotEqual(server, olap.ServerName);
            Assert.NotEqual(database, olap.DatabaseName);
        }

        [Fact]
        public void DatabasesIsNullWithoutAServerAndReportsAnUnreachableOne()
        {
            // An empty server name leaves Databases null and the status at its ready text; an
            // unreachable one also leaves it null, but the status turns into an error message.
            var dialog = new ConnectionViewModel(Service.SourceType.SourceSQL);
            dialog.ServerName = "";
            Assert.Null(dialog.Databases);
            Assert.Equal("Ready to connect", dialog.ConnectionStatus);

            dialog.ServerName = UnreachableServer;
            Assert.Null(dialog.Databases);
            Assert.StartsWith("Error: ", dialog.ConnectionStatus);
        }

        [Fact]
        public void CubesIsNullForSqlForAnEmptyDatabaseAndForAnUnreachableServer()
        {
            // A SQL source has no cubes even with a database set; an OLAP one has none while the
            // database is empty, and reports an error once a database is named on the unreachable
            // server.
            var sql = new ConnectionViewModel(Service.SourceType.SourceSQL);
            sql.ServerName = UnreachableServer;
            sql.DatabaseName = "master";
            Assert.Null(sql.Cubes);

            var olap = new ConnectionViewModel(Service.SourceType.SourceOLAP);
            olap.ServerName = UnreachableServer;
            olap.DatabaseName = "";
            Assert.Null(olap.Cubes);
            Assert.Equal("Ready to connect", olap.ConnectionStatus);

            olap.DatabaseName = "Sales";
            Assert.Null(olap.Cubes);
            Assert.StartsWith("Error: ", olap.ConnectionStatus);
        }

        [Fact]
        public void CaptionNamesTheSourceType()
        {
            Assert.Equal("Connecting to SQL Server", new ConnectionViewModel(Service.SourceType.SourceSQL).Caption);
            Assert.Equal("Connecting to Analysis Services", new ConnectionViewModel(Service.SourceType.SourceOLAP).Caption);
        }
    }
}
