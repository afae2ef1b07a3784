/*
 * Code-behind for the About panel. The constructor fills in the version text from the running
 * assembly and loads localized labels through MainWindow.GetStr. Closing hides this panel and
 * shows the main view again. The feedback button opens a URL in the default browser that carries a
 * platform key and the OS version.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Reflection;
using System.Resources;

namespace WpfExpander
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : UserControl
    {
         public About()
        {
            InitializeComponent();
             //set version string
            Version aboutVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            version_txt.Text = "  Version: " + aboutVersion.ToString();
            LoadStrings();
        }

         private void LoadStrings()
         {
             ok_button.Content = MainWindow.GetStr("about_ok_button");
             feedback_button.Content = MainWindow.GetStr("about_feedback_button");
             about_title.Text = MainWindow.GetStr("about_title");
         }

        private void AboutClose(object sender, RoutedEventArgs e)
        {
            // The cast assumes this control is hosted inside a MainWindow, whose main_view_control
            // is shown again once this panel is hidden.
            MainWindow main_window = (MainWindow)Window.GetWindow(this);
            this.Visibility = Visibility.Hidden;
            main_window.main_view_control.Visibility = Visibility.Visible;
        }

        private void ClickFeedback(object sender, RoutedEventArgs e)
        {
            string osver = MainWindow.GetOSVersion();
            // The key follows the bitness of the operating system, not of this process, so a
            // 32-bit build running on 64-bit Windows still sends "EXW64".
            string exwkey = System.Environment.Is64BitOperatingSystem ? "EXW64" : "EXW";
            // The placeholders are filled in order with the platform key, the fixed language code
            // "EN" and the OS version string.
            string url = string.Format("http://www.helpdesk.example/cgi-bin/cscgi.pl?f=feedback&p={0}&l={1}&o={2}", exwkey, "EN", osver); //TLP:IGNORE                                                                                                         
			System.Diagnostics.Process.Start(url); //open the default internet browser
        }
    }
}
