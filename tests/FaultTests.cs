using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Faults that gave a wrong result, each through the scene.
/// </summary>
public class FaultTests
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
        Assert.True(largestStep < 1, $"the figure jumped {largestStep} degrees");
    }

    [Fact]
    public void AStoredAmplitudeAboveTheSlidersMaximumPlaysAtTheMaximum()
    {
        string file = Scene.ParametersFile("{\"SESSION_DURATION\": 0, \"amplitude\": 15, \"speed\": 50, \"sequence\": {\"content\": []}}");
        Scene.Run("wait 0.1", file);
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
