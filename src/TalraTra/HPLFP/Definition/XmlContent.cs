/*
 * Holds XML text tagged with its transfer encoding; EMPTY is tagged _NotDefined.
 */
namespace TalraTra.HPLFP.Definition
{

    public sealed record XmlContent(string Value, TransferEncoding Encoding)
    {

        public static readonly XmlContent EMPTY = new XmlContent(string.Empty, TransferEncoding._NotDefined);

        /// <summary>
        /// Treats the given string as plain XML and tags it NotCompressed.
        /// </summary>
        public static XmlContent Create(string Value)
        {
            return new XmlContent(Value, TransferEncoding.NotCompressed);
        }
    }
}
