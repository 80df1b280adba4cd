using System;

/// <summary>
/// The game's clock (UTC).
/// </summary>
public interface TimeService
{
    DateTime NowUTC();

    long NowTicks();
}
