using System;
using Valvitor.FiskalizacijaDEV;
using Valvitor.FiskalizacijaDEV.Schema;

namespace Drabera.Fiskalizacija
{
    /// <summary>
    /// definira poslovni prostor fiskalizacijskim u Omega2 sustavu
    /// </summary>
    public class FiskalizacijaPoslovniProstor: Notifier
    {
        public PoslovniProstorType PP { get; set; }
        private string _OznakaNaplatnogUredjaja = "1";
        /// <summary>
        /// Defaults to the local clock time when the object is built, so an unset date looks like a
        /// real registration date.
        /// </summary>
        private DateTime _DatumPrijavePoslovnogProstora = DateTime.Now;
        /// <summary>
        /// Starts as empty rather than null, as does the working hours field.
        /// </summary>
        private string _OdgovorPorezneUprave = string.Empty;
        private string _RadnoVrijeme = string.Empty;

        public FiskalizacijaPoslovniProstor()
        {
            // PP and Adresa are created here so that a new instance starts with neither one null.
            PP = new PoslovniProstorType();
            Adresa = new FiskalizacijaAdresa();
            // New premises default to sequence mode P.
            OznakaSlijednosti = 'P';
        }

        /// <summary>
        /// Adresa poslovnog prostora
        /// </summary>
        public FiskalizacijaAdresa Adresa { get;set; }

        /// <summary>
        /// Moguća su dva odabira: N – kad je postojeći uvijek isti broj i P – kad je 
        /// postojeći poslovni broj prema pposlovnom prostoru. (parametar Oznaka 
        /// slijednosti se odnosi na fiskalizaciju računa).
        /// </summary>
        public char OznakaSlijednosti { get; set; }

        /// <summary>
        /// Defaults to false and, like PP, Adresa and OznakaSlijednosti, raises no change event
        /// when set.
        /// </summary>
        public bool USustavuPDV { get; set; }

        /// <summary>
        /// Potrebno je unijeti broj, nikako riječ. Preporuka broj 1 za broj blagajne.
        /// </summary>
        public string OznakaNaplatnogUredjaja
        {
            get
            {
                return _OznakaNaplatnogUredjaja;
            }
            set
            {
                // Any string is accepted, including null or a word; nothing here checks that it is
                // a number.
                _OznakaNaplatnogUredjaja = value;
                // Raised after the field is stored, so handlers read the new value; it fires even
                // when the value is unchanged.
                NotifyPropertyChanged("OznakaNaplatnogUredjaja");
            }
        }

        /// <summary>
        /// Obavezno je unijeti datum od kada je na uvidu Porezna uprava i potvrdila 
        /// prijavu poslovnog prostora fiskalizacijom, nikako današnji datum. Datum je 
        /// koji scanirani dokument dolazi u povratnoj poruci iz Porezne uprave u svezi s 
        /// prijavom poslovnog prostora fiskalizacijom. 
        /// Ovu činjenicu da je obavljena fiskalizacija – Porezna uprava je obavještena o 
        /// poslovanju posljednjeg subjekta (dok je sljedeći parametar aktivan bez 
        /// obzira koji je broj u ovom polju) poslovnog prostora fiskalizacijom treba 
        /// potvrditi: 
        /// • klikom lijevom tipkom miša na ikonicu “ Slika POSLOVNI PROSTOR 
        ///     SALA. Klikom lijevom tipkom miša iscrtava se crvena kvadratić oko 
        ///     njega i nakon toga iscrtati se zeleni šah kvadratić ili simbol slova X. 
        ///     Neiscrtavanjem šaha ili X, odnosno ostajanjem crvenog kvadratića, 
        ///     šalje se račun samo lokalno bez spajanja na Internet.
        /// </summary>
        public DateTime DatumPrijavePoslovnogProstora
        {
            get
            {
                return _DatumPrijavePoslovnogProstora;
            }
            set
            {
                _DatumPrijavePoslovnogProstora = value;
                NotifyPropertyChanged("DatumPrijavePoslovnogProstora");
            }
        }

        /// <summary>
        /// Definira odgovor porezne uprave kod odobravanja uključivanja u fiskalizaciju
        /// </summary>
        public string OdgovorPorezneUprave
        {
            get
            {
                return _OdgovorPorezneUprave;
            }
            set
            {
                _OdgovorPorezneUprave = value;
                NotifyPropertyChanged("OdgovorPorezneUprave");
            }
        }

        /// <summary>
        /// Preporučen zapis unosa radnog vremena: od 08:00 do 16:00, a ukoliko 
        /// postoje smjene pisati u više redova.
        /// Odvoji se upis na kraju reda sa ";". Npr.: Radno vrijeme od 08:00 do 16:00;1. 
        /// srijeda u mjesecu zatvoreno;1. četvrtak u mjesecu zatvoreno;
        /// </summary>
        public string RadnoVrijeme
        {
            get
            {
                return _RadnoVrijeme;
            }
            set
            {
                _RadnoVrijeme = value;
                NotifyPropertyChanged("RadnoVrijeme");
            }
        }
    }
}
