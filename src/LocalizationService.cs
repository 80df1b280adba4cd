using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;

/// <summary>
/// Localized texts from the table Resources/localization.tsv: a header row "key" followed by one
/// column per language code, the first language being the default, then one row per key.
/// PlayerData.Language picks the column; an unknown language, or an empty cell, falls back to the
/// default language. A key missing from the table returns the key itself.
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
        return args == null || args.Length == 0 ? text : string.Format(text, args);
    }

    private string Lookup(string key)
    {
        if (texts == null)
        {
            // Read on first use.
            List<string[]> rows = TSVParser.parser.parseResource(TABLE).ToList();
            languages = rows[0].Skip(1).Select(l => l.Trim()).ToList();
            texts = new Dictionary<string, string[]>();
            foreach (string[] cells in rows.Skip(1).Where(cells => cells[0].Length > 0))
            {
                texts[cells[0]] = cells.Skip(1).ToArray();
            }
        }
        string[] row;
        if (key == null || !texts.TryGetValue(key, out row))
        {
            return key;
        }
        int column = languages.FindIndex(l => string.Equals(l, player.Language, StringComparison.OrdinalIgnoreCase));
        if (column >= 0 && column < row.Length && row[column].Length > 0)
        {
            return row[column];
        }
        return row.Length > 0 && row[0].Length > 0 ? row[0] : key;
    }
}
