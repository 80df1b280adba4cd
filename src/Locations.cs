/*
 * Loads each location's activity names once, when Zenject injects this object.
 */
using System.Collections.Generic;
using Zenject;

public class Locations
{
    public Dictionary<string, List<string>> LocationActivities;

    [Inject]
    private void Init()
    {
        LocationActivities = LocationParser.parseLocationActivities();
    }
}
