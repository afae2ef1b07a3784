/*
 * Expands archive files through a native decompressor and runs the window that shows its progress,
 * questions and results. The constructor loads registry settings and reads the command line. With
 * no archive argument it runs a synchronous update check. Otherwise it expands the archive into
 * its own folder, or into a folder the user picks after its write rights are checked. Expansion
 * runs on a worker thread, and the native code calls back into this class through a table of
 * function pointers. Each callback that needs the user marshals a panel onto the dispatcher and
 * blocks on a ManualResetEvent until it is signaled. The worker sets m_decompErr and m_canceled,
 * which DecompDone reads on the UI thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Path = System.IO.Path;

using System.Reflection;
using System.Net;
using System.IO;

using System.Security.Principal;
using System.Security.AccessControl;

namespace WpfExpander
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Looks up a string resource by key. An empty key returns an empty string. Any exception
        /// (a key not found, a non-string resource failing the cast, or no current Application) is
        /// swallowed, and the result stays "missing".
        /// </summary>
        public static String GetStr(String key) {
            String str = "missing";
            try
            {
                if (key=="")
                    return "";
                str = (string)Application.Current.FindResource(key);
            }
            catch (Exception)
            {
            }
            return str;
        }

        private void LoadStrings() {
        }

        /// <summary>
        /// Returns the text before the first paragraph tag or newline, or null if nothing is left.
        /// Empty pieces are dropped, so for "&lt;p&gt;1.2&lt;p&gt;x" the result is "1.2", and for
        /// "abc\nx" it is "abc".
        /// </summary>
        private string GetPData(string line)
        {
          string[] pd = { "<P>", "<p>", "\n" };
          string[] pda = line.Split(pd, StringSplitOptions.RemoveEmptyEntries);
          if (pda.Length < 1)
              return null;
          return pda[0];
        }

        /// <summary>
        /// Queries the update service with product code, language, OS code and running version. The
        /// first &lt;p&gt;…&lt;/p&gt; pair in the reply is the latest version and the second is the
        /// download location. Any exception from GetResponse returns false. version can already be
        /// assigned when a later step fails, so callers should only trust the ref values when the
        /// result is true.
        /// </summary>
        bool DoVersionCheck(String productcode, String lang, String os, ref String version, ref String dl_url, String myVersion)
        {
            String site_version_check = String.Format("https://www.updates.example/cgi-bin/cscgi.pl?f=vchk&p={0}&l={1}&o={2}&v={3}",
                    productcode, lang, os, myVersion);

            WebRequest request = WebRequest.Create(site_version_check);
            WebResponse response = null;
            try
            {
                response = request.GetResponse();
            }
            catch (Exception)
            {
                return false;
            }
            Stream dataStream = response.GetResponseStream();
            // Open the stream using a StreamReader for easy access.
            StreamReader reader = new StreamReader(dataStream);
            String dat = reader.ReadToEnd();
            response.Close();
            if (dat == null)
                return false;
            // The whole reply is lowercased so the tag search is case-insensitive, which also
            // lowercases the returned version and download text.
            dat = dat.ToLower();
            int l = dat.IndexOf("<p>", 0);
            // The closing tag is searched after the 3-character opening tag, and only if an
            // opening tag was found.
            int h = l == -1 ? -1 : dat.IndexOf("</p>", l + 3);
            if (l == -1 || h == -1)
                return false;
            // Example: for "<p>2.1</p>…", l is 0 and h is 6, so the substring starts at 3 with
            // length 6-0-3 = 3, giving "2.1".
            version = dat.Substring(l + 3, h - l - 3);
            if (string.IsNullOrEmpty(version))
                return false;

            // The second pair is searched after the first closing tag, and h + 4 skips the 4
            // characters of "</p>".
            l = dat.IndexOf("<p>", h + 4);
            h = dat.IndexOf("</p>", l + 3);
            if (l == -1 || h == -1)
                return false;
            dl_url = dat.Substring(l + 3, h - l - 3);
            if (string.IsNullOrEmpty(dl_url))
                return false;
            return true;
        }

        //! ret: bool needed
        private bool UpdatesNeeded()
        {
            String os = GetOSVersion();
            String latest_version = "";
            String dl_url = "";
            // The 64-bit product code is chosen from the operating system's bitness, not from the
            // bitness of this process.
            String productcode = Environment.Is64BitOperatingSystem ? "EXW64" : "EXW";
            Version ver_from_version_file = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            if (!DoVersionCheck(productcode, "EN", os, ref latest_version, ref dl_url, ver_from_version_file.ToString()))
                return false;

            if (latest_version == null)
                return false;
            Version online_version;
            if (!Version.TryParse(latest_version, out online_version))
                return false;
            if (online_version > ver_from_version_file)
            {
                updates_control.m_downloadurl = dl_url;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps callback delegates and the marshalled argument wrappers reachable while native
        /// code holds pointers to them. The garbage collector must not reclaim a delegate whose
        /// function pointer is still in the callback table. The list is cleared only after
        /// SimpleExpand returns.
        /// </summary>
        private List<Object> managed_objects = new List<Object>();
        /// <summary>
        /// Unmanaged block of function pointers allocated in SetUpCallbacks and freed by expandProc
        /// once the native call has finished.
        /// </summary>
        private IntPtr m_callbackTable;

        /// <summary>
        /// Shows the splash window before InitializeComponent, so it is visible while settings load
        /// and a possible update check runs. The main panel starts hidden so that no panel flashes
        /// before the launch mode is known.
        /// </summary>
        public MainWindow()
        {
            m_startup = new StartUp();
            m_startup.Show();
            InitializeComponent();
            this.main_view_control.Visibility = Visibility.Hidden;
            LoadSettings();
            this.Icon = null;

            // Argument 0 is compared with this assembly's path. If it matches, argument 1 (if
            // present) is the archive. If it matches and there is no argument 1, the program was
            // launched with nothing to open. If it does not match, argument 0 itself is treated as
            // the archive path.
            String[] cmdLine = Environment.GetCommandLineArgs();
            int commandLineIdx = 0;
            bool bLaunchedDirectly = false;

            if (cmdLine.Length > 0)
            {
                bool unix = false;
                // CodeBase is the assembly location in URI form, so it is run through Path
                // functions and split before comparing.
                string sourcePath = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                // An argument 0 that starts with a backslash is treated as a network path, so "\\"
                // is prepended to the compared path below.
                if (cmdLine[0].StartsWith(@"\"))
                    unix = true;
                // Splitting at the first backslash into at most two parts separates whatever
                // precedes it from the rest. Element 1 is what gets compared with the full path of
                // argument 0.
                string[] toMatchAgainst = Path.Combine(Path.GetDirectoryName(sourcePath), Path.GetFileName(sourcePath)).Split(new Char[] { '\\' }, 2);
                if (toMatchAgainst.Length > 0)
                {
                    if (unix)
                        toMatchAgainst[1] = @"\\" + toMatchAgainst[1];

                    // The comparison ignores case because Windows paths are case-insensitive.
                    if (String.Equals(Path.GetFullPath(cmdLine[0]), toMatchAgainst[1], StringComparison.OrdinalIgnoreCase))
                    {
                        if (cmdLine.Length > 1)
                            commandLineIdx = 1;
                        else
                            bLaunchedDirectly = true;
                    }
                }

                if (bLaunchedDirectly)
                { //ask for updates
                }
                else
                {
                    m_startup.Show();
                    this.main_view_control.Visibility = Visibility.Visible;

                    // "-in_place" forces expansion next to the archive whatever the
                    // expand-location setting says. The archive path is the following argument,
                    // and if it is absent nothing is expanded.
                    if (cmdLine[commandLineIdx] == "-in_place")
                    {
                        if (cmdLine.Length > commandLineIdx + 1)
                            ExpandIntoSameFolder(cmdLine[commandLineIdx + 1]);
                    }
                    else
                        if (m_ExpandSettings == eExpandSettings.choose)
                            GetDestAndExpand(cmdLine[commandLineIdx]);
                        else
                            ExpandIntoSameFolder(cmdLine[commandLineIdx]);
                }
            }

            // The update check only happens when there is no archive to open. It runs
            // synchronously inside the constructor, so the window waits for the network reply. If
            // no update is found, the main panel is shown instead.
            if (cmdLine.Length == 0 || bLaunchedDirectly)
            {//ask for update
                if (UpdatesNeeded())
                    updates_control.Visibility = Visibility.Visible;
                else
                    this.main_view_control.Visibility = Visibility.Visible;
            }
            m_startup.Close();
            LoadStrings();


            // Pack URI for the icon compiled into the application's resources. It is applied only
            // at the end, after Icon was cleared earlier in the constructor.
            Uri iconUri = new Uri("pack://application:,,,/ExpanderIcon_48x48.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
        }

        public String m_testArchiveName;
        /// <summary>
        /// Archive currently being expanded. ExpandIntoSameFolder and GetDestAndExpand set it, and
        /// Expand, DoChooseFolder, ShowPasswordUI and AccessProblemAnswered read it.
        /// </summary>
        public String m_archive_name;
        public bool m_isTesting;

        public enum eExpandSettings { same, choose }
        public enum eSurroundSettings { multiple, always, never }
        /// <summary>
        /// Set by the worker thread after SimpleExpand returns and read by DecompDone on the UI
        /// thread to choose between the success and interrupted displays.
        /// </summary>
        public bool m_decompErr;
        private bool m_analytics;
        public bool m_canceled;
        /// <summary>
        /// The settings are static and shared by all instances. LoadSettings fills them from the
        /// registry and SaveSettings writes them back.
        /// </summary>
        public static eExpandSettings m_ExpandSettings;
        public static eSurroundSettings m_SuroundSettings;
        public static bool m_delete_when_done = false;
        private StartUp m_startup;

        /// <summary>
        /// Defaults are assigned first, so any value not reached before an exception keeps its
        /// default. CreateSubKey opens the key or creates it if it does not exist, under the
        /// current user's hive. Unknown stored strings fall back to "never" and "choose".
        /// </summary>
        private void LoadSettings()
        {
            m_ExpandSettings = eExpandSettings.choose;
            m_SuroundSettings = eSurroundSettings.never;
            m_delete_when_done = false;
            m_analytics = false;
            try
            {
                Microsoft.Win32.RegistryKey software = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("software\\PelsaTor\\StuffItExpander");
                // Analytics is on only if the stored string is exactly "true" (case-sensitive). A
                // non-string value makes the cast throw, which lands in the catch below.
                m_analytics = "true" == (String)software.GetValue("analytics", "false");

                String suroundStr = (String)software.GetValue("surrounding-folder", "never");
                switch (suroundStr)
                {
                    case "never":
                        m_SuroundSettings = eSurroundSettings.never;
                        break;
                    case "always":
                        m_SuroundSettings = eSurroundSettings.always;
                        break;
                    case "multiple":
                        m_SuroundSettings = eSurroundSettings.multiple;
                        break;
                    default:
                        m_SuroundSettings = eSurroundSettings.never;
                        break;
                }

                String expandStr = (String)software.GetValue("expand-location", "choose");
                switch (expandStr)
                {
                    case "choose":
                        m_ExpandSettings = eExpandSettings.choose;
                        break;
                    case "same":
                        m_ExpandSettings = eExpandSettings.same;
                        break;
                    default:
                        m_ExpandSettings = eExpandSettings.choose;
                        break;
                }
                // SaveSettings stores the bool with SetValue, which writes it as the string "True"
                // or "False", and Convert.ToBoolean parses either back. Any other text throws a
                // FormatException, which is caught below.
                m_delete_when_done = Convert.ToBoolean(software.GetValue("delete-original", false));

                software.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("There was a failure trying to open:\nHKEY_CURRENT_USER\\software\\PelsaTor\\StuffItExpander\nThe exception reported:\n" + ex.Message);
            }
        }

        /// <summary>
        /// Writes the same value names LoadSettings reads, except analytics, which is never written
        /// here. There is no catch, so registry exceptions reach the caller.
        /// </summary>
        public void SaveSettings()
        {
            Microsoft.Win32.RegistryKey software = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("software\\PelsaTor\\StuffItExpander");

            String suroundVals = "never";
            switch (m_SuroundSettings)
            {
                case eSurroundSettings.never:
                    suroundVals = "never";
                    break;
                case eSurroundSettings.multiple:
                    suroundVals = "multiple";
                    break;
                case eSurroundSettings.always:
                    suroundVals = "always";
                    break;
            }
            software.SetValue("surrounding-folder", suroundVals);

            String expandVals = "choose";
            switch (m_ExpandSettings)
            {
                case eExpandSettings.choose:
                    expandVals = "choose";
                    break;
                case eExpandSettings.same:
                    expandVals = "same";
                    break;
            }
            software.SetValue("expand-location", expandVals);

            software.SetValue("delete-original", m_delete_when_done);
            software.Close();
        }

        /// <summary>
        /// Asks for a destination folder with the Windows Forms folder browser, starting in the
        /// archive's folder and naming the archive in the description. Returns false on any result
        /// other than OK, leaving path as ".//". Activate brings this window forward so the modal
        /// dialog appears in front.
        /// </summary>
        private bool DoChooseFolder(out String path)
        {
            path = ".//";
            using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                dlg.SelectedPath = System.IO.Path.GetDirectoryName(m_archive_name);
                dlg.Description = "Please select folder to extract archive" + "\n" + System.IO.Path.GetFileName(m_archive_name);
                this.Activate();
                System.Windows.Forms.DialogResult res = dlg.ShowDialog();
                if (System.Windows.Forms.DialogResult.OK == res)
                {
                    path = dlg.SelectedPath;
                    return true;
                }
                return false;
            }
        }

        public string mDestDir;

        /// <summary>
        /// The destination is the archive's own directory, e.g. C:\dl\a.sitx expands into C:\dl.
        /// </summary>
        public void ExpandIntoSameFolder(String file)
        {
            m_archive_name = file;
            String path = System.IO.Path.GetDirectoryName(file);
            Expand(path);
        }

        private String GetFileNameSoloWithoutExt(String full)
        {
            return System.IO.Path.GetFileNameWithoutExtension(full);
        }

        private String GetFileDir(String path)
        {
            return System.IO.Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Decides whether the user's ACL entries grant all of expectedRights on path. Both
        /// explicit and inherited rules are read as SIDs and filtered to the user's own SID or any
        /// of its groups. Deny bits are then removed from the combined allow bits. Example: allow
        /// Modify plus deny WriteData leaves WriteData cleared, so a request for
        /// WriteData|AppendData|WriteAttributes returns false. Only ACL entries are consulted.
        /// </summary>
        private bool CheckFolderAccess(WindowsIdentity user, string path, FileSystemRights expectedRights)
        {
            FileInfo info = new FileInfo(path);
            AuthorizationRuleCollection acl = info.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));

            var rules = from AuthorizationRule rule in acl
                        where user.User.Equals(rule.IdentityReference) || user.Groups.Contains(rule.IdentityReference)
                        select rule;

            FileSystemRights denies = 0;
            FileSystemRights allows = 0;

            foreach (FileSystemAccessRule rule in rules)
            {

                if (rule.AccessControlType.Equals(AccessControlType.Deny))
                    denies |= rule.FileSystemRights;
                else if (rule.AccessControlType.Equals(AccessControlType.Allow))
                    allows |= rule.FileSystemRights;
            }

            // Deny wins over allow for every bit, whatever order the rules appear in.
            allows &= ~denies;

            return (allows & expectedRights) == expectedRights;
        }

        /// <summary>
        /// If the picker is cancelled, nothing happens. When the folder lacks write rights, the
        /// access-problem panel is shown. A BackgroundWorker then blocks on a fresh event so the UI
        /// thread stays free. AccessProblemAnswered runs once that event is signaled.
        /// </summary>
        public void GetDestAndExpand(String file)
        {
            m_archive_name = file;
            if (!DoChooseFolder(out mDestDir))
                return;
            if (CheckFolderAccess(WindowsIdentity.GetCurrent(), mDestDir, FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.WriteAttributes))
            {
                Expand(mDestDir);
            }
            else
            {
                access_problem_control.Visibility = Visibility.Visible;
                this.main_view_control.Visibility = Visibility.Hidden;
                System.ComponentModel.BackgroundWorker back_thr = new System.ComponentModel.BackgroundWorker();
                back_thr.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(AccessProblemAnswered);
                back_thr.DoWork += new System.ComponentModel.DoWorkEventHandler(AccessProblemWait);
                // The event is created here and handed to the panel, and the same instance is
                // passed to the worker, so signaling it from the panel is what ends the wait.
                access_problem_control.m_event = new System.Threading.ManualResetEvent(false);
                back_thr.RunWorkerAsync(access_problem_control.m_event);
            }
        }

        private void AccessProblemWait(Object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.Threading.ManualResetEvent ev = e.Argument as System.Threading.ManualResetEvent;
            ev.WaitOne();
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, so the UI can be changed
        /// here. "select" asks for a folder again through GetDestAndExpand, "continue" expands into
        /// the checked folder anyway, and any other answer does nothing.
        /// </summary>
        private void AccessProblemAnswered(Object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            switch (access_problem_control.m_resp)
            {
                case "select":
                    GetDestAndExpand(m_archive_name);
                    break;
                case "continue":
                    Expand(mDestDir);
                    break;
                case "cancel":
                default:
                    break;
            }
        }

        #region callbacks
        /// <summary>
        /// Single-argument delegate used to send one boxed value to a UI method through
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void ProgressDelegate(Object o);

        private void UpdateProgressBar(Object o)
        {
            // The argument must be a boxed double. progress_callback converts the native
            // percentage text before sending it.
            double percent = (double)o;
            progress_control.SetProgressValue(percent);
        }

        private void UpdateProgressPause(Object o)
        {
            bool paused = (bool)o;
            if (paused)
                progress_control.SetProgressPause();
            else
                progress_control.SetProgressOn();
        }
        #endregion

        /// <summary>
        /// Runs on the UI thread. It gives the conflict panel the event to release the waiting
        /// worker and the file name to show, then swaps it in for the progress panel.
        /// </summary>
        private void ShowConflictDialog(Object o)
        {
            conflictInfo ci = o as conflictInfo;
            conflict_control.m_gotResponse = ci.resp;
            conflict_control.m_filename = ci.filename;
            conflict_control.Visibility = Visibility.Visible;
            progress_control.Visibility = Visibility.Hidden;
        }

        private delegate void delGetResp(Object o);

        /// <summary>
        /// Called from native code on the expansion thread when an output file already exists. Once
        /// the user has chosen apply-to-all, the stored answer is reused without showing anything.
        /// Otherwise progress is paused, the panel is shown through the dispatcher, and the thread
        /// blocks until the answer arrives. The flags are then mapped to "skip", "overwrite" or
        /// "cancel". If none is set, resolution keeps whatever value the native side passed in.
        /// </summary>
        private void conflict_callback(IntPtr filename, ref String resolution)
        {
            if ((System.Windows.Application.Current != null) && (!m_apply_to_all_conflicts))
            {
                System.Threading.ManualResetEvent response_arrived = new System.Threading.ManualResetEvent(false);
                String fn = Utils.ToUtf16(new SWIGTYPE_p_unsigned_char(filename, false));
                conflictInfo ci = new conflictInfo(fn, response_arrived);

                ProgressDelegate cb = new ProgressDelegate(UpdateProgressPause);

                delGetResp gui = new delGetResp(ShowConflictDialog);

                // The answer flags are cleared before each question so an earlier answer cannot
                // carry over.
                if (!m_apply_to_all_conflicts)
                {
                    conflict_control.m_skip = false;
                    conflict_control.m_cancel = false;
                    conflict_control.m_overwrite = false;
                }

                System.Windows.Application.Current.Dispatcher.Invoke(cb, true);
                System.Windows.Application.Current.Dispatcher.Invoke(gui, ci);
                response_arrived.WaitOne();
                // Checked in order skip, overwrite, cancel, so a later flag replaces an earlier
                // one. Cancel also sets the native abort request.
                if (conflict_control.m_skip)
                    resolution = "skip";
                if (conflict_control.m_overwrite)
                    resolution = "overwrite";
                if (conflict_control.m_cancel)
                {
                    resolution = "cancel";
                    swigStuff.AbortExpansion(true);
                }
                System.Windows.Application.Current.Dispatcher.Invoke(cb, false);

                // When the panel's apply-to-all flag is set, this answer is stored and every later
                // conflict in this expansion returns it directly. Expand resets the flag for each
                // new archive.
                m_apply_to_all_conflicts = conflict_control.m_apply_to_all_conflicts;
                if (m_apply_to_all_conflicts)
                {
                    conflict_application_action = resolution;
                }
            }
            else if (System.Windows.Application.Current != null) {
                resolution = conflict_application_action;
            }
        }

        /// <summary>
        /// Asks the user to locate the next segment file of a multi-part archive, starting from the
        /// folder and name the native side expected. Any result other than OK sets the native abort
        /// request and leaves selectedName unchanged.
        /// </summary>
        private void findFile_callback(String expectedFilename, ref String selectedName)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            dlg.Multiselect = false;
            dlg.ValidateNames = true;
            dlg.DereferenceLinks = true;
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.Title = "Find next segment file";
            dlg.DefaultExt = ".sitx";
            dlg.InitialDirectory = Path.GetDirectoryName(expectedFilename);
            dlg.FileName = Path.GetFileName(expectedFilename);

            bool? result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, which is true only when the user confirmed a
            // file.
            if (result.GetValueOrDefault() && result.HasValue)
            {
                selectedName = dlg.FileNames[0];
            }
            else
            {
                swigStuff.AbortExpansion(true);
            }
        }

        private delegate void WriteFailDelegate(Object o, String title, String filename, String error);

        /// <summary>
        /// Runs on the UI thread. It hides progress, gives the write-failure panel the waiting
        /// event and its text, then flashes its background from red to transparent over 333 ms and
        /// beeps. A new brush is assigned because the animation needs a brush it can change.
        /// </summary>
        private void ShowWriteFailAlert(Object o, String title, String filename, String error)
        {
            progress_control.Visibility = Visibility.Hidden;
            write_fail_control.m_event = (System.Threading.ManualResetEvent)o;
            write_fail_control.SetText(title, filename, error);
            write_fail_control.Visibility = Visibility.Visible;
            write_fail_control.Background = new SolidColorBrush();
            write_fail_control.Background.BeginAnimation(SolidColorBrush.ColorProperty, new System.Windows.Media.Animation.ColorAnimation(Colors.Red, Colors.Transparent, TimeSpan.FromMilliseconds(333)));
            System.Media.SystemSounds.Beep.Play();
        }

        /// <summary>
        /// Native code passes a single string of the form "file&lt;TAB&gt;error". Example:
        /// "C:\out\a.txt\tAccess denied" yields file "C:\out\a.txt" and error "Access denied". With
        /// no tab the error is empty. An existing directory at that path gets the directory
        /// question and no error text. The thread blocks until the panel signals, then returns the
        /// panel's response.
        /// </summary>
        private void write_fail_callback(IntPtr filenameTabMsg, ref String resolution)
        {
            String fn = Utils.ToUtf16(new SWIGTYPE_p_unsigned_char(filenameTabMsg, false));

            // At most two parts, so any tabs inside the error message stay part of it.
            String[] parts = fn.Split(new Char[] {'\t'}, 2);
            String filename = parts[0];
            String error_msg = (parts.Length < 2) ? "" : parts[1];

            String title = "";
            if (System.IO.Directory.Exists(filename))
            {
                title = GetStr("conflict_question_directory");
                error_msg = "";
            }
            else
                title = GetStr("conflict_question");

            if (System.Windows.Application.Current != null)
            {
                System.Threading.ManualResetEvent response_arrived = new System.Threading.ManualResetEvent(false);
                WriteFailDelegate gui = new WriteFailDelegate(ShowWriteFailAlert);

                System.Windows.Application.Current.Dispatcher.Invoke(gui, response_arrived, title, filename, error_msg);
                response_arrived.WaitOne();
            }

            // When there is no current Application the panel is never shown, and this reads
            // whatever response the panel last held.
            resolution = write_fail_control.m_resp;
        }
        private void progress_callback(String filename, String percent)
        {
            double fpercent = Convert.ToDouble(percent);
            ProgressDelegate cb = new ProgressDelegate(UpdateProgressBar);
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(cb, fpercent);
            }
        }
        
        private delegate void AlertDelegate(Object o);

        /// <summary>
        /// Runs on the UI thread. Progress is stopped and hidden, and the notification panel
        /// receives the event that releases the blocked callback.
        /// </summary>
        private void ShowUserAlert(Object o)
        {
            progress_control.Visibility = Visibility.Hidden;
            progress_control.SetProgressOff();
            notify_control.m_event = (System.Threading.ManualResetEvent)o;
            notify_control.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The alert fields are set from the expansion thread before the UI is invoked. The thread
        /// then waits until the notification panel signals the event.
        /// </summary>
        private void alert_user_callback(String code, String type)
        {
            notify_control.m_code = code;
            notify_control.m_type = type;
            AlertDelegate cb = new AlertDelegate(ShowUserAlert);
            if (System.Windows.Application.Current != null)
            {
                System.Threading.ManualResetEvent response_arrived = new System.Threading.ManualResetEvent(false);
                System.Windows.Application.Current.Dispatcher.Invoke(cb, response_arrived);
                response_arrived.WaitOne();
            }
        }

        /// <summary>
        /// Same as alert_user_callback, but it also passes the file name the alert refers to.
        /// </summary>
        private void alert_user_callback2(String code, String filename, String type)
        {
            notify_control.m_code = code;
            notify_control.m_type = type;
            notify_control.m_filename = filename;
            AlertDelegate cb = new AlertDelegate(ShowUserAlert);
            if (System.Windows.Application.Current != null)
            {
                System.Threading.ManualResetEvent response_arrived = new System.Threading.ManualResetEvent(false);
                System.Windows.Application.Current.Dispatcher.Invoke(cb, response_arrived);
                response_arrived.WaitOne();
            }
        }

        /// <summary>
        /// Shows the password panel for the current archive. The wrong-password line is visible on
        /// every attempt after the first.
        /// </summary>
        private void ShowPasswordUI(Object o)
        {
            passwordInfo pi = o as passwordInfo;
            password_control.m_passwordEntered = pi.m_entered;
            password_control.m_filename = m_archive_name;
            password_control.Visibility = Visibility.Visible;
            if (!pi.m_firstTry)
                password_control.wrong_password_text.Visibility = Visibility.Visible;
            else
                password_control.wrong_password_text.Visibility = Visibility.Hidden;
            progress_control.Visibility = Visibility.Hidden;
        }

        private delegate void delGetPass(Object pi);
        /// <summary>
        /// The native side passes a raw byte buffer that this callback fills in place with the
        /// password.
        /// </summary>
        private unsafe delegate void del_password_callback(String attemptNumber, byte* s);

        private class passwordInfo
        {
            public System.Threading.ManualResetEvent m_entered;
            public bool m_firstTry;
            public passwordInfo(System.Threading.ManualResetEvent entered, bool firstTry)
            {
                m_entered = entered;
                m_firstTry = firstTry;
            }
        }

        private class conflictInfo
        {
            public String filename;
            public System.Threading.ManualResetEvent resp;

            public conflictInfo(String fn, System.Threading.ManualResetEvent r)
            {
                filename = fn;
                resp = r;
            }
        }

        /// <summary>
        /// Pauses progress, shows the password panel, and blocks until it signals. attemptNumber
        /// "0" counts as the first try. An entered password is written to the native buffer as
        /// UTF-8 with a terminating zero byte. If no password was set, the native abort request is
        /// raised instead.
        /// </summary>
        private unsafe void password_callback(String attemptNumber, byte* s)
        {
            ProgressDelegate cb = new ProgressDelegate(UpdateProgressPause);
            delGetPass gui = new delGetPass(ShowPasswordUI);
            if (System.Windows.Application.Current != null)
            {
                System.Threading.ManualResetEvent response_arrived = new System.Threading.ManualResetEvent(false);
                passwordInfo pi = new passwordInfo(response_arrived, attemptNumber == "0");
                System.Windows.Application.Current.Dispatcher.Invoke(cb, true);
                System.Windows.Application.Current.Dispatcher.Invoke(gui, pi);
                response_arrived.WaitOne();
                System.Windows.Application.Current.Dispatcher.Invoke(cb, false);

                if (password_control.m_wasSet)
                {
                    System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();
                    Byte[] data = enc.GetBytes(password_control.m_password);
                    // The limit counts UTF-8 bytes, not characters, so non-ASCII text reaches it
                    // sooner. At 1023 bytes plus the zero terminator, at most 1024 bytes are
                    // written. A longer password shows a message and leaves the buffer untouched.
                    if (data.Length > 1023)
                    {
                        MessageBox.Show("Password length is limited to 1023 chars");
                        return;
                    }
                    int idx = 0;
                    foreach (Byte uni in data) {
                        s[idx++] = uni;
                    }
                    s[idx] = 0;
                }
                else
                {
                    swigStuff.AbortExpansion(true);
                }
            }
        }

        private delegate void delDecompDone();
        /// <summary>
        /// Runs on the UI thread after the worker finishes. The cancel button is swapped for done,
        /// and open-folder is offered unless the user cancelled. A clean run shows 100% with the
        /// done text. An error or cancel resets the bar to 0 and marks it aborted with the matching
        /// resource key.
        /// </summary>
        private void DecompDone()
        {
            progress_control.done_button.Visibility = Visibility.Visible;
            progress_control.cancel_button.Visibility = Visibility.Hidden;
            progress_control.open_folder_button.Visibility = m_canceled ? Visibility.Hidden : Visibility.Visible;
            if (!m_decompErr && !m_canceled)
            {
                progress_control.SetProgressValue(100);
                progress_control.SetProgressOff();
                progress_control.action_text.Text = GetStr("done_expanding");
            }
            else
            {
                progress_control.SetProgressValue(0);
                progress_control.SetProgressOff();
                progress_control.SetProgressAbort(m_canceled ? "prog_aborted" : "prog_error");
                progress_control.action_text.Text = GetStr("expansion_interrupted");
            }
        }

        private void ShowUnsupportedArchiveUI(Object o)
        {
            unsuported_archive_control.m_event = o as System.Threading.ManualResetEvent;
            unsuported_archive_control.Visibility = Visibility.Visible;
            progress_control.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shows the unsupported-version panel and blocks until it signals. Only a "cancel"
        /// response cancels, and any other response continues. Without a current Application,
        /// action is left as the native side passed it.
        /// </summary>
        private void unsupprtedVersionWarning_callback(String filename, ref String action)
        {
            delGetPass gui = new delGetPass(ShowUnsupportedArchiveUI);
            if (System.Windows.Application.Current != null)
            {
                System.Threading.ManualResetEvent response_arrived = new System.Threading.ManualResetEvent(false);
                System.Windows.Application.Current.Dispatcher.Invoke(gui, response_arrived);
                response_arrived.WaitOne();
                
                if (unsuported_archive_control.m_resp == "cancel")
                    action = "cancel";
                else
                    action = "continue";
            }
        }
        /// <summary>
        /// Builds the unmanaged callback table for SimpleExpand. The eight pointers are stored in a
        /// fixed order: conflict, write failure, progress, password, find file, unsupported
        /// version, alert, alert with file name. The native side reads them by position, so
        /// reordering breaks it. The size is pointer size times 8, e.g. 64 bytes in a 64-bit
        /// process. Every delegate is added to managed_objects so its function pointer stays valid.
        /// </summary>
        private unsafe SWIGTYPE_p_void SetUpCallbacks()
        {
            native_conflict_callback conflictCallback = conflict_callback;
            IntPtr conflictCB =
                   Marshal.GetFunctionPointerForDelegate(conflictCallback);

            // The write-failure and unsupported-version callbacks reuse the conflict and find-file
            // delegate types because their signatures match.
            native_conflict_callback errorDetailsCallback = write_fail_callback;
            IntPtr errorDetailsCB =
                   Marshal.GetFunctionPointerForDelegate(errorDetailsCallback);

            native_progress_callback progressCallback = progress_callback;
            IntPtr progressCB =
                   Marshal.GetFunctionPointerForDelegate(progressCallback);

            del_password_callback pswdCallback = password_callback;
            IntPtr pswdCB =
                   Marshal.GetFunctionPointerForDelegate(pswdCallback);

            native_FindFile_callback findFileCallback = findFile_callback;
            IntPtr findFileCB =
                    Marshal.GetFunctionPointerForDelegate(findFileCallback);

            native_FindFile_callback warnUnsupportedCallback = unsupprtedVersionWarning_callback;
            IntPtr warnUnsupportedCB =
                    Marshal.GetFunctionPointerForDelegate(warnUnsupportedCallback);

            native_alert_user_callback alertCallback = alert_user_callback;
            IntPtr alertCB =
                    Marshal.GetFunctionPointerForDelegate(alertCallback);

            native_alert_user_callback2 alertCallback2 = alert_user_callback2;
            IntPtr alertCB2 =
                    Marshal.GetFunctionPointerForDelegate(alertCallback2);

            IntPtr[] callbackSet = new IntPtr[] { conflictCB, errorDetailsCB, progressCB, pswdCB, findFileCB, warnUnsupportedCB, alertCB, alertCB2 };
            int sizeOfPointer = Marshal.SizeOf(callbackSet[0]) * callbackSet.Length;
            IntPtr ptrForCallbacks = m_callbackTable = Marshal.AllocHGlobal(sizeOfPointer);
            Marshal.Copy(callbackSet, 0, ptrForCallbacks, callbackSet.Length);
            managed_objects.Add(conflictCallback);
            managed_objects.Add(errorDetailsCallback);
            managed_objects.Add(progressCallback);
            managed_objects.Add(pswdCallback);
            managed_objects.Add(findFileCallback);
            managed_objects.Add(warnUnsupportedCallback);
            managed_objects.Add(alertCallback);
            managed_objects.Add(alertCallback2);
            return new SWIGTYPE_p_void(ptrForCallbacks, true);
        }
        /// <summary>
        /// Delegate types whose function pointers the native decompressor calls. String parameters
        /// use the default marshalling, and ref strings let the callback hand an answer back.
        /// </summary>
        delegate void native_conflict_callback(IntPtr filename, ref String resolution);

        delegate void native_progress_callback(String filename, String percent);

        delegate void native_FindFile_callback(String filename, ref String resolution);

        delegate void native_alert_user_callback(String code, String icon);

        delegate void native_alert_user_callback2(String code, String filename, String icon);


        /// <summary>
        /// Bundles archive path and destination into the single object a ParameterizedThreadStart
        /// accepts.
        /// </summary>
        private class ExpandParams
        {
            public String m_file;
            public String m_dest;

            public ExpandParams(String file, String dest) {
                m_file = file;
                m_dest = dest;
            }
        }



        /// <summary>
        /// Body of the expansion thread. It builds the callback table, maps the surround-folder
        /// setting to the native option, converts both paths to UTF-8, and runs SimpleExpand. The
        /// result decides m_decompErr and m_canceled. After the native call returns, the kept
        /// objects are released, the table is freed, and DecompDone is invoked on the UI thread.
        /// </summary>
        private void expandProc(Object param)
        {
            SWIGTYPE_p_void pcallbackSet = SetUpCallbacks();
            managed_objects.Add(pcallbackSet);

            ExpandParams expParam = (ExpandParams)param;
            topFolderOption topDir = topFolderOption.never;
            switch (m_SuroundSettings)
            {
                case eSurroundSettings.multiple:
                    topDir = topFolderOption.whenMultipleFiles;
                    break;
                case eSurroundSettings.always:
                    topDir = topFolderOption.always;
                    break;
                case eSurroundSettings.never:
                    topDir = topFolderOption.never;
                    break;
                default:
                    topDir = topFolderOption.never;
                    break;
            }
            // The native call takes UTF-8 paths, so both strings are converted here. The wrappers
            // are kept in managed_objects until the call completes.
            Utf8Str file = new Utf8Str(Utils.ToUtf8(expParam.m_file));
            Utf8Str dest = new Utf8Str(Utils.ToUtf8(expParam.m_dest));

            managed_objects.Add(file);
            managed_objects.Add(dest);
            managed_objects.Add(topDir);

            managed_objects.Add(m_analytics);
            try
            {
                m_canceled = false;
                // Clears any abort request a previous run or callback left set, so this expansion
                // is not cancelled at once.
                swigStuff.AbortExpansion(false);
                DecompressorError err_code = swigStuff.SimpleExpand(file, dest, null, pcallbackSet, topDir, m_analytics);

                if (err_code == DecompressorError.eDecompNoError)
                {
                    // The original archive is deleted only after a clean expansion with
                    // delete-original enabled. A failed delete is reported but still counts as
                    // success.
                    if (m_delete_when_done)
                    {
                        try
                        {
                            File.Delete(expParam.m_file);
                        }
                        catch (Exception)
                        {
                            // The delete_error resource text is used as a format string, with the
                            // archive path as {0}.
                            MessageBox.Show(String.Format(GetStr("delete_error"), expParam.m_file));
                        }
                    }
                    m_decompErr = false;
                }
                else if (err_code == DecompressorError.eDecompCancel)
                {
                    m_decompErr = false;
                    m_canceled = true;
                }
                else
                    m_decompErr = true;
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                m_decompErr = true;
            }

            // Released only after SimpleExpand has returned, since the native side no longer needs
            // the delegates or the table.
            managed_objects.Clear();
            Marshal.FreeHGlobal(m_callbackTable);

            delDecompDone cb = new delDecompDone(DecompDone);
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(cb);
            }
        }

        System.Threading.Thread m_ExpandThread;

        /// <summary>
        /// Starts expandProc on a new thread with default settings, so it is a foreground thread.
        /// It returns the thread so OnClosed can abort it.
        /// </summary>
        private System.Threading.Thread ThreadedExpand(String file, String dest)
        {
            System.Threading.ParameterizedThreadStart procThr = expandProc;
            System.Threading.Thread thread = new System.Threading.Thread(procThr);
            ExpandParams prmPackage = new ExpandParams(file, dest);
            thread.Start(prmPackage);
            return thread;
        }

        /// <summary>
        /// Per-expansion conflict state. Expand resets the flag, and conflict_callback reads and
        /// writes both fields from the worker thread.
        /// </summary>
        bool m_apply_to_all_conflicts = false;
        String conflict_application_action;

        /// <summary>
        /// The two discarded conversions run first so that a path that cannot be converted throws
        /// here, on the UI thread, before any worker starts. The catch then reports it. After that
        /// the apply-to-all answer is reset, the worker starts, and the progress panel replaces the
        /// main panel.
        /// </summary>
        void Expand(String dest)
        {
            try
            {
                new Utf8Str(Utils.ToUtf8(m_archive_name));
                new Utf8Str(Utils.ToUtf8(dest));
                m_apply_to_all_conflicts = false;
                m_ExpandThread = ThreadedExpand(m_archive_name, dest);
                progress_control.ResetProgress(System.IO.Path.GetFileName(m_archive_name), dest);
                progress_control.Visibility = Visibility.Visible;
                this.main_view_control.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                // The inner exception is reported when present, since it carries the underlying
                // failure.
                if (ex.InnerException == null)
                {
                    MessageBox.Show("exception: " + ex.ToString());
                }
                else
                {
                    MessageBox.Show("exception: " + ex.InnerException.ToString());
                }
            }
        }

        /// <summary>
        /// Raises the native abort request and aborts a running worker. It then ends the process so
        /// no blocked or foreground thread can keep it alive after the window closes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            swigStuff.AbortExpansion(true);
            if (m_ExpandThread != null)
            {
                if (m_ExpandThread.IsAlive)
                    m_ExpandThread.Abort();
            }
            Process.GetCurrentProcess().Kill();
            base.OnClosed(e);
        }

        /// <summary>
        /// Maps the reported OS major and minor version to the short code sent with the update
        /// check, e.g. 6.1 gives "W7" and 10.x gives "W10". Any version not listed, including
        /// unknown 5.x and 6.x minors, falls back to "WV".
        /// </summary>
        public static String GetOSVersion()
        {
            Int32 dwVersion = Environment.OSVersion.Version.Major;
            switch (dwVersion)
            {
                case 4: return "WNT";
                case 5:
                    {
                        Int32 dwVersionMinor = Environment.OSVersion.Version.Minor;
                        switch (dwVersionMinor)
                        {
                            case 0: return "W2K";
                            case 1: return "WXP";
                            case 2: return "WS2003";
                        }
                    }
                    break;
                case 6:
                    {
                        Int32 dwVersionMinor = Environment.OSVersion.Version.Minor;
                        switch (dwVersionMinor)
                        {
                            case 0: return "WV";
                            case 1: return "W7";
                            case 2: return "W8";
                        }
                    }
                    break;
                case 10:
                    return "W10";
            }
            return "WV";
        }

        /// <summary>
        /// Lets the user drag the window by pressing the left mouse button on the element wired to
        /// this handler.
        /// </summary>
        private void OnDragMoveWindow(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void Minimize(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Button handler with the same name as Window.Close. The call below resolves to the
        /// parameterless Window.Close, so it closes the window rather than recursing.
        /// </summary>
        private void Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Closes the splash window if it is still visible once the main window has loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (m_startup.IsVisible) m_startup.Close();
        }
    }

}
