using Valvitor.FiskalizacijaDEV;

namespace Drabera.Fiskalizacija
{
    /// <summary>
    /// definira adresu fiskalizacijskog elementa
    /// </summary>
    public class FiskalizacijaAdresa
    {
        /// <summary>
        /// Every field starts as null, not as an empty string. Unlike the premises model, this
        /// class raises no change events, so bound screens are not told when an address field
        /// changes.
        /// </summary>
        public FiskalizacijaAdresa()
        {
            // EMPTY
        }

        /// <summary>
        /// Unosi se ime ulice, trga, puta ili drugog oblika naziva uličnog sustava. Kad se unosi ulica potrebno je u naziv ulice ubaciti i 
        /// oblik naziva uličnog sustava ulica, npr. “Korzo” umjesto “Korzo ul.”.
        /// </summary>
        public string UlicaBezBroja
        {
            get;
            set;
        }

        /// <summary>
        /// Moguće je unijeti bilo koji broj.
        /// </summary>
        public string KucniBroj
        {
            // Kept as text, so no numeric check applies to the value.
            get;
            set;
        }
        
        /// <summary>
        /// Bez razmaka se unosi dodatak kućnom broju. Npr. Ukoliko je na kućnoj 
        /// adresi „33B“ onda se „B“ unosi u polje „Dodatak kućnom broju“, nikako 33 B 
        /// ili 33/B. Jednom znamenkastu brojku uz razlomačku crtu prikazati s predznačnom 
        /// nulom. 
        /// </summary>
        public string DodatakBroju
        {
            get;
            set;
        }

        public string Grad_Naselje
        {
            get;
            set;
        }

        public string PU
        {
            get;
            set;
        }

        public string Opcina
        {
            get;
            set;
        }
    }
}
