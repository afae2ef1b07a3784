/*
 * A three-choice prompt that hides itself, brings back the main window's main_view_control and
 * signals m_event once the user picks an option. Whoever waits on m_event reads the choice from
 * m_resp.
 */
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Automation;

namespace WpfExpander
{
    /// <summary>
    /// Interaction logic for AccessProblem.xaml
    /// </summary>
    public partial class AccessProblem : UserControl
    {
        /// <summary>
        /// Must be assigned before any button is clicked. As a manual-reset event, it stays
        /// signaled after Set until it is reset.
        /// </summary>
        public ManualResetEvent m_event;
        /// <summary>
        /// Holds "select", "continue" or "cancel", depending on the button clicked.
        /// </summary>
        public string m_resp;

        /// <summary>
        /// Returns null when the application's main window is not a MainWindow.
        /// </summary>
        public MainWindow mw()
        {
            return Application.Current.MainWindow as MainWindow;
        }

        public AccessProblem()
        {
            InitializeComponent();
        }
        private void button_select_Click(object sender, RoutedEventArgs e)
        {
            // m_resp is written before m_event.Set, so a thread released by the event already sees
            // the response.
            m_resp = "select";
            this.Visibility = Visibility.Collapsed;
            mw().main_view_control.Visibility = Visibility.Visible;
            m_event.Set();
        }
        private void button_continue_Click(object sender, RoutedEventArgs e)
        {
            m_resp = "continue";
            this.Visibility = Visibility.Collapsed;
            mw().main_view_control.Visibility = Visibility.Visible;
            m_event.Set();
        }
        private void button_cancel_Click(object sender, RoutedEventArgs e)
        {
            m_resp = "cancel";
            this.Visibility = Visibility.Collapsed;
            mw().main_view_control.Visibility = Visibility.Visible;
            m_event.Set();
        }
    }
}
