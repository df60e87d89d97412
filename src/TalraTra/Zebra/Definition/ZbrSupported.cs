using System;
using System.Collections.Generic;
using System.Linq;

namespace TalraTra.Zebra.Definition
{
    /// <summary>
    /// Settings supported by this application
    /// </summary>
    public sealed class ZbrSupported : IZbrSupported
    {
        /// <summary>
        /// Printer Brands supported
        /// </summary>
        private readonly HashSet<string> _SupportedBrands = ["ZEBRA"];
        /// <summary>
        /// Printer Models not supported
        /// </summary>
        private readonly HashSet<string> _NotSupportedModels = [];
        /// <summary>
        /// Settings read and set
        /// </summary>
        private readonly HashSet<ZbrSettingBase> _SupportedSettings =
        [
            new(name: "display.password.level", ZbrCommandType.SGD),
            new(name: "ip.telnet.enable", ZbrCommandType.SGD),
            new(name: "ip.ftp.enable", ZbrCommandType.SGD),
            new(name: "media.printmode", ZbrCommandType.SGD),
            new(name: "ezpl.print_method", ZbrCommandType.SGD),
            new(name: "device.sensor_select", ZbrCommandType.SGD),
            new(name: "zpl.relative_darkness", ZbrCommandType.SGD),
            new(name: "wlan.country_code", ZbrCommandType.SGD),
            new(name: "wlan.allowed_band", ZbrCommandType.SGD),
            new(name: "wlan.channel", ZbrCommandType.SGD),
            new(name: "wlan.channel_mask", ZbrCommandType.SGD),
            new(name: "wlan.essid", ZbrCommandType.SGD),
            new(name: "wlan.password", ZbrCommandType.SGD),
            new(name: "device.host_status", ZbrCommandType.SGD),
            new(name: "device.languages", ZbrCommandType.SGD),
            new(name: "device.command_override.list", ZbrCommandType.SGD),
            new(name: "device.print_reprogram_2key", ZbrCommandType.SGD)
        ];

        /// <summary>
        /// Is Printer Brand Supported
        /// </summary>
        /// <param name="brand">Brand</param>
        /// <returns>true or false</returns>
        public bool IsSupportedBrand(string brand) =>
            _SupportedBrands.Contains(brand);

        /// <summary>
        /// Is Printer Model Supported
        /// </summary>
        /// <param name="model">Model</param>
        /// <returns>true or false</returns>
        public bool IsSupportedModel(string model) =>
            !_NotSupportedModels.Contains(model);

        /// <summary>
        /// Is printer brand and model supported
        /// </summary>
        /// <param name="brand">Brand</param>
        /// <param name="model">Model</param>
        /// <returns>true or false</returns>
        public bool IsSupported(string brand, string model) =>
            IsSupportedBrand(brand) && IsSupportedModel(model);

        /// <summary>
        /// Get supported settings based on brand and model
        /// </summary>
        /// <param name="brand">Brand</param>
        /// <param name="model">Model</param>
        /// <param name="commandList">Supported commands</param>
        /// <returns>filtered list from original settings</returns>
        public IEnumerable<ZbrSettingBase> GetSupportedReadCommands(string brand, string model, IEnumerable<(string, ZbrCommandType)> commandList) =>
            _SupportedSettings.Where(x => commandList.Any(c => c.Item1 == x.CommandText && c.Item2 == x.CommandType));

        /// <summary>
        /// Get All supported settings
        /// </summary>
        /// <returns>List of all settings</returns>
        public IEnumerable<ZbrSettingBase> GetAllSettings() =>
            _SupportedSettings.ToList();
    }
}
