namespace TalraTra.Zebra.Definition.Commands.ZPL
{
    public class SetAuxiliaryPortCommand : SetZPLCommand
    {
        /// <summary>
        /// <para><code>^JJa,b,c,d,e,f</code></para>
        /// </summary>
        /// <param name="operationMode">Operation Mode <code>a</code></param>
        /// <param name="applicationMode">Application Mode <code>b</code></param>
        /// <param name="startSignalPrint">Start Signal Print Mode <code>c</code></param>
        /// <param name="labelErrorMode">Label Error Mode <code>d</code></param>
        /// <param name="reprintMode">Reprint Mode <code>e</code></param>
        /// <param name="ribbonLowMode">Ribbon Low Mode <code>f</code></param>
        public SetAuxiliaryPortCommand(
            AuxPort_OperationMode_Values? operationMode,
            AuxPort_ApplicationMode_Values? applicationMode,
            AuxPort_StartSignalPrint_Values? startSignalPrint,
            AuxPort_LabelErrorMode_Values? labelErrorMode,
            AuxPort_ReprintMode_Values? reprintMode,
            AuxPort_RibbonLowMode_Values? ribbonLowMode) : base(
            $"^XA" +
            $"\r\n^JJ" +
            $"{operationMode?.AsString()}" +
            $",{applicationMode?.AsString()}" +
            $",{startSignalPrint?.AsString()}" +
            $",{labelErrorMode?.AsString()}" +
            $",{reprintMode?.AsString()}" +
            $",{ribbonLowMode?.AsString()}" +
            $"\r\n^JUS\r\n" +
            $"^XZ\r\n")
        {
        }
    }
}
