/*
 * Runs FiskalizacijaManager's checks and CIS calls against the local stub that PokreniCis starts.
 * BezInterneta makes the manager see no connection, and SlobodniPort gives a port with no
 * listener. Results are read back from the shared settings: PoreznaStatus's texts and the image
 * colour that Boja returns, plus the XmlDocument that each ref call fills.
 */
using System.Drawing;
using System.Xml;
using Xunit;

namespace Drabera.Fiskalizacija.Tests
{
    public class ManagerTests : Okolina
    {
        /// <summary>
        /// These are the colours expected in PoreznaStatusImage for the green, yellow and red
        /// status words.
        /// </summary>
        private static readonly Color Zelena = Color.FromArgb(0, 160, 0), Zuta = Color.FromArgb(240, 200, 0), Crvena = Color.FromArgb(200, 0, 0);

        private static PoreznaStatusType Status
        {
            get { return FiskalizacijaManager.Settings.PoreznaStatus; }
        }

        [Fact]
        public void IsInternetAvailable()
        {
            PokreniCis();
            Assert.True(FiskalizacijaManager.isInternetAvailable());

            BezInterneta();
            Assert.False(FiskalizacijaManager.isInternetAvailable());
            // Losing the connection also turns PoreznaStatus red and sets its message, not only
            // the return value.
            Assert.Equal(Crvena, Boja(Status.PoreznaStatusImage));
            Assert.Equal("Računalo nije spojeno na Internet !!!", Status.RezultatString);
        }

        [Fact]
        public void FiskalizacijaReadyIError()
        {
            FiskalizacijaManager.Settings.CISUrl = PokreniCis();
            DodajDemoCertifikate();
            FiskalizacijaManager.Settings.CertifikatType.FindCertificate();
            Assert.True(FiskalizacijaManager.FiskalizacijaReady());
            Assert.Equal(string.Empty, FiskalizacijaManager.FiskalizacijaError());

            BezInterneta();
            Assert.False(FiskalizacijaManager.FiskalizacijaReady());
            Assert.Equal("Internet nije dostupan.", FiskalizacijaManager.FiskalizacijaError());

            FiskalizacijaManager.Settings.CISUrl = string.Empty;
            FiskalizacijaManager.Settings.CertifikatType.CertificateROOT_DEMO = null;
            FiskalizacijaManager.Settings.CertifikatType.Certificate = null;
            Assert.False(FiskalizacijaManager.FiskalizacijaReady());
            // The messages are joined with no separator, in this order: CIS URL, root certificate,
            // signing certificate, connection.
            Assert.Equal("Cis url nije podešen.Root certifikat nije instaliran.Fiskal 1 nije instaliran.Internet nije dostupan.", FiskalizacijaManager.FiskalizacijaError());
        }

        [Theory]
        [InlineData("green", "DOSTUPAN")]
        [InlineData("yellow", "NEDOSTUPAN")]
        [InlineData("red", "NEDOSTUPAN")]
        public void GetStatusPorezna(string status, string statusString)
        {
            PokreniCis(status);
            FiskalizacijaManager.getStatusPorezna();
            Assert.Equal(statusString, Status.StatusString);
            // yellow is NEDOSTUPAN just like red, but it keeps its own colour.
            Assert.Equal(status == "green" ? Zelena : status == "yellow" ? Zuta : Crvena, Boja(Status.PoreznaStatusImage));
            // The pattern accepts a dot or a comma and an exponent, so the duration text passes in
            // any culture's number format.
            Assert.Matches(@"^Trajanje : [0-9.,E-]+ s$", Status.VrijemeStoperice);
        }

        [Fact]
        public void GetStatusPorezna_BezServisaStatusa_IBezInterneta()
        {
            PokreniCis();
            Valvitor.FiskalizacijaDEV.Properties.Settings.Default["StatusCisServisaUrl"] = "http://127.0.0.1:" + SlobodniPort() + "/status";
            FiskalizacijaManager.getStatusPorezna();
            Assert.Equal("NEDOSTUPAN", Status.StatusString);
            // When the status service cannot be reached, the image is fully transparent rather
            // than red.
            Assert.Equal(Color.FromArgb(0, 255, 255, 255), Boja(Status.PoreznaStatusImage));

            FiskalizacijaManager.Inicijaliziraj();
            BezInterneta();
            FiskalizacijaManager.getStatusPorezna();
            Assert.Equal("Računalo nije spojeno na Internet !!!", Status.RezultatString);
            // With no connection the duration text stays empty, so nothing was timed.
            Assert.Equal(string.Empty, Status.VrijemeStoperice);
        }

        [Fact]
        public void Echo()
        {
            string cisUrl = PokreniCis();
            XmlDocument doc = null;
            FiskalizacijaManager.Settings.CISUrl = cisUrl;
            string odgovor = FiskalizacijaManager.ECHO(ref doc);
            Assert.Contains("EchoResponse", odgovor);
            Assert.Equal(odgovor, doc.InnerXml);
            Assert.Equal("DOSTUPAN", Status.StatusString);
            Assert.Equal(Zelena, Boja(Status.PoreznaStatusImage));
            Assert.StartsWith("Trajanje : ", Status.VrijemeStoperice);

            FiskalizacijaManager.Settings.CISUrl = "http://127.0.0.1:" + SlobodniPort() + "/";
            // A port with no listener gives empty text, a null doc and a red status.
            Assert.Equal(string.Empty, FiskalizacijaManager.ECHO(ref doc));
            Assert.Null(doc);
            Assert.Equal("NEDOSTUPAN", Status.StatusString);
            Assert.Equal(Crvena, Boja(Status.PoreznaStatusImage));
        }

        [Fact]
        public void PrijaviPoslovniProstor()
        {
            FiskalizacijaSettings settings = FiskalizacijaManager.Settings;
            settings.CISUrl = PokreniCis();
            settings.CertifikatType.GetCetificateByFileNamePath(Pfx, Lozinka);
            settings.PoslovniProstorType.PP.Oib = DemoOib;
            settings.PoslovniProstorType.PP.OznPoslProstora = "POS1";
            settings.PoslovniProstorType.Adresa.UlicaBezBroja = "Korzo";
            settings.PoslovniProstorType.Adresa.KucniBroj = "1";
            settings.PoslovniProstorType.RadnoVrijeme = "08:00 - 16:00";
            settings.ID = 5;
            XmlDocument doc = null;

            string odgovor = FiskalizacijaManager.prijaviPoslovniProstor(ref doc);
            Assert.Contains("PoslovniProstorOdgovor", odgovor);
            Assert.DoesNotContain("Greske", odgovor);
            Assert.Equal(odgovor, settings.PoslovniProstorType.OdgovorPorezneUprave);
            // The test expects ID, set to 5 above, to be 0 after a successful registration.
            Assert.Equal(0, settings.ID);

            // This OIB differs from the certificate's, so the stub answers s005 with HTTP 500. The
            // manager returns the code and message as text and leaves doc null.
            settings.PoslovniProstorType.PP.Oib = "98765432106";
            odgovor = FiskalizacijaManager.prijaviPoslovniProstor(ref doc);
            Assert.Null(doc);
            Assert.StartsWith("Šifra greške :s005", odgovor);
            Assert.Contains("Opis greške :OIB", odgovor);

            settings.CISUrl = "http://127.0.0.1:" + SlobodniPort() + "/";
            // With no listener the result is the name of the connection-failure status.
            Assert.Equal("ConnectFailure", FiskalizacijaManager.prijaviPoslovniProstor(ref doc));
        }
    }
}
