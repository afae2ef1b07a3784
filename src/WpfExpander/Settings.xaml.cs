/*
 * Edits the expansion settings kept in MainWindow's static fields. When the panel becomes visible,
 * its radio buttons and check box are set from those fields. OK writes the choices back, calls
 * SaveSettings and hands over to the main view, and the associations button passes this assembly's
 * name to FileAssociation.ShowAssDialog.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace WpfExpander
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        public Settings()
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
            settings_title.Text = MainWindow.GetStr("settings_title");
            expand_label.Text = MainWindow.GetStr("settings_expand_label");
            expand_choose.Content = MainWindow.GetStr("settings_expand_choose");
            expand_same.Content = MainWindow.GetStr("settings_expand_same");
            surround_label.Text = MainWindow.GetStr("settings_surround_label");
            surround_never.Content = MainWindow.GetStr("settings_surround_never");
            surround_multiple.Content = MainWindow.GetStr("settings_surround_multiple");
            surround_always.Content = MainWindow.GetStr("settings_surround_always");
            delete_when_done.Content = MainWindow.GetStr("settings_delete_when_done");
            ok_button.Content = MainWindow.GetStr("settings_ok_button");
            associations_button.Content = MainWindow.GetStr("settings_associations_button");
        }

        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reloading on every show makes the controls match the stored settings, whatever they
            // were left at last time.
            if ((bool)e.NewValue)
            {
                expand_choose.IsChecked = MainWindow.m_ExpandSettings == MainWindow.eExpandSettings.choose;
                expand_same.IsChecked = MainWindow.m_ExpandSettings == MainWindow.eExpandSettings.same;
                surround_never.IsChecked = MainWindow.m_SuroundSettings == MainWindow.eSurroundSettings.never;
                surround_multiple.IsChecked = MainWindow.m_SuroundSettings == MainWindow.eSurroundSettings.multiple;
                surround_always.IsChecked = MainWindow.m_SuroundSettings == MainWindow.eSurroundSettings.always;
                delete_when_done.IsChecked = MainWindow.m_delete_when_done;
            }
        }

        private void ClickOK(object sender, RoutedEventArgs e)
        {
            // IsChecked is bool?, so == true counts null the same as false: anything but a checked
            // expand_same gives choose.
            MainWindow.m_ExpandSettings = expand_same.IsChecked == true ? MainWindow.eExpandSettings.same : MainWindow.eExpandSettings.choose;
            // The buttons are tested in the order always, multiple, never; with no surround button
            // checked, the setting falls back to never.
            if (surround_always.IsChecked == true)
                MainWindow.m_SuroundSettings = MainWindow.eSurroundSettings.always;
            else if (surround_multiple.IsChecked == true)
                MainWindow.m_SuroundSettings = MainWindow.eSurroundSettings.multiple;
            else
                MainWindow.m_SuroundSettings = MainWindow.eSurroundSettings.never;
            MainWindow.m_delete_when_done = delete_when_done.IsChecked == true;
            // All the static fields are updated before SaveSettings, so it stores the new choices.
            mw().SaveSettings();

            // The main view reloads its destination text when it becomes visible.
            this.Visibility = Visibility.Hidden;
            mw().main_view_control.Visibility = Visibility.Visible;
        }

        private void ClickAssociations(object sender, RoutedEventArgs e)
        {
            // ShowAssDialog receives the executing assembly's simple name, without version or
            // culture.
            FileAssociation.ShowAssDialog(Assembly.GetExecutingAssembly().GetName().Name);
        }
    }
}
