/*
 * Creates GameSettings by overlaying the JSON cached under the key "Settings" onto a fresh default
 * instance.
 */
using Zenject;

public class GameSettingsFactory : IFactory<GameSettings>
{
    [Inject]
    StringCache cache;

    public GameSettings Create()
    {
        return customizedSettings(new GameSettings());
    }

    // setting customizations are implemented here
    public GameSettings customizedSettings(GameSettings defaultSettings) {
        return Customized(defaultSettings, cache);
    }

    public static GameSettings Customized(GameSettings defaultSettings, StringCache c)
    {
        // Any exception while reading or parsing the cached JSON is swallowed and defaultSettings
        // is returned instead.
        try
        {
            var cacheJSON = c.Get("Settings");
            JSONObject settingsJSON = JSONObject.Create(cacheJSON);
            return GameSettings.JSONToSettings(settingsJSON, defaultSettings);
        }
        catch (System.Exception)
        {

        }

        return defaultSettings;
    }
}
