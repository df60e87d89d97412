/*
 * Reads text tokens back into enum values, the reverse of the AsString overloads for the types
 * covered. Each switch matches the exact, case-sensitive string and throws NotSupportedException
 * on anything else, null included.
 */
using System;

namespace TalraTra.Zebra.Definition
{
    public static class StringExtensions
    {
        /// <summary>
        /// Accepts only the literal names "ZPL" and "SGD", so "zpl" or text with padding throws.
        /// </summary>
        public static ZbrCommandType ParseZbrCommandType(this string type) => type switch
        {
            nameof(ZbrCommandType.ZPL) => ZbrCommandType.ZPL,
            nameof(ZbrCommandType.SGD) => ZbrCommandType.SGD,
            _ => throw new NotSupportedException($"{type} is not a supported ZbrCommandType")
        };
        /// <summary>
        /// The patterns use nameof, so the accepted text is each member's own one-letter name, and
        /// renaming a member changes what parses.
        /// </summary>
        public static MediaFeedParameter_Values ParseMediaFeedParameter(this string value) => value switch
        {
            nameof(MediaFeedParameter_Values.F) => MediaFeedParameter_Values.F,
            nameof(MediaFeedParameter_Values.L) => MediaFeedParameter_Values.L,
            nameof(MediaFeedParameter_Values.N) => MediaFeedParameter_Values.N,
            nameof(MediaFeedParameter_Values.S) => MediaFeedParameter_Values.S,
            nameof(MediaFeedParameter_Values.C) => MediaFeedParameter_Values.C,
            _ => throw new NotSupportedException($"{value} is not a supported MediaFeedParameter")
        };
        /// <summary>
        /// This method lacks the this modifier, so unlike the two above it is called as
        /// StringExtensions.ParseAuxPort_StartSignalPrint(s); the same holds for the three below.
        /// </summary>
        public static AuxPort_StartSignalPrint_Values ParseAuxPort_StartSignalPrint(string value) => value switch
        {
            "p" => AuxPort_StartSignalPrint_Values.PulseMode,
            "l" => AuxPort_StartSignalPrint_Values.LevelMode,
            _ => throw new NotSupportedException($"{value} is not a supported AuxPort_StartSignalPrint")
        };
        public static AuxPort_LabelErrorMode_Values ParseAuxPort_LabelErrorMode(string value) => value switch
        {
            "e" => AuxPort_LabelErrorMode_Values.ErrorMode,
            "f" => AuxPort_LabelErrorMode_Values.FeedMode,
            _ => throw new NotSupportedException($"{value} is not a supported AuxPort_LabelErrorMode")
        };
        /// <summary>
        /// "e" and "d" map to different enums in the RibbonLowMode parser, so the caller must pick
        /// the parser that matches the setting the token came from.
        /// </summary>
        public static AuxPort_ReprintMode_Values ParseAuxPort_ReprintMode(string value) => value switch
        {
            "e" => AuxPort_ReprintMode_Values.Enabled,
            "d" => AuxPort_ReprintMode_Values.Disabled,
            _ => throw new NotSupportedException($"{value} is not a supported AuxPort_ReprintMode")
        };
        public static AuxPort_RibbonLowMode_Values ParseAuxPort_RibbonLowMode(string value) => value switch
        {
            "e" => AuxPort_RibbonLowMode_Values.Enabled,
            "d" => AuxPort_RibbonLowMode_Values.Disabled,
            _ => throw new NotSupportedException($"{value} is not a supported AuxPort_RibbonLowMode")
        };
    }
}
