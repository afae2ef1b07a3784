/*
 * Asks the user yes or cancel and passes the answer to code waiting on m_event. Each button writes
 * m_resp, hides this control, shows the main window's progress_control and only then sets m_event,
 * so the waiter sees m_resp already filled. m_event must be assigned before any click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using Microsoft.Win32;

namespace WpfExpander
{
    /// <summary>
    /// Interaction logic for unsuportedarchive.xaml
    /// </summary>
    public partial class UnsuportedArchive : UserControl
    {
        public UnsuportedArchive()
        {
            InitializeComponent();
        }
        public ManualResetEvent m_event;
        public string m_resp;

        /// <summary>
        /// Returns null when the main window is not a MainWindow, because the cast uses as.
        /// </summary>
        public MainWindow mw()
        {
            return Application.Current.MainWindow as MainWindow;
        }
        private void button_yes_Click(object sender, RoutedEventArgs e)
        {
            m_resp = "yes";
            this.Visibility = Visibility.Hidden;
            mw().progress_control.Visibility = Visibility.Visible;
            m_event.Set();
        }
        private void button_no_Click(object sender, RoutedEventArgs e)
        {
            m_resp = "cancel";
            this.Visibility = Visibility.Hidden;
            mw().progress_control.Visibility = Visibility.Visible;
            m_event.Set();
        }
    }
}
