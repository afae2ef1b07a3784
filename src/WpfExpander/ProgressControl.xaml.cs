/*
 * Shows an expansion's progress. ResetProgress fills in the archive and destination and returns
 * the panel to its running look. The Set methods then change the value and bar colour as the
 * expansion goes on, and the buttons cancel the run, return to the main view or open the
 * destination folder.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfExpander
{
    /// <summary>
    /// Interaction logic for ProgressControl.xaml
    /// </summary>
    public partial class ProgressControl : UserControl
    {
        private string m_dest;

        public ProgressControl()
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
            cancel_button.Content = MainWindow.GetStr("prog_cancel_button");
            done_button.Content = MainWindow.GetStr("prog_done_button");
            open_folder_button.Content = MainWindow.GetStr("prog_open_folder_button");
        }

        public void ResetProgress(string archiveName, string dest)
        {
            m_dest = dest;
            archive_name_text.Text = archiveName;
            dest_text.Text = dest;
            action_text.Text = MainWindow.GetStr("prog_expanding");
            SetProgressValue(0);
            SetProgressOn();
            // A new run shows only Cancel; Done and Open folder stay hidden here.
            cancel_button.Visibility = Visibility.Visible;
            done_button.Visibility = Visibility.Hidden;
            open_folder_button.Visibility = Visibility.Hidden;
        }

        public void SetProgressValue(double percent)
        {
            progress_bar.Value = percent;
        }

        // The bar's colour tells the state: running, paused while a panel waits for the user, stopped.
        private void SetState(Brush brush)
        {
            progress_bar.Foreground = brush;
            state_text.Text = "";
        }

        public void SetProgressOn()
        {
            SetState(Brushes.ForestGreen);
        }

        public void SetProgressPause()
        {
            SetState(Brushes.Goldenrod);
        }

        public void SetProgressOff()
        {
            SetState(Brushes.Gray);
        }

        public void SetProgressAbort(string key)
        {
            SetProgressOff();
            // The message is set after SetProgressOff because SetState, which that calls, clears
            // state_text.
            state_text.Text = MainWindow.GetStr(key);
        }

        private void ClickCancel(object sender, RoutedEventArgs e)
        {
            // This only sets the abort request; nothing here hides the panel or changes its
            // buttons.
            swigStuff.AbortExpansion(true);
        }

        private void ClickDone(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
            mw().main_view_control.Visibility = Visibility.Visible;
        }

        private void ClickOpenFolder(object sender, RoutedEventArgs e)
        {
            // m_dest is the destination last given to ResetProgress.
            Process.Start(m_dest);
        }
    }
}
