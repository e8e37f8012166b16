/*
 * Chooses at startup between the window and a console run. With no command-line arguments it opens
 * MainWindow. Otherwise it attaches to the launching console, parses flags, has IdentityEngine
 * write a CSV or SQLite file, and ends the process. The headless path never shows a window, so it
 * has to exit explicitly.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace RandomIdentityGenerator
{
    public partial class App : Application
    {
        /// <summary>
        /// Lets console output from this windowed process appear in the terminal that started it,
        /// where -1 selects the parent process.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int dwProcessId);
        private const int ATTACH_PARENT_PROCESS = -1;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length == 0)
            {
                MainWindow mainWindow = new MainWindow();
                mainWindow.Show();
            }
            else
            {
                AttachConsole(ATTACH_PARENT_PROCESS);
                Console.WriteLine();
                Console.WriteLine("=== Identity Generator CLI ===");
                RunHeadless(e.Args);
                // No window was opened, so nothing would shut the application down on its own;
                // Exit ends it after the run.
                Environment.Exit(0);
            }
        }

        private void RunHeadless(string[] args)
        {
            string exportPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "export.csv");
            int count = 100;
            string filetype = "csv";
            string? company = null;
            string? domain = null;

            // Flag names match case-insensitively and values are kept as typed, except filetype. A
            // flag with no value after it, an unknown flag or a count that is not a number is
            // ignored, and a later repeat overrides an earlier one.
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i].ToLower();
                if (arg == "--outfile" && i + 1 < args.Length) { exportPath = args[++i]; }
                else if (arg == "--count" && i + 1 < args.Length) { if (int.TryParse(args[++i], out int n)) count = n; }
                else if (arg == "--filetype" && i + 1 < args.Length) { filetype = args[++i].ToLower(); }
                else if (arg == "--companyname" && i + 1 < args.Length) { company = args[++i]; }
                else if (arg == "--domain" && i + 1 < args.Length) { domain = args[++i]; }
            }

            Console.WriteLine($"Target Count : {count}");
            Console.WriteLine($"Company Name : {company ?? "Randomized"}");
            Console.WriteLine($"Email Domain : {domain ?? "Randomized"}");
            Console.WriteLine($"Output File  : {exportPath}");
            Console.WriteLine("Generating identities... please wait.");

            try
            {
                IdentityEngine engine = new IdentityEngine();
                // Hire dates are drawn no earlier than this point, fifteen years before now.
                DateTime start = DateTime.Now.AddYears(-15);

                // Any filetype other than sqlite, including a misspelling, produces CSV.
                if (filetype == "sqlite") engine.ExportToSqlite(count, exportPath, company, domain, start);
                else engine.ExportToCsv(count, exportPath, company, domain, start);

                Console.WriteLine($"SUCCESS: Exported {count:N0} records.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR: " + ex.Message);
                Environment.Exit(1);
            }
        }
    }
}
