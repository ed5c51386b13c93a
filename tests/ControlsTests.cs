/*
 * Drives the controls library's example scene through the player's text commands and through
 * direct calls on its components, then checks the printed screen and the values held by
 * ParametersManager. Run calls ControlsExample.Build and then plays a batch of newline-separated
 * commands, returning the player's whole transcript. Tests that change components directly call
 * Engine.Frame before and after the change and then read the scene with Scene.Show. The last test
 * also calls the phone and digit validators outside the scene.
 */
using System.IO;
using LorreNix.Parameters;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each use of the controls library, through its example's scene, then the rules
/// they rest on.
/// </summary>
public class ControlsTests
{
    /// <summary>
    /// Calls ControlsExample.Build first and then plays the commands, so each Run's asserts search
    /// one combined transcript of every command's output.
    /// </summary>
    static string Run(string commands)
    {
        ControlsExample.Build();
        var output = new StringWriter();
        Player.Run(new StringReader(commands), output);
        return output.ToString();
    }

    [Fact]
    public void BoundBlocksKeepControlsAndParametersInStep()
    {
        // A slider at 12 on its 0..20 scale reads as 12 × 100 / 20 = 60 %, and the Volume
        // parameter is expected to hold that 60, not the slider's 12.
        string screen = Run("slide Controls/Volume/Slider 12\nselect Controls/Level/Dropdown 1\nshow Controls/Volume\nshow Controls/Level");
        Assert.Contains("Slider  slider 12 [0..20]", screen);
        Assert.Contains("Text  \"60 %\"", screen);
        Assert.Contains("Dropdown  dropdown 1 [Easy|Hard]", screen);
        Assert.Equal(60, ParametersManager.GetParameter_Slider("Volume").Value);
        Assert.Equal(1, ParametersManager.GetParameter_Dropdown("Level").value);

        // The example is built again, and Engine.Frame runs around the parameter writes; the
        // blocks are expected to show the new values after the frame that follows those writes.
        ControlsExample.Build();
        Engine.Frame();
        ParametersManager.GetParameter_Slider("Volume").Value = 25;
        ParametersManager.GetParameter_Dropdown("Level").value = 1;
        Engine.Frame();
        // Parameter 25 maps back onto the slider as 25 × 20 / 100 = 5.
        Assert.Contains("Slider  slider 5 [0..20]", Scene.Show("Controls/Volume"));
        Assert.Contains("Text  \"25 %\"", Scene.Show("Controls/Volume"));
        Assert.Contains("dropdown 1", Scene.Show("Controls/Level"));

        // Of SetValue(30) and SendStartValue(35), followed by a frame, exactly one OnValueChanged
        // call is expected.
        SliderBlock volume = Scene.Get<SliderBlock>("Controls/Volume");
        int changes = 0;
        volume.OnValueChanged.AddListener(value => changes++);
        volume.SetValue(30);
        volume.SendStartValue(35);
        Engine.Frame();
        Assert.Equal(1, changes);
    }

    [Fact]
    public void TheDropdownsOptionsAndTheRangeLabelFollowTheLanguage()
    {
        // Inside InFrench, the dropdown's options and the range label are expected in French.
        Scene.InFrench(() =>
        {
            string screen = Run("show Controls");
            Assert.Contains("[Facile|Difficile]", screen);
            Assert.Contains("Label  \"Plage\"", screen);
        });
    }

    [Fact]
    public void TheMinMaxSliderKeepsItsHandlesAGapApart()
    {
        // Both handles are moved by normalized values, Min past the Max and then Max below the
        // Min; the first show gives the starting 2.0 m and 6.0 m.
        string screen = Run("show Controls/Range\nslide Controls/Range/Min 0.55\nslide Controls/Range/Max 0.05\nshow Controls/Range");
        Assert.Contains("MinValue  \"2.0 m\"", screen);
        Assert.Contains("MaxValue  \"6.0 m\"", screen);
        MinMaxSlider range = Scene.Get<MinMaxSlider>("Controls/Range");
        // After both slides the handles are expected at 0 and 1, so the Max slid to 0.05 ends 1
        // above a Min at 0.
        Assert.Equal(0, range.minValue, 4);
        Assert.Equal(1, range.maxValue, 4);
        Assert.Contains("MaxValue  \"1.0 m\"", screen);

        ControlsExample.Build();
        Engine.Frame();
        range = Scene.Get<MinMaxSlider>("Controls/Range");
        // With bounds 10..20, 0.95 of the range would be 19.5; the test expects the Max pinned at
        // its bound 20 and the Min a gap of 1 below it, at 19.
        range.minBound = 10;
        range.maxBound = 20;
        Scene.Do("slide Controls/Range/Min 0.95");
        Assert.Equal(19, range.minValue, 4);
        Assert.Equal(20, range.maxValue, 4);
    }

    [Fact]
    public void TheSwitchGreysAndRestoresTheControls()
    {
        // The switch is clicked twice with a show after each, so the transcript holds the locked
        // state and then the restored one.
        string screen = Run("click Controls/Switch\nshow Controls\nclick Controls/Switch\nshow Controls");
        Assert.Contains("Slider  slider 8 [0..20] locked", screen);
        // 8 of 20 reads as 40 %, now in grey #E1E1E1, with the fill in #9C9C9C.
        Assert.Contains("Text  \"40 %\" #E1E1E1", screen);
        Assert.Contains("Fill  image #9C9C9C", screen);
        // Cuts the transcript at the last show of Controls, keeping only the output after the
        // second click.
        string restored = screen.Substring(screen.LastIndexOf("Controls\n"));
        Assert.DoesNotContain("locked", restored);
        Assert.Contains("Fill  image #00E8E8", restored);
        // The newline straight after the text checks that no colour code follows it once the
        // controls are restored.
        Assert.Contains("Text  \"40 %\"\n", restored);
    }

    [Fact]
    public void TheSampleButtonWritesTheChoicesOrAnError()
    {
        // Clicking with neither dropdown chosen writes the error; choosing 2 and then 1 writes
        // them in that order.
        Assert.Contains("Text  \"Error: Please make a selection\"", Run("click Controls/Sample/Button\nshow Controls/Sample"));
        Assert.Contains("Text  \"Selected values:\n2 - 1\"", Run("select Controls/Sample/WithoutPlaceholder 2\nselect Controls/Sample/WithPlaceholder 1\n"
            + "click Controls/Sample/Button\nshow Controls/Sample"));
    }

    [Fact]
    public void TheValidatorsTakeDigitsAndFormatAPhoneNumber()
    {
        string screen = Run("type Controls/Digits 4a2-7\ntype Controls/Phone 12x34567890\nshow Controls/Digits\nshow Controls/Phone");
        Assert.Contains("Digits  input \"427\"", screen);
        Assert.Contains("Phone  input \"(123) 456-7890\"", screen);

        // With '3' typed at the end of "(12", the phone validator accepts it, the text becomes
        // "(123) " and the caret moves from 3 to 6.
        string text = "(12";
        int pos = 3;
        Assert.Equal('3', new TMP_PhoneNumberValidator().Validate(ref text, ref pos, '3'));
        Assert.Equal("(123) ", text);
        Assert.Equal(6, pos);
        // A returned char of 0 means the character is refused: here the digit validator refuses
        // 'x'.
        Assert.Equal((char)0, new TMP_DigitValidator().Validate(ref text, ref pos, 'x'));
    }
}
