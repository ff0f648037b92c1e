/*
 * Builds echo and business-premises messages, sends them to CIS over HTTP, and returns the parsed
 * XML reply. Each public method hands PosaljiZahtjev a delegate that builds only the request
 * element. PosaljiZahtjev clears both error properties, runs the delegate, wraps its root element
 * in a SOAP envelope, posts it with the TimeOut in milliseconds, and loads the reply. The error
 * properties describe only the most recent call, so read them before the next send.
 */
namespace Valvitor.FiskalizacijaDEV
{
    using System;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using Valvitor.FiskalizacijaDEV.PopratneFunkcije;
    using Valvitor.FiskalizacijaDEV.Schema;

    /// <summary>
    /// Šalje poruke CIS-u (SOAP 1.1 preko HTTP POST) i vraća odgovor. Kad odgovora nema, vraća
    /// null: greška servera je u OdgovorGreska, a status prijenosa u OdgovorGreskaStatus.
    /// </summary>
    public class CentralniInformacijskiSustav
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        public CentralniInformacijskiSustav()
        {
            // 10000 ms is passed to HttpWebRequest.Timeout, so a silent server is given up on
            // after 10 seconds.
            TimeOut = 10000;
        }

        public string CisUrl { get; set; }

        /// <summary>
        /// Vrijeme čekanja odgovora u milisekundama
        /// </summary>
        public int TimeOut { get; set; }

        public XmlDocument OdgovorGreska { get; private set; }

        public WebExceptionStatus? OdgovorGreskaStatus { get; private set; }

        public XmlDocument PosaljiEcho(string poruka)
        {
            return PosaljiZahtjev(() =>
            {
                XmlDocument zahtjev = new XmlDocument();
                // An echo needs no header and no signature: it is just an EchoRequest element in
                // the CIS namespace, with the message as its text.
                zahtjev.AppendChild(zahtjev.CreateElement("tns", "EchoRequest", Shema.Namespace)).InnerText = poruka;
                return zahtjev;
            });
        }

        /// <summary>
        /// Prijava poslovnog prostora s novim zaglavljem, potpisana zadanim certifikatom
        /// </summary>
        public XmlDocument PosaljiPoslovniProstor(PoslovniProstorType poslovniProstor, X509Certificate2 certifikat)
        {
            return PosaljiZahtjev(() =>
            {
                // Id is set to signXmlId because PotpisiXmlDokument builds its reference from the
                // root's Id attribute; the signature therefore covers this whole element.
                PoslovniProstorZahtjev zahtjev = new PoslovniProstorZahtjev
                {
                    Id = "signXmlId",
                    Zaglavlje = new ZaglavljeType
                    {
                        IdPoruke = Guid.NewGuid().ToString(),
                        DatumVrijeme = DateTime.Now.ToString("dd.MM.yyyyTHH:mm:ss")
                    },
                    PoslovniProstor = poslovniProstor
                };

                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                // Passing explicit namespaces makes the serializer write the tns prefix and omit
                // its default xsi and xsd declarations.
                namespaces.Add("tns", Shema.Namespace);
                XmlDocument dokument = new XmlDocument();
                // The navigator's writer builds nodes directly inside dokument; the using block
                // must close before signing so that all the nodes are in place.
                using (XmlWriter writer = dokument.CreateNavigator().AppendChild())
                {
                    new XmlSerializer(typeof(PoslovniProstorZahtjev)).Serialize(writer, zahtjev, namespaces);
                }

                // The request is signed while it is still its own document. ImportNode later
                // copies the root together with its Signature element into the envelope.
                Potpisivanje.PotpisiXmlDokument(dokument, certifikat);
                return dokument;
            });
        }

        /// <summary>
        /// Sastavlja zahtjev, stavlja ga u SOAP omotnicu, šalje ga na CisUrl i vraća odgovor
        /// </summary>
        private XmlDocument PosaljiZahtjev(Func<XmlDocument> sastaviZahtjev)
        {
            // Clearing both properties first means a value left over from an earlier call never
            // shows after a success.
            OdgovorGreska = null;
            OdgovorGreskaStatus = null;
            try
            {
                // Any failure here or below that is not a WebException, including one thrown while
                // building or signing, reaches the last catch: the method returns null and both
                // error properties stay null.
                XmlDocument zahtjev = sastaviZahtjev();
                XmlDocument omotnica = new XmlDocument();
                XmlElement envelope = omotnica.CreateElement("soapenv", "Envelope", SoapNamespace);
                // The request root must be copied with ImportNode because a node that belongs to
                // another XmlDocument cannot be appended.
                omotnica.AppendChild(envelope)
                    .AppendChild(omotnica.CreateElement("soapenv", "Body", SoapNamespace))
                    .AppendChild(omotnica.ImportNode(zahtjev.DocumentElement, true));
                byte[] sadrzaj = Encoding.UTF8.GetBytes(omotnica.OuterXml);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CisUrl);
                request.Method = "POST";
                request.ContentType = "text/xml; charset=utf-8";
                request.Timeout = TimeOut;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(sadrzaj, 0, sadrzaj.Length);
                }

                using (WebResponse response = request.GetResponse())
                {
                    return UcitajOdgovor(response);
                }
            }
            catch (WebException ex)
            {
                // No response object means the connection itself failed, and only the status is
                // kept; ManagerTests sees ConnectFailure for a closed port. An HTTP error such as
                // the stub's 500 still has a body, which is loaded as the CIS error answer.
                if (ex.Response == null)
                    OdgovorGreskaStatus = ex.Status;
                else
                    try
                    {
                        // A body that is not XML leaves both properties null.
                        OdgovorGreska = UcitajOdgovor(ex.Response);
                    }
                    catch (Exception)
                    {
                    }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// The success path and the error path share this method. Load throws on a body that is not
        /// XML, and the callers' catch blocks turn that into null.
        /// </summary>
        private static XmlDocument UcitajOdgovor(WebResponse response)
        {
            XmlDocument odgovor = new XmlDocument();
            using (Stream stream = response.GetResponseStream())
            {
                odgovor.Load(stream);
            }
            return odgovor;
        }
    }
}
