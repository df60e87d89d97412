/*
 * Builds an SGD set command writing the chosen sensor type to device.sensor_select.
 */
namespace TalraTra.Zebra.Definition.Commands
{
    public class SetSensorTypeCommand : SetSGDCommand
    {
        public SetSensorTypeCommand(SensorType_Values value)
            : base(new ZbrSettingToSet("device.sensor_select", ZbrCommandType.SGD, value.AsString()))
        {
        }
    }
}
