using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SQX.ViewModel;
using SQX.DataModel;

namespace SQX.Views
{
    public partial class Connection
    {
        #region Constructors
        /// <summary>
        /// The XAML title is kept, and the source type's title is appended after a fixed gap of
        /// spaces.
        /// </summary>
        public Connection(Service.SourceType sourceType)
        {
            InitializeComponent();
            this.DataContext = new ConnectionViewModel(sourceType);
            this.Title += "      " + Service.SourceTypeTitle(sourceType);
        }
        #endregion
    }
}
