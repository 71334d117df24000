/*
 * Serves as a checklist of hardware and system tests: most button handlers take the application's
 * MainWindow, log a heading through its writeDebug, start a tool and then paint their own button
 * YellowGreen to mark the test as done. The tools are shell URIs, control panel applets, the
 * KeyboardWindow and Pixeltester windows, a Windows Update run through WUApiLib, a thread for the
 * main window's activation check, and autorun.bat from the temp CZTEMP folder started elevated.
 * writeRichDebugLog renders one log line as colored runs in tbDebugInfo. Closing the window only
 * hides it, together with the main window's assetWindow.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Threading;
using System.Diagnostics;

namespace cLauncher
{
    public partial class DebugWindow : Window
    {
        public DebugWindow()
        {
            // InitializeComponent creates tbDebugInfo from the XAML, so it has to run before a
            // document can be assigned to it on the next line.
            InitializeComponent();
            // Add empty doc - is emty op eerste run
            tbDebugInfo.Document = new System.Windows.Documents.FlowDocument();
        }

        #region Buttons

        /// <summary>
        /// Re-runs the main window's specs check; unlike the other handlers it has no try/catch and
        /// does not recolor its button, so an exception from doSpecsCheck is not swallowed here.
        /// </summary>
        private void btnRedoCheck_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
            mw.doSpecsCheck();
        }

        private void btnCameraStart_Click(object sender, RoutedEventArgs e)
        {
            // The button color is set only after every earlier step succeeds; if Process.Start
            // fails, the empty catch skips the color change and the closing separator, so the
            // button stays uncolored and nothing reports the failure.
            try
            {
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
                mw.writeDebug("CameraStartCheck", "#FFD3D3D3", true);
                // see https://docs.microsoft.com/en-us/windows/uwp/launch-resume/launch-camera-app
                System.Diagnostics.Process.Start("microsoft.windows.camera:");
                
                // flag in button verzetten
                btnCameraStart.Background = new SolidColorBrush(Colors.YellowGreen);
                mw.writeDebug("----", "#FFD3D3D3", true);
            }
            catch { }
        }

        private void btnSoundCheckStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
                mw.writeDebug("SoundCheckStart", "#FFD3D3D3", true);
                // de 5 grootste wav bestanden in windows/media afspelen
                // Get wav files sorted by size (bigger equals better sound?)
                List<string> sds = Directory.GetFiles("c:\\Windows\\Media", "*.wav").OrderByDescending(f => new FileInfo(f).Length).ToList();
                mw.writeDebug(sds.Count.ToString() + " WAV geluidsbestanden gevonden", "#FFD3D3D3", true);

                // j counts every file while only indices below max are played, so with 12 files
                // the loop runs 12 times and plays files 0 through 4; with fewer than five files
                // all of them play.
                int max = 5;
                int j = 0;
                foreach (string s in sds)
                {
                    if (j < max)
                    {
                        mw.writeDebug("Afspelen: " + s, "#FFD3D3D3", true);
                        // Each file gets its own MediaPlayer, and Play returns without waiting for
                        // the sound to finish, so the selected sounds start almost together and
                        // overlap.
                        var player = new System.Windows.Media.MediaPlayer();
                        player.Open(new Uri(s));
                        player.Play();
                    }
                    j++;
                }
                // flag in button verzetten
                btnSoundCheckStart.Background = new SolidColorBrush(Colors.YellowGreen);
                mw.writeDebug("----", "#FFD3D3D3", true);
            }
            catch { }
        }

        private void btnMicCheckStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
                mw.writeDebug("MicStartCheck", "#FFD3D3D3", true);
                // mmsys.cpl is the Sound control panel, where playback and recording devices can
                // be checked; the handler does not wait for it to close before marking the button.
                System.Diagnostics.Process.Start("control", "mmsys.cpl");
                // flag in button verzetten
                btnMicCheckStart.Background = new SolidColorBrush(Colors.YellowGreen);
                mw.writeDebug("----", "#FFD3D3D3", true);
            }
            catch { }
        }

        private void btnWifiCheckStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
                mw.writeDebug("WifiStartCheck", "#FFD3D3D3", true);
                mw.writeDebug("Gast netwerk wachtwoord: <wifi-wachtwoord>", "#FFD3D3D3", true);
                // ncpa.cpl opens Network Connections; as with the other applets, the button turns
                // YellowGreen once the applet is launched, not after any check is made.
                System.Diagnostics.Process.Start("control", "ncpa.cpl");
                // flag in button verzetten
                btnWifiCheckStart.Background = new SolidColorBrush(Colors.YellowGreen);
                mw.writeDebug("----", "#FFD3D3D3", true);
            }
            catch { }
        }

        private void btnKBCheckStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
                mw.writeDebug("KeyboardStartCheck", "#FFD3D3D3", true);
                // Show opens the keyboard test without blocking, so the button is colored as soon
                // as the window appears, not when the test ends.
                KeyboardTester.KeyboardWindow k = new KeyboardTester.KeyboardWindow();
                k.Show();
                // flag in button verzetten
                btnKBCheckStart.Background = new SolidColorBrush(Colors.YellowGreen);
                mw.writeDebug("----", "#FFD3D3D3", true);
            }
            catch { }
        }

        /// <summary>
        /// Searches for missing updates, accepts their EULAs, downloads and installs them, and
        /// restarts if needed, then opens the Windows Update page. The inner catch logs search,
        /// download and install errors and lets the handler go on to open the page and color the
        /// button; the outer catch covers creating the WUA objects.
        /// </summary>
        private void btnUpdates_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
            mw.writeDebug("Windows update", "#FFD3D3D3", true);
            try
            {
                WUApiLib.UpdateSession uSession = new WUApiLib.UpdateSession();
                WUApiLib.IUpdateSearcher uSearcher = uSession.CreateUpdateSearcher();

                WUApiLib.UpdateCollection uCollection = new WUApiLib.UpdateCollection();
                WUApiLib.UpdateInstaller uInstaller = new WUApiLib.UpdateInstaller();
                // Online makes the searcher contact the update service rather than rely only on
                // locally cached update data.
                uSearcher.Online = true;

                try
                {
                    // The criteria select updates that are neither installed nor hidden, so
                    // updates hidden on this machine are left out.
                    WUApiLib.ISearchResult uResult = uSearcher.Search("IsInstalled=0 And IsHidden=0"); // software updates
                    mw.writeDebug(uResult.Updates.Count.ToString() + " updates gevonden", "#FFD3D3D3", true);

                    foreach (WUApiLib.IUpdate update in uResult.Updates)
                    {
                        if (!update.EulaAccepted)
                        {
                            update.AcceptEula();
                        }
                        uCollection.Add(update);
                        mw.writeDebug("- " + update.Title + ", gedownload: " + update.IsDownloaded.ToString() + ", geinstalleerd: " + update.IsInstalled.ToString(), "#FFD3D3D3", true);
                    }
                    
                    uInstaller.ForceQuiet = true;
                    uInstaller.Updates = uCollection;
                    bool bReboot = false;
                    // With zero updates found, download and install are skipped and bReboot stays
                    // false, so no restart is attempted.
                    if (uInstaller.Updates.Count > 0)
                    {
                        // Install only installs updates that are downloaded, so download them first.
                        WUApiLib.IUpdateDownloader uDownloader = uSession.CreateUpdateDownloader();
                        uDownloader.Updates = uCollection;
                        // Download and Install are synchronous WUA calls made on the UI thread, so
                        // the window does not respond until both return.
                        uDownloader.Download();

                        WUApiLib.IInstallationResult uInstallResult = uInstaller.Install();

                        // Reboot if necessary
                        if (uInstallResult.RebootRequired)
                        {
                            bReboot = true;
                        }
                    }

                    // Restart if Windows Update has performed an update
                    if (bReboot)
                    {
                        mw.writeDebug("Opnieuw opstarten voor updates", "#FFD3D3D3", true);
                        // shutdown /r restarts the machine; this Process.Start overload starts it
                        // under the given user name with the given password and domain.
                        Process.Start("ShutDown", "/r", "Gebruiker", new System.Security.SecureString(), "");
                    }
                }
                catch (Exception ex) {
                    mw.writeDebug("Updates: " + ex.Message, "#FFD3D3D3", true);
                }

                // Runs whether or not the inner block failed, so the Windows Update settings page
                // always opens after the attempt.
                System.Diagnostics.Process.Start("control", "/name Microsoft.WindowsUpdate");
                // flag in button verzetten
                btnUpdates.Background = new SolidColorBrush(Colors.YellowGreen);
                mw.writeDebug("----", "#FFD3D3D3", true);
            }
            catch (Exception ex)
            {
                mw.writeDebug("Updates: " + ex.Message, "#FFD3D3D3", true);
            }
        }

        private void btnDevicemanager_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
                mw.writeDebug("Device manager", "#FFD3D3D3", true);
                System.Diagnostics.Process.Start("control", "/name Microsoft.DeviceManager");
                // flag in button verzetten
                btnDevicemanager.Background = new SolidColorBrush(Colors.YellowGreen);
                mw.writeDebug("----", "#FFD3D3D3", true);
            }
            catch { }
        }

        private void btnWindows_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
                mw.writeDebug("Windows activatie", "#FFD3D3D3", true);
                // start Windows activated check in thread
                Thread t = new Thread(mw.doWindowsActivatedCheck);
                t.Start();
                btnWindows.Background = new SolidColorBrush(Colors.YellowGreen);
            }
            catch { }
        }

        private void btnOffice_Click(object sender, RoutedEventArgs e)
        {
            // Vraag of er office geinstalleerd moet worden?
            string qText = "Wil je Office 2021 installeren?";
            string qCapt = "Office Installeren";
            MessageBoxButton qButton = MessageBoxButton.YesNo;
            MessageBoxImage qImg = MessageBoxImage.Question;
            // The default result is Yes, so pressing Enter in the dialog starts the Office
            // install.
            MessageBoxResult qAns = System.Windows.MessageBox.Show(qText, qCapt, qButton, qImg, MessageBoxResult.Yes);
            if (qAns == MessageBoxResult.Yes)
            {
                try
                {
                    MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
                    mw.writeDebug("Microsoft Office installeren", "#FFD3D3D3", true);
                    // Install Office autorun.bat.install.office.cmd
                    if (File.Exists(System.IO.Path.GetTempPath() + "\\CZTEMP\\autorun.bat"))
                    {
                        Process process = new Process();
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.FileName = "cmd.exe";
                        // autorun.bat heeft switching om Office te kunnen installeren
                        startInfo.Arguments = "/C \"\"" + System.IO.Path.GetTempPath() + "\\CZTEMP\\autorun.bat\" -office\"";
                        // runas asks for elevation through UAC; if the user declines, Start
                        // throws, the empty catch swallows it and the button is not colored on
                        // this branch.
                        startInfo.Verb = "runas";
                        startInfo.WindowStyle = ProcessWindowStyle.Normal;
                        process.StartInfo = startInfo;
                        process.Start();
                    }
                    else
                    {
                        // A missing script is only logged; the next statement still colors the
                        // button.
                        mw.writeDebug("Script niet gevonden", "#FFD3D3D3", true);
                    }

                    btnOffice.Background = new SolidColorBrush(Colors.YellowGreen);
                }
                catch { }
            }

            // Runs whether the answer was Yes or No: the only check is whether the Winword.exe App
            // Paths key exists under HKLM, so a No still logs OK or Fail and colors the button.
            try
            {
                // flag in button verzetten
                Microsoft.Win32.RegistryKey gRootKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Winword.exe");
                if (gRootKey != null)
                {
                    // Only the key's presence matters, so the handle is closed without reading any
                    // values.
                    gRootKey.Close();
                    ((MainWindow)System.Windows.Application.Current.MainWindow).writeDebug("Microsoft Office geactiveerd: OK", "#FFD3D3D3", true);
                }
                else
                {
                    ((MainWindow)System.Windows.Application.Current.MainWindow).writeDebug("Microsoft Office geactiveerd: Fail", "#FFD3D3D3", true);
                }
                btnOffice.Background = new SolidColorBrush(Colors.YellowGreen);
                ((MainWindow)System.Windows.Application.Current.MainWindow).writeDebug("----", "#FFD3D3D3", true);
            }
            catch { }
        }

        private void btnPixel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
                mw.writeDebug("Pixel test", "#FFD3D3D3", true);
                Pixeltester pixeltester = new Pixeltester();
                // Show is not modal, so the handler colors the button and writes the separator
                // while the pixel test window is still open.
                pixeltester.Show();
                // flag in button verzetten
                btnPixel.Background = new SolidColorBrush(Colors.YellowGreen);
                mw.writeDebug("----", "#FFD3D3D3", true);
            }
            catch { }
        }
        
        private void btnScripts_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
                mw.writeDebug("Scripts", "#FFD3D3D3", true);
                // Assets testen: autorun.bat.test.assets.cmd
                if (File.Exists(System.IO.Path.GetTempPath() + "\\CZTEMP\\autorun.bat"))
                {
                    mw.writeDebug("Autorun.bat starten", "#FFD3D3D3", true);
                    Process process = new Process();
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = "cmd.exe";
                    // Same launch as the Office and hotkeys handlers but with no switch after the
                    // script path, so autorun.bat runs its default steps.
                    startInfo.Arguments = "/C \"\"" + System.IO.Path.GetTempPath() + "\\CZTEMP\\autorun.bat\"\"";
                    startInfo.Verb = "runas";
                    startInfo.WindowStyle = ProcessWindowStyle.Normal;
                    process.StartInfo = startInfo;
                    process.Start();
                }
                else
                {
                    mw.writeDebug("Script niet gevonden", "#FFD3D3D3", true);
                }
                // Colored even when the script was not found, since the else branch only logs.
                btnScripts.Background = new SolidColorBrush(Colors.YellowGreen);
            }
            catch { }
        }

        private void btnHotkeys_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
                mw.writeDebug("Hotkeys installeren", "#FFD3D3D3", true);
                // Install hotkeys in gebruiker startup map: autorun.bat.install.hotkeys.cmd
                if (File.Exists(System.IO.Path.GetTempPath() + "\\CZTEMP\\autorun.bat"))
                {
                    Process process = new Process();
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = "cmd.exe";
                    // The -hotkeys switch selects the hotkeys step of the same script; quoting
                    // follows the rule used for -office.
                    startInfo.Arguments = "/C \"\"" + System.IO.Path.GetTempPath() + "\\CZTEMP\\autorun.bat\" -hotkeys\"";
                    startInfo.Verb = "runas";
                    startInfo.WindowStyle = ProcessWindowStyle.Normal;
                    process.StartInfo = startInfo;
                    process.Start();
                }
                else
                {
                    mw.writeDebug("Script niet gevonden", "#FFD3D3D3", true);
                }
                btnHotkeys.Background = new SolidColorBrush(Colors.YellowGreen);
            }
            catch { }
        }

        #endregion

        #region Custom code
        // Debug tekst
        public void writeRichDebugLog(string sDebug, string sColor = "#FFD3D3D3", bool bTimestamp = true)
        {
            // parameters: debug text to log, color of text in debug window
            // ---- or - -> darkgray line
            if (sDebug == "----" || sDebug == "-") { sColor = System.Windows.Media.Colors.DarkGray.ToString(); }
            // The log keeps growing in the one document created in the constructor.
            System.Windows.Documents.FlowDocument flowDoc = tbDebugInfo.Document;
            // The method reads tbDebugInfo and adds blocks to its document, so it must be called
            // on the window's UI thread. Each call adds exactly one paragraph: an optional
            // bracketed timestamp, then the text.
            System.Windows.Documents.Paragraph paragraph = new System.Windows.Documents.Paragraph();
            System.Windows.Documents.Run completeString;
            if (bTimestamp == true)
            {
                // open bracket
                completeString = new System.Windows.Documents.Run("[");
                completeString.Foreground = new SolidColorBrush(System.Windows.Media.Colors.DarkGray);
                paragraph.Inlines.Add(completeString);
                // timestamp
                completeString = new System.Windows.Documents.Run(DateTime.Now.ToLongTimeString());
                completeString.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                paragraph.Inlines.Add(completeString);
                // close bracket
                completeString = new System.Windows.Documents.Run("]");
                completeString.Foreground = new SolidColorBrush(System.Windows.Media.Colors.DarkGray);
                paragraph.Inlines.Add(completeString);
            }
            if (sDebug.Contains(":"))
            {
                // The count of 2 splits at the first colon only: "Updates: x: y" gives "Updates"
                // as a gray label and " x: y" in sColor, so later colons stay in the colored part.
                string[] sLines = sDebug.Split(new char[] { ':' }, 2);
                // text place holder
                completeString = new System.Windows.Documents.Run(" " + sLines[0] + ":");
                completeString.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                paragraph.Inlines.Add(completeString);
                // colored text
                completeString = new System.Windows.Documents.Run(sLines[1]);
                // ConvertFromString throws on a color string it cannot parse, and nothing in this
                // method catches it.
                completeString.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(sColor));
                // Bold is decided by exact string comparison with the default color. For "----"
                // the override above sets sColor to Colors.DarkGray.ToString(), which is
                // "#FFA9A9A9", so separator lines are drawn bold.
                if (sColor != "#FFD3D3D3") { completeString.FontWeight = System.Windows.FontWeights.Bold; }
                paragraph.Inlines.Add(completeString);
            }
            else
            {
                completeString = new System.Windows.Documents.Run(" " + sDebug);
                if (sColor != "#FFD3D3D3") { completeString.FontWeight = System.Windows.FontWeights.Bold; }
                completeString.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(sColor));
                paragraph.Inlines.Add(completeString);
            }
            // Zero margin removes the default paragraph spacing so log lines stack tightly.
            paragraph.Margin = new System.Windows.Thickness(0.0);
            flowDoc.Blocks.Add(paragraph);
            tbDebugInfo.Document = flowDoc;
            // Scrolling after each append keeps the newest line in view.
            tbDebugInfo.ScrollToEnd();
        }

        // close this window
        private void DataWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps this window object alive so it can be shown again with
            // its log intact; the close goes ahead only when there is no main window.
            if (System.Windows.Application.Current.MainWindow != null)
            {
                e.Cancel = true;
                ((MainWindow)System.Windows.Application.Current.MainWindow).assetWindow.Hide();
                this.Hide();
                ((MainWindow)System.Windows.Application.Current.MainWindow).Focus();
            }
        }
        #endregion

    }
}
