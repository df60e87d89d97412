/*
 * Holds device usage XML with the hash of its uncompressed form; EMPTY combines the empty content
 * and hash placeholders.
 */
namespace TalraTra.HPLFP.Definition
{

    public sealed record LfpUsage(
        XmlContent XmlContent,
        Hash UnCompressedXmlHash)
    {
        public static readonly LfpUsage EMPTY = new LfpUsage(
            XmlContent.EMPTY,
            Hash.EMPTY
        );
    }
}
