namespace TalraTra.Zebra.Definition
{
    /// <summary>
    /// ZbrSettingValue record - setting with value
    /// </summary>
    public sealed record ZbrSettingValue : ZbrSettingBase
    {
        /// <summary>
        /// ZbrSettingValue - Read a setting from the printer.
        /// </summary>
        public string Value { get; }
        /// <summary>
        /// Found from the printer. Printer returns "?" when not found.
        /// </summary>
        public bool Found => !Value.Equals("?");

        /// <summary>
        /// ZbrSettingValue record - setting with value
        /// </summary>
        /// <param name="setting">setting</param>
        /// <param name="value">setting value</param>
        public ZbrSettingValue(ZbrSettingBase setting, string value) : base(setting.CommandText, setting.CommandType) => Value = value;

        /// <summary>
        /// Found is computed from Value on every call. ReadZebraSettings builds Value with Split,
        /// so it is never null there, but a null Value would make Found throw.
        /// </summary>
        public override string ToString() => $"ZbrGetSettings: Name={CommandText}, Found={Found}, Value={Value}";
    }
}
