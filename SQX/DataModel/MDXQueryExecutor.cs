/*
 * Runs MDX text against an Analysis Services database over one ADOMD connection, which the
 * constructor opens with integrated Windows security. The constructor stores the cube name and
 * then calls OpenConnection. QueryResult runs each query on that connection and loads the rows
 * into a new DataTable.
 */
using System;
using System.Data;

namespace SQX.DataModel
{
    public class MDXQueryExecutor : IQueryExecutor, IConnectionObject
    {
        /// <summary>
        /// AMO objects that OpenConnection only gives names to; queries run through the ADOMD
        /// connection instead.
        /// </summary>
        Microsoft.AnalysisServices.Server olapServer = new Microsoft.AnalysisServices.Server();
        Microsoft.AnalysisServices.Database olapDB = new Microsoft.AnalysisServices.Database();
        Microsoft.AnalysisServices.Cube olapCube = new Microsoft.AnalysisServices.Cube();
        Microsoft.AnalysisServices.AdomdClient.AdomdConnection olapConnection = new Microsoft.AnalysisServices.AdomdClient.AdomdConnection();
        String cubeName = "";
        public MDXQueryExecutor(String ServerName, String DatabaseName, String CubeName)
        {
            // Set before OpenConnection, which copies it onto the cube object.
            this.cubeName = CubeName;
            OpenConnection(ServerName, DatabaseName);
        }

        public DataTable QueryResult(String QueryText, IConnectionObject Connection)
        {
            // Runs on this instance's own connection, which the constructor has already opened.
            Microsoft.AnalysisServices.AdomdClient.AdomdCommand command = new Microsoft.AnalysisServices.AdomdClient.AdomdCommand(QueryText, olapConnection);
            System.Data.DataTable result = new DataTable();
            result.Load(command.ExecuteReader());
            return result;
        }

        /// <summary>
        /// Always throws NotSupportedException for this executor.
        /// </summary>
        public void SplitQuery(string QueryText, IConnectionObject Connection)
        {
            throw new NotSupportedException();
        }

        public void OpenConnection(String ServerName, String Catalog)
        {
            this.olapServer.Name = ServerName;
            this.olapDB.Name = Catalog;
            this.olapCube.Name = this.cubeName;
            // The ADOMD connection string is built from the names, since the AMO server object has
            // none until it connects.
            this.olapConnection.ConnectionString = String.Format("Data Source={0};Initial Catalog={1};Integrated Security=SSPI;Persist Security Info=True;", ServerName, Catalog);
            // If opening fails, the exception propagates out of the constructor.
            this.olapConnection.Open();
        }
    }
}
