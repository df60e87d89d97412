using System;

namespace TalraTra.HPLFP
{
    /// <summary>
    /// Carries a fixed message and no inner exception.
    /// </summary>
    public class WakeUpTimeOutException : Exception
    {
        public WakeUpTimeOutException() : base("Timeout while trying to wakeup ")
        {
        }
    }
}
