/// <summary>
/// Calls to the Facebook Graph API; bound by MainDependencyInstaller.
/// </summary>
public class FacebookAPIService
{
}
