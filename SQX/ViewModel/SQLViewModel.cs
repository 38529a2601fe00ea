/*
 * Connects to one SQL Server database with Windows authentication and builds a browsable catalog
 * from it: a server holding one database with view, table and programmability nodes. The same pass
 * fills the query help list used for suggestions. Construction only prepares the connection.
 * InitializeModelAsync must then run to open it, build the catalog and create the first empty
 * query. Failures during that run are kept as a message and are not thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using SQX.DataModel;
using static SQX.DataModel.Service;
using System.Data.SqlClient;

namespace SQX.ViewModel
    {
    public class SQLViewModel : QueryViewModelBasic
        {


        #region *** FIELDS ***

        private SqlConnection con;
        private String server;
        private String database;
        /// <summary>
        /// {0} takes the server and {1} the database, so "srv1" and "Sales" give "Data
        /// Source=srv1;Initial Catalog=Sales;..." with integrated security.
        /// </summary>
        private String connectionString = @"Data Source={0};Initial Catalog={1};Integrated Security=SSPI;Persist Security Info=True;";
        private List<SqlServer> servers = new List<SqlServer>();
        private String exmessage = "";



        #endregion



        #region *** CONSTRUCT ***

        public SQLViewModel(String serverName, String databaseName)
            {
            server = serverName;
            database = databaseName;
            con = new SqlConnection(string.Format(connectionString, server, database));
            Markup = new SyntaxMarkup(SourceType.SourceSQL);
            modelName = "SQL set, operator: " + Environment.UserDomainName + "\\" + Environment.UserName;
            }

        #region *** METHODS ***

        public Task InitializeModelAsync()
            {
            // The task is created and started explicitly, so InitializeModel runs on the thread
            // pool and callers can await its completion.
            Task t = new Task(InitializeModel);
            t.Start();
            return t;
            }

        private void InitializeModel()
            {
            try {
            con.Open();
            SqlServer srv = new SqlServer(server);
            servers.Add(srv);
            // The database is named from the opened connection, not from the constructor argument.
            SqlDatabase db = new SqlDatabase(con.Database);
            srv.Databases.Add(db);
            SqlDatabaseNode tableNode = new SqlDatabaseNode("Tables");
            SqlDatabaseNode viewNode = new SqlDatabaseNode("Views");
            SqlDatabaseNode programNode = new SqlDatabaseNode("Programmability");

            // Nodes are added in the order Views, Tables, Programmability, which is the order they
            // appear in the tree.
            db.Nodes.Add(viewNode);
            db.Nodes.Add(tableNode);
            db.Nodes.Add(programNode);

            DataTable schemaTable = con.GetSchema("Tables"); // TABLES               
            DataTable storedProcs = con.GetSchema("Procedures"); // PROCEDURES

            schemaTable.Rows.Cast<DataRow>().ToList().ForEach(rw =>
                    {
                       
                        // In the Tables schema, column 2 is the object name and column 3 its type.
                        // A type containing "view" makes a view, and anything else, such as "BASE
                        // TABLE", makes a table.
                        if (rw[3].ToString().ToLower().Contains("view"))
                            {
                            SqlView sqlview = new SqlView(rw[2].ToString());
                            DatabaseElement tok = new DatabaseElement(sqlview.ObjectName, "View");
                            QueryHelpList.Add(tok);
                            viewNode.SqlObjects.Add(sqlview);
                            }
                        else
                            {
                            SqlTable sqltable = new SqlTable(rw[2].ToString());
                            DatabaseElement tok = new DatabaseElement(sqltable.ObjectName, "Table");
                            QueryHelpList.Add(tok);
                            tableNode.SqlObjects.Add(sqltable);
                            }
                    
                    });
            storedProcs.Rows.Cast<DataRow>().ToList().ForEach(rw =>
                {
                  
                   
                    // In the Procedures schema, column 6 is the routine type. Routines whose type
                    // contains neither "function" nor "procedure" are skipped.
                    if (rw[6].ToString().ToLower().Contains("function"))
                        {
                        SqlScalarFunction func = new SqlScalarFunction(rw[2].ToString());
                        DatabaseElement tok = new DatabaseElement(func.ObjectName, "Function");
                        QueryHelpList.Add(tok);
                        programNode.SqlObjects.Add(func);
                        }
                    else if(rw[6].ToString().ToLower().Contains("procedure"))
                        {
                        SqlProcedure proc = new SqlProcedure(rw[2].ToString());
                        DatabaseElement tok = new DatabaseElement(proc.ObjectName, "Stored procedure");
                        QueryHelpList.Add(tok);
                        programNode.SqlObjects.Add(proc);
                        }
                });



            // Language keywords and functions go into the help list after the database objects, so
            // both appear in suggestions.
            this.Markup.LanguageObjects.ForEach(obj=> { QueryHelpList.Add(obj); });
            // The GUID keeps each new query's name distinct. The query starts empty, shares this
            // model's connection, and becomes the active query.
            SqlQuery sqlq = new SqlQuery("Query "+Guid.NewGuid().ToString(), "", con);
            activeQuery = sqlq;
            QueryCollection.Add(sqlq);
                }
            catch(Exception ex)
                {
                // Only the message is kept, and any part of the catalog already built stays in
                // place. Callers should read ExceptionMessage once the task has finished.
                exmessage = ex.Message;
                }
            }

        public List<SqlServer> Servers { get { return servers; } }
        public string ExceptionMessage { get { return exmessage; } }

        public override void Dispose()
            {
            // The connection is closed before the base class releases its own resources.
            con.Close();
            base.Dispose();
            }


        #endregion





        #endregion
        }
    }
