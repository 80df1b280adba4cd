/// <summary>
/// Answers of a Facebook login.
/// </summary>
public enum FacebookEvent
{
    LOGIN,
    LOGIN_CANCELLED,
    LOGIN_FAILED
}
