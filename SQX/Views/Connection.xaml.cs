using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SQX.DataModel;
using static SQX.DataModel.Service;
using SQX.ViewModel;


namespace SQX.Views
    {
    /// <summary>
    /// Логика взаимодействия для Connection.xaml
    /// </summary>
    public partial class Connection : MahApps.Metro.Controls.MetroWindow
        {
        #region *** CONSTRUCT ***

        
        // construct
        /// <summary>
        /// The XAML title is kept, and the source type's title is appended after a fixed gap of
        /// spaces.
        /// </summary>
        public Connection(SourceType ConnectionType)
            {
            InitializeComponent();
            // Each dialog gets its own view model, and the caller reads ActionResult after the
            // window closes.
            DataContext = new ConnectionViewModel(ConnectionType);
            this.Title += "      " + Service.SourceTypeTitle(ConnectionType);
            }


        #endregion

        #region *** EVENTS ***

        // REGION SPOUSTECI METODY
        private void Connect_Click(object sender, RoutedEventArgs e)
            {
            (DataContext as ConnectionViewModel).ActionResult = true;
            this.Close();
            }

        private void Cancel_Click(object sender, RoutedEventArgs e)
            {
            (this.DataContext as ConnectionViewModel).ActionResult = false;
            this.Close();
            }

        #endregion

        /// <summary>
        /// Return in the catalog box confirms the dialog just like the Connect button.
        /// </summary>
        private void cubeInput_PreviewKeyUp(object sender, KeyEventArgs e)
            {
            if (e.Key == Key.Return)
                {
                (DataContext as ConnectionViewModel).ActionResult = true;
                this.Close();
                }
            }
        }
    }
