/*
 * Holds an optional, settable Credential; null means none is assigned.
 */
using TalraTra.Client.Modules.Credentials;

namespace TalraTra.Client.Modules.Snmp;

public class CredentialRef
{
    public Credential? Credential { get; set; }
}
