using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reads the tab-separated tables of Resources: Resources/&lt;name&gt;.tsv.
/// </summary>
public class TSVParser
{
    public static TSVParser parser = new TSVParser();

    /// <summary>
    /// Every row of the table, the header row first, split on tabs; CR/LF or LF line ends, empty
    /// lines at the end dropped. A missing table throws a FileNotFoundException naming it.
    /// </summary>
    public IEnumerable<string[]> parseResource(string name)
    {
        var asset = Resources.Load<TextAsset>(name);
        if (asset == null) throw new FileNotFoundException("No table Resources/" + name + ".tsv", name);
        var lines = asset.text.Replace("\r", "").Split('\n').ToList();
        while (lines.Count > 0 && lines[lines.Count - 1].Trim().Length == 0) lines.RemoveAt(lines.Count - 1);
        return lines.Select(line => line.Split('\t')).ToList();
    }
}
