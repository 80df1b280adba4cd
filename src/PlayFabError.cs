/// <summary>
/// The PlayFab error answers the game tells apart (PlayFab's own error name in the comment);
/// any other is Unknown.
/// </summary>
public enum PlayFabError
{
    Unknown = 0,
    NICKNAME_NOT_AVAILABLE,          // NameNotAvailable
    PROFANE_DISPLAY_NAME,            // ProfaneDisplayName
    ACCOUNT_NOT_FOUND,               // AccountNotFound
    LINKED_ACCOUNT_ALREADY_CLAIMED,  // LinkedAccountAlreadyClaimed
    INVALID_SESSION_TICKET           // InvalidSessionTicket
}
