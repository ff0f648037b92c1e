/*
 * These are XmlSerializer types for the business-premises request and the invoice number, all
 * bound to one CIS namespace. CentralniInformacijskiSustav serializes PoslovniProstorZahtjev into
 * the request it signs, while XmlDokumenti and the stub find elements by the same namespace.
 */
namespace Valvitor.FiskalizacijaDEV.Schema
{
    using System.Xml.Serialization;

    /// <summary>
    /// Tipovi poruka CIS-a (shema 2012), samo elementi koje program koristi, redom kao u shemi
    /// </summary>
    public static class Shema
    {
        /// <summary>
        /// The serializer attributes, the request builders and XmlDokumenti's XPath all use this
        /// value, so changing it moves every element into another namespace at once.
        /// </summary>
        public const string Namespace = "http://www.apis-it.hr/fin/2012/types/f73";
    }

    [XmlType(Namespace = Shema.Namespace)]
    [XmlRoot(Namespace = Shema.Namespace, IsNullable = false)]
    public class PoslovniProstorZahtjev
    {
        public ZaglavljeType Zaglavlje { get; set; }

        public PoslovniProstorType PoslovniProstor { get; set; }

        /// <summary>
        /// This is written as an attribute of the root element; the signature reference points at
        /// its value.
        /// </summary>
        [XmlAttribute]
        public string Id { get; set; }
    }

    [XmlType(Namespace = Shema.Namespace)]
    public class ZaglavljeType
    {
        public string IdPoruke { get; set; }

        public string DatumVrijeme { get; set; }
    }

    [XmlType(Namespace = Shema.Namespace)]
    public class PoslovniProstorType
    {
        public string Oib { get; set; }

        public string OznPoslProstora { get; set; }

        public AdresniPodatakType AdresniPodatak { get; set; }

        public string RadnoVrijeme { get; set; }

        /// <summary>
        /// This is text, so the serializer writes whatever string is set and applies no date format
        /// of its own.
        /// </summary>
        public string DatumPocetkaPrimjene { get; set; }

        public string SpecNamj { get; set; }
    }

    [XmlType(Namespace = Shema.Namespace)]
    public class AdresniPodatakType
    {
        /// <summary>
        /// Item is typed object, but only AdresaType is mapped, and it is written as an Adresa
        /// element. Null writes no element, and an object of another type makes Serialize throw.
        /// </summary>
        [XmlElement("Adresa", typeof(AdresaType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = Shema.Namespace)]
    public class AdresaType
    {
        public string Ulica { get; set; }

        public string KucniBroj { get; set; }

        public string KucniBrojDodatak { get; set; }

        public string BrojPoste { get; set; }

        public string Naselje { get; set; }

        public string Opcina { get; set; }
    }

    [XmlType(Namespace = Shema.Namespace)]
    public class RacunType
    {
        public BrojRacunaType BrRac { get; set; }
    }

    [XmlType(Namespace = Shema.Namespace)]
    public class BrojRacunaType
    {
        public string BrOznRac { get; set; }
    }

    [XmlType(Namespace = Shema.Namespace)]
    public class GreskaType
    {
        public string SifraGreske { get; set; }

        public string PorukaGreske { get; set; }
    }
}
