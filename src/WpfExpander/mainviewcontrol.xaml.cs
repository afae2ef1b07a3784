/*
 * Main drop-target screen. It takes one archive, either from a file dialog or by drag and drop,
 * and passes its path to MainWindow, which expands it into a chosen destination or beside the
 * archive depending on m_ExpandSettings. While a file is dragged over, a highlight animation
 * chosen by the file's extension is started once per drag. It is turned off on leave or drop using
 * the remembered type. Settings and About swap the visible panel, and Help opens a browser page
 * with the platform and OS version in its query.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using System.Windows.Interop;

namespace WpfExpander
{
    /// <summary>
    /// Interaction logic for mainviewcontrol.xaml
    /// </summary>
    public partial class main_view_control : UserControl
    {
        public main_view_control()
        {
            InitializeComponent();
            LoadStrings();
        }

        // Load strings for anything that lives in this control
        // and is different based on the user's locale
        private void LoadStrings()
        {
            title_text_DontDoIt.Text = MainWindow.GetStr("dont_do_it");
            title_text_Drop.Text = MainWindow.GetStr("drop_it");
            title_text_Drag.Text = MainWindow.GetStr("title_text_Drag");

            about_button.Content = MainWindow.GetStr("about_button");
            settings_button.Content = MainWindow.GetStr("settings_button");
            browse_button.Content = MainWindow.GetStr("browse_button");
            help_button.Content = MainWindow.GetStr("help_button");
            // Only the choose setting is described as asking for a destination; any other value is
            // labelled as expanding in place.
            if (MainWindow.m_ExpandSettings == MainWindow.eExpandSettings.choose)
            {
                textBlock_ExpandDest.Text = MainWindow.GetStr("Setting_AskDestination");
            }
            else
            {
                textBlock_ExpandDest.Text = MainWindow.GetStr("Setting_InPlace");
            }
        }
        /// <summary>
        /// Static, so all instances share these values. anim_already keeps OnDragOver, which fires
        /// repeatedly during a drag, from restarting the ON storyboard. anim_type records which
        /// storyboard ran, so StopAnim can play the matching OFF one.
        /// </summary>
        static bool anim_already=false;
        static string anim_type = "positive";

        public MainWindow mw()
        {
            return Application.Current.MainWindow as MainWindow;
        }
        // Choose File pressed
        private void ClickChooseFile(object sender, RoutedEventArgs e)
        {
            // The dialog's filter lists the same extensions that OnDragOver accepts, so the two
            // lists need to change together.
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            //Disable multiple file selection
            openFileDialog1.Multiselect = false;
            openFileDialog1.ValidateNames = true;

            //Show external links
            openFileDialog1.DereferenceLinks = true;
            
            // Check that files actually exist
            openFileDialog1.CheckFileExists = true;
            openFileDialog1.CheckPathExists=true;

            // Dialog title - localized
            openFileDialog1.Title = MainWindow.GetStr("open_dlg_title");

            //Show names
            openFileDialog1.ValidateNames = true;

            //filter
            openFileDialog1.Filter = MainWindow.GetStr("file_type_description")+"|*.sitx;*.zip;*.zipx;*.sit;*.sit5;*.rar";

            // Open dialog
            Nullable<bool> result = openFileDialog1.ShowDialog();

            // Extract if result was a valid file - suggest folder name
            if (result == true && result.HasValue)
            {
                // Store archive filename
                mw().m_archive_name = openFileDialog1.FileNames[0];

                // Same branching as OnPreviewDrop: choose asks for a destination, and any other
                // setting expands next to the archive.
                if (MainWindow.m_ExpandSettings == 
                    MainWindow.eExpandSettings.choose)
                {
                    // Ask for destination for this archive
                    mw().GetDestAndExpand(mw().m_archive_name);
                }
                else
                {
                    // Expand to the same folder
                    mw().ExpandIntoSameFolder(mw().m_archive_name);
                }
            }
        }
        private void ClickSettings(object sender, RoutedEventArgs e)
        {
            // Show settings panel
            mw().main_view_control.Visibility = Visibility.Hidden;
            mw().settings_control.Visibility = Visibility.Visible;
        }
        // Cick About button
        private void ClickAbout(object sender, RoutedEventArgs e)
        {
            // Show AboutBox
            mw().main_view_control.Visibility = Visibility.Hidden;
            mw().about_control.Visibility = Visibility.Visible;
        }
        // Show Help
        private void ClickHelp(object sender, RoutedEventArgs e)
        {
            // Version string
            string os=MainWindow.GetOSVersion();

            // Platform string
            string platform = Environment.Is64BitOperatingSystem?"EXW64":"EXW";

            // Open browser
            string url = string.Format("http://help.example/cgi-bin/cscgi.pl?" +
                                       "f=iShelp&p={0}&l={1}&o={2}",
                                       platform,
                                       "EN",
                                       os);

            // Process.Start with a URL string hands it to the shell, which opens the default
            // browser. The language parameter is always EN.
            Process.Start(url);

        }
        /// <summary>
        /// Only the first dropped path is checked. A .kraken file is tested before the archive
        /// extensions. A path that does not exist, or has any other extension, falls through to the
        /// error animation with Handled left false. For example, "B.ZIP" is lowercased, matches
        /// ".zip" and gets the positive animation.
        /// </summary>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            string[] formats = e.Data.GetFormats();

            foreach (string format in formats)
            {
                // Only the FileDrop format is examined; every branch inside breaks out of the
                // loop, so later formats are ignored.
                if (format == "FileDrop")
                {
                    string[] filepaths = e.Data.GetData("FileDrop") as string[];
                    if (filepaths.Length <= 0)
                    {
                        return;
                    }

                    if (File.Exists(filepaths[0]))
                    {
                        if (filepaths[0].ToLower().EndsWith(".kraken"))
                        {
                            // The ON storyboard starts only on the first DragOver of a drag;
                            // StopAnim resets the flag.
                            if (!anim_already)
                            {
                                Storyboard animation = (Storyboard)FindResource("FileOverDropArea_ON_Kraken");
                                animation.Begin();
                                anim_already = true;
                                anim_type = "kraken";
                            }

                            e.Effects = DragDropEffects.All;
                            e.Handled = true;
                            break;
                        }
                        if (filepaths[0].ToLower().EndsWith(".sitx") ||
                            filepaths[0].ToLower().EndsWith(".zip") ||
                            filepaths[0].ToLower().EndsWith(".sit") ||
                            filepaths[0].ToLower().EndsWith(".sit5") ||
                            filepaths[0].ToLower().EndsWith(".rar") ||
                            filepaths[0].ToLower().EndsWith(".zipx"))
                        {
                            if (!anim_already)
                            {
                                Storyboard animation = (Storyboard)FindResource("FileOverDropArea_ON");
                                animation.Begin();
                                anim_already = true;
                                anim_type = "positive";
                            }

                            e.Effects = DragDropEffects.All;
                            e.Handled = true;
                            break;
                        }
                    }
                    if (!anim_already)
                    {
                        Storyboard animation = (Storyboard)FindResource("FileOverDropAreaError_ON");
                        animation.Begin();
                        anim_already = true;
                        anim_type = "negative";
                    }
                    // Effects is All here too; only Handled differs from the accepted cases.
                    e.Effects = DragDropEffects.All;
                    e.Handled = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Handling the tunnelling preview event stops the bubbling Drop event from being raised
        /// for this drop.
        /// </summary>
        private void OnPreviewDrop(object sender, DragEventArgs e)
        {
            e.Handled = true;

            // The highlight is turned off before any early return, so rejected and multi-file
            // drops also clear it.
            StopAnim();

            string[] filepaths=e.Data.GetData("FileDrop") as string[];
            if (filepaths == null)
            {
                return;
            }
            // Several files are refused as a whole. For example, dropping three files shows the
            // only_one_file_drop message and nothing is expanded.
            if (filepaths.Length > 1)
            {
                MessageBox.Show(MainWindow.GetStr("only_one_file_drop"));
                e.Handled = true;
                return;
            }
            // An empty path array does nothing.
            if (filepaths.Length > 0)
            {
                // A .kraken file shows a new ee window and is not expanded.
                if (filepaths[0].ToLower().EndsWith(".kraken"))
                {
                    new ee().Show();
                    return;
                }

                if (MainWindow.m_ExpandSettings == 
                    MainWindow.eExpandSettings.choose)
                {
                    mw().GetDestAndExpand(filepaths[0]);
                }
                else
                {
                    mw().ExpandIntoSameFolder(filepaths[0]);
                }
            }
        }

        /// <summary>
        /// anim_type keeps its last value and starts as "positive", so a leave with no earlier
        /// DragOver plays the positive OFF storyboard. Any value other than "positive" or
        /// "negative", which means "kraken", selects the kraken OFF storyboard.
        /// </summary>
        private void StopAnim()
        {
            // Shut off animation
            anim_already = false;

            if (anim_type == "positive")
            {
                Storyboard animation = (Storyboard)FindResource("FileOverDropArea_OFF");
                animation.Begin();
            }
            else if (anim_type == "negative")
            {
                Storyboard animation = (Storyboard)FindResource("FileOverDropAreaError_OFF");
                animation.Begin();
            }
            else
            {
                Storyboard animation = (Storyboard)FindResource("FileOverDropArea_OFF_Kraken");
                animation.Begin();
            }
        }

        private void OnDragLeave(object sender, DragEventArgs e)
        {
            StopAnim();
        }

        /// <summary>
        /// Reloading strings on every show picks up any change to m_ExpandSettings made while this
        /// control was hidden.
        /// </summary>
        private void VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only care about visibility becoming true
            if ((bool)e.NewValue)
            {
                LoadStrings();
            }
        }
    }
}
