namespace TalraTra.Zebra.Definition
{
    /// <summary>
    /// The digit sent for the ^JJ label error mode.
    /// </summary>
    public enum AuxPort_LabelErrorMode_Values
    {
        ErrorMode = 1, //"1" Error Mode
        FeedMode = 2, //"2" Feed Mode
    }
}
