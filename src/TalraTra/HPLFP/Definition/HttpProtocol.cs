namespace TalraTra.HPLFP.Definition
{
    /// <summary>
    /// Https is the first member, so default(HttpProtocol) is Https.
    /// </summary>
    public enum HttpProtocol
    {
        Https, Http
    }

}
