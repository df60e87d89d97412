/*
 * Contract for checking brand and model support and for filtering which read settings a given
 * device supports.
 */
namespace TalraTra.Zebra.Definition
{
    public interface IZbrSupported
    {
        bool IsSupported(string brand, string model);
        bool IsSupportedBrand(string brand);
        bool IsSupportedModel(string model);
        IEnumerable<ZbrSettingBase> GetSupportedReadCommands(string brand, string model, IEnumerable<(string, ZbrCommandType)> commandList);
    }
}
