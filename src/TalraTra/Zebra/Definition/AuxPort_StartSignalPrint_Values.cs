namespace TalraTra.Zebra.Definition
{
    /// <summary>
    /// The digit sent for the ^JJ start signal print mode.
    /// </summary>
    public enum AuxPort_StartSignalPrint_Values
    {
        PulseMode = 1, //"1" Pulse Mode
        LevelMode = 2, //"2" Level Mode
    }
}
