using System.Collections.Generic;

/// <summary>
/// An action the player took on a cross-promotion: which, for which app.
/// </summary>
public class XPromoAction
{
    public string action;
    public string app;

    public Dictionary<string, string> asDictionary()
    {
        return new Dictionary<string, string>
        {
            { "action", action },
            { "app", app }
        };
    }
}
