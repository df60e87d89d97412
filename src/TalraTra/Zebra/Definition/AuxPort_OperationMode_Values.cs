namespace TalraTra.Zebra.Definition
{
    /// <summary>
    /// The digit sent as the first ^JJ parameter.
    /// </summary>
    public enum AuxPort_OperationMode_Values
    {
        Off = 0, //"0" Off
        ReprintOnError = 1, //"1" Reprint on Error
        MaximumThroughput = 2, //"2" Maximum Throughput
    }
}
