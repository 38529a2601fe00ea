using System.Windows;

namespace SQX
{
    /// <summary>
    /// The program's start: App.xaml opens the main window.
    /// </summary>
    public partial class App : Application
    {
    }
}
