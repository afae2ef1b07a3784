/*
 * A retry prompt for a failed file write that hides itself, brings back the main window's
 * progress_control and signals m_event once the user picks an option. Whoever waits on m_event
 * reads the choice from m_resp. SetText fills in the title, file name and error detail shown to
 * the user.
 */
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Automation;

namespace WpfExpander
{
    /// <summary>
    /// Interaction logic for WriteFail.xaml
    /// </summary>
    public partial class WriteFail : UserControl
    {
        /// <summary>
        /// Must be assigned before any button is clicked. It stays signaled after Set until it is
        /// reset.
        /// </summary>
        public ManualResetEvent m_event;
        /// <summary>
        /// The retry button gives "yes", continue gives "no" and cancel gives "cancel".
        /// </summary>
        public string m_resp;

        public MainWindow mw()
        {
            return Application.Current.MainWindow as MainWindow;
        }

        public WriteFail()
        {
            InitializeComponent();
        }
        private void button_retry_Click(object sender, RoutedEventArgs e)
        {
            // "yes" means retry. m_resp is set before m_event.Set, so the released waiter reads
            // the new value.
            m_resp = "yes";
            this.Visibility = Visibility.Collapsed;
            mw().progress_control.Visibility = Visibility.Visible;
            m_event.Set();
        }
        private void button_continue_Click(object sender, RoutedEventArgs e)
        {
            m_resp = "no";
            this.Visibility = Visibility.Collapsed;
            mw().progress_control.Visibility = Visibility.Visible;
            m_event.Set();
        }
        private void button_cancel_Click(object sender, RoutedEventArgs e)
        {
            m_resp = "cancel";
            this.Visibility = Visibility.Collapsed;
            mw().progress_control.Visibility = Visibility.Visible;
            m_event.Set();
        }
        /// <summary>
        /// Only changes the displayed text, not visibility, so call it before the control is shown.
        /// </summary>
        public void SetText(string titletext, string filename, string error)
        {
            title_text.Text = titletext;
            file_name.Text = filename;
            detail_text.Text = error;
        }
    }
}
