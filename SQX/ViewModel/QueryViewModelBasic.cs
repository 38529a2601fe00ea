/*
 * Base for query models. It owns the help list of language objects, the syntax markup, the list of
 * open queries and the active query. AddQuery builds an MDX or SQL query on a connection object,
 * such as the one ConnectionViewModel.ConnectionObject returns, makes it active and adds it to
 * QueryCollection.
 */
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using Microsoft.AnalysisServices.AdomdClient;
using SQX.DataModel;

namespace SQX.ViewModel
{
    public abstract class QueryViewModelBasic : ViewModelBasic
    {
        protected Query activeQuery;
        protected string modelName;

        public QueryViewModelBasic ()
        {
            // Markup is not set here; subclasses assign it themselves.
            QueryHelpList = new ObservableCollection<LanguageObject>();
            QueryCollection = new ObservableCollection<Query>();
        }

        public ObservableCollection<LanguageObject> QueryHelpList { get; set; }
        public SyntaxMarkup Markup { get; set; }

        public Query ActiveQuery
        {
            get
            {
                return activeQuery;
            }
            set
            {
                activeQuery = value;
                this.OnPropertyChanged("ActiveQuery");
            }
        }

        public ObservableCollection<Query> QueryCollection { get; set; }

        /// <summary>
        /// The connection is cast to AdomdConnection for OLAP and to SqlConnection for SQL, so an
        /// object of the wrong type throws InvalidCastException. Other source types add nothing.
        /// Each query is titled "Query " plus a new GUID.
        /// </summary>
        public void AddQuery(string QueryText, Service.SourceType QueryType, object Connection)
        {
            switch (QueryType)
            {
                case Service.SourceType.SourceOLAP:
                    MDXQuery q = new MDXQuery("Query " + System.Guid.NewGuid().ToString(), QueryText, (AdomdConnection)Connection);
                    // Set through the property so that the ActiveQuery change is raised before the
                    // query joins the collection.
                    ActiveQuery = q;
                    QueryCollection.Add(q);
                    break;
                case Service.SourceType.SourceSQL:
                    SqlQuery qq = new SqlQuery("Query " + System.Guid.NewGuid().ToString(), QueryText, (SqlConnection)Connection);
                    ActiveQuery = qq;
                    QueryCollection.Add(qq);
                    break;
            }
        }

        public string ModelName
        {
            get
            {
                // Subclasses fill this through the protected modelName field.
                return modelName;
            }
        }
    }
}
