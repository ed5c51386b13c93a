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
        Scene.Do("click Canvas/Movements/Random\nclick Canvas/Start\nwait 3");
        Assert.Equal(MovementType.RANDOM, MovementSelector.Instance.CurrentType);
        Quaternion before = MotionPersonna.Instance.transform.rotation;
        Scene.Do("wait 0.05");
        float step = Quaternion.Angle(before, MotionPersonna.Instance.transform.rotation);
        Assert.InRange(step, 0.001f, 1f);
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
