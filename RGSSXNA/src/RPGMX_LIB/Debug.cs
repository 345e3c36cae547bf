/*
 * Holds the RPGMX_LIB Debug class, which has only an empty constructor.
 */
namespace RPGMX_LIB
{
    internal class Debug
    {
        public Debug()
        {
        }
    }
}
