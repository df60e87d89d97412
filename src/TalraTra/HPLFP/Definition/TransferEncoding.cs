/*
 * Lists the ways an XML content string can be encoded; _NotDefined is first, so it is the default.
 */
namespace TalraTra.HPLFP.Definition
{
    public enum TransferEncoding
    {
        _NotDefined,
        NotCompressed,
        Zip64,
        Base64Only,
        ZipOnly
    }
}
