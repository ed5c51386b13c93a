/*
 * Checks what the Movement constructor keeps: a pause keeps only its duration, and other movements
 * wrap their angles.
 */
using Xunit;

public class MovementTests
{
    [Fact]
    public void PauseKeepsOnlyItsDurationAndMovementsWrapTheirAngles()
    {
        var pause = new Movement(3, MovementType.PAUSE, 60, 90, 10, 200, false, 45);
        Assert.Equal(45, pause.duration);
        Assert.Equal(0, pause.rotationAngle);
        Assert.Equal(-1, pause.startingAngle);
        Assert.Equal(-1, pause.endingAngle);

        // An arc wraps each angle into one turn: -390 becomes -30, 370 becomes 10 and 720 becomes
        // 0.
        var arc = new Movement(4, MovementType.ARC, 30, -390, 370, 720, false);
        Assert.Equal(30, arc.duration);
        Assert.Equal(-30, arc.rotationAngle);
        Assert.Equal(10, arc.startingAngle);
        Assert.Equal(0, arc.endingAngle);
        Assert.False(arc.forward);
    }
}
