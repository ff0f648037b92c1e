namespace Valvitor.FiskalizacijaDEV.PopratneFunkcije
{
    using System;
    using System.Net;
    using Valvitor.FiskalizacijaDEV.Properties;

    /// <summary>
    /// Razne pomoćne funkcije
    /// </summary>
    public static class Razno
    {
        /// <summary>
        /// Datum u obliku dd.MM.yyyy
        /// </summary>
        public static string FormatirajDatum(DateTime datum)
        {
            return datum.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// Pita servis statusa CIS-a (postavka StatusCisServisaUrl); odgovor green, yellow ili red,
        /// sve ostalo je unknown. Neuspjeli zahtjev baca iznimku.
        /// </summary>
        public static ServiceStatusEnum DohvatiStatusCisServisa()
        {
            string status;
            using (WebClient klijent = new WebClient())
            {
                status = klijent.DownloadString(Settings.Default.StatusCisServisaUrl).Trim();
            }

            switch (status)
            {
                case "green":
                    return ServiceStatusEnum.green;
                case "yellow":
                    return ServiceStatusEnum.yellow;
                case "red":
                    return ServiceStatusEnum.red;
                default:
                    return ServiceStatusEnum.unknown;
            }
        }
    }
}
