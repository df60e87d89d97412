/*
 * Carries a list of strings as command parameters and converts it to and from JSON with
 * Newtonsoft.Json. Because the type derives from List<string>, it serializes as a plain JSON
 * array.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalraTra.Client.Modules.CommandHandlers
{
    public class ScanZebraSettingsCommandParameters : List<string>, IParameters
    {
        public ScanZebraSettingsCommandParameters() : base()
        {
        }

        public ScanZebraSettingsCommandParameters(List<string> parameters) : base(parameters)
        {
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static ScanZebraSettingsCommandParameters Deserialize(string s)
        {
            // A null input returns null instead of reaching the deserializer.
            if (s != null)
            {
                return JsonConvert.DeserializeObject<ScanZebraSettingsCommandParameters>(s);
            }
            else
            {
                return null;
            }
        }

    }
}
