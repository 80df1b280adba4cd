using System.Collections.Generic;

/// <summary>
/// What became of an ad shown at a placement.
/// </summary>
public class AdEvent
{
    public AdPlacement placement;
    public AdService.V2PShowResult result;

    public AdEvent(AdPlacement placement, AdService.V2PShowResult result)
    {
        this.placement = placement;
        this.result = result;
    }

    public Dictionary<string, string> asDictionary()
    {
        return new Dictionary<string, string>
        {
            { "placement", placement.ToString() },
            { "result", result.ToString() }
        };
    }
}
