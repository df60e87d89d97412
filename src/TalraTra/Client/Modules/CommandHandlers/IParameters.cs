/*
 * Parameters that turn themselves into a string.
 */
namespace TalraTra.Client.Modules.CommandHandlers;

public interface IParameters
{
    string Serialize();
}
