/*
 * Wraps a fiscalization client library in static methods that check readiness, query and ping the
 * CIS service, and register a business premises. Every method reads the shared Settings object, so
 * Inicijaliziraj must run first. Most methods also write their outcome into Settings.PoreznaStatus
 * (image, status text and result text) for display. One shared Stopwatch times the status and echo
 * calls. isInternetAvailable is the common gate, and it also marks the status red whenever the
 * connectivity check fails.
 */
namespace Drabera.Fiskalizacija {
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Web.Services.Protocols;
    using System.Xml;
    using System.Drawing.Printing;

    using Valvitor.FiskalizacijaDEV;
    using Valvitor.FiskalizacijaDEV.Schema;
    using Valvitor.FiskalizacijaDEV.PopratneFunkcije;
    using Valvitor.FiskalizacijaDEV.Properties;



    public static class FiskalizacijaManager {

        /// <summary>
        /// Shared by getStatusPorezna and ECHO. Each starts it, stops it, calls SetVrijemeStoperice
        /// and then resets it, so two overlapping calls would mix their timings.
        /// </summary>
        internal readonly static Stopwatch stopWatch = new Stopwatch();



        /// <summary>
        /// Null until Inicijaliziraj runs. Most methods below dereference it without a null check,
        /// so calling them earlier throws a NullReferenceException.
        /// </summary>
        public static FiskalizacijaSettings Settings = null;

        public static string LicencaOIB {
            get;
            set;
        }
        public static void Inicijaliziraj() {
            Settings = new FiskalizacijaSettings();

        }


        /// <summary>
        /// Win32 connectivity probe. A dwFlags of 1 makes it force a connection to the host of the
        /// given URL instead of only checking local state.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetCheckConnection", SetLastError = true)]
        private static extern bool InternetCheckConnection(string lpszUrl, int dwFlags, int dwReserved);

        /// <summary>
        /// Must be called after Stop and before Reset, because Reset sets Elapsed back to zero and
        /// the text would then read 0 s.
        /// </summary>
        internal static void SetVrijemeStoperice() {

            Settings.PoreznaStatus.VrijemeStoperice = String.Format("Trajanje : {0} s", FiskalizacijaManager.stopWatch.Elapsed.TotalSeconds);
        }

