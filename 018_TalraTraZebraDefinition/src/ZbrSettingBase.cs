namespace TalraTra.Zebra.Definition
{
    /// <summary>
    /// Two instances are equal when both CommandText and CommandType match.
    /// </summary>
    public record ZbrSettingBase(string CommandText, ZbrCommandType CommandType);
}
