/*
 * Works out where the tool keeps its files: a folder named after the executable, next to it, with
 * exports and cache subfolders. The constructor only computes the paths. InitializeFileSystem
 * creates them and can be called again, since existing folders are left as they are.
 */
using System;
using System.IO;

namespace RandomIdentityGenerator
{
    public class EnvironmentManager
    {
        public string RootPath { get; private set; }
        public string ExportsPath { get; private set; }
        public string CachePath { get; private set; }

        public EnvironmentManager()
        {
            string exeDir = Path.GetDirectoryName(Environment.ProcessPath) ?? AppContext.BaseDirectory;
            string appName = Path.GetFileNameWithoutExtension(Environment.ProcessPath) ?? "RandomIdentityGenerator";

            RootPath = Path.Combine(exeDir, appName);
            ExportsPath = Path.Combine(RootPath, "exports");
            CachePath = Path.Combine(RootPath, "cache");
        }

        public void InitializeFileSystem()
        {
            Directory.CreateDirectory(RootPath);
            Directory.CreateDirectory(ExportsPath);
            Directory.CreateDirectory(CachePath);
        }
    }
}
