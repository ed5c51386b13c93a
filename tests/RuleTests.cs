/*
 * Checks, through the scene, how the sequence reorders and deletes cards by id, how pause cards
 * read minutes and seconds, how speed percentages map to degrees per second and how the session
 * duration is shown.
 */
using Xunit;

/// <summary>
/// The rules that the main program rests on, through the scene's own scripts.
/// </summary>
public class RuleTests
{
    [Fact]
    public void SwapsStopAtTheEndsAndDeletingAMissingIdChangesNothing()
    {
        Scene.Start();
        // Adds three cards, with ids 0, 1 and 2 in that order.
        Scene.Do("click Canvas/Movements/Linear\nclick Canvas/Movements/Sinusoid\nclick Canvas/Movements/Arc");
        Sequence sequence = GameManager.Instance.Sequence;

        // The first card has no previous and the last no next, so both swaps leave the order
        // alone.
        sequence.SwitchWithPrevious(0);
        sequence.SwitchWithNext(2);
        Assert.Equal("0_LINEAR\n1_SINUSOID\n2_ARC\n", sequence.sequenceToString());
        // Swaps go by id: card 2 trades places with card 1 before it.
        sequence.SwitchWithPrevious(2);
        Assert.Equal("0_LINEAR\n2_ARC\n1_SINUSOID\n", sequence.sequenceToString());

        sequence.DeleteMovement(7);
        Assert.Equal(3, sequence.GetMovementCount());
        // Removes the arc by id, wherever it stands after the swap.
        sequence.DeleteMovement(2);
        Assert.Equal("0_LINEAR\n1_SINUSOID\n", sequence.sequenceToString());
        Assert.Equal(120, sequence.GetSequenceDuration());

        Scene.Do("click Canvas/Start");
        // Emptying the sequence while it plays, then asking for the next card, ends the run.
        sequence.DeleteMovement(0);
        sequence.DeleteMovement(1);
        sequence.PlayNextInSequence();
        Assert.False(sequence.InProgress);
    }

    [Fact]
    public void PauseSecondsReplaceAPauseUnderAMinuteAndEmptySecondsKeepTheMinutes()
    {
        Scene.Start();
        // Seconds 20 replaces the earlier 45 instead of adding to it.
        Scene.Do("click Canvas/Movements/Linear\nclick Canvas/AddPause\nwait 0.1\ntype Canvas/Cards/1/Minutes 0\n"
            + "type Canvas/Cards/1/Seconds 45\ntype Canvas/Cards/1/Seconds 20");
        Assert.Equal(20, GameManager.Instance.Sequence.GetMovementByID(1).duration);

        Scene.Do("type Canvas/Cards/1/Minutes 3\ntype Canvas/Cards/1/Seconds 10");
        Assert.Equal(190, GameManager.Instance.Sequence.GetMovementByID(1).duration);
        // Empty seconds keep the 3 minutes, 180, and the field shows 0s.
        Scene.Do("type Canvas/Cards/1/Seconds ");
        Assert.Equal(180, GameManager.Instance.Sequence.GetMovementByID(1).duration);
        Assert.Contains("Seconds  input \"0s\"", Scene.Show("Canvas/Cards/1"));
    }

    [Theory]
    [InlineData(55, 135)]
    [InlineData(5, 30)]
    [InlineData(150, 240)]
    public void SpeedPercentagesMapOntoDegreesPerSecond(float percentage, float degrees)
    {
        Scene.Start();
        GameManager.Instance.SetSequenceSpeed(percentage);
        Assert.Equal(degrees, GameManager.Instance.Sequence.Speed, 3);
    }

    [Fact]
    public void TheSessionShowsMinutesAndSecondsAndAnEndlessOneNeverQuits()
    {
        string screen = Scene.Run("show Canvas/SessionDuration", Scene.ParametersFile("{\"SESSION_DURATION\": 150}"));
        Assert.Contains("SessionDuration  \"2min30s\"", screen);

        screen = Scene.Run("click Canvas/Movements/Linear\nclick Canvas/Start\nwait 5\nshow Canvas/LoopDuration",
            Scene.ParametersFile("{\"SESSION_DURATION\": 0}"));
        Assert.Contains("LoopDuration", screen);
    }
}
