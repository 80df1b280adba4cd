using System;

/// <summary>
/// An error answer of PlayFab.
/// </summary>
public class PlayFabException : Exception
{
    public readonly PlayFabError error;

    public PlayFabException(PlayFabError error, string message) : base(message)
    {
        this.error = error;
    }
}
