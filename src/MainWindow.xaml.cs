/*
 * Builds the main window: the constructor prepares the storage environment, fills the machine and
 * user header and starts two one-second timers, one for the clock and one for the CPU, RAM and
 * disk readouts. The handlers read company, domain and start date from the settings row and pass
 * them to the identity engine. A grid preview is generated on the UI thread and capped at 1,000
 * rows, while CSV or SQLite export runs on a worker thread into the exports folder with the
 * controls locked. Double-clicking a row opens a details dialog, and the résumé handler renders a
 * PDF for the selected row into a Resumes subfolder of that same exports folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace RandomIdentityGenerator
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Supplies ExportsPath, which both the export and the résumé handlers use as their output
        /// root.
        /// </summary>
        private readonly EnvironmentManager _storageEnv = new();
        /// <summary>
        /// Shared by preview and export; export calls it from a pool thread while SetUiState keeps
        /// every generate button disabled, so these buttons never start two runs at once.
        /// </summary>
        private readonly IdentityEngine _engine = new();
        private readonly DispatcherTimer _clockTimer;
        private readonly DispatcherTimer _telemetryTimer;
        /// <summary>
        /// Both counters stay null if their creation throws in the constructor; UpdateTelemetry
        /// then reports 0% CPU and treats all memory as available.
        /// </summary>
        private PerformanceCounter? _cpuCounter;
        private PerformanceCounter? _ramCounter;

        public MainWindow()
        {
            InitializeComponent();

            // Called before any handler can run, so the storage environment is set up before
            // ExportsPath is first read.
            _storageEnv.InitializeFileSystem();

            // --- INITIALIZE UI ---
            DateCompanyStart.SelectedDate = DateTime.Now.AddYears(-15);
            TxtComputerName.Text = Environment.MachineName.ToUpper();
            TxtUserName.Text = Environment.UserName.ToUpper();

            // --- LIVE MINIMAL CLOCK ---
            _clockTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _clockTimer.Tick += (s, e) => LcarsClockText.Text = $"Date: {DateTime.Now:yyyy-MM-dd HH:mm:ss}";
            _clockTimer.Start();
            // Set once immediately so the clock text is not blank during the first second before
            // the timer's first Tick.
            LcarsClockText.Text = $"Date: {DateTime.Now:yyyy-MM-dd HH:mm:ss}";

            // --- TELEMETRY ---
            try
            {
                _cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                _ramCounter = new PerformanceCounter("Memory", "Available MBytes");
                // A rate counter such as % Processor Time returns 0 on its first NextValue, so
                // reading it here lets the first tick show a real value.
                _cpuCounter.NextValue(); // Prime
            }
            catch { }

            // Started even when counter creation failed, because UpdateTelemetry tolerates null
            // counters.
            _telemetryTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _telemetryTimer.Tick += UpdateTelemetry;
            _telemetryTimer.Start();

            // --- MEMORY VAULT ---
            var identities = new List<VaultIdentity>
            {
                new VaultIdentity { Name = "LOCAL SYSTEM", Type = "Local System", VaultStatusText = "-- ACTIVE", VaultStatusColor = Brushes.Green }
            };
            // The run-as popup lists one fixed entry; its item template binds Name, Type,
            // VaultStatusText and VaultStatusColor.
            RunAsList.ItemsSource = identities;
        }

        private void UpdateTelemetry(object? sender, EventArgs e)
        {
            // Any exception in a tick is swallowed, so readouts already updated keep their new
            // text and the rest keep their old text until the next second.
            try
            {
                double cpu = _cpuCounter != null ? _cpuCounter.NextValue() : 0;
                TxtCpu.Text = $"CPU: {Math.Ceiling(cpu)}%";

                var memInfo = GC.GetGCMemoryInfo();
                // The runtime's available memory is taken as the total, e.g. 16384 MB total and
                // 4096 MB available gives (16384 − 4096) / 16384 × 100 = 75%. Without the RAM
                // counter availMB equals totalMB and the readout shows 0%.
                double totalMB = memInfo.TotalAvailableMemoryBytes / (1024.0 * 1024.0);
                double availMB = _ramCounter != null ? _ramCounter.NextValue() : totalMB;
                double usedPct = ((totalMB - availMB) / totalMB) * 100;
                TxtRam.Text = $"RAM: {Math.Ceiling(usedPct)}%";

                // Only the first ready fixed drive is measured; if there is none, the disk text
                // keeps whatever it last showed.
                var drive = DriveInfo.GetDrives().FirstOrDefault(d => d.IsReady && d.DriveType == DriveType.Fixed);
                if (drive != null)
                {
                    // The cast makes the division floating point, e.g. 500 GB total with 125 GB
                    // free gives 75%; Math.Ceiling then rounds any fraction up.
                    double usedDisk = (double)(drive.TotalSize - drive.AvailableFreeSpace) / drive.TotalSize * 100;
                    TxtDisk.Text = $"DISK: {Math.Ceiling(usedDisk)}%";
                }
            }
            catch { }
        }

        // --- PREVIEW ---
        private void GeneratePreview_Click(object sender, RoutedEventArgs e)
        {
            // Empty, non-numeric, zero or negative input stops here and leaves the grid untouched.
            if (!int.TryParse(TxtPreviewCount.Text, out int count) || count < 1)
            {
                MessageBox.Show("Please enter a valid number.", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Counts over 1000 are clamped rather than rejected, and the box is rewritten so it
            // matches what is generated.
            if (count > 1000)
            {
                MessageBox.Show("Preview is limited to 1,000 records to prevent UI freezing. For larger datasets, use the Export Engine.", "Limit Exceeded", MessageBoxButton.OK, MessageBoxImage.Warning);
                count = 1000;
                TxtPreviewCount.Text = "1000";
            }

            try
            {
                TxtStatus.Text = "Generating preview...";
                TxtStatus.Foreground = Brushes.White;

                string company = TxtCompany.Text;
                string domain = TxtDomain.Text;
                // A cleared date picker falls back to fifteen years before now, the same default
                // the constructor sets.
                DateTime startDate = DateCompanyStart.SelectedDate ?? DateTime.Now.AddYears(-15);

                var data = _engine.GeneratePreview(count, company, domain, startDate);
                // Replacing ItemsSource discards the previous preview; the grid auto-generates its
                // columns from the returned items.
                IdentityDataGrid.ItemsSource = data;

                TxtStatus.Text = $"Preview generated ({count} records).";
                TxtStatus.Foreground = Brushes.LightGreen;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Generation failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                TxtStatus.Text = "Generation failed.";
                TxtStatus.Foreground = Brushes.Orange;
            }
        }

        // --- AUTOFILL DOSSIER ---
        private void IdentityDataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only IdentityModel rows open the dialog; ShowDialog blocks this window until the
            // dialog is closed.
            if (IdentityDataGrid.SelectedItem is IdentityModel selected)
            {
                var dossier = new IdentityDetailsWindow(selected) { Owner = this };
                dossier.ShowDialog();
            }
        }

        // --- EXPORT ---
        private async void ExportCsv_Click(object sender, RoutedEventArgs e) => await RunExportTask("CSV");
        /// <summary>
        /// Both handlers are async void and pass a type string; RunExportTask reports export errors
        /// itself.
        /// </summary>
        private async void ExportSqlite_Click(object sender, RoutedEventArgs e) => await RunExportTask("SQLITE");

        private async Task RunExportTask(string type)
        {
            if (!int.TryParse(TxtExportCount.Text, out int count) || count < 1)
            {
                MessageBox.Show("Please enter a valid export quantity.", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Controls are disabled before the await and re-enabled in finally, so the window
            // always becomes usable again, even after a failed export.
            SetUiState(false);
            TxtStatus.Text = $"Exporting {count:N0} records to {type}...";
            TxtStatus.Foreground = Brushes.White;

            // Input values are captured on the UI thread before Task.Run, because the worker
            // thread must not read WPF controls.
            string company = TxtCompany.Text;
            string domain = TxtDomain.Text;
            DateTime startDate = DateCompanyStart.SelectedDate ?? DateTime.Now.AddYears(-15);

            try
            {
                // The file name carries a timestamp down to seconds in yyyyMMdd_HHmmss form; each
                // branch below adds its own extension.
                string filename = $"HR_Identities_{DateTime.Now:yyyyMMdd_HHmmss}";

                await Task.Run(() =>
                {
                    // Any type other than "CSV" is exported to SQLite.
                    if (type == "CSV")
                    {
                        string path = Path.Combine(_storageEnv.ExportsPath, filename + ".csv");
                        _engine.ExportToCsv(count, path, company, domain, startDate);
                    }
                    else
                    {
                        string path = Path.Combine(_storageEnv.ExportsPath, filename + ".sqlite");
                        _engine.ExportToSqlite(count, path, company, domain, startDate);
                    }
                });

                // This runs back on the UI thread after the await, so the controls can be updated
                // directly.
                TxtStatus.Text = $"Export Success ({count:N0} records written).";
                TxtStatus.Foreground = Brushes.LightGreen;

                if (MessageBox.Show($"Successfully exported {count:N0} HR records to {type}.\n\nWould you like to open the export folder?", "Export Complete", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    Process.Start("explorer.exe", _storageEnv.ExportsPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Export failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                TxtStatus.Text = "Export Failed due to an error.";
                TxtStatus.Foreground = Brushes.Orange;
            }
            finally { SetUiState(true); }
        }

        private void SetUiState(bool isEnabled)
        {
            BtnPreview.IsEnabled = isEnabled;
            BtnExportCsv.IsEnabled = isEnabled;
            BtnExportSqlite.IsEnabled = isEnabled;
            TxtPreviewCount.IsEnabled = isEnabled;
            TxtExportCount.IsEnabled = isEnabled;
            TxtCompany.IsEnabled = isEnabled;
            TxtDomain.IsEnabled = isEnabled;
            DateCompanyStart.IsEnabled = isEnabled;
        }

        private void GenerateResume_Click(object sender, RoutedEventArgs e)
        {
            // Needs an IdentityModel selected in the grid; otherwise the user is told and nothing
            // is written.
            if (IdentityDataGrid.SelectedItem is not IdentityModel selectedPerson)
            {
                MessageBox.Show("Please select a person from the Live Preview grid first.", "Selection Required", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            try
            {
                TxtStatus.Text = "Generating Resume PDF...";
                TxtStatus.Foreground = Brushes.White;

                // 1. Ensure the Resumes subfolder exists
                string resumeDir = Path.Combine(_storageEnv.ExportsPath, "Resumes");
                Directory.CreateDirectory(resumeDir);

                // 2. Create a safe file name (e.g. JohnDoe_Resume.pdf)
                string safeName = $"{selectedPerson.GivenName}_{selectedPerson.Surname}".Replace(" ", "");
                // The same given name and surname always map to the same path inside the Resumes
                // folder.
                string filePath = Path.Combine(resumeDir, $"{safeName}_Resume.pdf");

                // 3. Generate the PDF!
                ResumeGenerator.GeneratePdf(selectedPerson, filePath);

                TxtStatus.Text = $"Resume saved: {safeName}_Resume.pdf";
                TxtStatus.Foreground = Brushes.LightGreen;

                // 4. Ask to open
                var result = MessageBox.Show("Resume generated successfully!\n\nWould you like to open it now?", "Success", MessageBoxButton.YesNo, MessageBoxImage.Information);
                if (result == MessageBoxResult.Yes)
                {
                    // This opens it using their default PDF viewer
                    Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to generate resume: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                TxtStatus.Text = "Resume generation failed.";
                TxtStatus.Foreground = Brushes.Orange;
            }
        }
    }
}
