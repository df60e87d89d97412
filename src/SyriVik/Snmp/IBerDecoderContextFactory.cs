/*
 * Declares a factory that builds a decoder context from a BerDecoderConfig holding two encoding
 * settings; the context turns BerDataBytes into a string.
 */
using System.Text;

namespace SyriVik.Snmp;

public interface IBerDecoderContextFactory
{
    IBerDecoderContext Create(BerDecoderConfig berDecoderConfig);

    public class BerDecoderConfig
    {
        /// <summary>
        /// This is null by default, unlike DefaultEncoding, which starts as UTF-8.
        /// </summary>
        public Encoding? PrtLocalizedDescriptionStringEncoding { get; set; } = null;
        // Keep UTF8 as default
        public Encoding DefaultEncoding { get; set; } = Encoding.UTF8;
    }

    public interface IBerDecoderContext
    {
        string GetPrtLocalizedDescriptionStringTC(BerDataBytes berData);
    }
}