        /// <summary>
        /// True only when a CIS URL is set, at least one of the demo or production root
        /// certificates is present, a client certificate is loaded and the connectivity check
        /// passes. The checks short-circuit, so the network probe runs only when the configuration
        /// is complete.
        /// </summary>
        public static Boolean FiskalizacijaReady()
        {
            // cisUrl
            if (!string.IsNullOrEmpty(FiskalizacijaManager.Settings.CISUrl))
            {
                if (FiskalizacijaManager.Settings.CertifikatType.CertificateROOT_DEMO != null || FiskalizacijaManager.Settings.CertifikatType.CertificateROOT_PRODUKCIJA != null)
                {
                    if (FiskalizacijaManager.Settings.CertifikatType.Certificate != null)
                    {
                        return FiskalizacijaManager.isInternetAvailable();
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Runs the same four checks as FiskalizacijaReady, but always all of them, and joins the
        /// failure messages with no separator. An empty result means every check passed. The
        /// network probe runs even when the configuration is missing, and on failure it overwrites
        /// PoreznaStatus.
        /// </summary>
        public static String FiskalizacijaError() {

            var cisUrl = string.Empty;
            var root = string.Empty;
            var cert = string.Empty;
            var isInternet = string.Empty;


            if (string.IsNullOrEmpty(FiskalizacijaManager.Settings.CISUrl)) cisUrl = "Cis url nije podešen.";
            if (!(FiskalizacijaManager.Settings.CertifikatType.CertificateROOT_DEMO != null || FiskalizacijaManager.Settings.CertifikatType.CertificateROOT_PRODUKCIJA != null)) root = "Root certifikat nije instaliran.";
            if (FiskalizacijaManager.Settings.CertifikatType.Certificate == null) cert = "Fiskal 1 nije instaliran.";
            if (!FiskalizacijaManager.isInternetAvailable()) isInternet = "Internet nije dostupan.";

            return string.Concat(cisUrl,root, cert, isInternet);
        }

        /// <summary>
        /// With no connectivity this returns early, leaving the red status set by
        /// isInternetAvailable and recording no timing.
        /// </summary>
        public static void getStatusPorezna() {
            // status
            if (!FiskalizacijaManager.isInternetAvailable())
                return;


            stopWatch.Start();
            ServiceStatusEnum statusDohvaćen = ServiceStatusEnum.unknown;
            // Any exception from the query is swallowed, so the value stays unknown and the error
            // image is shown.
            try {
                statusDohvaćen = Razno.DohvatiStatusCisServisa();
            } catch (Exception) {
            }
            stopWatch.Stop();
            FiskalizacijaManager.SetVrijemeStoperice();
            stopWatch.Reset();

            // The unavailable texts are the default. Only the green case overwrites them, so
            // yellow, red and unknown change just the image.
            FiskalizacijaManager.Settings.PoreznaStatus.RezultatString = "Server porezne uprave nije dostupan !!!";
            FiskalizacijaManager.Settings.PoreznaStatus.StatusString = "NEDOSTUPAN";

            switch (statusDohvaćen) {
                case ServiceStatusEnum.green:
                    FiskalizacijaManager.Settings.PoreznaStatus.PoreznaStatusImage = Resources.green;
                    FiskalizacijaManager.Settings.PoreznaStatus.RezultatString = "Server porezne uprave je dostupan !!!";
                    FiskalizacijaManager.Settings.PoreznaStatus.StatusString = "DOSTUPAN";
                    break;
                case ServiceStatusEnum.yellow:
                    FiskalizacijaManager.Settings.PoreznaStatus.PoreznaStatusImage = Resources.yellow;
                    break;
                case ServiceStatusEnum.red:
                    FiskalizacijaManager.Settings.PoreznaStatus.PoreznaStatusImage = Resources.red;
                    break;
                case ServiceStatusEnum.unknown:
                    FiskalizacijaManager.Settings.PoreznaStatus.PoreznaStatusImage = Resources.error;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the OIB from the configured business premises, not from a certificate. If any
        /// object in that chain is null, the exception is caught and an empty string is returned.
        /// </summary>
        public static string GetOIBFromCertificate() {
            try {
                return FiskalizacijaManager.Settings.PoslovniProstorType.PP.Oib;
            } catch (Exception) {
                return String.Empty;
            }

        }

        /// <summary>
        /// Builds the premises registration from Settings and sends it signed with the configured
        /// certificate. Returns either the response XML or a readable error text. doc receives the
        /// response, or null when none came back.
        /// </summary>
        public static String prijaviPoslovniProstor(ref XmlDocument doc) {

            String returnValue = String.Empty;

            // Sets both the URL and the configured timeout, unlike ECHO, which sets only the URL.
            CentralniInformacijskiSustav cis = new CentralniInformacijskiSustav();
            cis.CisUrl = Settings.CISUrl;
            cis.TimeOut = Settings.TimeOut;


            FiskalizacijaAdresa fAdresa = Settings.PoslovniProstorType.Adresa;

            PoslovniProstorType poslovniProstorType = new PoslovniProstorType() {
                Oib = Settings.PoslovniProstorType.PP.Oib,
                OznPoslProstora = Settings.PoslovniProstorType.PP.OznPoslProstora,
                AdresniPodatak = new AdresniPodatakType {
                    Item = new AdresaType {
                        Ulica = fAdresa.UlicaBezBroja,
                        KucniBroj = fAdresa.KucniBroj,
                        KucniBrojDodatak = fAdresa.DodatakBroju,
                        BrojPoste = fAdresa.PU,
                        Naselje = fAdresa.Grad_Naselje,
                        Opcina = fAdresa.Opcina
                    }
                },
                RadnoVrijeme = Settings.PoslovniProstorType.RadnoVrijeme,
                DatumPocetkaPrimjene = Razno.FormatirajDatum(Settings.PoslovniProstorType.DatumPrijavePoslovnogProstora),
                SpecNamj = Settings.PoslovniProstorType.PP.SpecNamj
            };

            // The outcome is chosen in this order: a response document, then an error response
            // from the service, then a transport status, and finally a generic unavailable
            // message.
            doc = cis.PosaljiPoslovniProstor(poslovniProstorType, Settings.CertifikatType.GetCertificateInstance());
            if (doc != null) {
                returnValue = doc.InnerXml;
                Settings.PoslovniProstorType.OdgovorPorezneUprave = returnValue;
                // A successful registration also resets Settings.ID to 0.
                Settings.ID = 0;
            } else
                if (cis.OdgovorGreska != null) {
                returnValue = "Šifra greške :" + XmlDokumenti.DohvatiSifruGreske(cis.OdgovorGreska, TipDokumentaEnum.PoslovniProstorOdgovor) + System.Environment.NewLine + System.Environment.NewLine + "Opis greške :" + XmlDokumenti.DohvatiPorukuGreske(cis.OdgovorGreska, TipDokumentaEnum.PoslovniProstorOdgovor);
            } else
                    if (cis.OdgovorGreskaStatus != null) {
                string returnStatus = "NEPOZNATO !!!!";
                if (cis.OdgovorGreskaStatus != null) {
                    // Case-insensitive match on the status name. TrustFailure means the server
                    // certificate chain could not be validated, so the message tells the user to
                    // install the root certificate.
                    if (String.Compare(cis.OdgovorGreskaStatus.Value.ToString(), "TrustFailure", true) == 0) {
                        returnStatus = "ROOT Certifikat nije instaliran." + System.Environment.NewLine + "Preuzmite i instalirajte ga sa sljedeće adrese : ";
                        returnStatus += "http://rdc.fina.hr/CA/RDCca.cer";
                    } else
                        returnStatus = cis.OdgovorGreskaStatus.Value.ToString();
                    returnValue = returnStatus;
                }
            } else {
                returnValue = "Servis porezne nije dostupan !!! Poslovni prostor nije prijavljen.";
            }

            // Runs after every branch, so OdgovorPorezneUprave always holds the outcome of the
            // last attempt, error text included.
            Settings.PoslovniProstorType.OdgovorPorezneUprave = returnValue;
            return returnValue;
        }

        /// <summary>
        /// Sends an empty echo message and records the result in PoreznaStatus. Returns the
        /// response XML, or an empty string when no response came back. If the probe fails, it
        /// returns the internet message and leaves doc unchanged.
        /// </summary>
        public static string ECHO(ref XmlDocument doc) {
            string rez = String.Empty;
            if (!isInternetAvailable()) return "Internet nije dostupan.";


            // Timing starts before the client is created, so the recorded duration includes its
            // construction.
            stopWatch.Start();
            CentralniInformacijskiSustav cis = new CentralniInformacijskiSustav();
            cis.CisUrl = Settings.CISUrl;
            doc = cis.PosaljiEcho(String.Empty);
            if (doc != null) {
                FiskalizacijaManager.Settings.PoreznaStatus.RezultatString = String.Concat("Server porezne uprave je dostupan !!!", System.Environment.NewLine, System.Environment.NewLine , "ODGOVOR : ", System.Environment.NewLine, doc.InnerXml);
                FiskalizacijaManager.Settings.PoreznaStatus.PoreznaStatusImage = Resources.green;
                FiskalizacijaManager.Settings.PoreznaStatus.StatusString = "DOSTUPAN";
                rez = doc.InnerXml;
            } else {
                FiskalizacijaManager.Settings.PoreznaStatus.PoreznaStatusImage = Resources.red;
                FiskalizacijaManager.Settings.PoreznaStatus.RezultatString = "Server porezne uprave nije dostupan u produkciji !!!";
                FiskalizacijaManager.Settings.PoreznaStatus.StatusString = "NEDOSTUPAN";

            }

            stopWatch.Stop();
            FiskalizacijaManager.SetVrijemeStoperice();
            stopWatch.Reset();

            return rez;
        }

        /// <summary>
        /// Only the failure branch touches Settings, so a successful check leaves the previous
        /// status text and image as they were.
        /// </summary>
        public static bool isInternetAvailable() {
            bool dostupni = false;
            if (InternetCheckConnection("http://www.google.com/", 1, 0))
            {
                dostupni = true;
            }
            else {
                FiskalizacijaManager.Settings.PoreznaStatus.PoreznaStatusImage = Resources.red;
                FiskalizacijaManager.Settings.PoreznaStatus.RezultatString = "Računalo nije spojeno na Internet !!!";
                FiskalizacijaManager.Settings.PoreznaStatus.StatusString = "NEDOSTUPAN";

            }
            return dostupni;
        }


    }
}
