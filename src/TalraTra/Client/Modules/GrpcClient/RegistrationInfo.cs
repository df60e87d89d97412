/*
 * Record carrying customer code, identifier, license, host name, agent version and agent build
 * date.
 */
using System;

namespace TalraTra.Client.Modules.GrpcClient;

public record RegistrationInfo(
    string CustomerCode,
    string Identifier,
    string License,
    string HostName,
    string AgentVersion,
    DateTime AgentBuildDate
);
