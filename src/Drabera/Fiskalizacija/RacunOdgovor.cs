/*
 * Holds the values returned for one Racun (JIR, ZAstitniKodKriptirano, Greskatype,
 * VrijemeDohvacanjaJIRa, UUIDPoruka) and builds its printable invoice number.
 */
namespace Drabera.Fiskalizacija {
    using System;
    using Valvitor.FiskalizacijaDEV;
    using Valvitor.FiskalizacijaDEV.Schema;
    using Valvitor.FiskalizacijaDEV.PopratneFunkcije;
    public class RacunOdgovor {
        private Racun racun;

        public RacunOdgovor(Racun _rac) {
            racun = _rac;
        }

        public int MyProperty {
            get;
            set;
        }

        public string JIR {
            get;
            set;
        }

        public string ZAstitniKodKriptirano {
            get;
            set;
        }
        public GreskaType Greskatype {
            get;
            set;

        }

        public string VrijemeDohvacanjaJIRa {
            get;
            set;
        }

        /// <summary>
        /// Joins the invoice's BrOznRac, the premises mark and the device mark from the global
        /// Settings with slashes; for example, 15, PP1 and 2 give "15/PP1/2". It needs Settings
        /// initialized and a non-null Racun.
        /// </summary>
        public string BRojRacunaZaIspis {
            get {
                return String.Concat(racun.RacunType.BrRac.BrOznRac, "/", FiskalizacijaManager.Settings.PoslovniProstorType.PP.OznPoslProstora, "/", FiskalizacijaManager.Settings.PoslovniProstorType.OznakaNaplatnogUredjaja);
            }

          }

        public string UUIDPoruka {
            get;
            set;

         }

    }

}
