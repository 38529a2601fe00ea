/*
 * Backs a connection dialog for either an Analysis Services (OLAP) or a SQL Server source, chosen
 * once in the constructor. The server, database and cube choices are restored from application
 * settings, and every change is written back and saved at once. Setting ServerName raises a change
 * for Databases, and setting DatabaseName raises one for Cubes, so bound lists re-read these
 * getters. Each of those getters connects to the server with Windows authentication, lists names
 * and disconnects. Errors in the list getters are caught and shown through ConnectionStatus
 * instead of being thrown. ConnectionObject then hands an open connection to the caller.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.AnalysisServices.AdomdClient;
using System.Data;
using System.Data.SqlClient;
using SQX.DataModel;

namespace SQX.ViewModel
{
    public class ConnectionViewModel : ViewModelBasic
    {
        /// <summary>
        /// Format template with one placeholder for the server. Cubes appends an Initial Catalog
        /// part to it, which works because the template already ends in a semicolon.
        /// </summary>
        private string connectionString = "Data Source={0};Integrated Security=SSPI;Persist Security Info=True;";
        private Service.SourceType connectionType;
        private string servername = "";
        private string catalogname = "";
        private string dbname = "";
        /// <summary>
        /// Text shown to the user; the list getters overwrite it with "Error: " plus the exception
        /// message when they fail.
        /// </summary>
        private string connectionStatus = "Ready to connect";
        /// <summary>
        /// The constructor creates only one of these two connections, according to the source type,
        /// and the other stays null. The OLAP connection is shared by Databases, Cubes and
        /// ConnectionObject.
        /// </summary>
        AdomdConnection con;
        SqlConnection sqlcon;
        bool actionResult = false;

        /// <summary>
        /// Each read runs a live query against the server, and it is re-evaluated whenever
        /// ServerName raises a Databases change. Returns null for an empty server name, for an
        /// unknown source type and on any error.
        /// </summary>
        public ObservableCollection<string> Databases
        {
            get
            {
                try
                {
                    switch (connectionType)
                    {
                        case Service.SourceType.SourceOLAP:
                            if (ServerName != "")
                            {
                                ObservableCollection<string> result = new ObservableCollection<string>();
                                // Example: server "srv1" gives "Data Source=srv1;Integrated
                                // Security=SSPI;Persist Security Info=True;". This string names no
                                // catalog, so the catalog rowset covers the whole server.
                                con.ConnectionString = String.Format(connectionString, ServerName);
                                con.Open();
                                // DBSCHEMA_CATALOGS returns one row per database, and its first
                                // column is the database name.
                                AdomdCommand comm = new AdomdCommand("select * from $system.DBSCHEMA_CATALOGS", con);
                                AdomdDataReader r = comm.ExecuteReader();
                                // Each record is read in turn, and only column 0 is kept.
                                foreach (System.Data.IDataRecord rec in from System.Data.IDataRecord rec in r select rec)
                                {
                                    result.Add(rec[0].ToString());
                                }
                                // The reader is closed before the connection because later reads
                                // open the same shared connection again.
                                r.Close();
                                con.Close();
                                return result;
                            }
                            else return null;
                        case Service.SourceType.SourceSQL:
                            if (ServerName != "")
                            {
                                ObservableCollection<string> result = new ObservableCollection<string>();
                                sqlcon.ConnectionString = String.Format(connectionString, ServerName);
                                sqlcon.Open();
                                // The ADO.NET "Databases" schema collection returns one row per
                                // database with a database_name column. The connection can be
                                // closed before the rows are read because the DataTable already
                                // holds them.
                                DataTable DBs = sqlcon.GetSchema("Databases");
                                sqlcon.Close();
                                foreach (DataRow db in DBs.Rows)
                                {
                                    result.Add(db["database_name"].ToString());
                                }
                                return result;
                            } else
                                return null;
                        default:
                            return null;
                    }                  
                }
                catch (Exception ex)
                {
                    // A connection left open by a failed read would make every later Open fail.
                    if (con != null && con.State == ConnectionState.Open) con.Close();
                    if (sqlcon != null && sqlcon.State == ConnectionState.Open) sqlcon.Close();
                    // The dialog learns of the failure only through this text; the caller of the
                    // getter just sees null.
                    ConnectionStatus = "Error: " + ex.Message;
                    return null;
                }
            }
        }

        public string ConnectionStatus
        {
            get
            {
                return this.connectionStatus;
            }
            set
            {
                this.connectionStatus = value;
                this.OnPropertyChanged("ConnectionStatus");
            }
        }

        /// <summary>
        /// Lists cubes only for an OLAP source with both server and database set, and returns null
        /// otherwise. It is re-read whenever DatabaseName raises a Cubes change.
        /// </summary>
        public ObservableCollection<string> Cubes
        {
            get
            {
                try
                {
                    if (connectionType == Service.SourceType.SourceOLAP)
                    {
                        if (ServerName != "" & DatabaseName != "")
                        {
                            ObservableCollection<string> result = new ObservableCollection<string>();
                            // Example: server "srv1" and database "Sales" give the base string
                            // followed by "Initial Catalog=Sales;". The shared connection keeps
                            // the last string set here or in Databases, and ConnectionObject later
                            // opens with that string.
                            con.ConnectionString = String.Format(connectionString, ServerName) + "Initial Catalog=" + DatabaseName + ";";
                            con.Open();
                            // instr returns 0 when '$' is absent, so names containing '$' are
                            // skipped. Rows with a non-empty BASE_CUBE_NAME are perspectives
                            // rather than base cubes, so they are skipped too.
                            AdomdCommand comm = new AdomdCommand("select [CUBE_NAME] from $system.MDSCHEMA_CUBES where instr([CUBE_NAME],'$') = 0 and len([BASE_CUBE_NAME])=0", con);
                            AdomdDataReader r = comm.ExecuteReader();
                            foreach(IDataRecord rec in from IDataRecord rec in r select rec)
                            {
                                result.Add(rec[0].ToString());
                            }
                            r.Close();
                            con.Close();
                            return result;
                        } else return null;
                    } else return null;
                }
                catch (Exception ex)
                {
                    if (con.State == ConnectionState.Open) con.Close();
                    ConnectionStatus = "Error: " + ex.Message;
                    return null;
                }
            }
        }

        //Constructor
        public ConnectionViewModel(Service.SourceType ConnectionType)
        {
            // Previous choices for this source type are restored from settings. The cube name is
            // restored only for OLAP, so for SQL CatalogName starts empty. Any other source type
            // creates no connection at all.
            this.connectionType = ConnectionType;
            switch (ConnectionType)
            {
                case Service.SourceType.SourceOLAP:
                    servername = Properties.Settings.Default.LastOLAPServer;
                    dbname = Properties.Settings.Default.LastOLAPDB;
                    catalogname = Properties.Settings.Default.LastOLAPCube;
                    con = new AdomdConnection();
                    break;
                case Service.SourceType.SourceSQL:
                    servername = Properties.Settings.Default.LastSQLServer;
                    dbname = Properties.Settings.Default.LastSQLDB;
                    sqlcon = new SqlConnection();
                    break;                   
            }
        }

        public string ServerName
        {
            get
            {
                return this.servername;
            }
            set
            {
                this.servername = value;
                // The value goes to the setting for the current source type and is saved
                // immediately. Raising Databases afterwards makes a bound list query the new
                // server.
                switch (connectionType)
                {
                    case Service.SourceType.SourceOLAP:
                        Properties.Settings.Default.LastOLAPServer = this.servername;
                        break;
                    case Service.SourceType.SourceSQL:
                        Properties.Settings.Default.LastSQLServer = this.servername;
                        break;
                }
                Properties.Settings.Default.Save();
                this.OnPropertyChanged("ServerName");
                this.OnPropertyChanged("Databases");
            }
        }

        public string CatalogName
        {
            get
            {
                return this.catalogname;
            }
            set
            {
                this.catalogname = value;
                // This is always written to the OLAP cube setting, whatever the source type.
                Properties.Settings.Default.LastOLAPCube = catalogname;
                Properties.Settings.Default.Save();
                this.OnPropertyChanged("CatalogName");
            }
        }

        public string DatabaseName
        {
            get
            {
                return this.dbname;
            }
            set
            {
                dbname = value;
                // Stored per source type, like ServerName.
                switch (connectionType)
                {
                    case Service.SourceType.SourceOLAP:
                        Properties.Settings.Default.LastOLAPDB = dbname;
                        break;
                    case Service.SourceType.SourceSQL:
                        Properties.Settings.Default.LastSQLDB = dbname;
                        break;
                }
                
                Properties.Settings.Default.Save();
                this.OnPropertyChanged("DatabaseName");
                // Raising Cubes makes a bound list re-query with the new catalog.
                this.OnPropertyChanged("Cubes");
            }
        }

        public string Caption
        {
            get
            {
                // The text after the prefix comes from Service.GetDescription for the source type.
                return "Connecting to " + Service.GetDescription(connectionType);
            }
        }

        /// <summary>
        /// Setting this raises no change notification, unlike most properties here.
        /// </summary>
        public bool ActionResult
        {
            get
            {
                return this.actionResult;
            }
            set
            {
                this.actionResult = value;
            }
        }

        public bool CubeComboEnabled
        {
            get
            {
                // True only for an OLAP source; SQL sources have no cube to choose.
                return connectionType == Service.SourceType.SourceOLAP;
            }
        }

        /// <summary>
        /// For OLAP, returns the shared connection with whatever connection string Databases or
        /// Cubes last set, opening it only if it is not already open. For SQL, every read opens a
        /// new connection to the chosen server and database, which the caller then owns. Unlike the
        /// list getters, this getter does not catch failures.
        /// </summary>
        public object ConnectionObject
        {
            get
            {
                switch (connectionType)
                {
                    case Service.SourceType.SourceOLAP:                        
                        if (con.State != ConnectionState.Open) con.Open();
                        return con;
                    case Service.SourceType.SourceSQL:
                        // Example: "srv1" and "Sales" give "Data Source=srv1;Initial
                        // Catalog=Sales;Integrated Security=SSPI;Persist Security Info=True;".
                        string databaseConnectionString = "Data Source={0};Initial Catalog={1};Integrated Security=SSPI;Persist Security Info=True;";
                        SqlConnection result = new SqlConnection(String.Format(databaseConnectionString, ServerName, DatabaseName));
                        result.Open();
                        return result;
                    default:
                        return null;
                }                
            }
        }
    }
}
