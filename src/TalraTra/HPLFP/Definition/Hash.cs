/*
 * Wraps a hash string; EMPTY is the shared instance that the empty status and usage records use.
 */
namespace TalraTra.HPLFP.Definition
{


    public sealed record Hash(string Value)
    {
        public static readonly Hash EMPTY = new Hash(string.Empty);
    }

}
