/*
 * Values 0, 1 and 2 match the MQTT QoS levels, so an int cast yields the protocol level.
 */
namespace TalraTra.Client.Modules.Mqtt;

public enum QualityOfService
{
    AtMostOnce = 0,
    AtLeastOnce = 1,
    ExactlyOnce = 2,
}
