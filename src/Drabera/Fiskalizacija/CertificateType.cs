/*
 * Finds, loads and tracks the signing certificate used for fiscalization, and reports which root
 * and intermediate certificates are present in the Windows certificate stores. FindCertificate
 * drives the search. It first refreshes the root certificates, then tries subjects FISKAL 1 to
 * FISKAL 20 in the personal stores of the local machine and the current user, and finally falls
 * back to the file path and password saved by GetCetificateByFileNamePath. Setting Certificate
 * recomputes IsCertificateIstalled. That setter fills StatusString and, when no certificate is
 * present, replaces CertifikateLocation with a not-installed message. Any location text must
 * therefore be written after the certificate is assigned.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Drabera.Fiskalizacija
{
    /// <summary>
    /// Change notifications go through NotifyPropertyChanged with the name of the property whose
    /// displayed value changed. The six root setters all pass ROOTCerticifates, because that text
    /// is built from their fields.
    /// </summary>
    public class CertificateType : Notifier
    {
        #region Constuctors
        public CertificateType()
        {
            CertificateNazivTvrtke = string.Empty;
            CertificatePassword = string.Empty;
            CertificateFileNamePath = string.Empty;

            // Going through the setter rather than the field puts a new object straight into the
            // unavailable state, with StatusString and the not-installed CertifikateLocation
            // message already filled.
            IsCertificateIstalled = false;
        }
        #endregion
        #region Fields
        /// <summary>
        /// A null value means the certificate was not found; each field is written only through the
        /// property of the same name.
        /// </summary>
        X509Certificate2 _Certificate = null,
            _CertificateROOT_DEMO = null,
            _CertificateROOT_PRODUKCIJA = null,
            _CertificateFinaDemoRootCA=null,
            _CertificateFinaRootCA=null,
            _CertificateFinaDemoCA2014=null,
            _CertificateFinaRDCCA2015=null;

        bool  _CertificateStoredInConsole = false,_IsCertificateIstalled=false;
        string _ROOTCerticifates = string.Empty;
        string _CertifikateLocation = string.Empty;
        #endregion
        #region Properties
        internal X509Certificate2 Certificate
        {
            get { return _Certificate; }
            set
            {
                _Certificate = value;
                // Every assignment, including a null from a failed lookup, recomputes the
                // installed flag. FindCertificate relies on this by reading _IsCertificateIstalled
                // right after each assignment to learn whether that lookup worked.
                IsCertificateIstalled = Certificate != null;
            }
        }

        internal X509Certificate2 CertificateROOT_DEMO
        {
            get { return _CertificateROOT_DEMO; }
            set
            {
                _CertificateROOT_DEMO = value;
                // ROOTCerticifates has no field of its own and is computed from these
                // certificates, so its name is the one notified.
                NotifyPropertyChanged("ROOTCerticifates");
            }
        }

        internal X509Certificate2 CertificateROOT_PRODUKCIJA
        {
            get { return _CertificateROOT_PRODUKCIJA; }
            set
            {
                _CertificateROOT_PRODUKCIJA = value;
                NotifyPropertyChanged("ROOTCerticifates");
            }
        }



        internal X509Certificate2 CertificateFinaDemoRootCA
        {
            get { return _CertificateFinaDemoRootCA; }
            set
            {
                _CertificateFinaDemoRootCA = value;
                NotifyPropertyChanged("ROOTCerticifates");
            }
        }
        internal X509Certificate2 CertificateFinaRootCA
        {
            get { return _CertificateFinaRootCA; }
            set
            {
                _CertificateFinaRootCA = value;
                NotifyPropertyChanged("ROOTCerticifates");
            }
        }
        internal X509Certificate2 CertificateFinaDemoCA2014
        {
            get { return _CertificateFinaDemoCA2014; }
            set
            {
                _CertificateFinaDemoCA2014 = value;
                NotifyPropertyChanged("ROOTCerticifates");
            }
        }
        internal X509Certificate2 CertificateFinaRDCCA2015
        {
            get { return _CertificateFinaRDCCA2015; }
            set
            {
                _CertificateFinaRDCCA2015 = value;
                NotifyPropertyChanged("ROOTCerticifates");
            }
        }

        /// <summary>
        /// Public read-only view of the same field behind Certificate; having no setter, it cannot
        /// change the installed state.
        /// </summary>
        public X509Certificate2 CertifikatFiskal
        {
            get
            {
                return _Certificate;
            }
        }

        public string ROOTCerticifates
        {

            get
            {

                // Adds one line for each of the six certificates that is not null, always in this
                // fixed order; for example, with only the demo and production RDC roots found, the
                // result has two lines.
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                if (_CertificateROOT_DEMO != null)
                {
                    builder.AppendLine("RDC DEMO : Instaliran");
                }
                if (_CertificateROOT_PRODUKCIJA != null)
                {
                    builder.AppendLine("RDC PRODUKCIJA : Instaliran");
                }
                if (_CertificateFinaDemoRootCA != null)
                {
                    builder.AppendLine("Fina Demo Root CA : Instaliran");
                }
                if (_CertificateFinaRootCA != null)
                {
                    builder.AppendLine("Fina Root CA : Instaliran");
                }
                if (_CertificateFinaDemoCA2014 != null)
                {
                    builder.AppendLine("Fina Demo CA 2014 : Instaliran");
                }
                if (_CertificateFinaRDCCA2015 != null)
                {
                    builder.AppendLine("Fina RDC 2015 : Instaliran");
                }

                // An empty builder means none of the six was found, so a single not-found line is
                // returned instead of an empty string.
                if (builder.ToString().Length == 0)
                {
                    builder.AppendLine("Certifikiti nisu pronađeni !!!");
                }
                return builder.ToString();
            }
        }
        
        public string CertificateFileNamePath
        {
            get;
            set;
        }
        public string CertificatePassword
        {
            get;
            set;
        }
        public string CerticifcateName
        {
            get;
            set;
        }

        public string CertificateNazivTvrtke
        {
            get;
            set;
        }

        public bool CertificateStoredInConsole
        {
            get { return _CertificateStoredInConsole; }
            set
            {
                _CertificateStoredInConsole = value;
                NotifyPropertyChanged("CertificateStoredInConsole");
            }
        }

        public bool IsCertificateIstalled
        {
            get { return _IsCertificateIstalled; }
            set
            {
                _IsCertificateIstalled = value;
                NotifyPropertyChanged("IsCertificateIstalled");

                // On false the location text is reset as well, which overwrites any path written
                // before, so callers set CertifikateLocation after the flag.
                if (value)
                {
                    StatusString = "FISKAL - DOSTUPAN";                    
                }

                else
                {
                    StatusString = "FISKAL - NEDOSTUPAN";
                    CertifikateLocation =
                        "Certifikat nije instaliran !!!" + Environment.NewLine + "Dodajte certifikat kao datoteku u program.";
                }

            }
        }

        public string CertifikateLocation
        {
            get { return _CertifikateLocation; }
            set
            {
                _CertifikateLocation = value;
                NotifyPropertyChanged("CertifikateLocation");
            }
        }

        public string StatusString
        {
            get;
            set;
        }
        #endregion
        #region Functions
        /// <summary>
        /// Vraća certifikat pomoću kojeg se potpisuje zapis za Fiskalizaciju
        /// </summary>
        public X509Certificate2 GetCertificateInstance()
        {
            return Certificate;
        }
        /// <summary>
        /// Provjera certifikata
        /// </summary>
        public bool GetCetificateByFileNamePath(string filename, string lozinka)
        {
            // Saved so that the file fallback in FindCertificate can later reload the same file
            // with the same password.
            CertificatePassword = lozinka;
            CertificateFileNamePath = filename;
            Certificate = Valvitor.FiskalizacijaDEV.PopratneFunkcije.Potpisivanje.DohvatiCertifikat(filename, lozinka);
            // Written before the flag is set again below, so on success the path stays and on
            // failure the message replaces it.
            CertifikateLocation = filename;
            CertificateStoredInConsole = false;

            // A failed load sets the status to unavailable and the "not installed" location again.
            IsCertificateIstalled = Certificate != null;

            return _IsCertificateIstalled;
        }

        /// <summary>
        /// Dohvat podataka iz certifikata
        /// </summary>
        public string GetDataFromCertificate()
        {
            if (Certificate != null)
            {
                try
                {
                    // Splits the subject on commas and returns the last 11 characters of the third
                    // part. For example, a third part " O=NAME 12345678901" yields "12345678901".
                    // With fewer than three parts the result is an empty string. A third part
                    // shorter than 11 characters makes Substring throw
                    // ArgumentOutOfRangeException, which the catch rethrows.
                    string[] s = Certificate.Subject.Split(',');
                    if (s.Length > 2)
                    {
                        // CerticifcateName is filled only on this path, and from the friendly name
                        // rather than the subject.
                        CerticifcateName = Certificate.FriendlyName;
                        return s[2].Substring(s[2].Length - 11, 11);

                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Zaglavlje za prikaz lokacije certifikata
        /// </summary>
        private string GetCertificateHeaderFilePathForDisplay()
        {
            // Label followed by a blank line; FindCertificate appends the store description to it.
            return "Lokacija certifikata : " + Environment.NewLine + Environment.NewLine;
        }
        /// <summary>
        /// Čita certifikat iz system store
        /// </summary>
        public static  X509Certificate2 FindCertificate(string certificateSubject,StoreLocation storeLocation,StoreName storeName)
        {
            // Returns the first certificate, in store enumeration order, whose subject starts with
            // the given text, or null when none does.
            X509Certificate2 foundCertificate=null;
            
                
                X509Store storeCerticate = new X509Store(
                        storeName,
                        storeLocation);
                // OpenExistingOnly makes Open throw when the store does not exist, instead of
                // creating it.
                storeCerticate.Open(OpenFlags.OpenExistingOnly);

                X509Certificate2Collection cers = storeCerticate.Certificates;// otvaramo razne certifikate

                foreach (var cer in cers)
                {
                    // Prefix match, so the subject must begin with exactly this text, including
                    // the space after each comma.
                    if (cer.Subject.StartsWith(certificateSubject))
                    {
                        foundCertificate = cer;
                        break;
                    }
                }
              
            return foundCertificate;          
        }

        /// <summary>
        /// Dohvat RDC certifikata
        /// </summary>
        public void  FindRootCertificate()
        {
            // Each of the six subjects is tried in the local machine Root store first, and in the
            // current user Root store only when that finds nothing.
            string certName = "OU=DEMO, O=FINA, C=HR";
            // This first assignment always overwrites, so a certificate found on an earlier call
            // is cleared if it is no longer in either store.
            CertificateROOT_DEMO=FindCertificate(certName, StoreLocation.LocalMachine, StoreName.Root);
            if (_CertificateROOT_DEMO == null)
            {
                CertificateROOT_DEMO = FindCertificate(certName, StoreLocation.CurrentUser, StoreName.Root);
            }

            certName = "OU=RDC, O=FINA, C=HR";
            CertificateROOT_PRODUKCIJA = FindCertificate(certName, StoreLocation.LocalMachine, StoreName.Root);
            if (_CertificateROOT_PRODUKCIJA == null)
            {
                CertificateROOT_PRODUKCIJA = FindCertificate(certName, StoreLocation.CurrentUser, StoreName.Root);
            }

            certName = "CN=Fina Demo Root CA, O=Financijska agencija, C=HR";
            CertificateFinaDemoRootCA = FindCertificate(certName, StoreLocation.LocalMachine, StoreName.Root);
            if (CertificateFinaDemoRootCA == null)
            {
                CertificateFinaDemoRootCA = FindCertificate(certName, StoreLocation.CurrentUser, StoreName.Root);
            }

            certName = "CN=Fina Demo CA 2014, O=Financijska agencija, C=HR";
            CertificateFinaDemoCA2014 = FindCertificate(certName, StoreLocation.LocalMachine, StoreName.Root);
            if (CertificateFinaDemoCA2014 == null)
            {
                CertificateFinaDemoCA2014 = FindCertificate(certName, StoreLocation.CurrentUser, StoreName.Root);
            }

            certName = "CN=Fina RDC 2015, O=Financijska agencija, C=HR";
            CertificateFinaRDCCA2015 = FindCertificate(certName, StoreLocation.LocalMachine, StoreName.Root);
            if (CertificateFinaRDCCA2015 == null)
            {
                CertificateFinaRDCCA2015 = FindCertificate(certName, StoreLocation.CurrentUser, StoreName.Root);
            }

            certName = "CN=Fina Root CA, O=Financijska agencija, C=HR";
            CertificateFinaRootCA = FindCertificate(certName, StoreLocation.LocalMachine, StoreName.Root);
            if (CertificateFinaRootCA == null)
            {
                CertificateFinaRootCA = FindCertificate(certName, StoreLocation.CurrentUser, StoreName.Root);
            }


            // Sent once more after all six lookups, even though every setter above has already
            // sent it.
            NotifyPropertyChanged("ROOTCerticifates");
        }

        /// <summary>
        /// Functions za dohvat tr. certifikata
        /// </summary>
        public void  FindCertificate()
        {
            string subject = string.Empty;
            // Subjects FISKAL 1 to FISKAL 20 are tried in turn, and the loop stops at the first
            // one found.
            int brojCertifikata = 20;

            // Root certificates are refreshed first, whether or not a signing certificate turns
            // up.
            FindRootCertificate();

            string certFilePath =GetCertificateHeaderFilePathForDisplay();
            for (int i = 1; i <= brojCertifikata; i++)
            {
                subject = string.Format("FISKAL {0}", i);
                // Each failed assignment sets the flag to false, which also resets
                // CertifikateLocation to the not-installed message.
                Certificate = Valvitor.FiskalizacijaDEV.PopratneFunkcije.Potpisivanje.DohvatiCertifikat(
                   subject, StoreLocation.LocalMachine, StoreName.My);


                if (_IsCertificateIstalled)
                {
                    certFilePath += "Trusted Root Certificate" + Environment.NewLine +
                        "StoreLocation = LOCAL MASHINE" + Environment.NewLine +
                        "StoreName = MY";
                        
                    CertificateStoredInConsole = true;
                }
                else
                {
                    // For the same subject, the current user store is tried only after the local
                    // machine store comes back empty.
                    Certificate = Valvitor.FiskalizacijaDEV.PopratneFunkcije.Potpisivanje.DohvatiCertifikat(
                      subject, StoreLocation.CurrentUser, StoreName.My);

                    if (_IsCertificateIstalled)
                    {
                        certFilePath += "Trusted Root Certificate" + Environment.NewLine +
                            "StoreLocation = CURRENT USER" + Environment.NewLine +
                            "StoreName = MY";

                        CertificateStoredInConsole = true;
                    }
                }
                // On a hit, the accumulated text replaces the not-installed message, and the break
                // keeps a second store description from being appended. For example, a hit on
                // FISKAL 3 in the current user store ends the loop with i equal to 3.
                if(Certificate != null)
                {
                    CertifikateLocation = certFilePath;
                    break;
                }


            }



            //ako nije na consoli ,traži se file
            if (!_IsCertificateIstalled)
            {
                // File.Exists is false for the empty default path, so the file is tried only after
                // CertificateFileNamePath has been set, as GetCetificateByFileNamePath does.
                if (System.IO.File.Exists(CertificateFileNamePath))
                {
                    // Reuses the stored password; if this load also fails, the flag stays false
                    // and CertifikateLocation keeps the not-installed message.
                    Certificate = Valvitor.FiskalizacijaDEV.PopratneFunkcije.Potpisivanje.DohvatiCertifikat(CertificateFileNamePath, CertificatePassword);

                    if (_IsCertificateIstalled)
                    {
                        certFilePath = CertificateFileNamePath;
                        CertifikateLocation = certFilePath;
                        CertificateStoredInConsole = false;

                    }

                }
            }
        }


        /// <summary>
        /// pomoćna fun. za dohvat path directorija koji se stvara u commonAppData direktoriju
        /// potrebna samo za windows 7 dohvat certifikata
        /// </summary>
        private string  GetCerticateDefaultDirectoryPath()
        {
            // Builds a folder path under the machine-wide application data directory and creates
            // the folder the first time it is missing.
            string _CertifikateDirectoryPath = System.IO.Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.CommonApplicationData),
                              "Drabera d.o.o.");
            if (!System.IO.Directory.Exists(_CertifikateDirectoryPath))
            {
                System.IO.Directory.CreateDirectory(_CertifikateDirectoryPath);
            }

            return _CertifikateDirectoryPath;
        }
        #endregion
    }
}
