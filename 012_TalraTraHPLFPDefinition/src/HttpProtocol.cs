namespace TalraTra.HPLFP.Definition
{
    /// <summary>
    /// HTTPS is the first member, so default(HttpProtocol) is HTTPS.
    /// </summary>
    public enum HttpProtocol
    {
        HTTPS, HTTP
    }

}
