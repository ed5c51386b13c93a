/*
 * Plays the main program's scene through text commands and checks the cards, sliders, counters,
 * the figure's rotation and the saved sequence. Most tests pass a whole batch to Scene.Run. Others
 * call Scene.Start and then Scene.Do in several batches on the same scene, so that a transform or
 * rotation can be held and compared between batches. Cards are reached as Canvas/Cards/N, where N
 * follows the movement id rather than the card's place on screen, as the arrow test shows.
 * Scene.ParametersFile gives a session its starting values and receives what is saved.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each use of the main program, through MainScene's scene and the player's
/// commands.
/// </summary>
public class MainProgramTests
{
    [Fact]
    public void MovementButtonsAddTitledCardsAndTheLoopDuration()
    {
        // The first AddPause click comes before any card exists and is expected to be refused.
        string screen = Scene.Run("click Canvas/AddPause\nclick Canvas/Movements/Linear\nclick Canvas/Movements/Arc\nclick Canvas/Movements/Ellipsoid");

        Assert.Contains("click Canvas/AddPause: not interactable", screen);
        // Cards are named by movement id 0, 1 and 2; the Ellipsoid button's card is titled Circle.
        string line = Scene.Show("Canvas/Cards/0"), arc = Scene.Show("Canvas/Cards/1"), circle = Scene.Show("Canvas/Cards/2");
        Assert.Contains("MovementName  \"Line\"", line);
        Assert.Matches("MovementPreview  line 3 points 49.5x0", line);
        // Only the Arc card shows a Range and only the Circle a Direction; the Circle has no Tilt.
        Assert.DoesNotContain("Range", line);
        Assert.DoesNotContain("Direction", line);
        Assert.Contains("MovementName  \"Arc\"", arc);
        Assert.Contains("Range", arc);
        Assert.Contains("MovementName  \"Circle\"", circle);
        Assert.Contains("Direction", circle);
        Assert.DoesNotContain("Tilt", circle);
        // The card adder stays after the three cards, at sibling index 3, and the three default
        // cards total 3min0s.
        Assert.Equal(3, Player.Find("Canvas/Cards/CardAdder").transform.GetSiblingIndex());
        Assert.Contains("\"3min0s\"", Scene.Show("Canvas/LoopDuration"));
        Assert.Contains("button clickable", Scene.Show("Canvas/AddPause"));
    }

    [Fact]
    public void CardTitlesAreFrenchWhenTheSystemIsFrench()
    {
        Scene.InFrench(() =>
        {
            Scene.Run("click Canvas/Movements/Linear\nclick Canvas/Movements/Random");
            Assert.Contains("\"Ligne\"", Scene.Show("Canvas/Cards/0/MovementName"));
            Assert.Contains("\"Aléatoire\"", Scene.Show("Canvas/Cards/1/MovementName"));
        });
    }

    [Fact]
    public void PauseFieldsSetTheirCardsDuration()
    {
        // The pause's Minutes and Seconds give 2 × 60 + 30 = 150 s; the loop's 3min30s, which is
        // 210 s, then leaves 60 s for the linear card.
        Scene.Run("click Canvas/Movements/Linear\nclick Canvas/AddPause\nshow Canvas/Cards/1\n"
            + "type Canvas/Cards/1/Minutes 2\ntype Canvas/Cards/1/Seconds 30");
        Assert.Contains("Minutes  input \"2min\"", Scene.Show("Canvas/Cards/1"));
        Assert.Contains("Seconds  input \"30s\"", Scene.Show("Canvas/Cards/1"));
        Assert.Equal(150, GameManager.Instance.Sequence.GetMovementByID(1).duration);
        Assert.Contains("\"3min30s\"", Scene.Show("Canvas/LoopDuration"));

        // Minutes text with no digits counts as 0, leaving only the 30 s, and the field is
        // rewritten as "0min".
        Scene.Run("click Canvas/Movements/Linear\nclick Canvas/AddPause\nwait 0.1\ntype Canvas/Cards/1/Seconds 30\ntype Canvas/Cards/1/Minutes ab");
        Assert.Equal(30, GameManager.Instance.Sequence.GetMovementByID(1).duration);
        Assert.Contains("Minutes  input \"0min\"", Scene.Show("Canvas/Cards/1"));

        // Setting 45 s through GameManager directly also updates the card's PauseDuration text.
        GameManager.Instance.ChangePauseDuration(Player.Find("Canvas/Cards/1"), 45);
        Assert.Equal(45, GameManager.Instance.Sequence.GetMovementByID(1).duration);
        Assert.Contains("\"45\"", Scene.Show("Canvas/Cards/1/PauseDuration"));

        // onEndEdit takes the fields' own suffixed text: "2min" and "10s" give 2 × 60 + 10 = 130.
        Scene.Get<TMP_InputField>("Canvas/Cards/1/Minutes").onEndEdit.Invoke("2min");
        Scene.Get<TMP_InputField>("Canvas/Cards/1/Seconds").onEndEdit.Invoke("10s");
        Assert.Equal(130, GameManager.Instance.Sequence.GetMovementByID(1).duration);
    }

    [Fact]
    public void EditingACardChangesItsMovementAndSavesTheSequence()
    {
        // Range sliders take normalized values: Max is slid to 0.75, then Min to 0.7.
        Scene.Run("click Canvas/Movements/Arc\nclick Canvas/Movements/Spiral\nwait 0.1\n"
            + "slide Canvas/Cards/0/Duration/Slider 120\nslide Canvas/Cards/0/Range/Max 0.75\nslide Canvas/Cards/0/Range/Min 0.7\n"
            + "click Canvas/Cards/0/PositiveTilt\nclick Canvas/Cards/1/Direction/Backward\nwait 0.5");
        Movement arc = GameManager.Instance.Sequence.GetMovementByID(0);
        Assert.Equal(120, arc.duration);
        // 0.7 × 360 = 252 for the start; the end is expected at 0.8 × 360 = 288 rather than 0.75 ×
        // 360 = 270, a gap of 0.1 above the Min, and both angles carry the 45° tilt.
        Assert.Equal(252 + 45, arc.startingAngle, 3);
        Assert.Equal(288 + 45, arc.endingAngle, 3);
        Assert.Equal(45, arc.rotationAngle);
        Assert.Contains("MovementPreview  rotation 45", Scene.Show("Canvas/Cards/0/MovementPreview"));

        // Backward on the Spiral card clears forward and moves the highlight colour #3399FF from
        // Forward to Backward.
        Assert.False(GameManager.Instance.Sequence.GetMovementByID(1).forward);
        Assert.Contains("Forward  button clickable #FFFFFF", Scene.Show("Canvas/Cards/1/Direction"));
        Assert.Contains("Backward  button clickable #3399FF", Scene.Show("Canvas/Cards/1/Direction"));
        Assert.DoesNotContain("scale", Scene.Show("Canvas/Cards/1/MovementPreview"));

        // The sequence parameter is stored as a JSON string, with the movements under content.
        JObject saved = JObject.Parse(PatientManager.GPv3.GetParameter<object>("sequence").ToString());
        Assert.Equal(120, (float)saved["content"][0]["duration"]);
        Assert.Equal(45, (float)saved["content"][0]["rotationAngle"]);
        Assert.False((bool)saved["content"][1]["forward"]);
    }

    [Fact]
    public void ArrowsSwapNeighboursOnScreenAndInThePlayOrder()
    {
        string screen = Scene.Run("click Canvas/Movements/Linear\nclick Canvas/Movements/Sinusoid\nclick Canvas/Movements/Arc\nwait 0.1\n"
            + "click Canvas/Cards/0/RightArrow\nhover Canvas/Cards/2/LeftArrow\nhover Canvas/Cards/2/Cross\nwait 0.5\n"
            + "show Canvas/Cards/2\nclick Canvas/Start\nclick Canvas/Cards/0/LeftArrow");

        // Card 0 (Linear) was moved right: it now has sibling index 1 and plays second, though its
        // name keeps id 0.
        Assert.Equal(1, Player.Find("Canvas/Cards/0").transform.GetSiblingIndex());
        Assert.Equal("1_SINUSOID\n0_LINEAR\n2_ARC\n", GameManager.Instance.Sequence.sequenceToString());
        // Start plays the first card in play order, the Sinusoid with id 1.
        Assert.Equal(1, GameManager.Instance.Sequence.CurrentMovement.id);
        // The first card has no left arrow and the last has no right arrow.
        Assert.DoesNotContain("LeftArrow", Scene.Show("Canvas/Cards/1"));
        Assert.DoesNotContain("RightArrow", Scene.Show("Canvas/Cards/2"));
        // Hovering scales the left arrow to 1.05 and the cross to 1.10, and the cross turns red.
        Assert.Contains("LeftArrow  scale (1.05, 1.05, 1.05)", screen);
        Assert.Contains("Cross  scale (1.10, 1.10, 1.10)  button clickable #FFFFFF  image #D92929", screen);
        // Card 0's left arrow would swap it with the playing card 1, and the click is expected to
        // be refused.
        Assert.Contains("click Canvas/Cards/0/LeftArrow: not interactable", screen);

        // Moving card 2 left gives the order Linear, Arc, Sinusoid; adding the Ellipsoid means the
        // Sinusoid, card 1, is no longer last and gains a right arrow.
        Scene.Run("click Canvas/Movements/Linear\nclick Canvas/Movements/Sinusoid\nclick Canvas/Movements/Arc\nwait 0.1\n"
            + "click Canvas/Cards/2/LeftArrow\nclick Canvas/Movements/Ellipsoid\nwait 0.1");
        Assert.Contains("RightArrow  button clickable", Scene.Show("Canvas/Cards/1"));
    }

    [Fact]
    public void CrossesDeleteCardsButNotThePlayingOne()
    {
        // Card 0 is playing after Start, so its cross leaves it in place; card 2's cross removes
        // it, leaving Linear and the pause, 60 s + 60 s = 2min0s.
        Scene.Run("click Canvas/Movements/Linear\nclick Canvas/AddPause\nclick Canvas/Movements/Sinusoid\nwait 0.1\n"
            + "click Canvas/Start\nclick Canvas/Cards/0/Cross\nclick Canvas/Cards/2/Cross\nwait 0.1");
        Assert.NotNull(Player.Find("Canvas/Cards/0"));
        Assert.Null(Player.Find("Canvas/Cards/2"));
        // The pause card is now last and loses its right arrow.
        Assert.DoesNotContain("RightArrow", Scene.Show("Canvas/Cards/1"));
        Assert.Contains("\"2min0s\"", Scene.Show("Canvas/LoopDuration"));

        // Deleting the only movement also removes the pause after it: card 1 is gone, no movements
        // remain and AddPause is disabled again.
        Scene.Run("click Canvas/Movements/Linear\nclick Canvas/AddPause\nwait 0.1\nclick Canvas/Cards/0/Cross\nwait 0.1");
        Assert.Null(Player.Find("Canvas/Cards/1"));
        Assert.Equal(0, GameManager.Instance.Sequence.GetMovementCount());
        Assert.Contains("button disabled", Scene.Show("Canvas/AddPause"));
    }

    [Fact]
    public void AmplitudeAndSpeedSlidersSetThePlayedValuesAndAreSaved()
    {
        // The parameters file starts with only SESSION_DURATION 0 and later receives the saved
        // amplitude and speed.
        string file = Scene.ParametersFile("{\"SESSION_DURATION\": 0}");
        string screen = Scene.Run("click Canvas/Movements/Linear\nclick Canvas/Movements/Arc\nslide Canvas/Amplitude/Slider 2\n"
            + "show Canvas/Cards/1/MovementPreview\nslide Canvas/Amplitude/Slider 8\nslide Canvas/Speed/Slider 100", file);
        // At amplitude 2 the arc preview is 19.8 wide; at 8 the linear preview is 79.21 wide,
        // against 49.5 at the start.
        Assert.Contains("line 65 points 19.8x9.9", screen);
        Assert.Equal(8, GameManager.Instance.Sequence.GetAmplitude());
        // The Speed slider's 100 is saved as 100, while the sequence's Speed reads 240, so the two
        // use different scales.
        Assert.Equal(240, GameManager.Instance.Sequence.Speed);
        Assert.Contains("line 3 points 79.21x0", Scene.Show("Canvas/Cards/0/MovementPreview"));
        JObject saved = JObject.Parse(File.ReadAllText(file));
        Assert.Equal(8, (float)saved["amplitude"]);
        Assert.Equal(100, (float)saved["speed"]);
    }

    [Fact]
    public void StartPlaysTheCardsInTurnAndPauseFreezesThem()
    {
        // With the first card set to 10 s, its fill reads 5 / 10 = 0.5 after 5 s; Start is hidden
        // and the playing card's cross is disabled.
        Scene.Run("click Canvas/Movements/Linear\nclick Canvas/Movements/Sinusoid\nslide Canvas/Cards/0/Duration/Slider 10\nclick Canvas/Start\nwait 5");
        Assert.DoesNotContain("Start", Scene.Show("Canvas"));
        Assert.Contains("Inside  image #8BE7FF", Scene.Show("Canvas/Cards/0"));
        Assert.Contains("Cross  button disabled", Scene.Show("Canvas/Cards/0"));
        Assert.Contains("FillRectangle  image #FFFFFF fill 0.5", Scene.Show("Canvas/Cards/0"));
        Assert.NotEqual(0, Quaternion.Angle(Quaternion.identity, MotionPersonna.Instance.transform.rotation));

        // After 11 s the 10 s card is over: card 1 plays and card 0 turns grey #B9B9B9.
        Scene.Run("click Canvas/Movements/Linear\nclick Canvas/Movements/Sinusoid\nslide Canvas/Cards/0/Duration/Slider 10\nclick Canvas/Start\nwait 11");
        Assert.Equal(1, GameManager.Instance.Sequence.CurrentMovement.id);
        Assert.Contains("Inside  image #B9B9B9", Scene.Show("Canvas/Cards/0"));

        // One scene is kept across several Scene.Do batches, so the figure's rotation can be
        // compared between them.
        Scene.Start();
        Transform figure = MotionPersonna.Instance.transform;
        Scene.Do("click Canvas/Movements/Linear\nclick Canvas/Movements/Sinusoid\nclick Canvas/Start\nwait 3\nclick Canvas/Pause\nwait 0.1");
        Quaternion paused = figure.rotation;
        // Two seconds of pause must leave the rotation exactly as it was.
        Scene.Do("wait 2");
        Assert.Equal(paused, figure.rotation);
        Assert.Contains("Start  button clickable", Scene.Show("Canvas"));
        Scene.Do("click Canvas/Start\nwait 1");
        Assert.NotEqual(paused, figure.rotation);
        // Skip during the first card moves play to id 1.
        Scene.Do("click Canvas/Skip\nwait 0.1");
        Assert.Equal(1, GameManager.Instance.Sequence.CurrentMovement.id);
    }

    [Fact]
    public void ClearRemovesEveryCardAndEasesTheFigureHome()
    {
        // After Clear, the new Sinusoid card gets id 2, so ids keep counting past the cleared 0
        // and 1.
        Scene.Run("click Canvas/Movements/Linear\nclick Canvas/AddPause\nclick Canvas/Start\nwait 3\nclick Canvas/Clear\nwait 2.1\n"
            + "click Canvas/Movements/Sinusoid\nclick Canvas/Start\nwait 0.1");
        Assert.Null(Player.Find("Canvas/Cards/0"));
        Assert.Equal(2, GameManager.Instance.Sequence.CurrentMovement.id);

        Scene.Start();
        // The figure is still turned 1 s after Clear and back at identity 2.1 s after it, so
        // easing home takes between 1 and 2.1 s.
        Scene.Do("click Canvas/Movements/Linear\nclick Canvas/Start\nwait 3\nclick Canvas/Clear\nwait 1");
        Assert.NotEqual(0, Quaternion.Angle(Quaternion.identity, MotionPersonna.Instance.transform.rotation));
        Scene.Do("wait 1.1");
        Assert.Equal(0, Quaternion.Angle(Quaternion.identity, MotionPersonna.Instance.transform.rotation));
        Assert.Contains("Start  button clickable", Scene.Show("Canvas"));
        Assert.Contains("AddPause  button disabled", Scene.Show("Canvas"));
        Assert.Contains("\"0min0s\"", Scene.Show("Canvas/LoopDuration"));
        // The saved sequence's content is empty after Clear.
        Assert.Empty(JObject.Parse(PatientManager.GPv3.GetParameter<object>("sequence").ToString())["content"]);
    }

    [Fact]
    public void ASessionLoadsItsSequenceCountsDownAndQuits()
    {
        // A session of 3 s with amplitude 7, speed 80 and two cards: an Arc (type 3) of 20 s and a
        // type 6 card of 90 s, whose Seconds field shows 90 − 60 = 30s.
        string file = Scene.ParametersFile("{\"SESSION_DURATION\": 3, \"amplitude\": 7, \"speed\": 80, \"sequence\": {\"content\": ["
            + "{\"id\": 0, \"type\": 3, \"duration\": 20, \"rotationAngle\": 0, \"startingAngle\": 30, \"endingAngle\": 120, \"forward\": true},"
            + "{\"id\": 1, \"type\": 6, \"duration\": 90, \"rotationAngle\": 0, \"startingAngle\": -1, \"endingAngle\": -1, \"forward\": true}]}}");
        string screen = Scene.Run("show Canvas\nclick Canvas/Start\nwait 1\nshow Canvas/SessionDuration\nwait 2.5\nshow Canvas/Cards", file);

        Assert.Contains("Slider  slider 7 [1..10]", screen);
        Assert.Contains("Slider  slider 80 [10..100]", screen);
        // The session counter starts at 0min3s and reads 0min2s after 1 s of play.
        Assert.Contains("SessionDuration  \"0min3s\"", screen);
        Assert.Contains("MovementName  \"Arc\"", screen);
        Assert.Contains("Seconds  input \"30s\"", screen);
        Assert.Contains("SessionDuration  \"0min2s\"", screen);
        // 3.5 s in, past the 3 s session, nothing printed after 0min2s is expected to mention the
        // cards.
        Assert.DoesNotContain("Cards", screen.Substring(screen.IndexOf("0min2s")));
        JObject saved = JObject.Parse(File.ReadAllText(file));
        // The loaded sequence is written back as loaded: two cards, with the Arc still starting at
        // 30.
        Assert.Equal(2, ((JArray)saved["sequence"]["content"]).Count);
        Assert.Equal(30, (float)saved["sequence"]["content"][0]["startingAngle"]);

        // Without SESSION_DURATION the counter is still shown, and the sliders still take the
        // file's amplitude and speed.
        screen = Scene.Run("click Canvas/Movements/Linear\nclick Canvas/Start\nwait 2\nshow Canvas",
            Scene.ParametersFile("{\"amplitude\": 7, \"speed\": 80}"));
        Assert.Contains("SessionDuration", screen);
        Assert.Contains("Slider  slider 7 [1..10]", screen);
        Assert.Contains("Slider  slider 80 [10..100]", screen);

        // Exactly one of the two shows, taken 1 s and 2.1 s after Quit, is expected to list the
        // Start button.
        screen = Scene.Run("click Canvas/Quit\nwait 1\nshow Canvas/Start\nwait 1.1\nshow Canvas/Start", Scene.ParametersFile("{\"SESSION_DURATION\": 0}"));
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(screen, "Start  button"));
    }
}
