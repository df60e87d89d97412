namespace TalraTra.Zebra.Definition
{
    /// <summary>
    /// ZbrSettingToSet - setting a value in the printer.
    /// </summary>
    /// <param name="Name">Device Setting to change</param>
    /// <param name="SettingType">Type of setting, always SGD</param>
    /// <param name="Value">Value to set</param>
    /// <param name="Expected">expected value of setting, if different to setting value</param>
    /// <param name="Options">ZbrSetValidationOptions to provide in constructor</param>
    public sealed record ZbrSettingToSet(string Name, ZbrCommandType SettingType, string Value, string Expected = null!, ZbrSettingToSet.ZbrSetValidationOptions Options = ZbrSettingToSet.ZbrSetValidationOptions.None) : ZbrSettingBase(Name, SettingType)
    {
        /// <summary>
        /// ZbrSettingToSet - validation options
        /// </summary>
        [Flags]
        public enum ZbrSetValidationOptions
        {
            /// <summary>
            /// Values combine: 3 treats both an unknown setting and a mismatch as success.
            /// </summary>
            None = 0,
            SuccessWhenNotSupported = 1,
            SuccessWhenNotMatched = 2
        }

        /// <summary>
        /// The flags only soften the two failure cases; a matching value always succeeds, whatever
        /// Options holds.
        /// </summary>
        public ZbrResultState Validate(ZbrSettingValue read)
        {
            var settingExpected = Expected ?? Value; // when Expected is not set, just check that the value was set successfully
            // A "?" reply means the printer does not know the setting.
            if (!read.Found)
            {
                return Options.HasFlag(ZbrSetValidationOptions.SuccessWhenNotSupported) ? ZbrResultState.SucceededUnSupported() : ZbrResultState.FailedValidationUnSupported();
            }
            // Ordinal, case-sensitive comparison, so a reply of "ON" for an expected "on" is a
            // mismatch.
            if (!read.Value.Equals(settingExpected))
            {
                return Options.HasFlag(ZbrSetValidationOptions.SuccessWhenNotMatched) ? ZbrResultState.SucceededNotMatched(settingExpected) : ZbrResultState.FailedValidationError("New value does not match");
            }
            return ZbrResultState.Succeeded();
        }
    }
}
