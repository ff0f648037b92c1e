// Stand-in for the tax administration's CIS web service and its status service, for runs on
// this machine: an HttpListener on 127.0.0.1. Usage: mono CisStub.exe PORT [STATUS]
// - POST with a SOAP EchoRequest: EchoResponse with the same text.
// - POST with a SOAP PoslovniProstorZahtjev: checks the XML signature against the certificate in
//   KeyInfo (s004) and the request's Oib against the OIB in that certificate's subject (s005);
//   a message it can't read gives s001. Errors come as HTTP 500 with Greske.
// - GET /status: the status word STATUS (green, yellow, red; default green).
namespace CisStub
{
    using System;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.Text;
    using System.Xml;

    public static class Program
    {
        private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string Tns = "http://www.apis-it.hr/fin/2012/types/f73";

        public static void Main(string[] args)
        {
            string status = args.Length > 1 ? args[1] : "green";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("CisStub listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/status")
                        Answer(context.Response, 200, status);
                    else if (context.Request.HttpMethod == "POST")
                        AnswerSoap(context);
                    else
                        Answer(context.Response, 404, "");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        private static void AnswerSoap(HttpListenerContext context)
        {
            XmlDocument request = new XmlDocument { PreserveWhitespace = true };
            XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
            ns.AddNamespace("soap", Soap);
            ns.AddNamespace("tns", Tns);
            string idPoruke = null, error = null;
            try
            {
                request.Load(context.Request.InputStream);
                XmlElement echo = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/tns:EchoRequest", ns);
                if (echo != null)
                {
                    Answer(context.Response, 200, Envelope("<tns:EchoResponse xmlns:tns=\"" + Tns + "\">" + Escape(echo.InnerText) + "</tns:EchoResponse>"));
                    return;
                }
                // Unlike the real CIS, which checks each request against its XML schema, this stub
                // reads only the few elements it needs. A request that breaks the schema elsewhere
                // still passes; s001 comes only when loading the message or one of these lookups
                // fails.
                XmlElement zahtjev = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/tns:PoslovniProstorZahtjev", ns);
                idPoruke = zahtjev.SelectSingleNode("tns:Zaglavlje/tns:IdPoruke", ns).InnerText;
                string oib = zahtjev.SelectSingleNode("tns:PoslovniProstor/tns:Oib", ns).InnerText;
                SignedXml signedXml = new SignedXml(request);
                signedXml.LoadXml((XmlElement)zahtjev.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
                X509Certificate2 certificate = null;
                foreach (KeyInfoClause clause in signedXml.KeyInfo)
                    if (clause is KeyInfoX509Data && ((KeyInfoX509Data)clause).Certificates != null)
                        certificate = (X509Certificate2)((KeyInfoX509Data)clause).Certificates[0];
                if (certificate == null || !signedXml.CheckSignature(certificate, true))
                    error = "s004";
                else
                {
                    string certificateOib = certificate.Subject.Split(',')[2].Trim();
                    if (certificateOib.Substring(Math.Max(0, certificateOib.Length - 11)) != oib)
                        error = "s005";
                }
            }
            catch (Exception)
            {
                error = "s001";
            }

            string zaglavlje = "<tns:Zaglavlje><tns:IdPoruke>" + Escape(idPoruke ?? Guid.NewGuid().ToString()) + "</tns:IdPoruke><tns:DatumVrijeme>" + DateTime.Now.ToString("dd.MM.yyyyTHH:mm:ss") + "</tns:DatumVrijeme></tns:Zaglavlje>";
            string greske = error == null ? "" : "<tns:Greske><tns:Greska><tns:SifraGreske>" + error + "</tns:SifraGreske><tns:PorukaGreske>" + Message(error) + "</tns:PorukaGreske></tns:Greska></tns:Greske>";
            Answer(context.Response, error == null ? 200 : 500, Envelope("<tns:PoslovniProstorOdgovor xmlns:tns=\"" + Tns + "\">" + zaglavlje + greske + "</tns:PoslovniProstorOdgovor>"));
        }

        private static string Message(string error)
        {
            switch (error)
            {
                case "s001": return "Poruka nije u skladu s XML shemom.";
                case "s004": return "Neispravan digitalni potpis.";
                default: return "OIB iz poruke zahtjeva nije jednak OIB-u iz certifikata.";
            }
        }

        private static string Envelope(string body)
        {
            return "<soap:Envelope xmlns:soap=\"" + Soap + "\"><soap:Body>" + body + "</soap:Body></soap:Envelope>";
        }

        private static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }

        private static void Answer(HttpListenerResponse response, int statusCode, string body)
        {
            byte[] content = Encoding.UTF8.GetBytes(body);
            response.StatusCode = statusCode;
            response.ContentType = body.StartsWith("<") ? "text/xml; charset=utf-8" : "text/plain";
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
        }
    }
}
