using System;
using System.Configuration;
using System.IO;
using Xunit;

// The program's state (AppData, config, local store, queues) is process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartQC.Tests
{
    internal static class TestEnv
    {
        /// <summary>Writes a connection string into testhost.dll.config, as SetInfo does, and refreshes it.</summary>
        public static void SetConnectionString(string name, string value)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.ConnectionStrings.ConnectionStrings.Remove(name);
            config.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings(name, value));
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("connectionStrings");
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "smartqc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
