using TalraTra.Zebra.Definition;
using TalraTra.Zebra.Definition.Commands;
using TalraTra.Zebra.Definition.Commands.ZPL;
using System;
using System.Collections.Generic;

namespace TalraTra.Client.Modules.CommandHandlers
{
    /// <summary>
    /// Holds parameters for DoZebraCommands command type
    /// </summary>
    /// <param name="OperationExpires">default date and time command execution</param>
    /// <param name="Reboot">Reboot device after seconds. Minumum 120. NULL if no need to reboot</param>
    /// <param name="SetFtpState">Set/Unset FTP access. NULL if no change</param>
    /// <param name="SetTelnetState">Set/Unset Telnet access. NULL if no change</param>
    /// <param name="SetPrintMethod">Set method to use printer. Direct Thermal = 0, Thermal Transfer = 1. Use "PrintMethod_Values" as values</param>
    /// <param name="SetPrintMode">Set printer delivery method. Use "PrintMode_Values" as values. NULL if no change</param>
    /// <param name="SetSensorType">Set sensor type. Use "SensorType_Values" as values.</param>
    /// <param name="SetRelativeDarkness">Set darkness relative. Values from -30 to 30. NULL of no change</param>
    /// <param name="SetWifi">WiFi configuration. NULL if no change</param>
    /// <param name="UploadFirmware">Settings for firmware upload. Try to set Version information in the filename! (e.g. .../FIRMWARE2.FLASH is version 2)</param>
    /// <param name="SetDisplayPasswordLevel">NULL if no change. Values used from "DisplayPasswordLevel_Values"</param>
    /// <param name="SetPassword">Sets password of device</param>
    /// <param name="SetDarkness">Sets darkness of printing (length of print heat)</param>
    /// <param name="SetDevicePrintReprogram2Key">Sets state of the physical key on device</param>
    /// <param name="SetMediaFeed">Sets actions on power up and close printer. NULL if no change</param>
    public record DoZebraCommandsParameters
        (
            DateTime OperationExpires,
            int? Reboot = null,
            bool ? SetFtpState = null,
            bool? SetTelnetState = null,
            int? SetPrintMethod = null,
            int? SetPrintMode = null,
            int? SetSensorType = null,
            string SetRelativeDarkness = null,
            int? SetDisplayPasswordLevel = null,
            string SetPassword = null,
            int? SetDarkness = null,
            bool? SetDevicePrintReprogram2Key = null,
            ZbrMediaFeedSettings SetMediaFeed = null,
            ZbrWifiSettings SetWifi = null,
            ZbrUploadFirmware UploadFirmware = null
        )
    {
        /// <summary>
        /// Clamps a Reboot passed through the positional constructor. For example, 30 becomes 120,
        /// 300 stays 300 and null stays null.
        /// </summary>
        private int? reboot = Reboot.HasValue && Reboot < 120 ? 120 : Reboot;

        /// <summary>
        /// Leaves OperationExpires at DateTime.MinValue and every setting null, so GetZbrCommands
        /// yields nothing.
        /// </summary>
        public DoZebraCommandsParameters() : this(default(DateTime))
        {
        }

        public DateTime OperationExpires { get; init; } = OperationExpires;
        /// <summary>
        /// The init accessor applies the same 120-second minimum when Reboot is set by an object
        /// initializer or a `with` expression.
        /// </summary>
        public int? Reboot 
            { get => reboot; init {
                    if( value.HasValue && value < 120) 
                        reboot = 120; 
                    else
                        reboot = value; 
                } 
            }
        public bool? SetFtpState { get; init; } = SetFtpState;
        public bool? SetTelnetState { get; init; } = SetTelnetState;
        public int? SetPrintMethod { get; init; } = SetPrintMethod;
        public int? SetPrintMode { get; init; } = SetPrintMode;
        public int? SetSensorType { get; init; } = SetSensorType;
        public string SetRelativeDarkness { get; init; } = SetRelativeDarkness;
        public ZbrWifiSettings SetWifi { get; init; } = SetWifi;
        public ZbrUploadFirmware UploadFirmware { get; init; } = UploadFirmware;
        public int? SetDisplayPasswordLevel { get; init; } = SetDisplayPasswordLevel;
        public string SetPassword { get; init; } = SetPassword;
        public int? SetDarkness { get; init; } = SetDarkness;
        public bool? SetDevicePrintReprogram2Key { get; init; } = SetDevicePrintReprogram2Key; 
        public ZbrMediaFeedSettings SetMediaFeed { get; init; } = SetMediaFeed;

        /// <summary>
        /// Create a new Instance of DoZebraCommandParameters. Default Date and Time is added with one hour.
        /// </summary>
        /// <param name="Reboot">Reboot device after seconds. Minumum 120. NULL if no need to reboot</param>
        /// <param name="SetFtpState">Set/Unset FTP access. NULL if no change</param>
        /// <param name="SetTelnetState">Set/Unset Telnet access. NULL if no change</param>
        /// <param name="SetPrintMethod">Set method to use printer. Direct Thermal = 0, Thermal Transfer = 1. Use "PrintMethod_Values" as values</param>
        /// <param name="SetPrintMode">Set printer delivery method. Use "PrintMode_Values" as values. NULL if no change</param>
        /// <param name="SetSensorType">Set sensor type. Use "SensorType_Values" as values.</param>
        /// <param name="SetRelativeDarkness">Set darkness relative. Values from -30 to 30. NULL of no change</param>
        /// <param name="SetWifi">WiFi configuration. NULL if no change</param>
        /// <param name="UploadFirmware">Settings for firmware upload. Try to set Version information in the filename! (e.g. .../FIRMWARE2.FLASH is version 2)</param>
        /// <param name="SetDisplayPasswordLevel">NULL if no change. Values used from "DisplayPasswordLevel_Values"</param>
        /// <param name="SetPassword">Sets password of device</param>
        /// <param name="SetDarkness">Sets darkness of printing (length of print heat)</param>
        /// <param name="SetDevicePrintReprogram2Key">Sets state of the physical key on device</param>
        /// <param name="SetMediaFeed">Sets actions on power up and close printer. NULL if no change</param>
        /// <returns>Instance of DoZebraCommandParameters</returns>
        public static DoZebraCommandsParameters CreateWithCommands
        (
            int? Reboot = null,
            bool? SetFtpState = null,
            bool? SetTelnetState = null,
            int? SetPrintMethod = null,
            int? SetPrintMode = null,
            int? SetSensorType = null,
            string SetRelativeDarkness = null,
            int? SetDisplayPasswordLevel = null,
            string SetPassword = null,
            int? SetDarkness = null,
            bool? SetDevicePrintReprogram2Key = null,
            ZbrMediaFeedSettings SetMediaFeed = null,
            ZbrWifiSettings SetWifi = null,
            ZbrUploadFirmware UploadFirmware = null
        ) {
            // The expiry is one hour from now, converted to UTC. For example, 14:00 local at UTC+2
            // gives 13:00 UTC.
            return new DoZebraCommandsParameters(DateTime.Now.AddHours(1).ToUniversalTime(),
                Reboot,
                SetFtpState,
                SetTelnetState,
                SetPrintMethod,
                SetPrintMode,
                SetSensorType,
                SetRelativeDarkness,
                SetDisplayPasswordLevel,
                SetPassword,
                SetDarkness,
                SetDevicePrintReprogram2Key,
                SetMediaFeed,
                SetWifi,
                UploadFirmware
            );
        }

        /// <summary>
        /// Same one-hour UTC expiry as CreateWithCommands, but with no settings, so no device
        /// commands are produced.
        /// </summary>
        public static DoZebraCommandsParameters CreateWithoutCommands ()
        {
            DateTime Now = DateTime.Now;
            Now = Now.AddHours(1);
            return new DoZebraCommandsParameters(Now.ToUniversalTime());
        }

        /// <summary>
        /// Getting a list of commands form Parameters
        /// </summary>
        /// <param name="client">client object, to create the commands.</param>
        /// <returns>List of Commands</returns>
        public IEnumerable<ZbrCommandBase> GetZbrCommands(IZbrClient client)
        {
            if (SetFtpState.HasValue)
            {
                yield return new SetFtpStateCommand((bool)SetFtpState);
            }

            if (SetTelnetState.HasValue)
            {
                yield return new SetTelnetStateCommand((bool)SetTelnetState);
            }

            if (SetPrintMethod.HasValue)
            {
                // The int-to-enum casts here and below are unchecked, so a number outside the enum
                // is passed through unchanged.
                yield return new SetPrintMethodCommand((PrintMethod_Values)SetPrintMethod);
            }

            if (SetPrintMode.HasValue)
            {
                yield return new SetPrintModeCommand((PrintMode_Values)SetPrintMode);
            }

            // Only null means "no change". An empty string still produces a command.
            if (SetRelativeDarkness != null)
            {
                yield return new SetRelativeDarknessCommand(SetRelativeDarkness);
            }

            if (SetSensorType.HasValue)
            {
                yield return new SetSensorTypeCommand((SensorType_Values)SetSensorType);
            }

            if (Reboot.HasValue)
            {
                // Reboot is already at least 120 here, so the delay is never shorter than two
                // minutes.
                yield return new SetDeviceResetCommand(TimeSpan.FromSeconds((int)Reboot));
            }

            if (SetWifi != null)
            {
                // Wi-Fi, firmware upload and password are emitted after the reboot command.
                yield return new ZPLSetWifiCommand_BOL(SetWifi, true);
            }

            if (UploadFirmware != null)
            {
                yield return new UploadFirmwareCommand(UploadFirmware);
            }

            if (SetPassword != null)
            {
                yield return new DefinePasswordAndResetCommand(SetPassword);
            }

            if (SetDisplayPasswordLevel.HasValue)
            {
                yield return new SetDisplayPasswordLevelCommand((DisplayPasswordLevel_Values)SetDisplayPasswordLevel);
            }

            if (SetDarkness.HasValue)
            {
                yield return new SetDarknessCommand((int)SetDarkness);
            }

            if (SetDevicePrintReprogram2Key.HasValue)
            {
                yield return new SetDevicePrintReprogram2KeyCommand((bool)SetDevicePrintReprogram2Key);
            }

            if (SetMediaFeed != null)
            {
                yield return new SetMediaFeedCommand(SetMediaFeed.OnPowerUp, SetMediaFeed.OnClosing);
            }
        }
    }
}
