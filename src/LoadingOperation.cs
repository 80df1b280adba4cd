/// <summary>
/// Something the game waits for (a login, ...), listed while it runs.
/// </summary>
public class LoadingOperation
{
    public enum Operation
    {
        FACEBOOK
    }

    public readonly Operation operation;
    public readonly string id;

    public LoadingOperation(Operation operation, string id)
    {
        this.operation = operation;
        this.id = id;
    }
}
