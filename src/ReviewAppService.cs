/// <summary>
/// Asks the player for a store review; bound by MainDependencyInstaller.
/// </summary>
public class ReviewAppService
{
}
