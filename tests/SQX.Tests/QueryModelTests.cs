/*
 * Checks SQLViewModel's loading and its query list, SqlQuery's failure path, and the code that
 * tree nodes carry.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using SQX.DataModel;
using SQX.ViewModel;
using Xunit;

namespace SQX.Tests
{
    public class QueryModelTests
    {
        [Fact]
        public async Task SqlModelOnAnUnreachableServerKeepsTheMessageAndNoQuery()
        {
            // Loading against a server that can't be reached leaves a message, no active query,
            // and empty query and server lists.
            var model = new SQLViewModel(ConnectionViewModelTests.UnreachableServer, "master");

            await model.InitializeModelAsync();

            Assert.NotEqual("", model.ExceptionMessage);
            Assert.Null(model.ActiveQuery);
            Assert.Empty(model.QueryCollection);
            Assert.Empty(model.Servers);
        }

        [Fact]
        public void AddQueryAddsAQueryOfTheSourceTypeAndMakesItActive()
        {
            var model = new SQLViewModel(ConnectionViewModelTests.UnreachableServer, "master");

            // The source type passed, not the model's own, picks the query class; each added query
            // goes to the end of the list and becomes active, with its own header starting "Query
            // ".
            model.AddQuery("select 1", Service.SourceType.SourceSQL, null);
            var sql = Assert.IsType<SqlQuery>(model.ActiveQuery);
            model.AddQuery("select {} on 0 from [Sales]", Service.SourceType.SourceOLAP, null);
            var mdx = Assert.IsType<MDXQuery>(model.ActiveQuery);

            Assert.Equal(new Query[] { sql, mdx }, model.QueryCollection);
            Assert.Equal("select 1", sql.Text);
            Assert.StartsWith("Query ", sql.Header);
            Assert.StartsWith("Query ", mdx.Header);
            Assert.NotEqual(sql.Header, mdx.Header);
        }

        [Fact]
        public async Task AFailingQueryFaultsItsTask()
        {
            // The connection is never opened, so ExecuteReader throws InvalidOperationException
            // inside the task, and awaiting the task rethrows it.
            var query = new SqlQuery("Query 1", "select 1", new SqlConnection("Data Source=" + ConnectionViewModelTests.UnreachableServer));

            await Assert.ThrowsAsync<InvalidOperationException>(() => query.RunQueryAsync());
        }

        [Fact]
        public void TreeNodesCopyTheirNameOrTheirMdxName()
        {
            // A table's code is its name; a hierarchy's code is its second argument.
            Assert.Equal("Orders", new SqlTable("Orders").ObjectCode);
            Assert.Equal("[Date].[Year]", new AdomdHierarchy("Year", "[Date].[Year]").ObjectCode);
        }
    }
}
