using System.Collections.Generic;

/// <summary>
/// The title data strings of the last login (InitializationManager stores them); GameSettingsFactory
/// reads "Settings" from here. Get answers null for a key never stored.
/// </summary>
public class StringCache
{
    private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

    public string Get(string key)
    {
        string value;
        return strings.TryGetValue(key, out value) ? value : null;
    }

    public void Set(string key, string value)
    {
        strings[key] = value;
    }
}
