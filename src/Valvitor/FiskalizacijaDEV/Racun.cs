using Valvitor.FiskalizacijaDEV.Schema;

namespace Valvitor.FiskalizacijaDEV
{
    /// <summary>
    /// Račun za fiskalizaciju
    /// </summary>
    public class Racun
    {
        public RacunType RacunType { get; set; }
    }
}
