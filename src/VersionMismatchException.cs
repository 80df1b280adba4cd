using System;

/// <summary>
/// The app is older than the oldest version the game still supports.
/// </summary>
public class VersionMismatchException : Exception
{
    public VersionMismatchException(string message) : base(message)
    {
    }
}
