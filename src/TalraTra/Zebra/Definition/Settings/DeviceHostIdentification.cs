/*
 * Parses a comma-separated identification string into model, version and dots-per-mm, with
 * optional memory and options fields.
 */
namespace TalraTra.Zebra.Definition.Settings
{
    public class DeviceHostIdentification : StatusBase
    {
        public readonly string Model;
        public readonly string Version;
        public readonly int Dpm;
        public readonly string Memory;
        public readonly string Options;

        private DeviceHostIdentification(string model, string version, int dpm, string memory, string options)
        {
            Model = model;
            Version = version;
            Dpm = dpm;  // dots per mm
            Memory = memory;
            Options = options;
        }
        public static bool TryParse(string value, out DeviceHostIdentification hid)
        {
            var parts = value.Split(",");
            hid = null!;
            // At least three fields are needed, and the third must parse as an integer. For
            // example, "M1,V2,8" gives Dpm 8, with Memory and Options left null.
            if (parts.Length >= 3
                && int.TryParse(parts[2], out int dpm))
            {
                hid = new(parts[0],
                    parts[1],
                    dpm,
                    parts.Length > 3 ? parts[3] : null!,
                    parts.Length > 4 ? parts[4] : null!
                    );
            }
            // On failure, hid stays null and the method returns false.
            return hid != null;
        }
    }
}
