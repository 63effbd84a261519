/*
 * Supplies the current time through an interface rather than a static clock.
 */
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public interface ITimeProvider
    {
        DateTime Now { get; }
    }
}
