/*
 * Wraps a Guid as a command identifier that compares by value; New makes a random one.
 */
namespace TalraTra.Client.Modules.CommandHandlers;

using System;

public record CommandId(Guid Value)
{
    public static CommandId New()
    {
        return new CommandId(Guid.NewGuid());
    }
}
