/*
 * Checks the state Inicijaliziraj leaves in FiskalizacijaManager.Settings, and two values derived
 * from it with no network or certificate involved.
 */
using Valvitor.FiskalizacijaDEV;
using Valvitor.FiskalizacijaDEV.Schema;
using Xunit;

namespace Drabera.Fiskalizacija.Tests
{
    public class ModelTests : Okolina
    {
        [Fact]
        public void InicijalizirajStvaraPostavke()
        {
            FiskalizacijaSettings settings = FiskalizacijaManager.Settings;
            Assert.NotNull(settings.CertifikatType);
            Assert.NotNull(settings.PoslovniProstorType.PP);
            Assert.NotNull(settings.PoslovniProstorType.Adresa);
            Assert.NotNull(settings.PoreznaStatus);
            Assert.Equal(string.Empty, settings.CISUrl);
        }

        [Fact]
        public void GetOIBFromCertificateCitaPoslovniProstor()
        {
            FiskalizacijaManager.Settings.PoslovniProstorType.PP.Oib = DemoOib;
            Assert.Equal(DemoOib, FiskalizacijaManager.GetOIBFromCertificate());

            // GetOIBFromCertificate reads the OIB from the business-premises settings, not from a
            // certificate, and gives empty text when PoslovniProstorType is null.
            FiskalizacijaManager.Settings.PoslovniProstorType = null;
            Assert.Equal(string.Empty, FiskalizacijaManager.GetOIBFromCertificate());
        }

        [Fact]
        public void BrojRacunaZaIspis()
        {
            FiskalizacijaManager.Settings.PoslovniProstorType.PP.OznPoslProstora = "POS1";
            FiskalizacijaManager.Settings.PoslovniProstorType.OznakaNaplatnogUredjaja = "2";
            Racun racun = new Racun { RacunType = new RacunType { BrRac = new BrojRacunaType { BrOznRac = "15" } } };

            // The marks come from the shared settings, not from racun: 15, POS1 and 2 joined with
            // slashes give 15/POS1/2.
            Assert.Equal("15/POS1/2", new RacunOdgovor(racun).BRojRacunaZaIspis);
        }
    }
}
