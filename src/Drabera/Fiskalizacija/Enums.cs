/*
 * Declares Enums, a public class that has no members.
 */
using Valvitor.FiskalizacijaDEV;

namespace Drabera.Fiskalizacija
{
    public class Enums
    {
    }
}
