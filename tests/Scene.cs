using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program's own scene, as MainScene builds it, on the player's commands.
/// </summary>
static class Scene
{
    /// <summary>Builds a fresh scene, runs the commands (then quits) and gives what was printed.</summary>
    public static string Run(string commands, string parametersFile = null)
    {
        MainScene.Build(parametersFile);
        var output = new StringWriter();
        Player.Run(new StringReader(commands), output);
        return output.ToString();
    }

    /// <summary>Builds a fresh scene and runs its first frame, for commands given by Do.</summary>
    public static void Start(string parametersFile = null)
    {
        MainScene.Build(parametersFile);
        Engine.Frame();
    }

    /// <summary>Runs the commands, one a line, without quitting.</summary>
    public static void Do(string commands)
    {
        foreach (string line in commands.Split('\n'))
            Player.Execute(line, TextWriter.Null);
    }

    /// <summary>What `show PATH` prints.</summary>
    public static string Show(string path)
    {
        var output = new StringWriter();
        Player.Execute("show " + path, output);
        return output.ToString();
    }

    public static T Get<T>(string path) => Player.Find(path).GetComponent<T>();

    /// <summary>Runs the check with the system's language set to French.</summary>
    public static void InFrench(Action check)
    {
        CultureInfo before = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
        try
        {
            check();
        }
        finally
        {
            CultureInfo.CurrentUICulture = before;
        }
    }

    /// <summary>A parameters file for the platform, in a fresh temporary folder.</summary>
    public static string ParametersFile(string json)
    {
        string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "session.json");
        File.WriteAllText(path, json);
        return path;
    }
}
