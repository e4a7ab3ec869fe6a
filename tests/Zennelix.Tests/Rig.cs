using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Board;
using SQLite;

namespace Zennelix.Tests
{
    /// <summary>
    /// One run of the whole: the server stand-in (its own process, on a free port), the board stand-in (in this process,
    /// on a free port) and the app started by its head on the phone stand-in (its own process), driven by typed commands
    /// as a user types them.
    /// </summary>
    public sealed class Rig : IDisposable
    {
        static readonly string Root = FindRoot();
        static readonly string Configuration = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";

        public readonly string Data = Directory.CreateTempSubdirectory("zennelix-").FullName;
        public readonly BlackBoxBoard Board = new BlackBoxBoard();
        public readonly int BoardPort;
        public int ServerPort { get; private set; }
        readonly StringBuilder serverLog = new StringBuilder();
        readonly List<string> appLines = new List<string>();
        readonly bool customer;
        readonly string seed;
        Process server, app;
        int marks;

        public Rig(bool customer = false, string seed = null)
        {
            this.customer = customer;
            this.seed = seed;
            BoardPort = Board.Start(0);
            StartServer();
            Start();
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Zennelix.sln"))) dir = dir.Parent;
            return dir.FullName;
        }

        public string ServerLog { get { lock (serverLog) return serverLog.ToString(); } }

        public void StartServer()
        {
            var listening = new ManualResetEventSlim();
            var info = new ProcessStartInfo("dotnet", Path.Combine(Root, "stubs/Server/bin", Configuration, "net10.0/Server.dll")) { RedirectStandardOutput = true, UseShellExecute = false };
            info.Environment["ZENNELIX_SERVER_PORT"] = ServerPort.ToString();
            if (seed != null) info.Environment["ZENNELIX_SERVER_SEED"] = seed;
            server = Process.Start(info);
            server.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null) return;
                lock (serverLog) serverLog.AppendLine(e.Data);
                if (e.Data.StartsWith("Listening on http://127.0.0.1:"))
                {
                    ServerPort = int.Parse(e.Data.Substring(e.Data.LastIndexOf(':') + 1));
                    listening.Set();
                }
            };
            server.BeginOutputReadLine();
            if (!listening.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException("the server stand-in did not start");
        }

        public void StopServer()
        {
            server.Kill(true);
            server.WaitForExit();
        }

        /// <summary>Starts the app as the start command does: on the data of the earlier runs.</summary>
        public void Start()
        {
            var flavour = customer ? "bin/config.customer" : "bin";
            var info = new ProcessStartInfo("dotnet", Path.Combine(Root, "host/Zennelix.Host", flavour, Configuration, "net10.0/Zennelix.Host.dll"))
            { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = Data };
            info.Environment["ZENNELIX_DATA"] = Data;
            info.Environment["ZENNELIX_SERVER_URL"] = "http://127.0.0.1:" + ServerPort;
            info.Environment["ZENNELIX_REMOTE"] = "127.0.0.1:" + ServerPort;
            info.Environment["ZENNELIX_BOARD_IP"] = "127.0.0.1";
            info.Environment["ZENNELIX_BOARD_PORT"] = BoardPort.ToString();
            lock (appLines) appLines.Clear();
            app = Process.Start(info);
            app.OutputDataReceived += (s, e) => { if (e.Data != null) lock (appLines) appLines.Add(e.Data); };
            app.BeginOutputReadLine();
            Run("");
        }

        /// <summary>Types one command on the phone and returns what the phone printed for it (startup output too, the first time).</summary>
        public string Run(string command)
        {
            var mark = "# done " + ++marks;
            int from;
            lock (appLines) from = appLines.Count;
            app.StandardInput.WriteLine(command);
            app.StandardInput.WriteLine(mark);
            app.StandardInput.Flush();
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(90))
            {
                lock (appLines)
                {
                    var end = appLines.IndexOf("> " + mark, from);
                    if (end >= 0) return string.Join("\n", appLines.Skip(from).Take(end - from));
                }
                if (app.HasExited) throw new InvalidOperationException("the app ended:\n" + string.Join("\n", appLines.Skip(from)));
                Thread.Sleep(20);
            }
            throw new TimeoutException($"'{command}' did not finish:\n" + string.Join("\n", appLines.Skip(from)));
        }

        /// <summary>Runs several commands and returns all they printed.</summary>
        public string Do(params string[] commands) => string.Join("\n", commands.Select(Run));

        public string Screen() => Run("screen");

        /// <summary>Closes the app and starts it again on the same data.</summary>
        public void Restart()
        {
            app.StandardInput.WriteLine("quit");
            app.StandardInput.Flush();
            if (!app.WaitForExit(30000)) app.Kill(true);
            Start();
        }

        /// <summary>First launch: picks English, then logs in; returns what the login printed.</summary>
        public string FirstLogin(string user = "tech", string password = "Tech1234!")
        {
            Run("row LanguageList 1");
            return Login(user, password);
        }

        public string Login(string user, string password) => Do($"type UsernameEntry {user}", $"type PasswordEntry {password}", "tap loginBtn", "wait 2");

        /// <summary>The app's SQLite file, as the app left it.</summary>
        public SQLiteConnection Db() => new SQLiteConnection(Path.Combine(Data, "zennelix.db3"));

        public void Dispose()
        {
            try { if (!app.HasExited) app.Kill(true); } catch (InvalidOperationException) { }
            try { if (!server.HasExited) server.Kill(true); } catch (InvalidOperationException) { }
            Board.Stop();
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }
    }
}
