namespace TalraTra.Zebra.Definition
{
    /// <summary>
    /// The numeric value is the digit sent for the ^JJ application mode.
    /// </summary>
    public enum AuxPort_ApplicationMode_Values
    {
        Off = 0, //"0" Off
        EndPrintHigh = 1, //"1" End Print High
        EndPrintLow = 2, //"2" End Print Low
        EndPrintHigh20Low = 3, //"3" End Print 20 ms High, 20 ms Low Pulse
        EndPrintLow20High = 4, //"4" End Print 20 ms Low, 20 ms High Pulse
    }
}
