/*
 * Remote command carrying command text, a registration key, SdsStack and the request time for one
 * customer.
 */
using System;

namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record JamcRemoteCommand(string CommandId, int CustomerId, string Command, string RegistrationKey, string SdsStack, DateTime DateRequest, string Otp) : RemoteCommand(CommandId, Otp);
