/*
 * Takes the first error code or message out of a CIS answer. It builds an XPath from the answer's
 * root element name and the wanted field, and queries it in the CIS namespace.
 */
namespace Valvitor.FiskalizacijaDEV.PopratneFunkcije
{
    using System.Xml;
    using Valvitor.FiskalizacijaDEV.Schema;

    /// <summary>
    /// Čitanje podataka iz odgovora CIS-a
    /// </summary>
    public static class XmlDokumenti
    {
        public static string DohvatiSifruGreske(XmlDocument dokument, TipDokumentaEnum tipDokumenta)
        {
            return DohvatiPodatakGreske(dokument, tipDokumenta, "SifraGreske");
        }

        public static string DohvatiPorukuGreske(XmlDocument dokument, TipDokumentaEnum tipDokumenta)
        {
            return DohvatiPodatakGreske(dokument, tipDokumenta, "PorukaGreske");
        }

        /// <summary>
        /// Podatak prve greške odgovora zadane vrste; prazan tekst kad ga nema
        /// </summary>
        private static string DohvatiPodatakGreske(XmlDocument dokument, TipDokumentaEnum tipDokumenta, string podatak)
        {
            XmlNamespaceManager nsManager = new XmlNamespaceManager(dokument.NameTable);
            nsManager.AddNamespace("tns", Shema.Namespace);
            // For PoslovniProstorOdgovor and SifraGreske, the path is
            // //tns:PoslovniProstorOdgovor/tns:Greske/tns:Greska/tns:SifraGreske. The enum value's
            // name is inserted as an element name, so a new enum member must spell the element
            // exactly.
            XmlNode node = dokument.SelectSingleNode(string.Format("//tns:{0}/tns:Greske/tns:Greska/tns:{1}", tipDokumenta, podatak), nsManager);
            return node == null ? string.Empty : node.InnerText;
        }
    }
}
