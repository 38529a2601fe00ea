/*
 * Defines the catalog tree shown in the object explorer, from server to database to named group
 * nodes holding tables, views, procedures and functions. Each class passes its name to the
 * SqxObject base. The container classes create their child lists empty and hand them out by
 * reference, so the loading code fills the tree by adding to those lists.
 */
using SQX.DataModel;
using System.Collections.Generic;

namespace SQX.ViewModel
    {
    public class SqlServer : SqxObject
        {
        #region *** CONSTRUCT ***

        // lokal field
        private string serverName;
        /// <summary>
        /// Created empty in the constructor and never replaced, so every caller adding through
        /// Databases edits this same list.
        /// </summary>
        private List<SqlDatabase> databases;
        
        // construct
        public SqlServer(string ServerName) : base(ServerName)
            {
            serverName = ServerName;
            databases = new List<SqlDatabase>();
            }

        #endregion

        #region *** PROPERTIES ***

        public string ServerName { get { return serverName; } }
        public List<SqlDatabase> Databases { get { return databases; } }
        #endregion
        }

    public class SqlDatabase : SqxObject
        {
        #region *** CONSTRUCT ***

        // lokal field
        private string databaseName;
        /// <summary>
        /// Holds the group nodes under this database, in the order they are added.
        /// </summary>
        private List<SqlDatabaseNode> nodes;

        // construct
        public SqlDatabase(string DatabaseName) : base(DatabaseName)
            {
            databaseName = DatabaseName;
            nodes = new List<SqlDatabaseNode>();
            }

        #endregion

        #region *** PROPERTIES ***

        public string DatabaseName { get { return databaseName; } }
        public List<SqlDatabaseNode> Nodes { get { return nodes; } }

        #endregion
        }

    public class SqlDatabaseNode : SqxObject
        {
        #region *** CONSTRUCT ***

        // lokal field
        private string nodeName;
        /// <summary>
        /// Typed as SqxObject so one node can mix tables, views, procedures and functions, as the
        /// programmability node does.
        /// </summary>
        private List<SqxObject> objects;

        // construct
        public SqlDatabaseNode(string NodeName) : base(NodeName)
            {
            nodeName = NodeName;
            objects = new List<SqxObject>();
            }

        #endregion

        #region *** PROPERTIES ***

        public string NodeName { get { return nodeName; } }
        public List<SqxObject> SqlObjects { get { return objects; } }
        #endregion
        }

    /// <summary>
    /// Leaf types carry only their name through the base class. Their runtime type is what tells
    /// them apart, for example when a template is chosen.
    /// </summary>
    public class SqlTable : SqxObject
        {
        public SqlTable(string TableName) : base(TableName)
            {
            }
        }

    public class SqlView : SqxObject
        {
        public SqlView(string ViewName) : base(ViewName)
            {
            }
        }

    public class SqlProcedure : SqxObject
        {
        public SqlProcedure(string ProcedureName) : base(ProcedureName)
            {
            }
        }

    public class SqlScalarFunction : SqxObject
        {
        public SqlScalarFunction(string FunctionName) : base(FunctionName)
            {

            }
        }

    public class SqlTableFunctions : SqxObject
        {
        public SqlTableFunctions(string FunctionName) : base(FunctionName)
            {

            }
        }
    }
