using System;
using System.IO;
using System.Linq;
using PlayFab.Stub;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// What the test files share: the game started as the example starts it, and what it shows and logs.
static class Play
{
    // Boots the game on server (a new one when null), with settings as the title's "Settings" when
    // given, and runs it to Main; the player.
    public static PlayerData Main(string settings = null, PlayFabServer server = null)
    {
        server = server ?? new PlayFabServer();
        if (settings != null) server.TitleData["Settings"] = settings;
        GameHost.Boot(server);
        Assert.True(GameHost.RunUntilMain(), "Main not reached");
        Assert.Empty(EngineHost.Errors);
        return GameHost.Resolve<PlayerData>();
    }

    // Every T of the active scene, inactive ones too.
    public static T[] All<T>() where T : Component =>
        SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<T>(true)).ToArray();

    // What the game logs while act runs, warnings and errors too (PlayFabSaveLoad logs "Saving (<reason>)").
    public static string Log(Action act)
    {
        var log = new StringWriter();
        TextWriter stdout = Console.Out, stderr = Console.Error;
        Console.SetOut(log);
        Console.SetError(log);
        EngineHost.Verbose = true;
        try { act(); }
        finally
        {
            EngineHost.Verbose = false;
            Console.SetOut(stdout);
            Console.SetError(stderr);
        }
        return log.ToString();
    }
}
