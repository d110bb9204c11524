using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KantarWinService.Tests
{
    /// <summary>
    /// Starts the stand-ins from stubs/ (built by .ci/run) and drives MainForm the way the program joins it.
    /// </summary>
    public static class TestEnv
    {
        public static readonly string Root = FindRoot();
        public static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        public static readonly string Work = Path.Combine(Path.GetTempPath(), "kantar-tests-" + Process.GetCurrentProcess().Id);
        private static readonly List<Process> Processes = new List<Process>();
        /// <summary>Stand-ins listen on PortBase + n; KANTAR_TEST_PORTS moves them so that two runs can share a machine.</summary>
        public static readonly int PortBase = int.TryParse(Environment.GetEnvironmentVariable("KANTAR_TEST_PORTS"), out int b) ? b : 14390;
        public static readonly int SqlPort = PortBase + 1;
        public const string SqlUser = "sa", SqlPassword = "Kantar.123";

        static TestEnv()
        {
            Directory.CreateDirectory(Work);
            EventHandler stop = (s, e) => { foreach (var p in Processes) try { p.Kill(); } catch { } };
            AppDomain.CurrentDomain.ProcessExit += stop;
            AppDomain.CurrentDomain.DomainUnload += stop;
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "KantarWinService.csproj"))) dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>Runs a built stand-in (stubs/NAME/bin/.../ASSEMBLY.dll) and waits for its port.</summary>
        public static void StartStub(string name, string assembly, int port, string args)
        {
            if (PortOpen(port)) throw new Exception(name + ": port " + port + " is already in use (a stand-in left from an earlier run?)");
            var dll = Directory.GetFiles(Path.Combine(Root, "stubs", name, "bin"), assembly + ".dll", SearchOption.AllDirectories).First();
            var p = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            p.OutputDataReceived += (s, e) => { };
            p.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine(name + ": " + e.Data); };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            Processes.Add(p);
            for (int i = 0; i < 300 && !PortOpen(port); i++) Thread.Sleep(100);
            if (!PortOpen(port)) throw new Exception(name + " did not start");
        }

        private static bool PortOpen(int port)
        {
            try { using (new TcpClient("127.0.0.1", port)) return true; } catch { return false; }
        }

        public static void Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string err = p.StandardError.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new Exception(file + " " + args + ": " + err);
        }

        public static string Sh(string script) => Path.Combine(Root, "stubs", script);

        private static bool databaseUp;

        /// <summary>
        /// Starts the SQL stand-in on a fresh data folder with the schema and the partner program's tables,
        /// and points the registry and UDL files at it through the weighbridge program's stand-in.
        /// </summary>
        public static void Database()
        {
            if (databaseUp) return;
            string data = Path.Combine(Work, "sql"), sqlServer = Path.Combine(Root, "stubs", "SqlServer", "bin", "Debug", "net10.0", "SqlServer.dll");
            Run("dotnet", $"\"{sqlServer}\" run --data \"{data}\" --db KANTAR --file \"{Path.Combine(Root, "sql", "kantar.sql")}\"");
            Run("dotnet", $"\"{sqlServer}\" run --data \"{data}\" --db AKILLI --file \"{Path.Combine(Root, "stubs", "sql", "akilli.sql")}\"");
            StartStub("SqlServer", "SqlServer", SqlPort, $"serve --port {SqlPort} --data \"{data}\" --user {SqlUser} --password {SqlPassword}");
            Run("bash", $"\"{Sh("kantarprg/kantarprg.sh")}\" \"{Path.Combine(Work, "kantarprg")}\" {SqlPort} {SqlUser} {SqlPassword} KANTAR AKILLI");
            // A connection tried before the stand-in was up (the timer's jobs) leaves the pool refusing for a while.
            SqlConnection.ClearAllPools();
            databaseUp = true;
        }

        public static SqlConnection Kantar() { Database(); return new SqlConnection(Baglan.connectionString()); }

        public static SqlConnection Akilli() { Database(); return new SqlConnection(Baglan.EkBaglanti()); }
    }
}
