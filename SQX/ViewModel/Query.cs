using System;
using System.Data;
using System.Threading.Tasks;
using SQX.DataModel;

namespace SQX.ViewModel
{
    /// <summary>
    /// One query tab: its header, its text and its last result.
    /// </summary>
    public abstract class Query : ViewModelBasic
    {
        private string header;
        private DataTable queryResult;

        public Query(String Header, String Text)
        {
            this.header = Header;
            this.Text = Text;
        }

        /// <summary>
        /// The tab's header; once the query is saved, the file's path.
        /// </summary>
        public string Header
        {
            get
            {
                return header;
            }
            set
            {
                header = value;
                this.OnPropertyChanged("Header");
            }
        }

        public string Text { get; set; }
        public bool IsSaved { get; set; }

        public abstract Service.SourceType QueryType { get; }

        /// <summary>
        /// The save dialog's filter, e.g. "*.mdx".
        /// </summary>
        public abstract string SaveFileExtension { get; }

        public abstract Task<DataTable> RunQueryAsync();

        /// <summary>
        /// Cancels the command that the running query sent.
        /// </summary>
        public abstract void StopQuery();

        /// <summary>
        /// The table that the result grid shows.
        /// </summary>
        public DataTable QueryResult
        {
            get
            {
                return queryResult;
            }
            set
            {
                queryResult = value;
                this.OnPropertyChanged("QueryResult");
            }
        }
    }
}
