/*
 * Parses a three-line host status reply into typed printer flags and counts. TryParse splits the
 * text on CRLF and hands each line to its own parser. Each line parser splits on commas, checks
 * the field count and converts fields in order, writing into one shared status object. The first
 * failed field stops the chain and the whole result becomes null. Two fields carry packed bit sets
 * that the nested settings classes decode, and StatusBase turns any of these objects into readable
 * text.
 */
using System;

namespace TalraTra.Zebra.Definition.Settings
{
    public class DeviceHostStatus : StatusBase
    {
        private const string EOL = "\r\n";
        private const string ValueDelimiter = ",";

        #region Parsed Data
        public bool IsPaperOut { get; private set; }
        public bool IsPaused { get; private set; }
        public int LabelLength { get; private set; }
        public int FormatsInReceiveBuffer { get; private set; }
        public bool IsBufferFull { get; private set; }
        public bool IsDiagnosticsMode { get; private set; }
        public bool IsPartialFormat { get; private set; }
        public bool IsRamCorrupted { get; private set; }
        public int TemperatureRange1 { get; private set; }
        public int TemperatureRange2 { get; private set; }
        public bool IsHeadUp { get; private set; }
        public bool IsRibbonOut { get; private set; }
        public bool IsThermalTransferModeSelected { get; private set; }
        public int PrintWidthMode { get; private set; }
        public bool IsLabelWaitingInPeelOffMode { get; private set; }
        public int LabelsRemainingInBatch { get; private set; }
        public bool IsFormatWhilePrinting { get; private set; }
        public int GraphicsImagesStoredInMemory { get; private set; }
        public PrintMode_Values PrintMode { get; private set; }
        public bool IsStatusRAMInstalled { get; private set; }
        /// <summary>
        /// Taken verbatim from the third line; any text, including an empty string, is accepted.
        /// </summary>
        public string Password { get; private set; } = string.Empty;
        public CommunicationInterfaceSettings CommunicationSettings { get; private set; } = new CommunicationInterfaceSettings();
        public FunctionSettingsStatus FunctionSettings { get; private set; } = new FunctionSettingsStatus();


        /// <summary>
        /// Inside this class the name PrintMode_Values means this nested enum, not the namespace
        /// one. Its values run from 0 to 9 and include modes the outer enum lacks.
        /// </summary>
        public enum PrintMode_Values
        {
            //These are indexes
            Rewind = 0,
            PeelOff = 1,
            TearOff = 2,
            Cutter = 3,
            Applicator = 4,
            DelayedCut = 5,
            Reserved6 = 6,
            Reserved7 = 7,
            Reserved8 = 8,
            RFID = 9
        }
        #endregion
        /// <summary>
        /// Private, so instances come only from TryParse.
        /// </summary>
        private DeviceHostStatus() { }
        public static bool TryParse(string value, out DeviceHostStatus status)
        {

            status = new DeviceHostStatus();

            // Needs exactly three lines; a reply ending with an extra CRLF yields four parts and
            // fails.
            var parts = value.Split(EOL);

            if (parts.Length != 3)
            {
                status = null;
                return false;
            }

            // Short-circuits, so lines are parsed in order and parsing stops at the first failure,
            // which can leave properties half set. The status is then set to null so no partial
            // object is returned.
            bool parsed =
                TryParseString1(parts[0], status) &&
                TryParseString2(parts[1], status) &&
                TryParseString3(parts[2], status);

            if (!parsed)
            {
                status = null;
            }
            return parsed;
        }

