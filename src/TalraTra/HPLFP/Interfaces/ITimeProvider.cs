/*
 * Exposes the current time; WakeUpHandler reads its clock through it.
 */
using System;

namespace TalraTra.HPLFP.Interfaces
{
    public interface ITimeProvider
    {
        DateTime Now
        {
            get;
        }
    }
}
