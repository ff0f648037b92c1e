namespace Valvitor.FiskalizacijaDEV.PopratneFunkcije
{
    using System;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.Xml;

    /// <summary>
    /// Dohvat certifikata i potpisivanje poruka za CIS
    /// </summary>
    public static class Potpisivanje
    {
        /// <summary>
        /// Certifikat s privatnim ključem iz .pfx datoteke; null kad se datoteka ne može otvoriti
        /// </summary>
        public static X509Certificate2 DohvatiCertifikat(string datoteka, string lozinka)
        {
            try
            {
                return new X509Certificate2(datoteka, lozinka);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Prvi certifikat iz spremnika čiji subject sadrži zadani naziv; null kad ga nema ili se
        /// spremnik ne može otvoriti
        /// </summary>
        public static X509Certificate2 DohvatiCertifikat(string subject, StoreLocation storeLocation, StoreName storeName)
        {
            X509Store store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                X509Certificate2Collection pronadeni = store.Certificates.Find(X509FindType.FindBySubjectName, subject, false);
                return pronadeni.Count > 0 ? pronadeni[0] : null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Potpisuje korijenski element dokumenta (referenca na njegov Id) i dodaje mu element
        /// Signature: enveloped, exclusive c14n, RSA-SHA1, certifikat s izdavateljem i serijskim brojem
        /// </summary>
        public static void PotpisiXmlDokument(XmlDocument dokument, X509Certificate2 certifikat)
        {
            SignedXml signedXml = new SignedXml(dokument);
            signedXml.SigningKey = certifikat.PrivateKey;
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;

            Reference reference = new Reference("#" + dokument.DocumentElement.GetAttribute("Id"));
            reference.DigestMethod = SignedXml.XmlDsigSHA1Url;
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(reference);

            KeyInfoX509Data x509Data = new KeyInfoX509Data(certifikat);
            x509Data.AddIssuerSerial(certifikat.Issuer, certifikat.SerialNumber);
            signedXml.KeyInfo = new KeyInfo();
            signedXml.KeyInfo.AddClause(x509Data);

            signedXml.ComputeSignature();
            dokument.DocumentElement.AppendChild(dokument.ImportNode(signedXml.GetXml(), true));
        }
    }
}
