namespace Valvitor.FiskalizacijaDEV
{
    /// <summary>
    /// Vrste dokumenata CIS-a; ime vrijednosti je ime elementa odgovora
    /// </summary>
    public enum TipDokumentaEnum
    {
        PoslovniProstorOdgovor
    }

    /// <summary>
    /// Status servisa CIS-a kako ga javlja servis statusa
    /// </summary>
    public enum ServiceStatusEnum
    {
        green,
        yellow,
        red,
        unknown
    }
}
