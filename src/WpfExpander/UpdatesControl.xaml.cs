/*
 * Code-behind for the update prompt. Download opens m_downloadurl through Utils.GotoURL and then
 * closes the main window. Skip hides this panel and reveals main_view_control.
 */
using System.Windows.Controls;
using System.Windows;


namespace WpfExpander
{
    /// <summary>
    /// Interaction logic for UpdatesControl.xaml
    /// </summary>
    public partial class UpdatesControl : UserControl
    {
        /// <summary>
        /// The field is public, so other code can replace the target before Download is clicked.
        /// </summary>
        public string m_downloadurl = "http://www.downloads.example";

        public UpdatesControl()
        {
            InitializeComponent();
        }

		private void DownloadClick(object sender, RoutedEventArgs e)
		{
			Utils.GotoURL(m_downloadurl);
			MainWindow main_window = (MainWindow)Window.GetWindow(this);
			// The window closes even when no browser opened, because GotoURL reports its errors in
			// a message box and returns normally.
			main_window.Close(); 
		}

		private void SkipUpdates(object sender, RoutedEventArgs e)
		{
			this.Visibility = Visibility.Hidden;
			MainWindow main_window = (MainWindow)Window.GetWindow(this);
			main_window.main_view_control.Visibility = Visibility.Visible;
		}

    }
}
