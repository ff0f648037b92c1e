using Valvitor.FiskalizacijaDEV;

namespace Drabera.Fiskalizacija
{
    /// <summary>
    /// Postavke fiskalizacije: adresa CIS-a, certifikat, poslovni prostor i status porezne
    /// </summary>
    public class FiskalizacijaSettings : Notifier
    {
        public FiskalizacijaSettings()
        {
            // The objects are created here so that nothing FiskalizacijaManager reads is null.
            CISUrl = string.Empty;
            TimeOut = 10000;
            PoslovniProstorType = new FiskalizacijaPoslovniProstor();
            CertifikatType = new CertificateType();
            PoreznaStatus = new PoreznaStatusType();
        }

        /// <summary>
        /// Adresa web servisa CIS-a
        /// </summary>
        public string CISUrl { get; set; }

        /// <summary>
        /// Vrijeme čekanja odgovora CIS-a u milisekundama
        /// </summary>
        public int TimeOut { get; set; }

        public FiskalizacijaPoslovniProstor PoslovniProstorType { get; set; }

        public CertificateType CertifikatType { get; set; }

        public PoreznaStatusType PoreznaStatus { get; set; }

        public int ID { get; set; }
    }
}
