/*
 * Builds the main window and creates the Debug, Asset and Update windows. It shows the first two
 * on load and runs a hardware check through WMI. Each fact goes to the debug log, while the model,
 * serial and a CODE_128 barcode of the serial go to the asset window. The update button runs
 * UpdateWindow.Update on a worker thread. writeDebug and writeDebugUpdate pass each write through
 * the Dispatcher, so background code reaches the windows only through them.
 * doWindowsActivatedCheck logs the activation state in green or red.
 */
using System;
using System.Management;
using System.Threading;
using System.Windows;
using ZXing;
using ZXing.Common;

namespace cLauncher
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Each window is created once and reused on every click, so its log and update text build
        /// up across showings.
        /// </summary>
        public DebugWindow debugWindow;
        public AssetWindow assetWindow;
        public UpdateWindow updateWindow;

        public MainWindow()
        {
            InitializeComponent();
            // Pas hier, niet als veld: het eerste Window dat WPF maakt wordt Application.MainWindow
            debugWindow = new DebugWindow();
            assetWindow = new AssetWindow();
            updateWindow = new UpdateWindow();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            debugWindow.Show();
            assetWindow.Show();
            // Runs on the UI thread, so the window waits while the WMI queries run. It needs
            // assetWindow already built, because it writes into that window's controls.
            doSpecsCheck();
        }

        #region Buttons

        private void btnDebug_Click(object sender, RoutedEventArgs e)
        {
            // sluiten verbergt de vensters alleen
            debugWindow.Show();
            assetWindow.Show();
        }

        private void btnUpdates_Click(object sender, RoutedEventArgs e)
        {
            updateWindow.Show();
            // Zoeken en installeren duurt lang: in een eigen thread, zodat het venster blijft reageren
            new Thread(() =>
            {
                try
                {
                    // Any exception is caught on this thread so that it cannot end the process. It
                    // is then reported through writeDebugUpdate, which hands the write to the UI
                    // thread.
                    updateWindow.Update();
                }
                catch (Exception ex)
                {
                    writeDebugUpdate("Updates: " + ex.Message);
                }
            }).Start();
        }

        #endregion

        #region Custom code
        // Debug tekst, ook vanuit een andere thread
        public void writeDebug(string sDebug, string sColor = "#FFD3D3D3", bool bTimestamp = true)
        {
            // Invoke blocks until the UI thread has done the write. When called from the UI thread
            // itself, it runs at once.
            Dispatcher.Invoke(() => debugWindow.writeRichDebugLog(sDebug, sColor, bTimestamp));
        }

        // Regel in het update venster
        public void writeDebugUpdate(string sText)
        {
            Dispatcher.Invoke(() => updateWindow.tbUpdateInfo.AppendText(sText + Environment.NewLine));
        }

        public void doSpecsCheck()
        {
            writeDebug("SpecsCheck", "#FFD3D3D3", true);
            try
            {
                string sModel = "";
                string sSerial = "";
                string sMemory = "";
                // If WMI returns several instances the last one wins. If it returns none, model
                // and memory stay empty.
                foreach (ManagementObject mo in wmi("Win32_ComputerSystem"))
                {
                    sModel = mo["Manufacturer"] + " " + mo["Model"];
                    sMemory = toGB(mo["TotalPhysicalMemory"]);
                }
                foreach (ManagementObject mo in wmi("Win32_BIOS"))
                {
                    // Trim removes the padding around the BIOS serial before it is logged and
                    // encoded.
                    sSerial = Convert.ToString(mo["SerialNumber"]).Trim();
                }
                writeDebug("Model: " + sModel, "#FFD3D3D3", true);
                writeDebug("Serienummer: " + sSerial, "#FFD3D3D3", true);
                foreach (ManagementObject mo in wmi("Win32_Processor"))
                {
                    writeDebug("Processor: " + mo["Name"], "#FFD3D3D3", true);
                }
                writeDebug("Geheugen: " + sMemory, "#FFD3D3D3", true);
                foreach (ManagementObject mo in wmi("Win32_DiskDrive"))
                {
                    writeDebug("Schijf: " + mo["Model"] + " " + toGB(mo["Size"]), "#FFD3D3D3", true);
                }

                // asset venster: model, serienummer en barcode
                assetWindow.tbDebugInfo.Text = "Model: " + sModel + Environment.NewLine + "Serienummer: " + sSerial;
                ZXing.Presentation.BarcodeWriter writer = new ZXing.Presentation.BarcodeWriter
                {
                    Format = BarcodeFormat.CODE_128,
                    Options = new EncodingOptions { Height = 80, Width = 280 }
                };
                // The trimmed serial is the barcode content. An exception here is caught below,
                // and the lines already logged stay.
                assetWindow.imgBarcode.Source = writer.Write(sSerial);
            }
            catch (Exception ex)
            {
                writeDebug("Specs: " + ex.Message, "#FFD3D3D3", true);
            }
            writeDebug("----", "#FFD3D3D3", true);
        }

        // Draait in een eigen thread: alleen via writeDebug naar het scherm
        public void doWindowsActivatedCheck()
        {
            try
            {
                bool bActivated = false;
                // Only products that have a partial product key and the given application ID are
                // read.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT LicenseStatus FROM SoftwareLicensingProduct WHERE ApplicationID = '55c92734-d682-4d71-983e-d6ec3f16059f' AND PartialProductKey IS NOT NULL");
                foreach (ManagementObject mo in searcher.Get())
                {
                    // A LicenseStatus of 1 on any row counts as activated. Any other value, or no
                    // rows at all, logs Fail.
                    if (Convert.ToInt32(mo["LicenseStatus"]) == 1) { bActivated = true; }
                }
                if (bActivated)
                {
                    writeDebug("Windows geactiveerd: OK", "#FF9ACD32", true);
                }
                else
                {
                    writeDebug("Windows geactiveerd: Fail", "#FFFF0000", true);
                }
            }
            catch (Exception ex)
            {
                writeDebug("Windows activatie: " + ex.Message, "#FFD3D3D3", true);
            }
            writeDebug("----", "#FFD3D3D3", true);
        }

        private static ManagementObjectCollection wmi(string sClass)
        {
            // Each call runs a new query that reads every property of the class.
            return new ManagementObjectSearcher("SELECT * FROM " + sClass).Get();
        }

        private static string toGB(object bytes)
        {
            // Divides by 1024³ (1073741824) and rounds to one decimal, so 500107862016 bytes gives
            // 465.8 GB. The decimal separator follows the current culture.
            return Math.Round(Convert.ToDouble(bytes) / (1024 * 1024 * 1024), 1) + " GB";
        }
        #endregion
    }
}