        /// <summary>
        /// First line: exactly twelve comma fields. Field 0 is the packed interface byte, field 8
        /// is skipped and not checked, and the rest are flags and counts.
        /// </summary>
        private static bool TryParseString1(string value, DeviceHostStatus status)
        {
            var fields = value.Split(ValueDelimiter);

            if (fields.Length != 12)
            {
                return false;
            }

            // Held locally and decoded only after every other field on the line has parsed; the
            // cast keeps the low eight bits, so 300 becomes 44.
            byte commsSettings = 0;

            bool parsed =
                TryParseInt(fields[0], x => commsSettings = (byte)x) &&
                TryParseBool(fields[1], x => status.IsPaperOut = x) &&
                TryParseBool(fields[2], x => status.IsPaused = x) &&
                TryParseInt(fields[3], x => status.LabelLength = x) &&
                TryParseInt(fields[4], x => status.FormatsInReceiveBuffer = x) &&
                TryParseBool(fields[5], x => status.IsBufferFull = x) &&
                TryParseBool(fields[6], x => status.IsDiagnosticsMode = x) &&
                TryParseBool(fields[7], x => status.IsPartialFormat = x) &&
                //index 8 is unused
                TryParseBool(fields[9], x => status.IsRamCorrupted = x) &&
                TryParseInt(fields[10], x => status.TemperatureRange1 = x) &&
                TryParseInt(fields[11], x => status.TemperatureRange2 = x) &&
                CommunicationInterfaceSettings.TryParse(commsSettings, x => status.CommunicationSettings = x);

            return parsed;

        }

        /// <summary>
        /// Second line: exactly eleven comma fields. Field 0 is the packed function-settings byte,
        /// and fields 1 and 10 are not read.
        /// </summary>
        private static bool TryParseString2(string value, DeviceHostStatus status)
        {
            var fields = value.Split(ValueDelimiter);

            if (fields.Length != 11)
            {
                return false;
            }

            byte settings = 0;
            PrintMode_Values printMode = default;
            // Enum.TryParse accepts a number or a member name, so "2" gives TearOff and "Cutter"
            // gives Cutter; an undefined number such as "12" also succeeds.
            bool parsed =
                TryParseInt(fields[0], x => settings = (byte)x) &&
                //index 1 is unused
                TryParseBool(fields[2], x => status.IsHeadUp = x) &&
                TryParseBool(fields[3], x => status.IsRibbonOut = x) &&
                TryParseBool(fields[4], x => status.IsThermalTransferModeSelected = x) &&
                Enum.TryParse(fields[5], out printMode) &&
                TryParseInt(fields[6], x => status.PrintWidthMode = x) &&
                TryParseBool(fields[7], x => status.IsLabelWaitingInPeelOffMode = x) &&
                TryParseInt(fields[8], x => status.LabelsRemainingInBatch = x) &&
                TryParseInt(fields[9], x => status.GraphicsImagesStoredInMemory = x) &&
                FunctionSettingsStatus.TryParse(settings, x => status.FunctionSettings = x);

            // PrintMode is assigned only once the whole line has parsed.
            if (parsed)
            {
                status.PrintMode = printMode;
            }
            return parsed;

        }

        /// <summary>
        /// Third line: exactly two fields, the password text and a flag. A password containing a
        /// comma adds a field and fails the line.
        /// </summary>
        private static bool TryParseString3(string value, DeviceHostStatus status)
        {
            var fields = value.Split(ValueDelimiter);

            if (fields.Length != 2)
            {
                return false;
            }
            bool parsed =
                TryParseString(fields[0], x => status.Password = x) &&
                TryParseBool(fields[1], x => status.IsStatusRAMInstalled = x)
            ;

            return parsed;

        }

        /// <summary>
        /// Always succeeds; it passes the text on unchanged so it can sit in the &amp;&amp; chain.
        /// </summary>
        private static bool TryParseString(string value, Action<string> action)
        {
            action(value);
            return true;
        }

