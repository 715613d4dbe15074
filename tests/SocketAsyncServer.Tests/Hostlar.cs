using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace SocketAsyncServer.Tests
{
    /// <summary>
    /// One process of the program or of a stand-in under stubs/, with its output lines kept so a
    /// test can wait for what the program did.
    /// </summary>
    public sealed class Surec : IDisposable
    {
        public static readonly string Kok = Kokbul();
        private readonly Process p;
        private readonly List<string> satirlar = new List<string>();

        public Surec(string dosya, string argumanlar, string klasor)
        {
            p = new Process { StartInfo = new ProcessStartInfo(dosya, argumanlar) { WorkingDirectory = klasor, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true } };
            p.StartInfo.EnvironmentVariables["LANG"] = "tr_TR.UTF-8";
            p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (satirlar) satirlar.Add(e.Data); };
            p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (satirlar) satirlar.Add(e.Data); };
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
        }

        public static Surec Stub(string dosya) => new Surec("node", dosya, Path.Combine(Kok, "stubs"));

        public List<string> Satirlar(string icerik) { lock (satirlar) return satirlar.Where(x => x.Contains(icerik)).ToList(); }

        /// <summary>Waits for a line holding every given text and returns it.</summary>
        public string Bekle(int saniye, params string[] icerik)
        {
            DateTime son = DateTime.Now.AddSeconds(saniye);
            while (DateTime.Now < son)
            {
                lock (satirlar)
                {
                    string s = satirlar.FirstOrDefault(x => icerik.All(x.Contains));
                    if (s != null) return s;
                }
                Thread.Sleep(50);
            }
            lock (satirlar) throw new Xunit.Sdk.XunitException("Beklenen satir gelmedi: " + string.Join(" + ", icerik) + "\n" + string.Join("\n", satirlar.Skip(Math.Max(0, satirlar.Count - 5)).Select(x => x.Length > 300 ? x.Substring(0, 300) : x)));
        }

        public void Yaz(string satir) { p.StandardInput.WriteLine(satir); p.StandardInput.Flush(); }

        public void GirdiKapat() => p.StandardInput.Close();

        public bool Bitti(int saniye) => p.WaitForExit(saniye * 1000);

        public void Dispose() { try { if (!p.HasExited) p.Kill(); } catch { } }

        public static int BosPort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static string Kokbul()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(d, "stubs"))) d = Path.GetDirectoryName(d.TrimEnd('/'));
            return d;
        }
    }

    /// <summary>
    /// The hosts the program talks to, started once for the tests that reach them: SQL Server,
    /// the web server, the SMS and call gateway and the mail server stand-ins.
    /// </summary>
    public sealed class Hostlar : IDisposable
    {
        public readonly Surec Sql = Surec.Stub("sql.js");
        public readonly Surec Web = Surec.Stub("web.js");
        public readonly Surec Gateway = Surec.Stub("gateway.js");
        public readonly Surec Mail = Surec.Stub("mail.js");

        public Hostlar()
        {
            Sql.Bekle(20, "listen");
            Web.Bekle(20, "listen");
            Gateway.Bekle(20, "listen");
            Mail.Bekle(30, "listen");
            // Tests run before the stand-ins may have failed to connect; a pool keeps that error a while.
            System.Data.SqlClient.SqlConnection.ClearAllPools();
        }

        public void Dispose()
        {
            Sql.Dispose();
            Web.Dispose();
            Gateway.Dispose();
            Mail.Dispose();
        }
    }

    [CollectionDefinition("Hostlar")]
    public class HostlarKoleksiyonu : ICollectionFixture<Hostlar> { }
}
