namespace TalraTra.Zebra.Definition;

/// <summary>
/// ZbrSettingBase record - base class.
/// Two instances are equal when both CommandText and CommandType match.
/// </summary>
public record ZbrSettingBase
{
    /// <summary>
    /// ZbrSettingBase contructor.  Provide with name and type.
    /// </summary>
    /// <param name="name">Printer Device Name</param>
    /// <param name="settingType">Printer Device Type</param>
    public ZbrSettingBase(string name, ZbrCommandType settingType)
    {
        // Record equality includes these fields, so two settings with the same name and type are
        // equal and count once in a HashSet.
        CommandText = name;
        CommandType = settingType;
    }

    /// <summary>
    /// SGD - Setting name
    /// </summary>
    public readonly string CommandText;

    /// <summary>
    /// SettingType always 'SGD'
    /// </summary>
    public readonly ZbrCommandType CommandType;
}
