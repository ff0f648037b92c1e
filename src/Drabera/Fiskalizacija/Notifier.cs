/*
 * Raises PropertyChanged with a given property name, so derived classes can report changes from
 * their setters.
 */
using System.ComponentModel;
using Valvitor.FiskalizacijaDEV;

namespace Drabera.Fiskalizacija
{
    public class Notifier : INotifyPropertyChanged
    {
        public void NotifyPropertyChanged(string info)
        {
            // With no subscribers the event is null, so raising is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
