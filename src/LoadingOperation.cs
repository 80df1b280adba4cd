/// <summary>
/// Something the game waits for (a login, ...), listed while it runs.
/// </summary>
public class LoadingOperation
{
    public enum Operation
    {
        FACEBOOK
    }

    public readonly string id;

    public LoadingOperation(Operation operation, string id)
    {
        this.id = id;
    }
}
