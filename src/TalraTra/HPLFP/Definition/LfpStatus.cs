/*
 * Holds device status XML with the hash of its uncompressed form; EMPTY combines the empty content
 * and hash placeholders.
 */
namespace TalraTra.HPLFP.Definition
{

    public sealed record LfpStatus(
        XmlContent XmlContent,
        Hash UnCompressedXmlHash)
    {

        public static readonly LfpStatus EMPTY = new LfpStatus(
            XmlContent.EMPTY,
            Hash.EMPTY
        );
    }
}
