/*
 * Runs its SQL text on the SqlConnection given at construction, on a worker task, and loads the
 * reader's rows into a new DataTable. The command field is shared: each run replaces it, and
 * StopQuery cancels whichever command was stored last.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using SQX.DataModel;

namespace SQX.ViewModel
{
    public class SqlQuery : Query
    {
        private SqlConnection connection;
        private SqlCommand command;

        public SqlQuery(String Header, String Text, SqlConnection Connection)
            : base(Header, Text)
        {
            this.connection = Connection;
        }

        public override Service.SourceType QueryType
        {
            get { return Service.SourceType.SourceSQL; }
        }

        public override string SaveFileExtension
        {
            get { return "*.sql"; }
        }

        public override Task<DataTable> RunQueryAsync()
        {
            Task<DataTable> retask = new Task<DataTable>(this.RunQuery);
            retask.Start();
            return retask;
        }

        /// <summary>
        /// Before the first run command is null, so a stop does nothing.
        /// </summary>
        public override void StopQuery()
        {
            if (command != null)
                command.Cancel();
        }

        /// <summary>
        /// Runs Text on the connection and loads the whole result set into one table.
        /// </summary>
        private DataTable RunQuery()
        {
            DataTable result = new DataTable();
            // Stored before executing so that StopQuery, called from another thread, can cancel
            // this run.
            command = new SqlCommand(this.Text, this.connection);
            using (SqlDataReader reader = command.ExecuteReader())
            {
                result.Load(reader);
            }
            return result;
        }
    }
}
