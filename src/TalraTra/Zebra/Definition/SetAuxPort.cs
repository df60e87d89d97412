/*
 * Defines the SetAuxPort command's data as an immutable record of six auxiliary port mode
 * settings. Each setting is nullable, so any of them can be left without a value.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace TalraTra.Zebra.Definition;

[Command("SetAuxPort")]

public record SetAuxPort(AuxPort_OperationMode_Values? OperationMode,
                         AuxPort_ApplicationMode_Values? ApplicationMode,
                         AuxPort_StartSignalPrint_Values? StartSignalPrint,
                         AuxPort_LabelErrorMode_Values? LabelErrorMode,
                         AuxPort_ReprintMode_Values? ReprintMode,
                         AuxPort_RibbonLowMode_Values? RibbonLowMode);
