/*
 * Turns option enums into short text tokens, each through a switch expression that maps the listed
 * members to fixed strings. Anything else throws NotSupportedException, including an integer cast
 * to the enum that matches no member. Most methods share the name AsString and are chosen by
 * overload on the enum type. Two AuxPort enums skip the switch and write their numeric value
 * instead.
 */
using System;

namespace TalraTra.Zebra.Definition
{
    public static class Extensions
    {
        /// <summary>
        /// Matching is exact per member, so a member added to the enum later reaches the discard
        /// arm and throws until it is listed here.
        /// </summary>
        public static string AsString(this DisplayPasswordLevel_Values value) => value switch
        {
            DisplayPasswordLevel_Values.None => "none",
            DisplayPasswordLevel_Values.Selected => "selected",
            DisplayPasswordLevel_Values.All => "all",
            _ => throw new NotSupportedException($"{value} is not a supported {nameof(DisplayPasswordLevel_Values)}")
        };
        /// <summary>
        /// Both results hold a space, for example Thermal gives "thermal trans", so neither value
        /// is a single word.
        /// </summary>
        public static string AsString(this PrintMethod_Values value) => value switch
        {
            PrintMethod_Values.Thermal => "thermal trans",
            PrintMethod_Values.Direct => "direct thermal",
            _ => throw new NotSupportedException($"{value} is not a supported {nameof(PrintMethod_Values)}")
        };
        public static string AsString(this SensorType_Values value) => value switch
        {
            SensorType_Values.Transmissive => "transmissive",
            SensorType_Values.Reflective => "reflective",
            _ => throw new NotSupportedException($"{value} is not a supported SensorSelect_Values")
        };
        /// <summary>
        /// Gives one uppercase letter, P or T, while AsResponse below maps the same two members to
        /// spelled-out phrases.
        /// </summary>
        public static string AsString(this PrintMode_Values value) => value switch
        {
            PrintMode_Values.PeelOff => "P",
            PrintMode_Values.TearOff => "T",
            _ => throw new NotSupportedException($"{value} is not a supported {nameof(PrintMode_Values)}")
        };
        /// <summary>
        /// Each member yields its own name, for example C gives "C", and
        /// StringExtensions.ParseMediaFeedParameter accepts these same five letters.
        /// </summary>
        public static string AsString(this MediaFeedParameter_Values value) => value switch
        {
            MediaFeedParameter_Values.F => "F",
            MediaFeedParameter_Values.C => "C",
            MediaFeedParameter_Values.L => "L",
            MediaFeedParameter_Values.N => "N",
            MediaFeedParameter_Values.S => "S",
            _ => throw new NotSupportedException($"{value} is not a supported {nameof(MediaFeedParameter_Values)}")
        };
        public static string AsResponse(this PrintMode_Values value) => value switch
        {
            PrintMode_Values.PeelOff => "peel off",
            PrintMode_Values.TearOff => "tear off",
            _ => throw new NotSupportedException($"{value} is not a supported {nameof(PrintMode_Values)}")
        };
        /// <summary>
        /// Band2_4 becomes "2.4" with a dot, which the member name itself cannot contain.
        /// </summary>
        public static string AsString(this WifiAllowedBand_Values value) => value switch
        {
            WifiAllowedBand_Values.Band2_4 => "2.4",
            WifiAllowedBand_Values.Band5 => "5",
            WifiAllowedBand_Values.All => "all",
            _ => throw new NotSupportedException($"{value} is not a supported {nameof(WifiAllowedBand_Values)}")
        };
        /// <summary>
        /// These lowercase letters are the ones the matching Parse method in StringExtensions
        /// accepts, so a value survives a round trip; the same holds for the three AuxPort
        /// overloads that follow.
        /// </summary>
        public static string AsString(this AuxPort_StartSignalPrint_Values value) => value switch
        {
            AuxPort_StartSignalPrint_Values.PulseMode => "p",
            AuxPort_StartSignalPrint_Values.LevelMode => "l",
            _ => throw new NotSupportedException($"{value} is not a supported {nameof(AuxPort_StartSignalPrint_Values)}")
        };
        public static string AsString(this AuxPort_LabelErrorMode_Values value) => value switch
        {
            AuxPort_LabelErrorMode_Values.ErrorMode => "e",
            AuxPort_LabelErrorMode_Values.FeedMode => "f",
            _ => throw new NotSupportedException($"{value} is not a supported AuxPort_LabelErrorMode")
        };
        public static string AsString(this AuxPort_ReprintMode_Values value) => value switch
        {
            AuxPort_ReprintMode_Values.Enabled => "e",
            AuxPort_ReprintMode_Values.Disabled => "d",
            _ => throw new NotSupportedException($"{value} is not a AuxPort_ReprintMode")
        };
        public static string AsString(this AuxPort_RibbonLowMode_Values value) => value switch
        {
            AuxPort_RibbonLowMode_Values.Enabled => "e",
            AuxPort_RibbonLowMode_Values.Disabled => "d",
            _ => throw new NotSupportedException($"{value} is not a AuxPort_RibbonLowMode")
        };
        /// <summary>
        /// The d format writes the underlying integer, so a member with value 3 gives "3", and an
        /// undefined value is written as its number rather than throwing.
        /// </summary>
        public static string AsString(this AuxPort_OperationMode_Values value) => $"{value:d}";
        public static string AsString(this AuxPort_ApplicationMode_Values value) => $"{value:d}";
    }
}
