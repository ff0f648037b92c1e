/*
 * Gives every test a freshly initialised fiscalisation setup and a certificate store kept in a
 * per-process temporary folder. Derived tests either call PokreniCis to launch a local CisStub.exe
 * process and aim the connectivity check and status URL at it, or call BezInterneta to aim the
 * check at a port with no listener. DodajDemoCertifikate imports the demo certificates through
 * certmgr. Dispose kills any started process, and empties the My and Root stores only after a
 * certificate import. Parallel runs are off because environment variables and settings are shared
 * by the whole process.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using Drabera.Fiskalizacija;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Drabera.Fiskalizacija.Tests
{
    /// <summary>
    /// What the tests share: fresh settings for each test, a Mono certificate store of their own
    /// (XDG_CONFIG_HOME in a temporary folder), the demo certificates and the CIS stand-in.
    /// </summary>
    public abstract class Okolina : IDisposable
    {
        public static readonly string Mapa = Path.GetDirectoryName(typeof(Okolina).Assembly.Location);
        public static readonly string Pfx = Path.Combine(Mapa, "certs", "fiskal1.pfx");
        public const string Lozinka = "fiskal";
        public const string DemoOib = "12345678903";

        static Okolina()
        {
            // The process id in the folder name keeps separate test runs apart.
            string config = Path.Combine(Path.GetTempPath(), "fiskalizacija-tests-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(config);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            // The folder and everything in it is deleted when the AppDomain unloads.
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => Directory.Delete(config, true);
        }

        private Process stub;
        private bool certifikatiDodani;

        protected Okolina()
        {
            // xUnit builds a new instance for each test, so initialisation repeats per test.
            FiskalizacijaManager.Inicijaliziraj();
        }

        public void Dispose()
        {
            if (stub != null)
            {
                stub.Kill();
                stub.WaitForExit();
            }
            if (certifikatiDodani)
            {
                // This removes every certificate in the store, not only the demo ones.
                UkloniIzSpremnika(StoreName.My);
                UkloniIzSpremnika(StoreName.Root);
            }
        }

        /// <summary>
        /// Starts the CIS stand-in and points the internet check and the status setting at it.
        /// </summary>
        protected string PokreniCis(string status = "green")
        {
            int port = SlobodniPort();
            stub = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Mapa, "CisStub.exe") + "\" " + port + " " + status) { UseShellExecute = false, RedirectStandardOutput = true });
            // Waits for the process's first output line before the address is handed out.
            stub.StandardOutput.ReadLine();
            string adresa = "http://127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("WININET_CHECK_HOST", "127.0.0.1:" + port);
            Valvitor.FiskalizacijaDEV.Properties.Settings.Default["StatusCisServisaUrl"] = adresa + "/status";
            return adresa + "/FiskalizacijaServiceTest";
        }

        /// <summary>
        /// A port on 127.0.0.1 where nothing listens.
        /// </summary>
        protected static int SlobodniPort()
        {
            // Port 0 lets the operating system pick an unused port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        protected static void BezInterneta()
        {
            Environment.SetEnvironmentVariable("WININET_CHECK_HOST", "127.0.0.1:" + SlobodniPort());
        }

        /// <summary>
        /// Puts the demo root (Trust) and FISKAL 1 with its key (My) into the tests' own store.
        /// </summary>
        protected void DodajDemoCertifikate()
        {
            // The flag is set before importing, so Dispose still clears the stores if a certmgr
            // call fails its assertion.
            certifikatiDodani = true;
            Certmgr("-add -c Trust \"" + Path.Combine(Mapa, "certs", "root.cer") + "\"");
            Certmgr("-add -c -p " + Lozinka + " My \"" + Pfx + "\"");
        }

        protected static void UkloniIzSpremnika(StoreName storeName)
        {
            X509Store store = new X509Store(storeName, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.RemoveRange(new X509Certificate2Collection(store.Certificates));
            store.Close();
        }

        private static void Certmgr(string arguments)
        {
            Process certmgr = Process.Start(new ProcessStartInfo("certmgr", arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            // Draining the output before waiting keeps a full output pipe from blocking the
            // process.
            certmgr.StandardOutput.ReadToEnd();
            certmgr.WaitForExit();
            // A nonzero exit code fails the calling test.
            Assert.Equal(0, certmgr.ExitCode);
        }

        protected static Color Boja(Bitmap slika)
        {
            // The top-left pixel stands for the colour of the whole image.
            return slika.GetPixel(0, 0);
        }
    }
}
