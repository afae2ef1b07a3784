/*
 * Shows a localized error notice. When the control becomes visible, it looks up a title and a
 * description for m_code in the application resources, inserts m_filename into the description
 * when one is set, and picks a system icon from m_type. Callers set these fields and m_event
 * before showing the control. Pressing OK hides the notice, brings back the main window's progress
 * control and signals m_event so that code waiting on it can continue. Hiding the control clears
 * m_filename.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;

namespace WpfExpander
{
    /// <summary>
    /// Interaction logic for NotifyControl.xaml
    /// </summary>
    public partial class NotifyControl : UserControl
    {
        public NotifyControl()
        {
            InitializeComponent();
            // Starts empty so that the Length check in GetDescriptionFromCode works before any
            // file name has been assigned.
            m_filename = "";
        }

        private string GetTitleFromCode(string code)
        {
            // If in design mode return early
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return "";
            }

            // Check that resource exists
            try
            {
                // The resource key is built from the code, so code "3" gives "error_title_3".
                // FindResource throws when the key is missing, and the catch turns that into the
                // fallback title.
                return Application.Current.FindResource("error_title_" + code)
                    as string;
            }
            catch
            {
                return "General Error";
            }
        }

        private string GetDescriptionFromCode(string code)
        {
            // If in design mode return early
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return "";
            }

            // Check that resource exists
            try
            {
                // Only append filename if it exists
                if (m_filename.Length > 0)
                {
                    // With a file name set, the description resource is used as a String.Format
                    // pattern with the name as {0}. For example, "Cannot open {0}" with a.zip
                    // becomes "Cannot open a.zip".
                    string format_string =
                        Application.Current.FindResource("error_description_" + code)
                        as string;

                    return String.Format(
                        format_string,
                        m_filename);
                }
                return Application.Current.FindResource("error_description_" + code)
                    as string;
            }
            catch
            {
                // Reached when the lookup throws, and also when String.Format throws on the
                // pattern.
                return "A general error occured.";
            }
        }

        /// <summary>
        /// Picks a system icon from m_type and converts its handle into a WPF bitmap at the icon's
        /// own size.
        /// </summary>
        private void UpdateIcon()
        {
            // System Icon to show - based on category
            System.Drawing.Icon SystemIcon;

            // An unrecognized type falls to default and gets the same warning icon as "warning".
            switch (m_type)
            {
                case "warning":

                    SystemIcon = System.Drawing.SystemIcons.Warning;
                    break;
                case "stop":

                    SystemIcon = System.Drawing.SystemIcons.Error;
                    break;
                case "info":

                    SystemIcon = System.Drawing.SystemIcons.Information;
                    break;
                default:

                    SystemIcon = System.Drawing.SystemIcons.Warning;
                    break;
            }

            // Create a bitmap source from the icon
            icon_image.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                          SystemIcon.Handle,
                          Int32Rect.Empty,
                          System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Read only when the control becomes visible: m_code selects the resource keys, m_type the
        /// icon, and m_filename is substituted into the description.
        /// </summary>
        public string m_code;
        public string m_type;
        public string m_filename;


        /// <summary>
        /// Texts and icon are rebuilt on every show, so field changes made while the control was
        /// hidden take effect the next time it appears.
        /// </summary>
        private void VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only act on visibility setting to true
            if ((bool)e.NewValue)
            {
                title_text.Text = GetTitleFromCode(m_code);
                description_text.Text = GetDescriptionFromCode(m_code);

                UpdateIcon();
            }
            else
            {
                // Clearing on hide keeps the file name of one notice from appearing in a later
                // notice that sets none.
                m_filename = "";
            }
        }
        /// <summary>
        /// Signalled by ClickOK so that code waiting on it resumes once the user dismisses the
        /// notice. It must be assigned before OK is pressed.
        /// </summary>
        public ManualResetEvent m_event;

        public MainWindow mw()
        {
            return Application.Current.MainWindow as MainWindow;
        }

        private void ClickOK(object sender, RoutedEventArgs e)
        {
            // The progress view is restored before the event is set, so the waiting side resumes
            // with that view already showing.
            this.Visibility = Visibility.Hidden;
            mw().progress_control.Visibility = Visibility.Visible;

            m_event.Set();
        }

    }
}
