/*
 * Holds one short code as a const, so its value is copied into each caller at compile time.
 */
namespace Sp.Agent.Permutation205Cf
{
    internal static class Identifiers
    {
        public const string ShortCode = "205cf";
    }
}
