using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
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

        [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        [DllImport("libc")] static extern int unsetenv(string name);
        [DllImport("libc")] static extern void tzset();

        /// <summary>Sets this process's local time zone, for .NET and for the C library; null restores the machine's.</summary>
        public static void SetTimeZone(string tz)
        {
            Environment.SetEnvironmentVariable("TZ", tz);
            if (tz == null) unsetenv("TZ"); else setenv("TZ", tz, 1);
            tzset(); // SQLite's 'localtime' reads the C library's zone
            TimeZoneInfo.ClearCachedData();
        }

        /// <summary>Runs the action in a time zone whose date today is not the UTC date (as a workstation east of UTC is after its midnight).</summary>
        public static void InOtherDayThanUtc(Action action)
        {
            string tz = Environment.GetEnvironmentVariable("TZ");
            SetTimeZone(DateTime.UtcNow.Hour >= 11 ? "Etc/GMT-14" : "Etc/GMT+12");
            try { action(); }
            finally { SetTimeZone(tz); }
        }

        /// <summary>Runs the action in a culture that writes decimals with ',' and groups with '.'.</summary>
        public static void InCommaCulture(Action action)
        {
            var culture = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
            try { action(); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "smartqc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
