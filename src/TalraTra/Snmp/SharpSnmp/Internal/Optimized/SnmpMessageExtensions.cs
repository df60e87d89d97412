using System.Text;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using SyriVik.Snmp;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized;

internal static class SnmpMessageExtensions
{
    /// <summary>
    /// The registry a reply to this request is read with: the request's v3 user and keys, none
    /// for v1/v2c.
    /// </summary>
    public static IUserRegistry FindRequiredUserRegistry(this ISnmpMessage message)
        => message.Version == VersionCode.V3
            ? UserRegistrySingle.Create(message.Parameters.UserName, message.Privacy)
            : UserRegistryEmpty.Instance;

    /// <summary>
    /// Ok with the first variable of a response; a failed digest, a report, an error status or a
    /// missing value (noSuchObject, noSuchInstance, Null) fail.
    /// </summary>
    public static IGetResult ToGetResult(this ISnmpMessage message, SnmpOid oid, Encoding encoding)
    {
        if (message.Parameters.IsInvalid)
            return GetResult.Factory.HasV3ButAuthenticationFailure_5();
        if (message is ReportMessage)
            return GetResult.Factory.HasV3ButFail();
        var error = message.Pdu().ErrorStatus.ToErrorCode();
        if (error != ErrorCode.NoError)
            return GetResult.Factory.Fail(FailErrorMessage.Create($"{error} for {oid}"));
        if (message.Pdu().Variables.FirstOrDefault()?.ToInterface(encoding) is { } variable)
            return GetResult.Factory.Ok(variable);
        return GetResult.Factory.Fail(FailErrorMessage.Create_No_Result());
    }

    /// <summary>
    /// The first variable of an error-free response; null otherwise.
    /// </summary>
    public static ISnmpVariable? ToSnmpVariable(this ISnmpMessage message, Encoding encoding)
    {
        if (message is not ResponseMessage || message.Parameters.IsInvalid || message.Pdu().ErrorStatus.ToErrorCode() != ErrorCode.NoError)
            return null;
        return message.Pdu().Variables.FirstOrDefault()?.ToInterface(encoding);
    }
}