        /// <summary>
        /// Accepts exactly "1" or "0"; anything else, including "true", " 1" or an empty string,
        /// fails.
        /// </summary>
        private static bool TryParseBool(string value, Action<bool> action)
        {
            if (String.IsNullOrEmpty(value))
                return false;

            if (value.Equals("1"))
            {
                action(true);
                return true;
            }

            if (value.Equals("0"))
            {
                action(false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses Int32.TryParse with the current culture, so signs and surrounding spaces pass; for
        /// example " -5" gives -5, while empty or non-numeric text fails.
        /// </summary>
        private static bool TryParseInt(string value, Action<int> action)
        {
            if (String.IsNullOrEmpty(value))
                return false;

            int intValue;
            if (Int32.TryParse(value, out intValue))
            {
                action(intValue);
                return true;
            }
            return false;
        }

        public class FunctionSettingsStatus : StatusBase
        {
            public enum MediaType_Values
            {
                DieCut = 0,
                Continuous = 1
            }
            /// <summary>
            /// Another nested PrintMode_Values, which hides both outer ones inside this class.
            /// </summary>
            public enum PrintMode_Values
            {
                DirectThermal = 0,
                ThermalTransfer = 1
            }

            public MediaType_Values MediaType { get; private set; }
            public PrintMode_Values PrintMode { get; private set; }
            public bool Unused { get; private set; }
            public bool SensorProfile { get; private set; }
            public bool Diagnostics { get; private set; }

            /// <summary>
            /// Always succeeds, because every byte value decodes.
            /// </summary>
            public static bool TryParse(byte value, Action<FunctionSettingsStatus> action)
            {
                action(Parse(value));
                return true;
            }
            /// <summary>
            /// Bit 64 means continuous media, 32 sensor profile, 16 diagnostics and 1 thermal
            /// transfer. Unused is true only when, of bits 2, 4, 8 and 16, just bit 2 is set. For
            /// example, 97 (64+32+1) gives Continuous, SensorProfile true, Diagnostics false,
            /// ThermalTransfer and Unused false.
            /// </summary>
            public static FunctionSettingsStatus Parse(byte value)
            {
                return new FunctionSettingsStatus()
                {
                    MediaType = (value & 64) == 64 ? MediaType_Values.Continuous : MediaType_Values.DieCut,
                    SensorProfile = (value & 32) == 32,
                    Diagnostics = (value & 16) == 16,
                    PrintMode = (value & 1) == 1 ? PrintMode_Values.ThermalTransfer : PrintMode_Values.DirectThermal,
                    Unused = (value & 30) == 2
                };
            }
        }

        public class CommunicationInterfaceSettings : StatusBase
        {
            public enum DataBits_Values
            {
                Bits7 = 0,
                Bits8 = 1
            }
            public enum Handshake_Values
            {
                XonXoff = 0,
                DTR = 1,
            }
            public enum Parity_Values
            {
                Odd = 0,
                Even = 1
            }
            public enum StopBits_Values
            {
                Bits2 = 0,
                Bit1 = 1
            }
            #region Parsed Values
            public int BaudRate { get; private set; }
            public Handshake_Values Handshake { get; private set; }
            public Parity_Values Parity { get; private set; }
            public bool Enabled { get; private set; }
            public StopBits_Values StopBits { get; private set; }
            public DataBits_Values DataBits { get; private set; }
            #endregion

            public static bool TryParse(byte value, Action<CommunicationInterfaceSettings> action)
            {
                action(Parse(value));
                return true;
            }

            /// <summary>
            /// Bit 64 selects DTR over XON/XOFF, 32 even parity, 16 enabled, 8 one stop bit and 4
            /// eight data bits. The low three bits and bit 128 set the baud. For example, 22
            /// (16+4+2) gives 9600 baud, enabled, eight data bits, odd parity, two stop bits and
            /// XON/XOFF.
            /// </summary>
            public static CommunicationInterfaceSettings Parse(byte value)
            {
                return new CommunicationInterfaceSettings()
                {
                    BaudRate = ParseBaud(value),
                    Handshake = ((value & 64) == 64) ? Handshake_Values.DTR : Handshake_Values.XonXoff,
                    Parity = ((value & 32) == 32) ? Parity_Values.Even : Parity_Values.Odd,
                    Enabled = ((value & 16) == 16),
                    StopBits = ((value & 8) == 8) ? StopBits_Values.Bit1 : StopBits_Values.Bits2,
                    DataBits = ((value & 4) == 4) ? DataBits_Values.Bits8 : DataBits_Values.Bits7
                };
            }

            /// <summary>
            /// Bit 128 picks the high table, where only indexes 0 to 3 map to a rate and 4 to 7
            /// give 0; for example 130 (128+2) gives 57600, while 2 gives 600.
            /// </summary>
            public static int ParseBaud(byte b)
            {
                var baud = b & 7;

                if ((b & 128) == 128)
                {
                    return baud switch
                    {
                        0 => 28800,
                        1 => 38400,
                        2 => 57600,
                        3 => 14400,
                        _ => 0,
                    };
                }
                else
                {
                    return baud switch
                    {
                        0 => 110,
                        1 => 300,
                        2 => 600,
                        3 => 1200,
                        4 => 2400,
                        5 => 4800,
                        6 => 9600,
                        7 => 19200,
                        _ => 0,
                    };
                }
            }
        }
    }
}
