// What a point-of-sale program does with Drabera.Fiskalizacija, and no more.
// Usage: mono Example.exe CIS_URL PFX_FILE PFX_PASSWORD (example/run.sh runs it against the stand-ins).
namespace Example
{
    using System;
    using System.Xml;
    using Drabera.Fiskalizacija;
    using Valvitor.FiskalizacijaDEV;
    using Valvitor.FiskalizacijaDEV.Schema;

    public static class Program
    {
        public static void Main(string[] args)
        {
            // Every later line reads FiskalizacijaManager.Settings, so Inicijaliziraj comes first;
            // ModelTests checks that after it the nested settings objects are not null.
            FiskalizacijaManager.Inicijaliziraj();
            FiskalizacijaSettings settings = FiskalizacijaManager.Settings;
            // Expects the three arguments from the usage line; args[0] is the address that the
            // ECHO and registration calls below post to.
            settings.CISUrl = args[0];

            // This is the same object that settings holds, so the values set here are what
            // prijaviPoslovniProstor sends; in ManagerTests the stub rejects PP.Oib when it
            // differs from the certificate's OIB.
            FiskalizacijaPoslovniProstor prostor = settings.PoslovniProstorType;
            prostor.PP.Oib = "12345678903";
            prostor.PP.OznPoslProstora = "POS1";
            prostor.Adresa.UlicaBezBroja = "Ilica";
            prostor.Adresa.KucniBroj = "1";
            prostor.Adresa.PU = "10000";
            prostor.Adresa.Grad_Naselje = "Zagreb";
            prostor.Adresa.Opcina = "Zagreb";
            prostor.RadnoVrijeme = "Pon-Pet 08:00-16:00";
            prostor.DatumPrijavePoslovnogProstora = new DateTime(2026, 12, 1);
            prostor.OznakaNaplatnogUredjaja = "1";

            CertificateType certifikat = settings.CertifikatType;
            certifikat.CertificateFileNamePath = args[1];
            certifikat.CertificatePassword = args[2];
            // Runs after the path and password are set. Per CertifikatTests, it looks in the
            // certificate store first and uses the .pfx file only when the store has no match.
            certifikat.FindCertificate();

            Console.Write("Root certifikati:" + Environment.NewLine + certifikat.ROOTCerticifates);
            Console.WriteLine(certifikat.CertifikateLocation);
            Console.WriteLine("Status certifikata: " + certifikat.StatusString);
            Console.WriteLine("OIB iz certifikata: " + certifikat.GetDataFromCertificate());
            Console.WriteLine("Spremno: " + FiskalizacijaManager.FiskalizacijaReady() + " " + FiskalizacijaManager.FiskalizacijaError());

            // Fills settings.PoreznaStatus, which the next line reads.
            FiskalizacijaManager.getStatusPorezna();
            Console.WriteLine("Status porezne: " + settings.PoreznaStatus.StatusString + ", " + settings.PoreznaStatus.RezultatString + " " + settings.PoreznaStatus.VrijemeStoperice);

            // doc starts as null and is passed by ref; each call replaces it with the CIS answer,
            // or with null when there is none.
            XmlDocument doc = null;
            Console.WriteLine("ECHO: " + FiskalizacijaManager.ECHO(ref doc));
            Console.WriteLine("Prijava poslovnog prostora: " + FiskalizacijaManager.prijaviPoslovniProstor(ref doc));

            Racun racun = new Racun { RacunType = new RacunType { BrRac = new BrojRacunaType { BrOznRac = "15" } } };
            // The invoice number is joined with the premises mark and the device mark set above,
            // giving 15/POS1/1 here.
            Console.WriteLine("Broj računa za ispis: " + new RacunOdgovor(racun).BRojRacunaZaIspis);
        }
    }
}
