/*
 * Keeps the WPF application to one running instance by taking a named system mutex when Startup
 * fires, and ends the process at once if another instance already holds it. It also has two static
 * helpers: one answers an assembly resolve request by loading the DLL from this assembly's
 * embedded resources, and one polls a log folder and opens the newest file with its associated
 * program.
 */
using Model;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;



namespace SMARTQC
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Held in a field so the mutex taken at startup stays referenced, and owned, for as long
        /// as the application runs.
        /// </summary>
        private Mutex mutex;
        public App()
        {
            Startup += App_Startup;
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            const string appGuid = "SMARTQC"; // 确保应用唯一性的全局标识符
            // initiallyOwned is true, and createdNew comes back false when a mutex named SMARTQC
            // already exists, which is how a second instance is detected.
            mutex = new Mutex(true, appGuid, out bool createdNew);

            if (!createdNew)
            {
                MessageBox.Show("已有一个程序实例运行");

                Application.Current.MainWindow?.Show();
                // Environment.Exit ends the process right away with code 0, so the second instance
                // does no further startup work.
                Environment.Exit(0);
            }
        }
        static private Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = new AssemblyName(args.Name);

            String path = assemblyName.Name + ".dll";
            if (assemblyName.CultureInfo.Equals(System.Globalization.CultureInfo.InvariantCulture) == false)
            {
                // Satellite assemblies are looked up under a culture folder prefix, e.g. Foo with
                // culture zh-CN becomes resource name zh-CN\Foo.dll, while a neutral Foo stays
                // Foo.dll.
                path = String.Format(@"{0}\{1}", assemblyName.CultureInfo, path);
            }

            Stream stream = thisAssembly.GetManifestResourceStream(path);
            // Returning null tells the runtime that this handler cannot supply the assembly.
            if (stream == null)
                return null;

            byte[] assemblyRawBytes = new byte[stream.Length];
            stream.Read(assemblyRawBytes, 0, assemblyRawBytes.Length);
            return Assembly.Load(assemblyRawBytes);

        }

        static async Task TryOpenLatestLogFileAsync(string logPath)
        {
            try
            {
                // 最多等待 10 秒，每 500ms 尝试一次
                int maxWaitSeconds = 10;
                int pollIntervalMs = 500;
                int elapsedMs = 0;

                string latestFile = null;

                // Up to 20 polls (10 000 ms / 500 ms); the loop stops at the first poll that finds
                // any file.
                while (elapsedMs < maxWaitSeconds * 1000)
                {
                    string[] files = Directory.GetFiles(logPath);
                    if (files != null && files.Length > 0)
                    {
                        latestFile = files.OrderByDescending(f => File.GetCreationTime(f)).First();
                        break;
                    }

                    await Task.Delay(pollIntervalMs);
                    elapsedMs += pollIntervalMs;
                }

                if (latestFile != null && File.Exists(latestFile))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = latestFile,
                        UseShellExecute = true
                    });
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
