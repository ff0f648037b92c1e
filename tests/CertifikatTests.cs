/*
 * Checks how CertificateType finds and reports the signing certificate, using the shared instance
 * in FiskalizacijaManager.Settings. Tests load the .pfx from Okolina's Pfx and Lozinka, or put
 * demo certificates in the stores with DodajDemoCertifikate and remove them with
 * UkloniIzSpremnika. They then assert the status text, the location text and the key that the
 * instance reports.
 */
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace Drabera.Fiskalizacija.Tests
{
    public class CertifikatTests : Okolina
    {
        private const string NijeInstaliran = "Certifikat nije instaliran !!!";

        /// <summary>
        /// Because this is a property, each test reads whatever instance Settings holds at that
        /// moment.
        /// </summary>
        private static CertificateType Certifikat
        {
            get { return FiskalizacijaManager.Settings.CertifikatType; }
        }

        [Fact]
        public void DatotekaSIspravnomLozinkomDajeCertifikat_APogresnomNe()
        {
            Assert.True(Certifikat.GetCetificateByFileNamePath(Pfx, Lozinka));
            Assert.Equal("FISKAL - DOSTUPAN", Certifikat.StatusString);
            Assert.Equal(Pfx, Certifikat.CertifikateLocation);
            Assert.True(Certifikat.GetCertificateInstance().HasPrivateKey);

            // The instance is reused, so a failed load must clear the good certificate from the
            // first load; status, location and instance all switch back.
            Assert.False(Certifikat.GetCetificateByFileNamePath(Pfx, "pogresna"));
            Assert.Equal("FISKAL - NEDOSTUPAN", Certifikat.StatusString);
            Assert.StartsWith(NijeInstaliran, Certifikat.CertifikateLocation);
            Assert.Null(Certifikat.GetCertificateInstance());
        }

        [Fact]
        public void FindCertificateTraziSpremnik_PaDatoteku()
        {
            DodajDemoCertifikate();
            Certifikat.CertificateFileNamePath = Pfx;
            Certifikat.CertificatePassword = Lozinka;

            Certifikat.FindCertificate();
            Assert.Contains("StoreLocation = CURRENT USER", Certifikat.CertifikateLocation);
            Assert.True(Certifikat.CertificateStoredInConsole);
            Assert.True(Certifikat.GetCertificateInstance().HasPrivateKey);

            // With the store copy removed, the same call falls back to the file and
            // CertificateStoredInConsole becomes false. With the path empty as well, nothing is
            // found.
            UkloniIzSpremnika(StoreName.My);
            Certifikat.FindCertificate();
            Assert.Equal(Pfx, Certifikat.CertifikateLocation);
            Assert.False(Certifikat.CertificateStoredInConsole);

            Certifikat.CertificateFileNamePath = string.Empty;
            Certifikat.FindCertificate();
            Assert.False(Certifikat.IsCertificateIstalled);
            Assert.StartsWith(NijeInstaliran, Certifikat.CertifikateLocation);
        }

        [Fact]
        public void FindRootCertificatePronalaziDemoRoot()
        {
            DodajDemoCertifikate();
            Certifikat.FindRootCertificate();
            Assert.Equal("RDC DEMO : Instaliran" + System.Environment.NewLine, Certifikat.ROOTCerticifates);

            UkloniIzSpremnika(StoreName.Root);
            Certifikat.FindRootCertificate();
            // Finding nothing still gives one line of text ending in NewLine, never an empty
            // string.
            Assert.Equal("Certifikiti nisu pronađeni !!!" + System.Environment.NewLine, Certifikat.ROOTCerticifates);
        }

        [Fact]
        public void GetDataFromCertificateVracaOib()
        {
            Certifikat.GetCetificateByFileNamePath(Pfx, Lozinka);
            Assert.Equal(DemoOib, Certifikat.GetDataFromCertificate());
        }
    }
}
