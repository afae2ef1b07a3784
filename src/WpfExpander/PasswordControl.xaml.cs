/*
 * Lets the user type a password for a named archive while another thread waits. OK or Cancel
 * records the answer in the public fields, hides this panel, shows the progress panel and signals
 * m_passwordEntered.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace WpfExpander
{
    /// <summary>
    /// Interaction logic for PasswordControl.xaml
    /// </summary>
    public partial class PasswordControl : UserControl
    {
        public ManualResetEvent m_passwordEntered;
        public string m_filename;
        public string m_password;
        public bool m_wasSet;

        public PasswordControl()
        {
            InitializeComponent();
            LoadStrings();
        }

        public MainWindow mw()
        {
            return Application.Current.MainWindow as MainWindow;
        }

        private void LoadStrings()
        {
            password_title.Text = MainWindow.GetStr("pass_ctrl_title");
            wrong_password_text.Text = MainWindow.GetStr("pass_ctrl_wrong_password");
            ok_button.Content = MainWindow.GetStr("pass_ctrl_ok_button");
            cancel_button.Content = MainWindow.GetStr("pass_ctrl_cancel_button");
        }

        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the panel is shown, the file name is refreshed and the box emptied, so a
            // password typed for an earlier file never carries over.
            if ((bool)e.NewValue)
            {
                file_name.Text = m_filename;
                password_box.Clear();
            }
        }

        private void Done()
        {
            this.Visibility = Visibility.Hidden;
            mw().progress_control.Visibility = Visibility.Visible;
            // The signal comes last, after the answer fields are written, so the waiting thread
            // wakes to a complete answer.
            m_passwordEntered.Set();
        }

        private void ClickOK(object sender, RoutedEventArgs e)
        {
            m_password = password_box.Password;
            m_wasSet = true;
            Done();
        }

        private void ClickCancel(object sender, RoutedEventArgs e)
        {
            // Cancel leaves m_password as it was; only m_wasSet tells the two answers apart.
            m_wasSet = false;
            Done();
        }
    }
}
