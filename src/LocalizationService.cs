using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

/// <summary>
/// Localized texts from the table Resources/localization.tsv: a header row "key" followed by one
/// column per language code, the first language being the default, then one row per key.
/// PlayerData.Language picks the column; an unknown language, or an empty cell, falls back to the
/// default language. A key missing from the table (or a missing table) returns the key itself.
/// </summary>
public class LocalizationService
{
    public const string TABLE = "localization";

    [Inject]
    private PlayerData player;

    private List<string> languages;
    private Dictionary<string, string[]> texts;

    /// <summary>
    /// The text of key in the player's language, with args filled in as string.Format does
    /// ({0}, {1} ...). Without args the text is returned as it is.
    /// </summary>
    public string Text(string key, params object[] args)
    {
        string text = Lookup(key);
        if (args == null || args.Length == 0)
        {
            return text;
        }
        try
        {
            return string.Format(text, args);
        }
        catch (FormatException)
        {
            return text;
        }
    }

    private string Lookup(string key)
    {
        load();
        string[] row;
        if (key == null || !texts.TryGetValue(key, out row))
        {
            return key;
        }
        int column = languages.FindIndex(l => string.Equals(l, player == null ? null : player.Language, StringComparison.OrdinalIgnoreCase));
        if (column >= 0 && column < row.Length && row[column].Length > 0)
        {
            return row[column];
        }
        return row.Length > 0 && row[0].Length > 0 ? row[0] : key;
    }

    /// <summary>
    /// Reads the table on first use; a missing table leaves it empty.
    /// </summary>
    private void load()
    {
        if (texts != null)
        {
            return;
        }
        languages = new List<string>();
        texts = new Dictionary<string, string[]>();
        TextAsset asset = Resources.Load<TextAsset>(TABLE);
        if (asset == null || asset.text == null)
        {
            return;
        }
        string[] lines = asset.text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string[] cells = lines[i].TrimEnd('\r').Split('\t');
            if (i == 0)
            {
                for (int c = 1; c < cells.Length; c++)
                {
                    languages.Add(cells[c].Trim());
                }
                continue;
            }
            if (cells[0].Length == 0)
            {
                continue;
            }
            string[] row = new string[languages.Count];
            for (int c = 0; c < languages.Count; c++)
            {
                row[c] = c + 1 < cells.Length ? cells[c + 1] : string.Empty;
            }
            texts[cells[0]] = row;
        }
    }
}
