/*
 * Declares an empty internal class with no fields or methods.
 */
namespace DraneTor.EvoAlg.Takes
{
    internal class Take_WWO
    {
    }
}
