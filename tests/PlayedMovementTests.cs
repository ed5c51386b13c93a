/*
 * Drives the scene frame by frame to check how the figure's rotation follows a movement, how a
 * stored amplitude is clamped and how far an ellipsoid tilts, reading logged amplitudes from the
 * standard error stream.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// How the figure plays movements, and the limits on what it plays, each through the scene.
/// </summary>
public class PlayedMovementTests
{
    static float Tilt() => Quaternion.Angle(Quaternion.identity, MotionPersonna.Instance.transform.rotation);

    [Fact]
    public void ARandomCardMovesTheFigureSmoothly()
    {
        Scene.Start();
        Scene.Do("click Canvas/Movements/Random\nclick Canvas/Start\nwait 1");
        Assert.Equal(MovementType.RANDOM, MovementSelector.Instance.CurrentType);
        Transform figure = MotionPersonna.Instance.transform;
        Quaternion start = figure.rotation, previous = start;
        float largestStep = 0, farthest = 0;
        for (int frame = 0; frame < 180; frame++)
        {
            Engine.Frame();
            largestStep = Mathf.Max(largestStep, Quaternion.Angle(previous, figure.rotation));
            farthest = Mathf.Max(farthest, Quaternion.Angle(start, figure.rotation));
            previous = figure.rotation;
        }
        Assert.True(farthest > 1, $"the figure moved {farthest} degrees");
        // Under one degree between frames, over 180 frames, means the figure glides rather than
        // jumps.
        Assert.True(largestStep < 1, $"the figure jumped {largestStep} degrees");

        // Each new point's amplitude, as the movement logs it, lies anywhere between 0 and 5, not
        // mostly at 5.
        var log = new StringWriter();
        TextWriter error = Console.Error;
        // Restored in the finally block so a failed wait doesn't leave later output going into
        // this log.
        Console.SetError(log);
        try
        {
            Scene.Do("wait 20");
        }
        finally
        {
            Console.SetError(error);
        }
        // The pattern must match the logged text character for character, spelling included; group
        // 1 is the amplitude.
        var amplitudes = Regex.Matches(log.ToString(), " G targetAngle : \\S+ taregtAmplitude : (\\S+)")
            .Select(match => float.Parse(match.Groups[1].Value)).ToList();
        Assert.True(amplitudes.Count > 10, $"{amplitudes.Count} new points");
        // An even spread over 0 to 5 averages 2.5, so an average under 4 rules out values piled at
        // 5.
        Assert.True(amplitudes.Average() < 4, $"average amplitude {amplitudes.Average()}");
    }

    [Fact]
    public void AStoredAmplitudeAboveTheSlidersMaximumPlaysAtTheMaximum()
    {
        string file = Scene.ParametersFile("{\"SESSION_DURATION\": 0, \"amplitude\": 15, \"speed\": 50, \"sequence\": {\"content\": []}}");
        Scene.Run("wait 0.1", file);
        // Amplitude 15 is cut to the slider's maximum of 10, and the clamped value is written back
        // to the file.
        Assert.Equal(10, GameManager.Instance.Sequence.GetAmplitude());
        Assert.Equal(10, (float)JObject.Parse(File.ReadAllText(file))["amplitude"]);
    }

    [Fact]
    public void AnEllipsoidAtLowSpeedTiltsItsFullNineDegrees()
    {
        Scene.Run("slide Canvas/Amplitude/Slider 9\nclick Canvas/Movements/Ellipsoid\nclick Canvas/Start\nwait 5");
        Assert.Equal(9, Tilt(), 1);
    }
}
