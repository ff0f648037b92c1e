/*
 * Holds display state for a status check: elapsed-time text, result text and an image, each
 * reporting its own change through NotifyPropertyChanged.
 */
using System;
using System.Drawing;
using System.Timers;
using Valvitor.FiskalizacijaDEV.PopratneFunkcije;
namespace Drabera.Fiskalizacija
{
    public class PoreznaStatusType : Notifier
    {
        #region Constructors
        public PoreznaStatusType()
        {
        }
        #endregion
        #region Fields
        string _Vrijeme = string.Empty, _RezultatString = string.Empty;
        Bitmap _PoreznaStatusImage = null;
        #endregion
        #region Propertis
      
        public string VrijemeStoperice
        {
            get
            {
                return _Vrijeme;
            }
            set
            {
                _Vrijeme = value;
                NotifyPropertyChanged("VrijemeStoperice");
            }
        }
        public string RezultatString
        {
            get { return _RezultatString; }
            set
            {
                _RezultatString = value;
                NotifyPropertyChanged("RezultatString");
                // LastUpdateStatus has no field and reads the clock on every get, so notifying it
                // here makes bound views show the time of the latest result.
                NotifyPropertyChanged("LastUpdateStatus");
            }
        }

        public Bitmap PoreznaStatusImage
        {
            get { return _PoreznaStatusImage; }
            set
            {
                _PoreznaStatusImage = value;
                NotifyPropertyChanged("PoreznaStatusImage");
            }
        }

        public string StatusString
        {
            get;
            set;
        }

        public string LastUpdateStatus
        {
            get
            {
                
                    // Two-digit day and month, four-digit year and 24-hour time with seconds,
                    // taken at the moment of reading.
                    return "Zadnje vrijeme provjere : " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
                
            }
        }



        #endregion

    }

}
