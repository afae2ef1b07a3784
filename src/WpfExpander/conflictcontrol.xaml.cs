/*
 * Asks the user what to do with a file that already exists. When shown, it displays m_filename.
 * Each button sets one of m_skip, m_overwrite or m_cancel, records the apply-to-all checkbox,
 * signals m_gotResponse and switches back to the progress view. Nothing here resets the flags to
 * false, so a flag set for one conflict stays set until other code clears it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Threading;

namespace WpfExpander
{
    /// <summary>
    /// Interaction logic for conflictcontrol.xaml
    /// </summary>
    public partial class ConflictDialog : UserControl
    {
        public ConflictDialog()
        {
            InitializeComponent();
            // Labels are filled once at construction, using the localized strings available at
            // that moment.
            LoadStrings();
        }

        public MainWindow mw()
        {
            return Application.Current.MainWindow as MainWindow;
        }


        private void LoadStrings()
        {
            conflict_skip_button.Content = MainWindow.GetStr("conf_ctrl_skip_button");
            conflict_overwrite_button.Content = MainWindow.GetStr("conf_ctrl_overwrite_button");
            conflict_cancel_button.Content = MainWindow.GetStr("conf_ctrl_cancel_button");
            conflict_apply_to_subsequent.Content = MainWindow.GetStr("conf_ctrl_apply_to_subs");
            already_exists_text.Text = MainWindow.GetStr("conf_ctrl_already_exists_text");
        }

        public ManualResetEvent m_gotResponse;
        public bool m_skip;
        public bool m_overwrite;
        public bool m_cancel;
        public bool m_apply_to_all_conflicts;
        public string m_filename;

        /// <summary>
        /// Shared ending for all three buttons; each click handler sets its own flag before calling
        /// this.
        /// </summary>
        private void Done()
        {
            // Set results from dialog into this object
            m_apply_to_all_conflicts =
                conflict_apply_to_subsequent.IsChecked.Value;

            // m_gotResponse must be assigned before any button is pressed.
            m_gotResponse.Set();

            // Restore progress bar view
            mw().conflict_control.Visibility = Visibility.Hidden;
            mw().progress_control.Visibility = Visibility.Visible;
        }

        // Skip button
        private void conflict_skip_button_Click(object sender, RoutedEventArgs e)
        {
            m_skip = true;
            Done();
        }
        // Overwrite button
        private void conflict_overwrite_button_Click(object sender, RoutedEventArgs e)
        {
            m_overwrite = true;
            Done();
        }
        // Cancel buton
        private void conflict_cancel_button_Click(object sender, RoutedEventArgs e)
        {
            m_cancel = true;
            Done();
        }

        /// <summary>
        /// The name is copied on each show, so m_filename must be set before the control is made
        /// visible.
        /// </summary>
        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only act on visibility setting to true
            if ((bool)e.NewValue)
            {
                // Show the name of the file in conflict
                conflict_file_name.Text = m_filename;
            }
        }

    }
}
