using System.Collections.Generic;

/// <summary>
/// Adds the parameters that every analytics event carries, in each network's form.
/// </summary>
public interface GameAnalyticsParameters
{
    void AddFlurryParameters(Dictionary<string, string> p);

    void AddFirebaseParameters(Dictionary<string, string> p);

    void AddFacebookParameters(Dictionary<string, object> p);
}
