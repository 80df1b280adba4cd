// The start: `dotnet run --project example -- [minutes]` boots the game as a device opens it, runs the
// frame loop for the simulated minutes asked for (default 10) and prints one status line per minute.
// Exits 1 when the engine caught exceptions (they are printed).
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    const float DeltaTime = 0.1f;

    public static int Main(string[] args)
    {
        int minutes = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 10;
        GameHost.Boot();
        if (!GameHost.RunUntilMain(60f, DeltaTime))
        {
            Console.Error.WriteLine("The Main scene was not reached.");
            return Fail();
        }
        for (int minute = 1; minute <= minutes; minute++)
        {
            EngineHost.Run(60f, DeltaTime);
            Console.WriteLine("minute " + minute + ": " + GameHost.StatusLine());
        }
        return EngineHost.Errors.Count > 0 ? Fail() : 0;
    }

    static int Fail()
    {
        foreach (Exception e in EngineHost.Errors)
            Console.Error.WriteLine(e);
        return 1;
    }
}
