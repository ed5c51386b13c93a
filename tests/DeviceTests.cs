/*
 * Checks the force-plate recording and the audio impulse used for external device synchronisation,
 * driving the scene with Scene commands and reading the log that Debug writes to Console.Error.
 * Logged swaps Console.Error for a StringWriter while the commands run. When it is given a
 * predicate, it keeps calling Engine.Frame until the log satisfies it or five seconds of
 * wall-clock time pass. It restores the previous writer in a finally block, even when a command
 * throws. The result and settings files are deleted, or the sound file moved away, before the
 * scene starts, so each check begins without them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The force-plate recording and the external device synchronisation, from the scene.
/// </summary>
public class DeviceTests
{
    /// <summary>
    /// Path of the impulse sound; the missing-file test moves it aside and moves it back in a
    /// finally block, so later tests still find it.
    /// </summary>
    static readonly string Impulse = Path.Combine(Application.streamingAssetsPath, "ExternalDeviceSynchronisation", "impulse.wav");

    /// <summary>Runs the commands with the log captured, and gives the log.</summary>
    static string Logged(string commands, Func<string, bool> until = null)
    {
        TextWriter before = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try
        {
            Scene.Do(commands);
            // Frames run only when until is given; the Stopwatch bound stops a predicate that
            // never holds from looping forever.
            for (var clock = Stopwatch.StartNew(); until != null && !until(log.ToString()) && clock.Elapsed.TotalSeconds < 5;)
                Engine.Frame();
        }
        finally
        {
            Console.SetError(before);
        }
        return log.ToString();
    }

    [Fact]
    public void TRecordsFifteenSecondsOfCornerWeights()
    {
        string csv = Path.Combine(Application.streamingAssetsPath, "WeightResult.csv");
        // Deleting the CSV first lets the check at 14.9 s show that this run wrote the file.
        File.Delete(csv);
        Scene.Start();
        Scene.Do("key T\nwait 14.9");
        Assert.False(File.Exists(csv));
        // Fifteen seconds at the fixed 1/60 s frame is 900 rows; the range allows one row more.
        Scene.Do("wait 0.2");

        string[] rows = File.ReadAllLines(csv);
        Assert.InRange(rows.Length, 900, 901);
        // After its first column, every row holds eight equal weights of 8.75; the first column
        // starts at 0.
        Assert.All(rows, row => Assert.Equal(";8.75;8.75;8.75;8.75;8.75;8.75;8.75;8.75", row.Substring(row.IndexOf(';'))));
        Assert.StartsWith("0;", rows[0]);
    }

    [Fact]
    public void TheImpulseIsPlayedOnTheChosenDeviceWhichIsSaved()
    {
        // Without saved device settings the dropdown starts from its default, so reading 1 after
        // the second Start shows the choice was saved.
        File.Delete(Path.Combine(AppContext.BaseDirectory, "DeviceSettings.json"));
        Scene.Start();
        Assert.DoesNotContain("Interface", Scene.Show("Research"));
        // The key chord makes the Interface panel appear; frames run until the log reports that
        // the file was played.
        string log = Logged("key LeftControl+LeftShift+Alpha1\nselect Research/Interface/AudioDevice 1\nclick Research/Interface/SendImpulse",
            l => l.Contains("Audio file played"));
        Assert.Contains("dropdown 1 [Primary Sound Driver|Stand-in Output Device]", Scene.Show("Research/Interface"));
        Assert.Contains("Play audio file on device Stand-in Output Device", log);
        Assert.Contains("Audio file played", log);

        Scene.Start();
        Assert.Equal(1, Scene.Get<UnityEngine.UI.Dropdown>("Research/Interface/AudioDevice").value);
    }

    [Fact]
    public void AMissingImpulseFileIsLoggedAndNothingPlays()
    {
        File.Move(Impulse, Impulse + ".away");
        try
        {
            Scene.Start();
            string log = Logged("key LeftControl+LeftShift+Alpha1\nclick Research/Interface/SendImpulse\nwait 0.1");
            // The missing file is reported as an error, and no play line is expected.
            Assert.Contains("[Error] [ExtDevSync] Can't find file", log);
            Assert.DoesNotContain("Play audio file", log);
        }
        finally
        {
            File.Move(Impulse + ".away", Impulse);
        }
    }
}
