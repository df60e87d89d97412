/*
 * Holds an accounting XML payload paired with the hash of its uncompressed XML.
 */
namespace TalraTra.HPLFP.Definition
{

    public sealed record LfpAccounting(
        XmlContent XmlContent,
        Hash UnCompressedXmlHash)
    {
    }
}
