using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scene on a PlayerPrefs file of the test's own and drives it as the
/// example's input lines do.</summary>
static class Game
{
    static StringWriter screen;

    public static string Start(string prefs = null)
    {
        PlayerPrefs.FilePath = prefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        Console.SetOut(screen = new StringWriter());
        SceneBuilder.Build();
        EngineLoop.RunFrame();
        return PlayerPrefs.FilePath;
    }

    /// <summary>All that was printed since the scene started.</summary>
    public static string Screen => screen.ToString();

    /// <summary>Runs example input lines and returns what they printed.</summary>
    public static string Input(params string[] lines)
    {
        int from = screen.GetStringBuilder().Length;
        foreach (var line in lines) Program.Run(line.Split(' '));
        return Screen.Substring(from);
    }

    /// <summary>Runs frames until the condition holds, for at most that many seconds.</summary>
    public static bool Until(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds; t += Time.deltaTime)
        {
            if (condition()) return true;
            EngineLoop.RunFrame();
        }
        return condition();
    }

    public static GameObject Find(string path) => Program.Named(path);

    public static string Label(GameObject item, string child) => item.transform.Find(child).GetComponent<Text>().text;
}
