/*
 * Turns the "location_activities" table into a map from each header cell to the non-empty cells
 * below it in that column.
 */
using System.Linq;
using System.Collections.Generic;

public class LocationParser
{
    public static Dictionary<string, List<string>> parseLocationActivities()
    {
        var table = TSVParser.parser.parseResource("location_activities");
        var headers = table.First().ToArray();
            
        var body = table.Skip(1);

        var mapping = new Dictionary<string, List<string>>();

        for (var i = 0; i < headers.Count(); i++)
        {
            // Blank cells are dropped, so uneven columns give lists of different lengths, and a
            // repeated header keeps only the last column.
            var activities = body.Where(line => line[i] != string.Empty).Select(line => line.asString(i, TSVExtracting.toError<string>(line))).ToList();
            mapping[headers[i]] = activities;
        }

        return mapping;
    }
}
