using Lextm.SharpSnmpLib.Security;
using TalraTra.Snmp.Definition;

namespace TalraTra.Snmp.SharpSnmp.Priv;


/// <summary>
/// プライバシープロトコル
/// </summary>
interface IPrivProvider
{
    /// <summary>
    /// プライバシープロトコル名
    /// </summary>
    string PrivName { get; }
    /// <summary>
    /// プライバシー用のプロバイダを取得する
    /// </summary>
    IPrivacyProvider GetPrivacyProvider(IAuthenticationProvider auth, string privPwd);
}
